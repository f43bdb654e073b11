/*
 * Draws a short string in a CJK standard face, saves the document and checks both how the font is
 * written and the text read back. The second test reopens the saved file and takes the font from
 * the first page's text font operator. It then draws with that font on a new page, so the face
 * must still work after it has been read back from the file.
 */
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// The CJK standard fonts: written without font data, as Type 0 fonts with a UCS-2 CMap.
    /// </summary>
    public class PdfCjkFontTests
    {
        [Fact]
        public void JapaneseStandardFontIsWrittenAsAType0FontWithTheUcs2CMap()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.HeiseiKakuGothicW5, 12);
            document.Pages.Add().Graphics.DrawString("点検 OK", font, new PdfBrush(new PdfRgbColor(0, 0, 0)), 40, 40);
            byte[] pdf = PdfTools.Save(document);
            string file = PdfTools.WriteFile(pdf);

            // The columns after the name in the pdffonts listing must be the CID TrueType type,
            // the UniJIS-UCS2-H encoding, and "no" for both embedded and subset, which means no
            // font data is written.
            Assert.Matches(@"HeiseiKakuGo-W5\s+CID TrueType\s+UniJIS-UCS2-H\s+no\s+no", PdfTools.Poppler("pdffonts", file));
            Assert.Contains("点検 OK", PdfTools.PageText(new PdfFixedDocument(new MemoryStream(pdf)), 0));
        }

        [Fact]
        public void FirstStandardFaceReadBackFromAFileWritesItsTextAgain()
        {
            // HeiseiKakuGo-W5 is the first name of the CJK face table.
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawString("点検 OK", new PdfStandardFont(PdfStandardFontFace.HeiseiKakuGothicW5, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 40, 40);
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            // The font comes from the first Tf operator on the reopened page, so it is the object
            // read back from the file and not the one built in memory above.
            PdfFont font = new PdfContentExtractor(reopened.Pages[0]).ExtractContentStreamOperators().OfType<PdfSetTextFontAndSizeOperator>().First().Font;
            reopened.Pages.Add().Graphics.DrawString("点検 OK", font, new PdfBrush(new PdfRgbColor(0, 0, 0)), 40, 40);

            Assert.Contains("点検 OK", PdfTools.PageText(new PdfFixedDocument(new MemoryStream(PdfTools.Save(reopened))), 1));
        }
    }
}
