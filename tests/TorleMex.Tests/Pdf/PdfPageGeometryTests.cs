using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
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

        [Fact]
        public void PageWithoutContentsAndTurnedPastAFullTurnIsImported()
        {
            PdfFixedDocument source = new PdfFixedDocument();
            source.Pages.Add().Rotation = 180;
            // Edits of the same length: the page loses its contents and is turned 540 degrees,
            // that is 180.
            string pdf = Encoding.Latin1.GetString(PdfTools.Save(source)).Replace("/Contents [", "/Contentz [").Replace("/Rotate 180", "/Rotate 540");

            PdfPageContent content = new PdfFile(new MemoryStream(Encoding.Latin1.GetBytes(pdf))).ExtractPageContent(0);

            Assert.Equal(612, content.Width, 6);
            Assert.Equal(792, content.Height, 6);
        }
    }
}
