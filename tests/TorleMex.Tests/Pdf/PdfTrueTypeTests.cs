/*
 * Checks embedding of DejaVu Sans in two forms. As a Unicode font, pdffonts must list a subset CID
 * TrueType font with Identity-H encoding, and pdftotext must read accented and Polish text back.
 * As a WinAnsi font, its own widths must drive measurement.
 */
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// TrueType fonts are read and embedded as subsets (DejaVu Sans from Debian's
    /// fonts-dejavu-core).
    /// </summary>
    public class PdfTrueTypeTests
    {
        private const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        [Fact]
        public void UnicodeTrueTypeFontIsEmbeddedAsASubsetAndItsTextReadsBack()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfUnicodeTrueTypeFont font = new PdfUnicodeTrueTypeFont(File.OpenRead(FontFile), 14, true);
            document.Pages.Add().Graphics.DrawString("Schädlingsbekämpfung – Łódź", font, new PdfBrush(new PdfRgbColor(0, 0, 0)), 40, 40);
            byte[] pdf = PdfTools.Save(document);
            string file = PdfTools.WriteFile(pdf);

            string fonts = PdfTools.Poppler("pdffonts", file);
            // The six capital letters and the plus sign mark a subset name.
            Assert.Matches(@"[A-Z]{6}\+DejaVuSans\s+CID TrueType\s+Identity-H\s+yes\s+yes", fonts);
            Assert.Contains("Schädlingsbekämpfung – Łódź", PdfTools.Normalize(PdfTools.Poppler("pdftotext", file, "-")));
            // A subset leaves the whole PDF under a quarter of the font file's size.
            Assert.True(pdf.Length < new FileInfo(FontFile).Length / 4, "the font program is subset");
        }

        [Fact]
        public void AnsiTrueTypeFontMeasuresWithTheFontsOwnWidths()
        {
            // At size 10 a width of w thousandths of an em is w / 100 points, so "im" measures
            // 2.78 + 9.74 = 12.52.
            PdfAnsiTrueTypeFont font = new PdfAnsiTrueTypeFont(File.OpenRead(FontFile), 10, true);
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawString("Threshold", font, new PdfBrush(new PdfRgbColor(0, 0, 0)), 40, 40);
            string file = PdfTools.WriteFile(PdfTools.Save(document));

            // The font is listed as a simple TrueType font with WinAnsi encoding.
            Assert.Matches(@"DejaVuSans\s+TrueType\s+WinAnsi\s+yes\s+yes", PdfTools.Poppler("pdffonts", file));
            Assert.Contains("Threshold", PdfTools.Poppler("pdftotext", file, "-"));
            // DejaVu Sans: 'i' is 278 and 'm' 974 thousandths of an em.
            Assert.Equal(2.78 + 9.74, Mivoza.Pdf.Graphics.Text.PdfTextEngine.MeasureString("im", font).Width, 2);
        }
    }
}
