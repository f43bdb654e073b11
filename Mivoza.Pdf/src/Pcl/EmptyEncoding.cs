namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Every override here returns an empty result, so subclasses override only the directions they
    /// support. An GetCode result of -1 means there is no reverse lookup.
    /// </summary>
    internal class EmptyEncoding : Mivoza.Pdf.Core.Encodings.PdfEncoding
    {
        public EmptyEncoding()
        {
        }
        internal override void AddMapping(int leftBytes, string value)
        {
        }
        internal override int GetCode(char inChar)
        {
            return -1;
        }
        internal override char[] GetChars(int byteValue)
        {
            return null;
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
