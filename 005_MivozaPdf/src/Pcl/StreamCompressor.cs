namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class StreamCompressor
    {
        internal static Mivoza.Pdf.Core.PdfStream Compress(System.IO.Stream p0)
        {
            throw new System.NotImplementedException("StreamCompressor is not written yet.");
        }

        internal StreamCompressor()
        {
        }
    }
}
