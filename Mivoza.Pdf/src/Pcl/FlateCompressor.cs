namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Flate-compresses a stream's data from its start (/FlateDecode).
    /// </summary>
    internal class FlateCompressor
    {
        internal FlateCompressor()
        {
        }

        internal static Mivoza.Pdf.Core.PdfStream Compress(Mivoza.Pdf.Core.PdfStream data)
        {
            return StreamFilters.FlateEncode(data);
        }
    }
}
