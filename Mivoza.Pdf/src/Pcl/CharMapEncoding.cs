/*
 * Stores a code-to-string table filled by AddMapping and read back by GetChars.
 * PdfEncoding.CreateEncoding fills it from a char map stream, one entry per four-byte record. The
 * encoding direction returns nothing: GetCode gives -1, GetBytes gives null or 0, and GetString
 * gives null.
 */
using System.Collections.Generic;
namespace Mivoza.Pdf.Pcl
{
    internal class CharMapEncoding : EmptyEncoding
    {
        // Private fields
        Dictionary<int, string> _mapcode1 = null;
        // Constructors
        internal CharMapEncoding()
        {
            this._mapcode1 = new Dictionary<int, string>();
        }
        internal override void AddMapping(int leftBytes, string value)
        {
            // The indexer assignment lets a repeated code replace the earlier mapping instead of
            // throwing.
            this._mapcode1[leftBytes] = value;
        }
        internal override int GetCode(char inChar)
        {
            return -1;
        }
        internal override char[] GetChars(int byteValue)
        {
            var str = "";
            var flag = this._mapcode1.TryGetValue(byteValue, out str);
            // An unmapped code yields an empty array, not null.
            if(!flag)
            {
                return "".ToCharArray();
            }
            return str.ToCharArray();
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
