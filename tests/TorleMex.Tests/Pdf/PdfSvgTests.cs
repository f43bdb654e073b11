/*
 * Checks that SVG markup becomes PDF graphics. Each test reads an SVG string into a drawing, draws
 * it as a form XObject at 200 by 100 points on a new page, saves it and reads the file back with
 * poppler. Text is checked with pdftotext. Colours are checked by rendering at 72 dpi with Render
 * and reading single pixels with Pixel, so a pixel coordinate is a point from the page's top left.
 */
using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Svg;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// SVG drawings are converted to PDF graphics.
    /// </summary>
    public class PdfSvgTests
    {
        /// <summary>
        /// The drawing holds a red square on the left and a blue square placed by a group
        /// translation, with its fill given in a style. Over these sit a white stroked arc with no
        /// fill and a line of text.
        /// </summary>
        private const string Svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\" viewBox=\"0 0 200 100\">"
            + "<rect x=\"0\" y=\"0\" width=\"100\" height=\"100\" fill=\"#ff0000\"/>"
            + "<g transform=\"translate(100,0)\"><rect width=\"100\" height=\"100\" style=\"fill:rgb(0,0,255)\"/></g>"
            + "<path d=\"M 150 50 a 20 20 0 1 1 0.01 0 z\" fill=\"none\" stroke=\"white\" stroke-width=\"4\"/>"
            + "<text x=\"10\" y=\"90\" font-size=\"12\" fill=\"black\">Map 7</text></svg>";

        [Fact]
        public void SvgShapesColoursTransformsAndTextAreDrawn()
        {
            // Drawn at the view box's own size, one user unit becomes one point and so one
            // rendered pixel.
            PdfSvgDrawing drawing = new PdfSvgDrawing(new MemoryStream(Encoding.UTF8.GetBytes(Svg)));
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawFormXObject(drawing, 0, 0, 200, 100);
            string file = PdfTools.WriteFile(PdfTools.Save(document));

            Assert.Contains("Map 7", PdfTools.Poppler("pdftotext", file, "-"));
            byte[] ppm = Render(file);
            // Left half red, right half blue; the arc from (150, 50) is a white ring around
            // (150, 30) with radius 20, so its top is at (150, 10) and its inside stays blue.
            Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(ppm, 50, 20));
            // (180, 90) lies in the blue square, clear of the ring and of the text at x = 10.
            Assert.Equal(new byte[] { 0, 0, 255 }, Pixel(ppm, 180, 90));
            Assert.Equal(new byte[] { 255, 255, 255 }, Pixel(ppm, 150, 10));
            // (170, 30) is the ring's right edge, 20 right of its centre, and the stroke width 4
            // covers it.
            Assert.Equal(new byte[] { 255, 255, 255 }, Pixel(ppm, 170, 30));
            Assert.Equal(new byte[] { 0, 0, 255 }, Pixel(ppm, 150, 30));
        }

        [Fact]
        public void ViewBoxWithAnOriginAndCommaSpacesAndSpaceSeparatedPointsAreDrawn()
        {
            // The view box starts at x = 50: the red square fills the left half, the blue one the
            // right half, and the polygon covers the top of the blue one.
            string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\" viewBox=\"50, 0, 200, 100\">"
                + "<rect x=\"50\" y=\"0\" width=\"100\" height=\"100\" fill=\"#ff0000\"/>"
                + "<rect x=\"150\" y=\"0\" width=\"100\" height=\"100\" fill=\"#0000ff\"/>"
                + "<polygon points=\"150 0 250 0 250 50 150 50\" fill=\"#00ff00\"/></svg>";
            PdfSvgDrawing drawing = new PdfSvgDrawing(new MemoryStream(Encoding.UTF8.GetBytes(svg)));
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawFormXObject(drawing, 0, 0, 200, 100);

            byte[] ppm = Render(PdfTools.WriteFile(PdfTools.Save(document)));
            // User x 50 maps to pixel 0, so the red square covers pixels 0 to 100.
            Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(ppm, 50, 20));
            // The polygon covers pixels 100 to 200 across and 0 to 50 down.
            Assert.Equal(new byte[] { 0, 255, 0 }, Pixel(ppm, 150, 20));
            Assert.Equal(new byte[] { 0, 0, 255 }, Pixel(ppm, 150, 80));
        }

        [Fact]
        public void NestedSvgWithoutWidthAndHeightFillsTheOuterOne()
        {
            // The nested view box is 2 by 1, so it is scaled by 100 to fill the outer 200 by 100.
            string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\" viewBox=\"0 0 200 100\">"
                + "<svg viewBox=\"0 0 2 1\"><rect width=\"1\" height=\"1\" fill=\"#ff0000\"/>"
                + "<rect x=\"1\" width=\"1\" height=\"1\" fill=\"#0000ff\"/></svg></svg>";
            PdfSvgDrawing drawing = new PdfSvgDrawing(new MemoryStream(Encoding.UTF8.GetBytes(svg)));
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawFormXObject(drawing, 0, 0, 200, 100);

            byte[] ppm = Render(PdfTools.WriteFile(PdfTools.Save(document)));
            // (50, 50) is inside the first scaled unit square and (150, 50) inside the second.
            Assert.Equal(new byte[] { 255, 0, 0 }, Pixel(ppm, 50, 50));
            Assert.Equal(new byte[] { 0, 0, 255 }, Pixel(ppm, 150, 50));
        }

        private static byte[] Render(string file)
        {
            // With -singlefile, pdftoppm writes the page to the prefix plus .ppm.
            string prefix = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file) + "-ppm");
            PdfTools.Poppler("pdftoppm", "-r", "72", "-singlefile", file, prefix);
            return File.ReadAllBytes(prefix + ".ppm");
        }

        /// <summary>
        /// RGB of a pixel of a binary PPM (P6) image.
        /// </summary>
        private static byte[] Pixel(byte[] ppm, int x, int y)
        {
            // A P6 header is four whitespace-separated fields: magic, width, height and maximum
            // value; field index 1 is the width.
            int fields = 0;
            int at = 0;
            int width = 0;
            StringBuilder token = new StringBuilder();
            while (fields < 4)
            {
                char c = (char)ppm[at++];
                if (char.IsWhiteSpace(c))
                {
                    if (token.Length > 0)
                    {
                        if (fields == 1)
                        {
                            width = int.Parse(token.ToString());
                        }
                        fields++;
                        token.Clear();
                    }
                }
                else
                {
                    token.Append(c);
                }
            }
            // The loop stops just past the whitespace that ends the last field, where the samples
            // begin, three bytes a pixel, row by row. For (50, 20) at width 200 that is 3 * 4050
            // bytes in.
            int offset = at + 3 * (y * width + x);
            return new byte[] { ppm[offset], ppm[offset + 1], ppm[offset + 2] };
        }
    }
}
