using System;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Colour spaces: CIE-based gray to sRGB, and the index of an Indexed colour.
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
    }
}
