namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDF dates of the signature dictionary (/M), through the library's date format in
    /// PdfStrings.
    /// </summary>
    internal class PdfDateTimeConverter
    {
        internal PdfDateTimeConverter()
        {
        }

        internal static System.DateTime FromPdfString(string value)
        {
            return PdfStrings.ParseDate(value);
        }

        internal static string ToPdfString(System.DateTime value)
        {
            return PdfStrings.FormatDate(value);
        }
    }
}
