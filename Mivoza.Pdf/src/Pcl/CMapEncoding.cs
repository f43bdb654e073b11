/*
 * Maps character codes to Unicode text for a CMap and separately records a byte length per code,
 * which the two byte-length checks consult. AddMapping and SetCodeSize fill the two dictionaries
 * independently, and GetChars reads only the text map. The text-to-code direction returns fixed
 * values: GetCode gives -1, and the GetBytes and GetString overloads give null or 0.
 */
using System.Collections.Generic;
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Keeps a code-to-text map and a separate code-to-int map filled by SetCodeSize.
    /// </summary>
    internal class CMapEncoding : EmptyEncoding
    {
        // Private fields
        Dictionary<int, int> _codemapint = null;
        Dictionary<int, string> _mapcode1 = null;
        // Constructors
        internal CMapEncoding()
        {
            this._mapcode1 = new Dictionary<int, string>();
            this._codemapint = new Dictionary<int, int>();
        }
        /// <summary>
        /// False when no length was recorded; true when the recorded length is 1; for any other
        /// length, true only if the code also has a text mapping, so SetCodeSize(5, 2) plus
        /// AddMapping(5, "A") makes both this and IsTwoByteCode true for 5.
        /// </summary>
        internal bool IsOneByteCode(int codeMap)
        {
            var flag = false;
            if(this._codemapint.ContainsKey(codeMap))
            {
                if(this._codemapint[codeMap] == 1)
                {
                    flag = true;
                }
                else
                {
                    flag = this._mapcode1.ContainsKey(codeMap);
                }
            }
            return flag;
        }
        internal bool IsTwoByteCode(int codeMap)
        {
            var flag = false;
            if(this._codemapint.ContainsKey(codeMap) && (this._codemapint[codeMap] == 2))
            {
                flag = true;
            }
            return flag;
        }
        internal void SetCodeSize(int charcode, int CID)
        {
            this._codemapint[charcode] = CID;
        }
        internal override void AddMapping(int leftBytes, string value)
        {
            this._mapcode1[leftBytes] = value;
        }
        internal override int GetCode(char inChar)
        {
            return -1;
        }
        internal override char[] GetChars(int byteValue)
        {
            var ch = "";
            if(this._mapcode1.ContainsKey(byteValue))
            {
                ch = this._mapcode1[byteValue];
            }
            // A code of 0 mapped to a single NUL character yields an empty array, the same as an
            // unmapped code.
            if((byteValue == 0) && (ch == "\0"))
            {
                ch = "";
            }
            return ch.ToCharArray();
        }
        internal override byte[] GetBytes(string unicodeStr)
        {
            return null;
        }
        internal override int GetBytes(string unicodeStr, byte[] testBytes)
        {
            return 0;
        }
        internal override string GetString(byte[] testBytes, int startIndex, int length)
        {
            return null;
        }
    }
}
