/*
 * Writes PDF files through the library's drawing API and checks them with poppler's command-line
 * tools and with the library's own reader. Most tests build a one-page document, save it through
 * Save into a fresh temporary folder and run a poppler tool on the path. Normalize collapses
 * whitespace before text is compared, and Words parses pdftotext's -bbox output into word boxes in
 * points from the page's top left. The metadata and version tests reopen the saved bytes instead.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Writes PDF files through the library's public API and reads them back with Debian's
    /// poppler-utils (pdfinfo, pdftotext, pdfimages, pdftoppm).
    /// </summary>
    public class PdfWriteTests
    {
        /// <summary>
        /// The paragraph is long enough to wrap over several lines at widths 150 and 250, which the
        /// justified layout and the height test rely on.
        /// </summary>
        private const string Paragraph = "Inspection of the loading dock found rodent activity near the rear door; bait stations were replaced and the seal of the door should be repaired before the next service visit.";

        [Fact]
        public void WritesTextLinesShapesAndImagesThatPopplerReads()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfStandardFont helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 11);
            PdfBrush black = new PdfBrush(new PdfRgbColor(0, 0, 0));
            PdfPen pen = new PdfPen(new PdfRgbColor(0, 0, 255), 1);

            page.Graphics.DrawString("Service Report 4711", new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 16), black, 40, 40);
            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions { Font = helvetica, Brush = black };
            // The paragraph is justified in a 250-point column from (40, 80), starting at the top
            // of the box.
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions { X = 40, Y = 80, Width = 250, HorizontalAlign = PdfStringHorizontalAlign.Justified, VerticalAlign = PdfStringVerticalAlign.Top };
            page.Graphics.DrawString(Paragraph, appearance, layout);
            // Right-aligned in a box 500 wide at x 40, the line ends at x 540.
            page.Graphics.DrawString("Technician: J. Doe", new PdfStringAppearanceOptions { Font = new PdfStandardFont(PdfStandardFontFace.TimesRoman, 10), Brush = black }, new PdfStringLayoutOptions { X = 40, Y = 200, Width = 500, HorizontalAlign = PdfStringHorizontalAlign.Right });

            page.Graphics.DrawLine(pen, 40, 230, 540, 230);
            page.Graphics.DrawRectangle(pen, new PdfBrush(new PdfRgbColor(230, 230, 230)), 40, 240, 200, 60);
            page.Graphics.DrawEllipse(pen, 300, 240, 120, 60);
            // The 30 by 20 PNG is drawn at three times its pixel size.
            page.Graphics.DrawImage(new PdfPngImage(new MemoryStream(TestImages.Png(30, 20))), 40, 320, 90, 60);
            page.Graphics.DrawImage(new PdfJpegImage(new MemoryStream(TestImages.Jpeg(4, 2))), 160, 320, 64, 32);

            string file = Save(document);

            var info = PdfTools.RunPoppler("pdfinfo", file);
            // pdfinfo must succeed with nothing on standard error and report one page.
            Assert.Equal(0, info.ExitCode);
            Assert.Equal("", info.Errors);
            Assert.Matches(@"Pages:\s+1\n", info.Output);

            string text = Normalize(PdfTools.RunPoppler("pdftotext", file, "-").Output);
            Assert.Contains("Service Report 4711", text);
            // The justified paragraph is broken into lines, so both sides are normalised before
            // the match.
            Assert.Contains(Normalize(Paragraph), text);
            Assert.Contains("Technician: J. Doe", text);

            var images = PdfTools.RunPoppler("pdfimages", "-list", file);
            Assert.Equal("", images.Errors);
            // Only rows of page 1 whose type column reads image are counted, one per drawn image.
            string[] rows = images.Output.Split('\n').Where(l => Regex.IsMatch(l, @"^\s*1\s+\d+\s+image")).ToArray();
            Assert.Equal(2, rows.Length);
            // The PNG keeps its 30 by 20 size with three 8-bit components and raw encoding.
            Assert.Contains(rows, r => Regex.IsMatch(r, @"image\s+30\s+20\s+rgb\s+3\s+8\s+image"));
            // The JPEG is listed as one 8-bit grey component kept with JPEG encoding.
            Assert.Contains(rows, r => Regex.IsMatch(r, @"image\s+32\s+16\s+gray\s+1\s+8\s+jpeg"));

            // Rendering decodes every stream (Flate, PNG predictors, DCT); any fault shows on stderr.
            var render = PdfTools.RunPoppler("pdftoppm", "-r", "20", "-png", file, Path.Combine(Path.GetDirectoryName(file), "page"));
            // pdftoppm writes its pages next to out.pdf, in the test's own folder.
            Assert.Equal(0, render.ExitCode);
            Assert.Equal("", render.Errors);
        }

        [Fact]
        public void WrapsToTheWidthAndAlignsEachLine()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Courier, 10);
            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions { Font = font, Brush = new PdfBrush(new PdfRgbColor(0, 0, 0)) };

            // Courier is 6 points per character at 10 points: 20 characters fit in 120 points.
            page.Graphics.DrawString("aaaa bbbb cccc dddd eeee ffff", appearance, new PdfStringLayoutOptions { X = 100, Y = 100, Width = 120, HorizontalAlign = PdfStringHorizontalAlign.Right });
            // "centre" is 6 characters of 6 points, so it is 36 points wide in a 120-point box.
            page.Graphics.DrawString("centre", appearance, new PdfStringLayoutOptions { X = 100, Y = 300, Width = 120, HorizontalAlign = PdfStringHorizontalAlign.Center });

            Word[] words = Words(Save(document));
            double pageHeight = page.Height;

            // "aaaa bbbb cccc dddd " fills the first line, "eeee ffff" goes to the second.
            Assert.Equal(words.Single(w => w.Text == "aaaa").YMin, words.Single(w => w.Text == "dddd").YMin, 1);
            // eeee sits on a later line, more than 5 points below dddd.
            Assert.True(words.Single(w => w.Text == "eeee").YMin > words.Single(w => w.Text == "dddd").YMin + 5);
            // Right alignment puts each line's last word at x 100 + 120 = 220, so the trailing
            // space of the first line is not counted.
            Assert.Equal(220, words.Single(w => w.Text == "dddd").XMax, 0);
            Assert.Equal(220, words.Single(w => w.Text == "ffff").XMax, 0);
            // (120 - 36) / 2 leaves 42 points on each side, so the word starts at x 142.
            Assert.Equal(100 + (120 - 36) / 2.0, words.Single(w => w.Text == "centre").XMin, 0);

            // Top alignment: the first line starts at the layout's top, not above it.
            Assert.InRange(words.Single(w => w.Text == "aaaa").YMin, 98, 104);
        }

        [Fact]
        public void WritesWinAnsiCharactersThatComeBackAsTheSameText()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // é, –, €, ö, ß and ï are WinAnsi characters, while the parentheses and the backslash
            // are special in PDF literal strings.
            page.Graphics.DrawString("Café – 20 € (Größe: naïve) \\ done", new PdfStandardFont(PdfStandardFontFace.TimesRoman, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 50, 50);

            string text = PdfTools.RunPoppler("pdftotext", Save(document), "-").Output;

            Assert.Contains("Café – 20 € (Größe: naïve) \\ done", text);
        }

        [Fact]
        public void UnderlinedTextDrawnWithAPenOnlyIsWritten()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // The font has underline on, with a pen and no brush, so the glyphs are stroked and
            // not filled.
            PdfStringAppearanceOptions outline = new PdfStringAppearanceOptions { Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 20) { Underline = true }, Pen = new PdfPen(new PdfRgbColor(0, 0, 255), 1), Brush = null };
            // The same appearance goes through both a layout at a point and one with a width.
            page.Graphics.DrawString("Outline at a point", outline, new PdfStringLayoutOptions { X = 50, Y = 50 });
            page.Graphics.DrawString("Outline in a box", outline, new PdfStringLayoutOptions { X = 50, Y = 100, Width = 300 });

            string text = Normalize(PdfTools.RunPoppler("pdftotext", Save(document), "-").Output);

            Assert.Contains("Outline at a point", text);
            Assert.Contains("Outline in a box", text);
        }

        [Fact]
        public void StringHeightCountsTheWrappedLines()
        {
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

            // One line of 10-point Helvetica counts 10 points, and three hard breaks give 30.
            double oneLine = PdfTextEngine.GetStringHeight("short", font, 300);
            double wrapped = PdfTextEngine.GetStringHeight(Paragraph, font, 150);
            double hardBreaks = PdfTextEngine.GetStringHeight("one\ntwo\nthree", font, 300);

            Assert.Equal(10, oneLine, 3);
            // A wrapped paragraph at 150 points takes at least five lines of 10 points.
            Assert.True(wrapped >= 50, "a long paragraph in 150 points takes several lines: " + wrapped);
            Assert.Equal(30, hardBreaks, 3);
        }

        [Fact]
        public void MeasuresStandardFontsWithTheirGlyphWidths()
        {
            // Helvetica H, e, l, l, o are 722, 556, 222, 222 and 556 thousandths of an em.
            PdfSize size = PdfTextEngine.MeasureString("Hello", new PdfStandardFont(PdfStandardFontFace.Helvetica, 10));

            // The widths add to 2278 thousandths of an em, which is 22.78 points at size 10.
            Assert.Equal(22.78, size.Width, 3);
        }

        [Fact]
        public void WritesDocumentInformationThatPdfinfoReads()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.Title = "Audit (Zone 2)";
            document.DocumentInformation.CreationDate = new DateTime(2024, 3, 5, 14, 30, 15, DateTimeKind.Utc);

            string info = PdfTools.RunPoppler("pdfinfo", "-isodates", Save(document)).Output;

            // The title's parentheses go into a PDF string and come back literally; they are
            // escaped here only for the regular expression.
            Assert.Matches(@"Title:\s+Audit \(Zone 2\)\n", info);
            // pdfinfo -isodates prints the UTC creation time with a Z suffix.
            Assert.Matches(@"CreationDate:\s+2024-03-05T14:30:15Z\n", info);
        }

        [Fact]
        public void KeepsAnXmpElementThatDeclaresADefaultNamespace()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation { Title = "Audit" };
            // The Zone element declares a default namespace inside the RDF description and must
            // come back unchanged after saving and reopening.
            document.XmpMetadata = new PdfXmpMetadata { Metadata = "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"><rdf:Description rdf:about=\"\"><Zone xmlns=\"http://example.com/audit/\">Z2</Zone></rdf:Description></rdf:RDF></x:xmpmeta>" };

            string metadata = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document))).XmpMetadata.Metadata;

            Assert.Contains("<Zone xmlns=\"http://example.com/audit/\">Z2</Zone>", metadata);
        }

        [Fact]
        public void WritesPdf20VersionsThatReadBackAs20()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            // Both the document version and the version extension are set to 2.0 and must read
            // back from the saved bytes.
            document.PdfVersion = PdfVersion.Version20;
            document.VersionExtension = new PdfVersionExtension { PdfVersion = PdfVersion.Version20 };

            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            Assert.Equal(PdfVersion.Version20, reopened.PdfVersion);
            Assert.Equal(PdfVersion.Version20, reopened.VersionExtension.PdfVersion);
        }

        private static string Save(PdfFixedDocument document)
        {
            // A new folder per call lets every file be named out.pdf and gives poppler output
            // written beside it a place of its own.
            string folder = Path.Combine(Path.GetTempPath(), "pdfwrite-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "out.pdf");
            using (FileStream stream = File.Create(file))
            {
                document.Save(stream);
            }
            return file;
        }

        private static string Normalize(string text)
        {
            // Runs of whitespace, line breaks included, become one space, so text split into lines
            // compares equal to a one-line string.
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        private static Word[] Words(string file)
        {
            // pdftotext -bbox gives HTML in which each word element carries its box in points from
            // the page's top left.
            string html = PdfTools.RunPoppler("pdftotext", "-bbox", file, "-").Output;
            // The coordinates are parsed with the invariant culture, so a dot is read as the
            // decimal separator whatever the current culture.
            return Regex.Matches(html, "<word xMin=\"([^\"]+)\" yMin=\"([^\"]+)\" xMax=\"([^\"]+)\" yMax=\"([^\"]+)\">([^<]*)</word>")
                .Cast<Match>()
                .Select(m => new Word
                {
                    XMin = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture),
                    YMin = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                    XMax = double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture),
                    Text = m.Groups[5].Value,
                })
                .ToArray();
        }

        /// <summary>
        /// One word from the -bbox output, holding its text and the edges the tests compare.
        /// </summary>
        private class Word
        {
            public string Text;
            public double XMin;
            public double YMin;
            public double XMax;
        }
    }
}
