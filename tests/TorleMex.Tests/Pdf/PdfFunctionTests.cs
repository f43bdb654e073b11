/*
 * Builds a PostScript calculator function, a sampled function and an exponential function in code
 * and checks their outputs against values worked by hand. One test also compares the RGB that the
 * default separation color space gives a tint of 0.5 with the RGB of CMYK 0.5, 0.5, 0.5, 0.5.
 */
using System.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// PDF functions built in code give the values of their definition.
    /// </summary>
    public class PdfFunctionTests
    {
        [Fact]
        public void PostScriptAndSampleFunctionsCalculateTheirValues()
        {
            // For 2.7 the stack runs 2.7 2.7, then 2.7 2 after cvi, 2 2.7 after exch, 2 3.2 after
            // the add and 2 3 after round; for 2, the add gives 2.5, which rounds up to 3.
            PdfFunction postScript = new PdfPostScriptFunction(Encoding.ASCII.GetBytes("{ dup cvi exch 0.5 add round }"));
            postScript.Domain = new double[] { 0, 10 };
            postScript.Range = new double[] { 0, 10, 0, 10 };
            PdfSampleFunction sample = new PdfSampleFunction(new[] { 2 }, 8, PdfFunctionInterpolationMode.Linear, null, null, new byte[] { 0, 255 });
            sample.Domain = new double[] { 0, 1 };
            sample.Range = new double[] { 0, 1 };

            Assert.Equal(new double[] { 2, 3 }, postScript.Calculate(new double[] { 2.7 }));
            Assert.Equal(new double[] { 2, 3 }, postScript.Calculate(new double[] { 2 }));
            // Samples 0 and 255 span domain 0..1, so halfway interpolates to 127.5, and 127.5 /
            // 255 is 0.5.
            Assert.Equal(0.5, sample.Calculate(new double[] { 0.5 })[0], 3);

            byte[] separationRgb = new byte[3];
            byte[] cmykRgb = new byte[3];
            new PdfSeparationColorSpace().ConvertToRgb(new double[] { 0.5 }, 0, separationRgb, 0);
            new PdfCmykColorSpace().ConvertToRgb(new double[] { 0.5, 0.5, 0.5, 0.5 }, 0, cmykRgb, 0);
            Assert.Equal(cmykRgb, separationRgb);
        }

        [Fact]
        public void AnExponentialFunctionWithoutC1GoesFromC0ToOne()
        {
            // C1 defaults to [1.0], so with N 1 the output is the input.
            PdfFunction exponential = new PdfExponentialFunction(new double[] { 0 }, null, 1);
            exponential.Domain = new double[] { 0, 1 };

            // C0 + x^N (C1 - C0) gives 0 + 0.5 × (1 - 0) = 0.5.
            Assert.Equal(0.5, exponential.Calculate(new double[] { 0.5 })[0], 3);
        }
    }
}
