namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; PDFDocEncoding of passwords is not written yet (listed in the README).
    internal class PdfTextEncoding
    {
        internal static readonly PdfTextEncoding PdfDocEncoding = new PdfTextEncoding();

        internal byte[] GetBytes(string text)
        {
            throw new System.NotImplementedException("PdfTextEncoding is not written yet.");
        }
    }
}
