/*
 * Lays out paragraphs of text blocks with PdfFormattedContent and checks the result in two ways.
 * Some tests draw on a page and read the saved file back through poppler or the library's text
 * extraction. Others call Wrap and SplitByBox directly and compare Height. Height reflects the
 * last Wrap, so Wrap is called again after each change of width or spacing. A block type with no
 * text is also mixed into a paragraph, to show that it does not break the text around it.
 */
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Formatted content: paragraphs of text blocks laid out for a width.
    /// </summary>
    public class PdfFormattedContentTests
    {
        /// <summary>
        /// About a hundred characters, so it wraps at 150 or 200 points; the split test doubles it
        /// so that half the height falls inside the text.
        /// </summary>
        private const string Notes = "Rodent activity was found near the rear door of the loading dock and the bait stations were replaced.";

        [Fact]
        public void FormattedTextIsWrappedToTheWidthAndDrawnInOrder()
        {
            PdfFormattedContent content = new PdfFormattedContent();
            PdfFormattedParagraph paragraph = content.Paragraphs.Add(new PdfFormattedTextBlock("Action plan: ", new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12)), new PdfFormattedTextBlock(Notes, new PdfStandardFont(PdfStandardFontFace.Helvetica, 12)));
            paragraph.SpacingAfter = 6;
            content.Paragraphs.Add(new PdfFormattedTextBlock("Completed.", new PdfStandardFont(PdfStandardFontFace.TimesRoman, 12)));

            PdfFixedDocument document = new PdfFixedDocument();
            // The height passed is 0, yet the whole text must still come out, as the joined lines
            // below show.
            document.Pages.Add().Graphics.DrawFormattedContent(content, 50, 50, 200, 0);
            string file = PdfTools.WriteFile(PdfTools.Save(document));

            // With -layout, each laid-out line comes out on its own line; blank lines are dropped
            // so that only text lines are counted.
            string[] lines = PdfTools.Poppler("pdftotext", "-layout", file, "-").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            Assert.True(lines.Length >= 4, "the paragraph wraps onto several lines");
            // 45 characters is a loose bound for 200 points of 12 pt text, and it catches a
            // paragraph that was not wrapped at all.
            Assert.All(lines, l => Assert.True(l.Length < 45, "line too long for 200 points: " + l));
            // Joining the lines with single spaces must give back the text word for word, so no
            // word is lost, doubled or moved, and the Times paragraph must come last.
            Assert.Equal("Action plan: " + Notes + " Completed.", string.Join(" ", lines));
        }

        [Fact]
        public void HeightGrowsWithTheLinesAndSpacing()
        {
            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(new PdfFormattedTextBlock(Notes, new PdfStandardFont(PdfStandardFontFace.Helvetica, 10)));
            // A width of 10000 keeps the paragraph on one line, which gives the height of a single
            // line as the unit for the check below.
            content.Wrap(10000);
            double oneLine = content.Height;

            content.Wrap(150);
            double wrapped = content.Height;
            content.Paragraphs[0].SpacingBefore = 20;
            // Wrap runs again because Height holds what the last Wrap measured, and SpacingBefore
            // adds its 20 points once, to the only paragraph.
            content.Wrap(150);

            Assert.True(oneLine > 0);
            Assert.True(wrapped >= 4 * oneLine, "four or more lines at 150 points");
            Assert.Equal(wrapped + 20, content.Height, 6);
        }

        [Fact]
        public void SplitByBoxKeepsTheLinesThatFitAndLeavesTheRest()
        {
            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(new PdfFormattedTextBlock(Notes + " " + Notes, new PdfStandardFont(PdfStandardFontFace.Helvetica, 10)));
            content.Wrap(150);
            double total = content.Height;

            // A box half the total height is asked for; the lines that fit come back as new
            // content, and content's first paragraph keeps the rest, as the join below shows.
            PdfFormattedContent first = content.SplitByBox(150, total / 2, true);

            Assert.NotNull(first);
            Assert.True(first.Height <= total / 2 + 0.001);
            // The pieces are joined, trimmed and their doubled spaces collapsed, because the split
            // may leave a space at the end of one piece and at the start of the other.
            Assert.Equal(Notes + " " + Notes, (first.Paragraphs[0].ToString() + content.Paragraphs[0].ToString()).Trim().Replace("  ", " "));
            // A 1 pt box cannot hold even one line, so SplitByBox returns null.
            Assert.Null(new PdfFormattedContent(content).SplitByBox(150, 1, true));
        }

        [Fact]
        public void LineBreakStartsANewLineAndRightAlignmentMovesTheText()
        {
            PdfFormattedContent content = new PdfFormattedContent();
            PdfFormattedParagraph paragraph = content.Paragraphs.Add(new PdfFormattedTextBlock("Left\nRight", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12)));
            paragraph.HorizontalAlign = PdfStringHorizontalAlign.Right;

            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawFormattedContent(content, 0, 0, 612, 100);
            string file = PdfTools.WriteFile(PdfTools.Save(document));

            // Only lines that hold a word element count, so "Left" and "Right" must come out as
            // two words, split at the \n.
            string[] lines = PdfTools.Poppler("pdftotext", "-bbox", file, "-").Split('\n').Where(l => l.Contains("<word")).ToArray();
            Assert.Equal(2, lines.Length);
            double xMaxLeft = double.Parse(System.Text.RegularExpressions.Regex.Match(lines[0], "xMax=\"([0-9.]+)\"").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // Aligned right within 612 points, the first word must end past 600 instead of just
            // after x 0.
            Assert.True(xMaxLeft > 600, "right-aligned text ends at the right edge");
            // Each match string includes the attribute name, so unequal strings mean the two words
            // lie on different lines.
            Assert.NotEqual(System.Text.RegularExpressions.Regex.Match(lines[0], "yMin=\"([0-9.]+)\"").Value, System.Text.RegularExpressions.Regex.Match(lines[1], "yMin=\"([0-9.]+)\"").Value);
        }

        [Fact]
        public void ABlockThatIsNotTextDoesNotStopTheParagraph()
        {
            PdfFormattedContent content = new PdfFormattedContent();
            // OtherBlock derives from PdfFormattedBlock and adds nothing, so layout meets a block
            // with no text between the two text blocks.
            content.Paragraphs.Add(new PdfFormattedTextBlock("Before ", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12)), new OtherBlock(), new PdfFormattedTextBlock("after.", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12)));

            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawFormattedContent(content, 50, 50, 200, 0);

            // The trailing space of "Before " and the following "after." must come out joined, so
            // the block adds no break and no text of its own.
            Assert.Contains("Before after.", PdfTools.PageText(new PdfFixedDocument(new MemoryStream(PdfTools.Save(document))), 0));
        }

        private class OtherBlock : PdfFormattedBlock
        {
        }
    }
}
