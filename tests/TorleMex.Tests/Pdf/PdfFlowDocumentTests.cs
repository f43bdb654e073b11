/*
 * Builds flow documents from content pieces and checks the fixed pages they are laid out on. One
 * test feeds in 120 text paragraphs and requires every one of them to appear in the joined text of
 * all pages. The other stacks text, a form, an annotation and two tables. It checks their
 * positions in poppler's bounding box listing and in the reopened annotation. Word pulls the
 * top-left corner of a word out of that listing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Flow documents: formatted text flows from page to page.
    /// </summary>
    public class PdfFlowDocumentTests
    {
        [Fact]
        public void LongFormattedTextContinuesOnTheNextPages()
        {
            PdfFormattedContent content = new PdfFormattedContent();
            for (int i = 1; i <= 120; i++)
            {
                content.Paragraphs.Add(new PdfFormattedTextBlock("Station " + i + ": bait replaced, activity low, next check in four weeks.", new PdfStandardFont(PdfStandardFontFace.Helvetica, 11)));
            }
            PdfFlowDocument flow = new PdfFlowDocument();
            flow.AddContent(new PdfFlowTextContent(content));

            PdfFixedDocument document = flow.GetFixedDocument();
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            // At most one page would mean nothing was carried over, so the page break itself would
            // go untested.
            Assert.True(reopened.Pages.Count >= 2, "120 lines need more than one page");
            StringBuilder text = new StringBuilder();
            for (int p = 0; p < reopened.Pages.Count; p++)
            {
                text.Append(PdfTools.PageText(reopened, p)).Append(' ');
            }
            string all = text.ToString();
            // Each station is looked for in the joined text of all pages, with a space between
            // pages, so a paragraph lost or cut at a page break fails here.
            for (int i = 1; i <= 120; i++)
            {
                Assert.Contains("Station " + i + ": bait replaced", all);
            }
        }

        [Fact]
        public void FormAnnotationAndTablesAfterTextAreLaidOutWhereTheyBelong()
        {
            PdfStandardFont helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 11);
            PdfFormattedContent lines = new PdfFormattedContent();
            for (int i = 1; i <= 20; i++)
            {
                lines.Paragraphs.Add(new PdfFormattedTextBlock("Line " + i, helvetica));
            }
            PdfFormXObject form = new PdfFormXObject(100, 50);
            form.Graphics.DrawString("Formtext", helvetica, new PdfBrush(), 0, 0);
            PdfSquareAnnotation annotation = new PdfSquareAnnotation();
            annotation.VisualRectangle = new PdfVisualRectangle(0, 0, 100, 50);
            // Two 270 pt columns; the second begins 270 pt right of the left margin, which the
            // Activity check below relies on.
            PdfFlowTableContent header = new PdfFlowTableContent(new[] { new PdfFlowTableColumn(270), new PdfFlowTableColumn(270) });
            header.HeaderRows.AddRowWithCells("Station", "Activity");
            header.Rows.AddRowWithCells("Kitchen", "low");
            // "b" spans column 1 down into the second row, so that row's ColSpan 2 overlaps it and
            // is refused; the third row's ColSpan 3 overlaps nothing.
            PdfFlowTableContent spans = new PdfFlowTableContent(new[] { new PdfFlowTableColumn(180), new PdfFlowTableColumn(180), new PdfFlowTableColumn(180) });
            PdfFlowTableRow first = spans.Rows.AddRowWithCells("a", "b", "c");
            first.Cells[1].RowSpan = 2;
            spans.Rows.AddRowWithCells("d", "e").Cells[0].ColSpan = 2;
            PdfFlowTableRow across = spans.Rows.AddRowWithCells("Across");
            // The cell spans all three 180 pt columns, 540 pt in all, so its centre lies 270 pt
            // right of the margin.
            across.Cells[0].ColSpan = 3;
            across.Cells[0].HorizontalAlign = PdfGraphicAlign.Center;
            PdfFlowDocument flow = new PdfFlowDocument();
            flow.AddContent(new PdfFlowTextContent(lines));
            flow.AddContent(new PdfFlowFormXObjectContent(form));
            flow.AddContent(new PdfFlowAnnotationContent(annotation));
            flow.AddContent(header);
            flow.AddContent(spans);

            PdfFixedDocument document = flow.GetFixedDocument();
            // The saved bytes are written to a file for poppler's -bbox listing and also reopened,
            // so drawn text and the read-back annotation are both checked.
            string box = PdfTools.Poppler("pdftotext", "-bbox", PdfTools.WriteFile(PdfTools.Save(document)), "-");
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            // The 20 lines end 256 pt from the top, the 50 pt form 306; the page margins are 36 pt.
            Assert.Equal((36, 256), Word(box, "Formtext"));
            // The annotation's Left and Top are compared in the same top-down points as poppler's
            // yMin, so it must start where the form ends.
            Assert.Equal(36, reopened.Pages[0].Annotations[0].VisualRectangle.Left);
            Assert.Equal(306, reopened.Pages[0].Annotations[0].VisualRectangle.Top);
            // The header's second cell starts at 36 + 270 (and a 1 pt cell margin); "Across" is
            // centred on the three columns, at 306.
            Assert.Equal(307, Word(box, "Activity").X);
            // 291 is the left edge of the centred word, which therefore reaches past 306 to an
            // equal distance on the right.
            Assert.Equal(291, Word(box, "Across").X);
        }

        /// <summary>
        /// The left and top of a word in poppler's bounding box listing, to whole points.
        /// </summary>
        private static (int X, int Y) Word(string box, string word)
        {
            // The pattern takes xMin and yMin from the first word element whose text is exactly
            // the word, which goes in unescaped and so must hold no regex characters. A word that
            // is not found leaves the groups empty, and double.Parse then throws, which fails the
            // test.
            Match match = Regex.Match(box, "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\"[^>]*>" + word + "<");
            // The invariant culture reads the dot the pattern expects, and rounding gives whole
            // points, so 306.4 becomes 306.
            return ((int)Math.Round(double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)), (int)Math.Round(double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)));
        }
    }
}
