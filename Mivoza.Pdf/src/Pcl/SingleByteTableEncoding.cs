/*
 * Converts between characters and single bytes through two parallel tables, where the character at
 * position i of sorttable pairs with the byte at position i of _tagWinxpX. Each conversion finds a
 * position in one table with IndexOf and reads the other table at that position.
 */
using System;
namespace Mivoza.Pdf.Pcl
{
    internal class SingleByteTableEncoding : Mivoza.Pdf.Core.Encodings.PdfEncoding
    {
        // Protected fields
        protected string sorttable;
        protected byte[] _tagWinxpX;
        // Constructors
        internal SingleByteTableEncoding()
        {
            // Sized for 256 entries; IndexOf returns the first match, so a byte stored twice
            // always resolves to its lower position.
            this._tagWinxpX = new byte[0x100];
        }
        internal override void AddMapping(int leftBytes, string value)
        {
            // The cast keeps only the low 8 bits, so 0x141 looks up 0x41; a byte absent from the
            // table leaves sorttable unchanged.
            var index = Array.IndexOf(this._tagWinxpX, (byte)leftBytes);
            if(index != -1)
            {
                var str = this.sorttable.Substring(0, index);
                var str2 = this.sorttable.Substring(index + 1);
                // Replaces the single character at that position with the whole value string.
                this.sorttable = (str + value) + str2;
            }
        }
        internal override int GetCode(char inChar)
        {
            // Returns the table position, not the byte stored there, and -1 for a character not in
            // sorttable.
            return this.sorttable.IndexOf(inChar);
        }
        internal override char[] GetChars(int byteValue)
        {
            // A byte missing from the table gives -1, and reading sorttable at -1 throws.
            var index = Array.IndexOf(this._tagWinxpX, (byte)byteValue);
            return new [] {
                this.sorttable[index]
            };
        }
        internal override byte[] GetBytes(string unicodeStr)
        {
            if(unicodeStr == null)
            {
                return null;
            }

            var destinationArray = new byte[unicodeStr.Length];
            for(var i = 0; i < unicodeStr.Length; i++)
            {
                var index = this.sorttable.IndexOf(unicodeStr[i]);
                // An unlisted character up to U+00FF becomes its own code, so U+00E9 gives 0xE9;
                // anything above becomes a space, 0x20.
                destinationArray[i] = index >= 0
                    ? this._tagWinxpX[index]
                    : (unicodeStr[i] <= 255L
                        ? (byte)unicodeStr[i]
                        : ((byte)0x20));
            }
            return destinationArray;
        }
        internal override int GetBytes(string unicodeStr, byte[] testBytes)
        {
            if(string.IsNullOrEmpty(unicodeStr))
            {
                return 0;
            }

            // Writes at most the shorter of the two lengths and returns that count; extra
            // characters are dropped.
            var length = Math.Min(unicodeStr.Length, testBytes.Length);
            for(var i = 0; i < length; i++)
            {
                var index = this.sorttable.IndexOf(unicodeStr[i]);
                testBytes[i] = index >= 0
                    ? this._tagWinxpX[index]
                    : (unicodeStr[i] <= 255L
                        ? (byte)unicodeStr[i]
                        : ((byte)0x20));
            }
            return length;
        }
        internal override string GetString(byte[] testBytes, int startIndex, int length)
        {
            if(testBytes == null)
            {
                return null;
            }

            var result = new char[length];
            for(var i = startIndex; i < (startIndex + length); i++)
            {
                var index = Array.IndexOf(this._tagWinxpX, testBytes[i]);
                result[i - startIndex] = this.sorttable[index];
            }
            return new string(result);
        }
        internal override bool CanEncode(string unicodeStr)
        {
            if(unicodeStr != null)
            {
                for(var i = 0; i < unicodeStr.Length; i++)
                {
                    // Only sorttable membership counts, so characters that GetBytes would still
                    // write through its fallback make this false; null and empty strings give
                    // true.
                    var index = this.sorttable.IndexOf(unicodeStr[i]);
                    if(index == -1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
