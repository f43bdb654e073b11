namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDFDocEncoding as a font encoding (text extraction with /PdfDocEncoding): codes below 128
    /// and from 161 up are as in Latin-1 (173 is undefined), codes 128 to 160 follow the table
    /// below.
    /// </summary>
    internal class PdfDocFontEncoding : WinAnsiEncoding
    {
        private const string DocHigh = "\u2022\u2020\u2021\u2026\u2014\u2013\u0192\u2044\u2039\u203A\u2212\u2030\u201E\u201C\u201D\u2018\u2019\u201A\u2122\uFB01\uFB02\u0141\u0152\u0160\u0178\u017D\u0131\u0142\u0153\u0161\u017E\uFFFD\u20AC";

        internal static new readonly PdfDocFontEncoding Instance = new PdfDocFontEncoding();

        internal PdfDocFontEncoding() : base(DocHigh + LatinHigh())
        {
        }

        private static string LatinHigh()
        {
            char[] chars = new char[95];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = 161 + i == 173 ? '\uFFFD' : (char)(161 + i);
            }
            return new string(chars);
        }
    }
}
