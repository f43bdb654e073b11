namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the CJK standard font tables are not written yet (listed in the README).
    internal static class PdfConstants
    {
        internal static string[] StandardFontsStandardEncodingNames
        {
            get { throw new System.NotImplementedException("PdfConstants is not written yet."); }
        }

        internal static string[] StandardFontsCIDEncodingNames
        {
            get { throw new System.NotImplementedException("PdfConstants is not written yet."); }
        }

        internal static string[][] FallbackFontsPanose
        {
            get { throw new System.NotImplementedException("PdfConstants is not written yet."); }
        }

        internal static int[] FallbackFontsFlags
        {
            get { throw new System.NotImplementedException("PdfConstants is not written yet."); }
        }

        internal static string[] FallbackFontsBBox
        {
            get { throw new System.NotImplementedException("PdfConstants is not written yet."); }
        }

        internal static double[][] FallbackFontsMetrics
        {
            get { throw new System.NotImplementedException("PdfConstants is not written yet."); }
        }

        internal static string[] FallbackFontsWidths
        {
            get { throw new System.NotImplementedException("PdfConstants is not written yet."); }
        }
    }
}
