namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class PdfFieldFlags
    {
        internal static object ReadOnly { get; set; }

        internal static object Required { get; set; }

        internal static object NoExport { get; set; }

        internal PdfFieldFlags()
        {
        }
    }
}
