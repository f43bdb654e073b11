using System.Text;
using Mivoza.Pdf.Core.Cos;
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
            PdfCosStream program = new PdfCosStream();
            program["/FunctionType"] = new PdfCosNumber(4);
            program.Stream = Encoding.ASCII.GetBytes("{ dup cvi exch 0.5 add round }");
            PdfFunction postScript = PdfFunction.CreateFromCosFunction(program);
            postScript.Domain = new double[] { 0, 10 };
            postScript.Range = new double[] { 0, 10, 0, 10 };
            PdfSampleFunction sample = new PdfSampleFunction(new[] { 2 }, 8, PdfFunctionInterpolationMode.Linear, null, null, new byte[] { 0, 255 });
            sample.Domain = new double[] { 0, 1 };
            sample.Range = new double[] { 0, 1 };

            Assert.Equal(new double[] { 2, 3 }, postScript.Calculate(new double[] { 2.7 }));
            Assert.Equal(new double[] { 2, 3 }, postScript.Calculate(new double[] { 2 }));
            Assert.Equal(0.5, sample.Calculate(new double[] { 0.5 })[0], 3);
        }
    }
}
