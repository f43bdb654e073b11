/*
 * Writes text as two big-endian bytes per UTF-16 char and decodes a code straight to the char with
 * the same value. PdfEncoding.FromName builds one for Identity-H and each listed Uni*-H name.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class IdentityHEncoding : EmptyEncoding
    {
        public IdentityHEncoding()
        {
        }
        // Private fields
        static IdentityHEncoding instance = new IdentityHEncoding();
        // Methods
        internal override int GetCode(char inChar)
        {
            return -1;
        }
        internal override char[] GetChars(int byteValue)
        {
            var chArray = new char[1];
            // The cast keeps only the low 16 bits, so 0x10041 becomes 'A' (0x0041).
            chArray[0] = (char)byteValue;
            return chArray;
        }
        internal override byte[] GetBytes(string unicodeStr)
        {
            byte[] destArray = null;
            if(unicodeStr != null)
            {
                // The buffer is twice the length, so "AB" needs four bytes.
                destArray = new byte[unicodeStr.Length * 2];
                this.GetBytes(unicodeStr, destArray);
            }
            return destArray;
        }
        internal override int GetBytes(string unicodeStr, byte[] testBytes)
        {
            // The caller's buffer must hold at least 2 × Length bytes, or the writes run past its
            // end. Null text writes nothing and returns 0.
            var num = 0;
            if(unicodeStr != null)
            {
                for(var i = 0; i < unicodeStr.Length; i++)
                {
                    int num3 = unicodeStr[i];
                    // The high byte comes first, so 'é' (0x00E9) is written as 0x00 then 0xE9.
                    testBytes[2 * i] = (byte)((num3 >> 8) & 0xff);
                    testBytes[(2 * i) + 1] = (byte)(num3 & 0xff);
                }
                num = unicodeStr.Length * 2;
            }
            return num;
        }
        internal override string GetString(byte[] testBytes, int startIndex, int length)
        {
            return null;
        }
        /// <summary>
        /// Shared instance. PdfEncoding.FromName creates separate instances.
        /// </summary>
        internal static IdentityHEncoding Instance
        {
            get
            {
                return instance;
            }
        }
    }
}
