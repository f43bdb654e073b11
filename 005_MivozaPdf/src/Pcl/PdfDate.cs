namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class PdfDate
    {
        internal static System.DateTime ParseDate(string p0)
        {
            throw new System.NotImplementedException("PdfDate is not written yet.");
        }

        internal static string InternalToString(System.DateTime p0)
        {
            throw new System.NotImplementedException("PdfDate is not written yet.");
        }

        internal PdfDate()
        {
        }
    }
}
