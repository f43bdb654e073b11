using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Text operators and the glyph positions read back from them, checked against poppler's
    /// positions for the same content.
    /// </summary>
    public class PdfTextOperatorTests
    {
        [Fact]
        public void TextOperatorsPlaceGlyphsWherePopplerDoes()
        {
            byte[] pdf = Pdf(
                "1 0 0 1 100 100 cm BT /F1 24 Tf 10 10 Td /OC /MC0 BDC (Hello) Tj EMC ET",
                "BT /F1 10 Tf 100 700 Td 0 2 (AB) \" ET",
                "BT /F2 10 Tf 100 700 Td 20 Tw <004100200041> Tj ET",
                "BT /F1 10 Tf 100 700 Td 50 Tz [(AB) -1000] TJ (CD) Tj ET");
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(pdf));

            // The layer's content, drawn on a page of the same size, stands where it stood.
            PdfFixedDocument layer = new PdfFixedDocument();
            PdfPageOptionalContent content = new PdfFile(new MemoryStream(pdf)).ExtractPageOptionalContentGroup(0, "Layer1");
            layer.Pages.Add().Graphics.DrawFormXObject(content, 0, 0, content.Width, content.Height);
            Assert.Equal(110, GlyphX(layer, 0, 0), 2);

            // B follows A (6.67) and the character spacing 2 that " sets.
            Assert.Equal(108.67, GlyphX(document, 1, 1), 2);
            // Word spacing is for the one-byte code 32, not the two-byte code 0x0020.
            Assert.Equal(110, GlyphX(document, 2, 2), 2);
            // 50 % scaling halves both the advance of AB and the kerning after it: (13.34 + 10) / 2.
            Assert.Equal(111.67, GlyphX(document, 3, 2), 2);
        }

        [Fact]
        public void JustifiedLineWithParenthesesReachesTheRightEdge()
        {
            // The first line holds four parentheses, which are written escaped with backslashes.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions { Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10), Brush = new PdfBrush(new PdfRgbColor(0, 0, 0)) };
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions { X = 40, Y = 40, Width = 200, HorizontalAlign = PdfStringHorizontalAlign.Justified, VerticalAlign = PdfStringVerticalAlign.Top };
            document.Pages.Add().Graphics.DrawString("Bait (B) and trap (T) checks at the dock doors were done and all the seals were found in order.", appearance, layout);
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            PdfTextFragment firstLine = new PdfContentExtractor(reopened.Pages[0]).ExtractTextFragments().First();
            Assert.Equal(240, firstLine.Glyphs.Max(g => g.GlyphCorners.Max(c => c.X)), 1);
        }

        [Fact]
        public void JustifiedFirstWordTooWideCountsItsLeadingSpacesAsOverflow()
        {
            // Leading spaces and a word wider than the line: all the characters overflow.
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions { Width = 20, HorizontalAlign = PdfStringHorizontalAlign.Justified };

            Assert.Equal(-9, new FittingFont().Fit("  Monitor", layout));
            Assert.Equal(-12, new FittingFont().Fit("        Wood", layout));
        }

        [Fact]
        public void RedactedTextLeavesTheRestOfItsLinesInPlace()
        {
            // C on the line of ' and E on the line of " (character spacing 2) are redacted.
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(Pdf("BT /F1 10 Tf 100 712 Td 12 TL (AB) Tj (CD) ' 0 2 (EFG) \" ET")));
            new PdfContentRedactor(document.Pages[0]).RedactArea(new PdfVisualRectangle(101, 88, 3, 12), null, PdfContentRedactType.Text);
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            Assert.Equal("AB D FG", PdfTools.PageText(reopened, 0));
            // D follows the removed C (7.22); G follows E (6.67) and F (6.11), each with the spacing 2.
            Assert.Equal(107.22, GlyphX(reopened, 0, 2), 2);
            Assert.Equal(116.78, GlyphX(reopened, 0, 4), 2);
        }

        [Fact]
        public void RedactionRemovesTextFromAPageWithOneContentStream()
        {
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(Pdf("BT ET")));
            PdfCosStream content = new PdfCosStream();
            content.Stream = Encoding.ASCII.GetBytes("BT /F1 12 Tf 100 700 Td (Secret) Tj ET");
            document.Pages[0].ContentStreamContainer[PdfNames.Contents] = content;

            new PdfContentRedactor(document.Pages[0]).RedactArea(new PdfVisualRectangle(90, 80, 100, 20), null, PdfContentRedactType.Text);

            Assert.Equal("", PdfTools.Poppler("pdftotext", PdfTools.WriteFile(PdfTools.Save(document)), "-").Trim());
        }

        /// <summary>
        /// Helvetica 10 with the fitted length of a text in a layout width in reach.
        /// </summary>
        private class FittingFont : PdfStandardFont
        {
            public FittingFont() : base(PdfStandardFontFace.Helvetica, 10)
            {
            }

            public int Fit(string text, PdfStringLayoutOptions layout)
            {
                return GetFittedTextLength(text, layout.Width, layout);
            }
        }

        /// <summary>
        /// The left edge of the page's n-th glyph, as the library extracts it.
        /// </summary>
        private static double GlyphX(PdfFixedDocument document, int page, int glyph)
        {
            PdfTextGlyph[] glyphs = new PdfContentExtractor(document.Pages[page]).ExtractTextFragments().SelectMany(f => f.Glyphs).ToArray();
            return glyphs[glyph].GlyphCorners[0].X;
        }

        /// <summary>
        /// One page per content stream, with Helvetica as /F1, an Identity-H Type 0 font of
        /// 500-unit glyphs as /F2 and the optional content group "Layer1" as /MC0.
        /// </summary>
        private static byte[] Pdf(params string[] contents)
        {
            int first = 7;
            List<string> objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R /OCProperties << /OCGs [6 0 R] /D << /ON [6 0 R] >> >> >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", contents.Select((c, i) => (first + 2 * i) + " 0 R")) + "] /Count " + contents.Length + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Type /Font /Subtype /Type0 /BaseFont /Plain /Encoding /Identity-H /DescendantFonts [5 0 R] >>",
                "<< /Type /Font /Subtype /CIDFontType2 /BaseFont /Plain /CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> /DW 500 /FontDescriptor << /Type /FontDescriptor /FontName /Plain /Flags 32 /FontBBox [0 -200 500 800] /ItalicAngle 0 /Ascent 800 /Descent -200 /CapHeight 700 /StemV 80 >> >>",
                "<< /Type /OCG /Name (Layer1) >>"
            };
            foreach (string content in contents)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> /Properties << /MC0 6 0 R >> >> /Contents [" + (objects.Count + 2) + " 0 R] >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }

            StringBuilder pdf = new StringBuilder("%PDF-1.5\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
