namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class FlateCompressor
    {
        internal static Mivoza.Pdf.Core.PdfStream Compress(Mivoza.Pdf.Core.PdfStream p0)
        {
            throw new System.NotImplementedException("FlateCompressor is not written yet.");
        }

        internal FlateCompressor()
        {
        }
    }
}
