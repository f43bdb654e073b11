namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDF dates of the portfolio entries ("D:YYYYMMDDHHmmSSOHH'mm'"), through the library's date
    /// format in PdfStrings.
    /// </summary>
    internal class PdfDate
    {
        internal PdfDate()
        {
        }

        internal static System.DateTime ParseDate(string value)
        {
            return PdfStrings.ParseDate(value);
        }

        internal static string InternalToString(System.DateTime value)
        {
            return PdfStrings.FormatDate(value);
        }
    }
}
