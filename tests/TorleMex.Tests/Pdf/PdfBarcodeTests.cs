using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// The Code 39 barcode family.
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
    }
}
