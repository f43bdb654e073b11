namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The stream data as it is written with the /FlateDecode filter.
    /// </summary>
    internal class FilterHelpers
    {
        internal FilterHelpers()
        {
        }

        internal static Mivoza.Pdf.Core.PdfStream FilteringStreamForWriting(Mivoza.Pdf.Core.PdfStream data)
        {
            return StreamFilters.FlateEncode(data);
        }
    }
}
