using System;
using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Transforms;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Colour spaces: CIE-based gray to sRGB, the index of an Indexed colour, and a page turned gray.
    /// </summary>
    public class PdfColorTests
    {
        [Fact]
        public void CalGrayWhiteIsSrgbWhiteAndIndexedColorRefusesAnIndexPastItsTable()
        {
            // Gray 1 is the D65 white point; the XYZ to linear sRGB matrix maps it to 1, 1, 1.
            byte[] rgb = new byte[3];
            new PdfCalGrayColorSpace().ConvertToRgb(new double[] { 1.0 }, 0, rgb, 0);
            Assert.Equal(new byte[] { 255, 255, 255 }, rgb);

            // A two-colour table has the indices 0 and 1.
            PdfIndexedColor color = new PdfIndexedColor(new PdfIndexedColorSpace { ColorCount = 2 });
            Assert.Throws<ArgumentOutOfRangeException>(() => color.ColorIndex = 5);
            color.ColorIndex = 1;
            Assert.Equal(1, color.ColorIndex);
        }

        [Fact]
        public void CalGrayConversionAppliesTheGamma()
        {
            // Gray 0.5 with gamma 2.2 is a luminance of 0.218, which sRGB encodes as 0.504.
            byte[] rgb = new byte[3];
            new PdfCalGrayColorSpace { Gamma = 2.2 }.ConvertToRgb(new double[] { 0.5 }, 0, rgb, 0);
            Assert.InRange(rgb[0], 127, 130);
        }

        [Fact]
        public void NewDeviceNColorOfTwoColorantsIsCopiedWithTwoComponents()
        {
            PdfDeviceNColorSpace space = new PdfDeviceNColorSpace();
            space.ColorantNames.Add("Cyan");
            space.ColorantNames.Add("Magenta");

            PdfDeviceNColor copy = (PdfDeviceNColor)new PdfDeviceNColor(space).Copy();

            Assert.Equal(new double[] { 0, 0 }, copy.ColorComponents);
        }

        [Fact]
        public void ACopyOfAPatternPenStrokesWithItsPattern()
        {
            // A pattern of red tiles, stroked by a copy of its pen in a line 20 points wide.
            PdfColoredTilingPattern pattern = new PdfColoredTilingPattern(10, 10);
            pattern.Graphics.DrawRectangle(new PdfBrush(new PdfRgbColor(255, 0, 0)), 0, 0, 10, 10);
            PdfPatternPen pen = new PdfPatternPen(new PdfPatternColor(new PdfPatternColorSpace(pattern)), 20);
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawLine(new PdfPatternPen(pen), 40, 100, 200, 100);

            Assert.Equal(new byte[] { 255, 0, 0 }, PdfTools.Rendered(PdfTools.WriteFile(PdfTools.Save(document)))(100, 100));
        }

        [Fact]
        public void AGrayTransformKeepsTheContentOfAPageWithOneContentStream()
        {
            // A red square near the top left, as the page's only content stream.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfCosStream content = new PdfCosStream();
            content.Stream = Encoding.ASCII.GetBytes("1 0 0 rg 40 700 50 50 re f");
            page.ContentStreamContainer[PdfNames.Contents] = content;

            new PdfPageTransformer(page).ApplyTransform(new PdfConvertToGrayTransform());

            // Red is 0.21 gray.
            Assert.Equal(new byte[] { 54, 54, 54 }, PdfTools.Rendered(PdfTools.WriteFile(PdfTools.Save(document)))(60, 60));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AGrayTransformConvertsAnImageOfFourBitsPerComponent(bool imagesOnly)
        {
            // One cyan pixel of 4-bit CMYK samples: F, 0, 0, 0.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfRawImage image = new PdfRawImage(new MemoryStream(new byte[] { 0xF0, 0x00 }));
            image.Width = 1;
            image.Height = 1;
            image.ColorSpace = new PdfCmykColorSpace();
            image.BitsPerComponent = 4;
            page.Graphics.DrawImage(image, 40, 40, 40, 40);

            new PdfPageTransformer(page).ApplyTransform(imagesOnly ? (PdfPageTransform)new PdfConvertImagesToGrayTransform() : new PdfConvertToGrayTransform());

            // The library's cyan, about (0, 174, 239), is 141 gray.
            Assert.Equal(new byte[] { 141, 141, 141 }, PdfTools.Rendered(PdfTools.WriteFile(PdfTools.Save(document)))(60, 60));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AConvertedCmykImageKeepsItsSoftMask(bool gray)
        {
            // One cyan pixel under a soft mask that makes it fully transparent.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfRawImage image = new PdfRawImage(new MemoryStream(new byte[] { 0xFF, 0, 0, 0 }));
            image.Width = 1;
            image.Height = 1;
            image.ColorSpace = new PdfCmykColorSpace();
            image.BitsPerComponent = 8;
            PdfRawImage mask = new PdfRawImage(new MemoryStream(new byte[] { 0 }));
            mask.Width = 1;
            mask.Height = 1;
            mask.ColorSpace = new PdfGrayColorSpace();
            mask.BitsPerComponent = 8;
            image.Mask = new PdfSoftMask(mask);
            page.Graphics.DrawImage(image, 40, 40, 40, 40);

            new PdfPageTransformer(page).ApplyTransform(gray ? (PdfPageTransform)new PdfConvertToGrayTransform() : new PdfConvertToRgbTransform());

            Assert.Equal(new byte[] { 255, 255, 255 }, PdfTools.Rendered(PdfTools.WriteFile(PdfTools.Save(document)))(60, 60));
        }
    }
}
