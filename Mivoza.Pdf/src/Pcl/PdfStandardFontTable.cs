namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Base font names of the 14 standard fonts (with their leading slash), in the order of
    /// PdfStandardFontFace.
    /// </summary>
    internal class PdfStandardFontTable
    {
        internal PdfStandardFontTable()
        {
        }

        internal static string[] FontNames
        {
            get { return StandardFontMetrics.FontNames; }
        }
    }
}
