/*
 * Supplies pixels of a CMYK image stream that holds four bytes per pixel. The four component bytes
 * are copied unchanged and followed by a 255 byte, so each output pixel fills five bytes.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.Pcl
{
    class CmykPixelProvider : PixelProvider
    {
        internal CmykPixelProvider(PdfVisualImage image)
            : base(image)
        {
        }

        internal override void GetPixel(int width, int height, byte[] color, int offset)
        {
            // Width 10, column 3 and row 2 give (2*10+3)*4 = 92.
            int pos = (height * image.Width + width) * 4;
            image.ImageStream.Position =  pos;
            this.image.ImageStream.Read(color,offset, 4);
            color[offset + 4] = 255;
        }

        internal override void GetPixels(int x, int y, int w, byte[] output, int offset)
        {
            int pos = 0;
            int divider = 0;
            while (w-- > 0)
            {
                // The stream is repositioned for every pixel. x advances by one per pixel and
                // divider counts the pixels written, so pixel n lands at offset+5n.
                pos = (y * image.Width + x) * 4;
                image.ImageStream.Position = pos;
                image.ImageStream.Read(output, offset + 5 * divider, 4);
                output[offset + 5 * divider + 4] = 255;
                divider++;
                x++;
            }
        }
    }
}
