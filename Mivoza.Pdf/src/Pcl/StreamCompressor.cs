namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Flate-compresses raw image data from its start (/FlateDecode).
    /// </summary>
    internal class StreamCompressor
    {
        internal StreamCompressor()
        {
        }

        internal static Mivoza.Pdf.Core.PdfBlockStream Compress(System.IO.Stream data)
        {
            return StreamFilters.FlateEncode(data);
        }
    }
}
