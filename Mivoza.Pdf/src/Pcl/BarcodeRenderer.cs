/*
 * Draws barcode parts (thin lines, filled bars and captions) onto the PdfGraphics held in the
 * Graphics property, which has to be set before any drawing method is called. Each call builds its
 * own pen or brush from the given colour, so no drawing state is kept between calls. Captions go
 * through the eleven-argument DrawText, which places an optional background strip at the top or
 * bottom of the box and anchors the text inside it.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class BarcodeRenderer
    {
        private PdfGraphics graphics;

        internal BarcodeRenderer()
        {
        }

        /// <summary>
        /// The graphics target shared by all drawing methods; it is not checked for null.
        /// </summary>
        internal PdfGraphics Graphics
        {
            get { return graphics; }
            set { graphics = value; }
        }

        internal void DrawLine(double x1, double y1, double x2,
                                                   double y2, PdfColor color)
        {
            // Lines are always drawn 0.3 units wide.
            PdfPen pen = new PdfPen(color, 0.3f);
            graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        internal void DrawBar(double x, double y,
                                                     double width, double height,
                                                     PdfColor color)
        {
            // Zero-width bars are skipped so that no empty rectangle is drawn.
            if (width == 0)
            {
                return;
            }
            PdfBrush brush = new PdfBrush(color);
            graphics.DrawRectangle(null, brush, x, y, width, height, 0);
        }

        internal void DrawText(string text, PdfFont font,
                                                          double x, double y,
                                                          double width, double height,
                                                          double backgroundWidth,
                                                          PdfStringVerticalAlign verticalAlign,
                                                          PdfColor textColor, PdfColor backgroundColor)
        {
            // Overload that centres the text horizontally.
            DrawText(text, font, x, y, width, height, backgroundWidth,
                                     PdfStringHorizontalAlign.Center,
                                     verticalAlign, textColor, backgroundColor);
        }

        internal void DrawText(string text, PdfFont font,
                                                       double x, double y,
                                                       double width, double height, double backgroundWidth,
                                                       PdfStringHorizontalAlign horizontalAlign,
                                                       PdfStringVerticalAlign verticalAlign,
                                                       PdfColor textColor, PdfColor backgroundColor)
        {
            PdfBrush brush1 = new PdfBrush(textColor);
            PdfBrush brush2 = null;
            if (backgroundColor != null)
            {
                brush2 = new PdfBrush(backgroundColor);
            }

            // Font size is used as the height of the background strip and to place text at the
            // bottom.
            double n0 = font.Size;

            PdfStringAppearanceOptions aoptions = new PdfStringAppearanceOptions(font, null, brush1);
            PdfStringLayoutOptions loptions = new PdfStringLayoutOptions();
            loptions.HorizontalAlign = horizontalAlign;
            loptions.VerticalAlign = verticalAlign;

            // The anchor X follows the alignment: with x = 10 and width = 40, centred text is
            // anchored at 30, right-aligned text at 50 and any other alignment at 10.
            switch (horizontalAlign)
            {
                case PdfStringHorizontalAlign.Center:
                    loptions.X = x + width / 2;
                    break;
                case PdfStringHorizontalAlign.Right:
                    loptions.X = x + width;
                    break;
                default:
                    loptions.X = x;
                    break;
            }

            // Only Top and Bottom draw a strip and set Y; any other vertical alignment draws no
            // strip and leaves the layout options' Y as constructed.
            if (verticalAlign == PdfStringVerticalAlign.Top)
            {
                // The background strip is centred on the box whatever the text alignment; a null
                // background brush is passed through as is.
                graphics.DrawRectangle(null, brush2, x + width / 2 - backgroundWidth / 2, y, backgroundWidth,
                                                             n0, 0);
                // Top text is anchored at the box's top edge, the same y as the strip.
                loptions.Y = y;
            }
            // For example, with y = 0, height = 50 and a 10-point font, the strip covers 40 to 50
            // and the text is anchored at 49.
            if (verticalAlign == PdfStringVerticalAlign.Bottom)
            {
                graphics.DrawRectangle(null, brush2, x + width / 2 - backgroundWidth / 2, y + height - n0, backgroundWidth,
                                                             n0, 0);
                // Bottom text is raised by a tenth of the font size above the lower edge.
                loptions.Y = y + height - n0 * 0.1;
            }

            // The text is drawn after the strip so that it sits on top of the background.
            graphics.DrawString(text, aoptions, loptions);
        }
    }
}
