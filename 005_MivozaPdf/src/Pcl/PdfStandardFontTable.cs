namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal static class PdfStandardFontTable
    {
        internal static string[] FontNames
        {
            get { throw new System.NotImplementedException("PdfStandardFontTable is not written yet."); }
        }
    }
}
