namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class FilterHelpers
    {
        internal static Mivoza.Pdf.Core.PdfStream FilteringStreamForWriting(Mivoza.Pdf.Core.PdfStream p0)
        {
            throw new System.NotImplementedException("FilterHelpers is not written yet.");
        }

        internal FilterHelpers()
        {
        }
    }
}
