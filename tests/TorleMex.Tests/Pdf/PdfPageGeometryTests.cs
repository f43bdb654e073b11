using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Visual coordinates start at the top left of the visible page and follow its rotation;
    /// standard coordinates are the PDF user space of the page.
    /// </summary>
    public class PdfPageGeometryTests
    {
        [Fact]
        public void UnrotatedPageFlipsTheVerticalAxis()
        {
            PdfPage page = new PdfFixedDocument().Pages.Add();

            PdfPoint standard = page.ConvertVisualPointToStandardPoint(new PdfPoint(10, 20));

            Assert.Equal(10, standard.X, 6);
            Assert.Equal(792 - 20, standard.Y, 6);
        }

        [Theory]
        [InlineData(90)]
        [InlineData(180)]
        [InlineData(270)]
        public void RotatedPageMapsBackToTheSameVisualPoint(int rotation)
        {
            PdfPage page = new PdfFixedDocument().Pages.Add();
            page.Rotation = rotation;

            PdfPoint standard = page.ConvertVisualPointToStandardPoint(new PdfPoint(30, 50));
            PdfPoint visual = page.ConvertStandardPointToVisualPoint(standard);

            Assert.InRange(standard.X, 0, 612);
            Assert.InRange(standard.Y, 0, 792);
            Assert.Equal(30, visual.X, 6);
            Assert.Equal(50, visual.Y, 6);
        }
    }
}
