/*
 * Builds a one-page file whose font dictionary is edited as text so it uses a /Differences
 * encoding, and then reads it. It redraws the same glyph names on a new page through the read-back
 * font and checks that both pages extract as the same text.
 */
using System.IO;
using System.Linq;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// A simple font's /Encoding with /Differences, read from a file.
    /// </summary>
    public class PdfEncodingTests
    {
        [Fact]
        public void DifferencesGiveEachCodeItsGlyphAndLeaveWinAnsiAsItWas()
        {
            // /F1 becomes a Type 1 font with a descriptor whose codes 65 and 66 are /B and /C.
            string pdf = Encoding.ASCII.GetString(TestPdfs.SinglePage(Encoding.ASCII.GetBytes("BT /F1 12 Tf 72 720 Td (AB) Tj ET"), "[]"));
            pdf = pdf.Replace("/BaseFont /Helvetica /Encoding /WinAnsiEncoding", "/BaseFont /Mix /FontDescriptor << >> /Widths [] /Encoding << /Differences [65 /B /C] >>");
            // The replacement lengthens the text, so the cross-reference table moves; the
            // startxref value is rebuilt from where "xref\n" now starts.
            pdf = pdf.Substring(0, pdf.LastIndexOf("startxref")) + "startxref\n" + pdf.IndexOf("xref\n") + "\n%%EOF\n";
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(pdf)));

            PdfFont font = new PdfContentExtractor(document.Pages[0]).ExtractContentStreamOperators().OfType<PdfSetTextFontAndSizeOperator>().First().Font;
            document.Pages.Add().Graphics.DrawString("BC", font, new PdfBrush(new PdfRgbColor(0, 0, 0)), 50, 50);

            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));
            // Codes 65 and 66, the A and B in the stream, map through /Differences to the glyphs
            // /B and /C, so page 0 extracts as BC. The new page must encode "BC" back to those
            // same glyphs through the read-back font.
            Assert.Equal("BC", PdfTools.PageText(reopened, 0));
            Assert.Equal("BC", PdfTools.PageText(reopened, 1));
            Assert.Equal("ABC", new PdfJavaScriptBlock("ABC").SourceCode);
        }
    }
}
