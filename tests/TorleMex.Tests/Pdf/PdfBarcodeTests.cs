using System;
using System.Collections.Generic;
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
    /// Linear and postal barcodes: Code 39, Codabar, Code 93, Code 128, POSTNET, PLANET, UPC-E.
    /// </summary>
    public class PdfBarcodeTests
    {
        [Fact]
        public void Code39BarcodeIsDrawnWithFiveBarsPerSymbolAndItsText()
        {
            PdfCode39Barcode barcode = new PdfCode39Barcode("DEV-12");
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawBarcode(barcode, 50, 50);

            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));
            // Every bar is one filled path; so are the white backgrounds of the barcode and of its text.
            int bars = new PdfContentExtractor(reopened.Pages[0]).ExtractContentStreamOperators().Count(o => o.OpCode == "f") - 2;

            // *DEV-12* is 8 symbols of 5 bars; each symbol is 15 modules plus a 1-module gap, and
            // 2 modules of quiet zone stand on each side.
            Assert.Equal(8 * 5, bars);
            Assert.Equal((8 * 15 + 7 + 4) * barcode.XDimension, barcode.Width, 6);
            Assert.Contains("DEV-12", PdfTools.PageText(reopened, 0));
        }

        [Fact]
        public void CheckSymbolIsTheSumOfTheSymbolValuesModulo43()
        {
            // C=12, O=24, D=13, E=14, 3=3, 9=9: 75 mod 43 = 32, which is W.
            PdfCode39Barcode barcode = new PdfCode39Barcode("CODE39") { EnableCheckSum = true, ShowCheckSum = true };
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawBarcode(barcode, 50, 50);

            Assert.Contains("CODE39W", PdfTools.PageText(new PdfFixedDocument(new MemoryStream(PdfTools.Save(document))), 0));
        }

        [Fact]
        public void ExtendedCode39EncodesLowerCaseAsShiftPairs()
        {
            // "ab" becomes +A+B: with the frame that is 6 symbols.
            PdfCode39ExtendedBarcode barcode = new PdfCode39ExtendedBarcode("ab");

            Assert.Equal((6 * 15 + 5 + 4) * barcode.XDimension, barcode.Width, 6);
        }

        [Fact]
        public void LinearBarcodesDrawTheElementWidthsOfTheirSymbologyTables()
        {
            // Codabar: A 1,2,3,4,5,6 B, with a one-module gap after each symbol; B is 1212112.
            Assert.Equal(string.Join("1", "1122121", "1111221", "1112112", "2211111", "1121121", "2111121", "1211112", "1212112"),
                Elements(new PdfCodabarBarcode("123456")));
            // Code 93: * 4, the check symbols C = 4 and K = C, stop; each symbol is 9 modules.
            Assert.Equal("111141" + "121113" + "121113" + "211311" + "1111411", Elements(new PdfCode93Barcode("4")));
            // "1+" gives C = 1*2 + 41 = 43, the ($) symbol, and K = (3 + 82 + 43) % 47 = 34, Y.
            Assert.Equal("111141" + "111213" + "113121" + "121221" + "122121" + "1111411", Elements(new PdfCode93Barcode("1+")));
            // Code 128: Start B, x (88), check (104 + 88) % 103 = 89, stop.
            Assert.Equal("211214" + "421211" + "212141" + "2331112", Elements(new PdfCode128Barcode { Data = "x" }));
            // Start B, HELLO, Code C, 12 34 56, check 2215 % 103 = 52, stop.
            string hello = "211214" + "231113" + "132113" + "132131" + "132131" + "133121" + "113141" + "112232" + "131123" + "331121" + "213311" + "2331112";
            Assert.Equal(hello, Elements(new PdfCode128Barcode { Data = "HELLO123456" }));
            Assert.Equal(hello, Elements(new PdfCode128Barcode("HELLO123456")));
        }

        [Fact]
        public void PostalAndUpcEBarcodesDrawTheBarsOfTheirTables()
        {
            // Digits 0-9 in full (F) and half (h) bars: PLANET is the inverse of POSTNET. Each
            // barcode is framed by a full bar, and each bar is one module with a one-module space.
            string[] postnet = { "FFhhh", "hhhFF", "hhFhF", "hhFFh", "hFhhF", "hFhFh", "hFFhh", "FhhhF", "FhhFh", "FhFhh" };
            string[] planet = { "hhFFF", "FFFhh", "FFhFh", "FFhhF", "FhFFh", "FhFhF", "FhhFF", "hFFFh", "hFFhF", "hFhFF" };
            // 12345 sums to 15: check digit 5. 123456789012 sums to 48: check digit 2.
            var cases = new (PdfPostalBarcode Barcode, string Digits, string[] Table)[]
            {
                (new PdfPostNetBarcode("12345"), "123455", postnet),
                (new PdfPlanetBarcode("123456789012"), "1234567890122", planet),
            };
            foreach (var (barcode, digits, table) in cases)
            {
                List<double[]> drawn = Bars(barcode);
                double full = drawn.Max(b => b[3] - b[2]);
                string bars = "F" + string.Concat(digits.Select(d => table[d - '0'])) + "F";
                Assert.Equal(bars, string.Concat(drawn.Select(b => b[3] - b[2] == full ? 'F' : 'h')));
                Assert.Equal(new string('1', 2 * bars.Length - 1), Elements(barcode));
                // The width is the bars and a quiet zone of two modules on each side.
                Assert.Equal(drawn.Last()[1] - drawn[0][0] + 4 * barcode.XDimension, barcode.Width, 6);
            }

            // UPC-E 0 123456, check digit 5 (UPC-A 01234500000 5): parity EOOEEO between the
            // guards 101 and 010101; even digits 1 1222, 4 2311, 5 1321; odd 2 2122, 3 1411, 6 1114.
            Assert.Equal("111" + "1222" + "2122" + "1411" + "2311" + "1321" + "1114" + "111111", Elements(new PdfUpceBarcode("0123456")));
        }

        [Fact]
        public void MsiPlesseyWritesTheCheckValueTenAsTheDigitsOneAndZero()
        {
            // "6" weighs 6 * 2 = 12, which leaves 1 modulo 11: the check value is 11 - 1 = 10.
            // Start 21, 6 = 0110, 1 = 0001, 0 = 0000, stop 121; a 0 bit is 12 and a 1 bit 21.
            Assert.Equal("21" + "12212112" + "12121221" + "12121212" + "121", Elements(new PdfMsiPlesseyBarcode { Data = "6" }));
        }

        [Fact]
        public void Code32AlwaysEncodesSixBase32Symbols()
        {
            // 12345678 with its check digit 8 is 123456788, which is 3 21 23 19 8 20 in base 32:
            // six symbols and no padding, framed by the two * symbols, each of five bars.
            Assert.Equal(8 * 5, Bars(new PdfCode32Barcode { Data = "12345678" }).Count);
        }

        [Fact]
        public void UspsPicTextOfTwentyOneDigitsWithoutThe91PrefixIsGrouped()
        {
            // Check digit: 3 * 51 + 40 = 193, so 10 - 3 = 7.
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawBarcode(new PdfUspsPicBarcode("123456789012345678901"), 50, 50);

            Assert.Contains("123 45678 9012 3456 7890 17", PdfTools.PageText(new PdfFixedDocument(new MemoryStream(PdfTools.Save(document))), 0));
        }

        [Fact]
        public void EanSupplementWithEmbeddedTextIsCentredOnTheBarsWhateverTheQuietZones()
        {
            // The add-on's top stands as far below the guard bars' top with quiet zones of 10
            // modules above and below as without them.
            double[] offsets = new double[2];
            for (int i = 0; i < 2; i++)
            {
                PdfEan13Barcode barcode = new PdfEan13Barcode("123456789012") { Supplement = "12" };
                barcode.QuietZones.Top = barcode.QuietZones.Bottom = 10 * i;
                List<double[]> drawn = Bars(barcode, PdfBarcodeTextPosition.BottomEmbedded);
                offsets[i] = drawn.Last()[2] - drawn[0][2];
            }

            Assert.Equal(offsets[0], offsets[1], 6);
        }

        /// <summary>
        /// The bars of the barcode drawn alone on a page and read back from the saved file, each
        /// as { left, right, top, bottom }, left to right; the text is drawn where textPosition says.
        /// </summary>
        private static List<double[]> Bars(Pdf1DBarcode barcode, PdfBarcodeTextPosition textPosition = PdfBarcodeTextPosition.None)
        {
            barcode.BackgroundColor = null;
            barcode.BarcodeTextPosition = textPosition;
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawBarcode(barcode, 50, 50);
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            List<double[]> bars = new List<double[]>();
            List<PdfPoint> corners = new List<PdfPoint>();
            foreach (PdfContentStreamOperator o in new PdfContentExtractor(reopened.Pages[0]).ExtractContentStreamOperators())
            {
                if (o is PdfMoveToOperator m)
                {
                    corners.Add(new PdfPoint(m.X, m.Y));
                }
                else if (o is PdfLineToOperator l)
                {
                    corners.Add(new PdfPoint(l.X, l.Y));
                }
                else if (o.OpCode == "f")
                {
                    bars.Add(new[] { corners.Min(p => p.X), corners.Max(p => p.X), corners.Min(p => p.Y), corners.Max(p => p.Y) });
                    corners.Clear();
                }
            }
            return bars.OrderBy(b => b[0]).ToList();
        }

        /// <summary>
        /// The widths in modules of the bars and of the spaces between them, from the first bar
        /// to the last: "2112" is a two-module bar, a space, a bar and a two-module space.
        /// </summary>
        private static string Elements(Pdf1DBarcode barcode)
        {
            List<double[]> bars = Bars(barcode);
            return string.Concat(bars.Select((b, i) => Modules(b[1] - b[0], barcode) + (i + 1 < bars.Count ? Modules(bars[i + 1][0] - b[1], barcode) : "")));
        }

        private static string Modules(double width, Pdf1DBarcode barcode)
        {
            return ((int)Math.Round(width / barcode.XDimension)).ToString();
        }
    }
}
