namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class PdfDateTimeConverter
    {
        internal static System.DateTime FromPdfString(string p0)
        {
            throw new System.NotImplementedException("PdfDateTimeConverter is not written yet.");
        }

        internal static string ToPdfString(System.DateTime p0)
        {
            throw new System.NotImplementedException("PdfDateTimeConverter is not written yet.");
        }

        internal PdfDateTimeConverter()
        {
        }
    }
}
