/*
 * Saves documents built in code and reads them back through PdfFixedDocument, checking pages and
 * text, a stream that reports it cannot seek, LZW content with and without a PNG predictor, named
 * JavaScript, a merged outline count and the removal of a Bates number. PdfTools and TestPdfs
 * supply saving, text extraction, poppler calls and hand-made single-page files.
 */
using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// The PDF reader: a saved document opens again through PdfFixedDocument(Stream).
    /// </summary>
    public class PdfReaderTests
    {
        [Fact]
        public void SavedPdfOpensAgainWithItsPagesAndText()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            PdfBrush black = new PdfBrush(new PdfRgbColor(0, 0, 0));
            document.Pages.Add().Graphics.DrawString("Service order 4711", font, black, 50, 50);
            // Characters outside ASCII, such as the euro sign, curly quotes, dashes, bullet and
            // trade mark, must come back unchanged from a standard font.
            document.Pages.Add().Graphics.DrawString("Bait station 12 replaced: €9 ‘ok’ – “done” — • ™", font, black, 50, 50);

            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            Assert.Equal(2, reopened.Pages.Count);
            Assert.Contains("Service order 4711", PdfTools.PageText(reopened, 0));
            Assert.Contains("Bait station 12 replaced: €9 ‘ok’ – “done” — • ™", PdfTools.PageText(reopened, 1));
        }

        [Fact]
        public void StreamThatCannotSeekIsRead()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawString("Pest sighting", new PdfStandardFont(PdfStandardFontFace.TimesRoman, 10), new PdfBrush(new PdfRgbColor(0, 0, 0)), 20, 20);

            // CanSeek reports false, so the reader is handed a stream it is told it cannot
            // position.
            PdfFixedDocument reopened = new PdfFixedDocument(new ForwardOnlyStream(PdfTools.Save(document)));

            Assert.Contains("Pest sighting", PdfTools.PageText(reopened, 0));
        }

        [Fact]
        public void ContentCompressedWithLzwIsDecoded()
        {
            // The repeated phrase gives LZW codes that refer back to strings seen earlier.
            byte[] content = Encoding.ASCII.GetBytes("BT /F1 12 Tf 72 720 Td (Hello from LZW, hello again from LZW) Tj ET");
            byte[] pdf = TestPdfs.SinglePage(TestPdfs.LzwEncode(content), "/LZWDecode");

            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(pdf));

            Assert.Contains("Hello from LZW, hello again from LZW", PdfTools.PageText(document, 0));
        }

        [Fact]
        public void LzwDataWithPngPredictorIsDecoded()
        {
            byte[] content = Encoding.ASCII.GetBytes("BT /F1 12 Tf 72 720 Td (Rows with PNG Up prediction) Tj ET");
            // Predictor 12 is PNG Up and Columns 8 matches the 8-byte rows PngUpRows makes, so the
            // text shows only after both LZW and the row prediction are undone.
            byte[] pdf = TestPdfs.SinglePage(TestPdfs.LzwEncode(TestPdfs.PngUpRows(content, 8)), "/LZWDecode /DecodeParms << /Predictor 12 /Columns 8 >>");

            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(pdf));

            Assert.Contains("Rows with PNG Up prediction", PdfTools.PageText(document, 0));
        }

        [Fact]
        public void NamedJavaScriptOpensAgainAndMergedOutlineKeepsItsCount()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfOutlineItem chapter = new PdfOutlineItem { Title = "A" };
            document.Outline.Add(chapter);
            chapter.Items.Add(new PdfOutlineItem { Title = "A.1" });
            chapter.Items.Add(new PdfOutlineItem { Title = "A.2" });
            // Expanded with two children, the chapter's /Count after merging is expected to be 2.
            chapter.Expanded = true;
            document.JavaScriptBlocks.Add(new PdfJavaScriptBlock("app.alert('Audit');") { Name = "audit" });
            byte[] pdf = PdfTools.Save(document);

            // Opened with EnableDocumentJavaScriptFragments set; the single block then reads back
            // with its source code.
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(pdf), new PdfDocumentFeatures { EnableDocumentJavaScriptFragments = true });
            PdfFixedDocument merged = new PdfFixedDocument();
            merged.AppendFile(new MemoryStream(pdf));

            Assert.Equal("app.alert('Audit');", Assert.Single(reopened.JavaScriptBlocks).SourceCode);
            Assert.Equal(2, ((PdfCosNumber)merged.Outline[0].CosDictionary["/Count"]).Value);
        }

        [Fact]
        public void BatesNumberStampedOnAReopenedPageIsRemoved()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawString("Service order 4711", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 50, 50);
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));
            // Stamps numbers prefixed TMX at 50,100 on a document whose page came from parsed
            // bytes rather than from drawing.
            PdfBatesNumber.WriteBatesNumber(reopened, new PdfBatesNumberProvider { Prefix = "TMX" }, new PdfBatesNumberAppearance { Location = new PdfPoint(50, 100) });

            PdfBatesNumber.RemoveBatesNumber(reopened.Pages[0]);

            // pdftotext on the saved result must show the page text but nothing of the TMX stamp.
            string text = PdfTools.Poppler("pdftotext", PdfTools.WriteFile(PdfTools.Save(reopened)), "-");
            Assert.Contains("Service order 4711", text);
            Assert.DoesNotContain("TMX", text);
        }

        /// <summary>
        /// A stream that only reads forward, like a network response.
        /// </summary>
        private class ForwardOnlyStream : MemoryStream
        {
            internal ForwardOnlyStream(byte[] data) : base(data)
            {
            }

            /// <summary>
            /// Only CanSeek is overridden; reads come from the MemoryStream as usual.
            /// </summary>
            public override bool CanSeek
            {
                get { return false; }
            }
        }
    }
}
