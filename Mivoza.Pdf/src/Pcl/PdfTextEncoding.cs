namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Single-byte PDFDocEncoding for passwords of the RC4 and AES-128 handlers. A character with
    /// no PDFDocEncoding code becomes '?'.
    /// </summary>
    internal class PdfTextEncoding
    {
        private static PdfTextEncoding pdfDocEncoding = new PdfTextEncoding();

        internal static PdfTextEncoding PdfDocEncoding
        {
            get { return pdfDocEncoding; }
        }

        internal PdfTextEncoding()
        {
        }

        internal byte[] GetBytes(string text)
        {
            byte[] result = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                byte[] code = PdfStrings.EncodeTextString(text[i].ToString());
                result[i] = code.Length == 1 ? code[0] : (byte)'?';
            }
            return result;
        }
    }
}
