/*
 * Reads gray or indexed samples of 1, 2, 4, 8 or 16 bits from the image stream, where each row
 * starts on a byte boundary, and expands them to one byte per pixel. In mask mode each pixel
 * yields a single byte. Otherwise it yields two bytes: the value followed by 255. Gray values are
 * scaled so the top sample value becomes 255, while indexed samples of 1, 2 and 4 bits keep their
 * raw palette index. GetPixel is a one-pixel call to GetPixels, so both share one layout, and the
 * pos field is overwritten on every read.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.Pcl
{
    class GrayPixelProvider : PixelProvider
    {
        /// <summary>
        /// Bytes per row, rounded up to whole bytes. Width 10 gives 2 at 1 bit, 3 at 2 bits, 5 at 4
        /// bits, 10 at 8 bits and 20 at 16 bits. Any other depth leaves it at 0.
        /// </summary>
        private int stride32;
        private int pos;

        internal GrayPixelProvider(PdfVisualImage image, bool isMask)
            : base(image)
        {
            var bpc = image.BitsPerComponent;
            switch (bpc)
            {
                case 1:
                    this.stride32 = (image.Width + 7) / 8;
                    break;
                case 2:
                    this.stride32 = (image.Width + 3) / 4;
                    break;
                case 4:
                    this.stride32 = (image.Width + 1) / 2;
                    break;
                case 8:
                    this.stride32 = image.Width;
                    break;
                case 16:
                    this.stride32 = image.Width * 2;
                    break;

            }
            // The base constructor clears isMask, so it is set here. GetPixelProvider sets it
            // again after construction.
            this.isMask = isMask;
        }

        internal override void GetPixel(int width, int height, byte[] color, int offset)
        {
            // width and height act as column and row. The output takes one or two bytes, as in
            // GetPixels.
            this.GetPixels(width, height, 1, color, offset);
        }

        internal override void GetPixels(int x, int y, int w, byte[] output, int offset)
        {
            // An Indexed sample is a palette index, so it is kept as read, not scaled to 0..255.
            bool indexed = image.ColorSpace != null && image.ColorSpace.Type == PdfColorSpaceType.Indexed;
            if (image.BitsPerComponent == 1)
            {
                // Reads one byte more than w alone needs, because a run that starts mid-byte
                // spills into an extra byte. For example, x 5 and w 6 read 2 bytes, starting at
                // byte 0.
                int lngth = (w + 7) / 8 + 1;
                byte[] pixels = new byte[lngth];
                this.pos = y * this.stride32 + x / 8;
                image.ImageStream.Position = this.pos;
                int count = image.ImageStream.Read(pixels, 0, lngth);
                if (isMask)
                {
                    int x1 = 0;
                    for (int i = 0; i < w; i++)
                    {
                        // Bits are taken most significant first. x walks the columns, and x1 moves
                        // to the next buffer byte whenever x crosses a multiple of 8. With x 5
                        // this reads bits 5, 6 and 7 of the first byte, then bit 0 of the next.
                        output[offset + i] = (byte)(((pixels[x1] >> (7 - (x % 8))) & (byte)0x01) * 255);
                        x++;
                        if (x % 8 == 0 && x != 0) x1++;
                    }
                }
                else
                {
                    int x1 = 0;
                    for (int i = 0; i < w; i++)
                    {
                        // Indexed samples stay 0 or 1, while gray ones become 0 or 255.
                        output[offset + 2 * i] = (byte)(((pixels[x1] >> (7 - (x % 8))) & (byte)0x01) * (indexed ? 1 : 255));
                        output[offset + 2 * i + 1] = 255;
                        x++;
                        if (x % 8 == 0 && x != 0) x1++;
                    }
                }
                return;
            }
            else if (image.BitsPerComponent == 2)
            {
                // Counts bytes from the byte that holds column x, so the leading x%4 pixels of
                // that byte are included: x 6 and w 3 give (2+3+3)/4 = 2 bytes.
                int lngth = (x % 4 + w + 3) / 4;
                byte[] pixels = new byte[lngth];
                this.pos = y * this.stride32 + x / 4;
                image.ImageStream.Position = this.pos;
                int count = image.ImageStream.Read(pixels, 0, lngth);
                if (isMask)
                {
                    for (int i = 0; i < w; i++)
                    {
                        // Pixel i sits in buffer byte (x%4+i)/4 at shift 2*(3-(x+i)%4), highest
                        // bits first. Multiplying by 85 maps 0..3 onto 0..255. For x 6 the shifts
                        // run 2 and 0, then 6 in the next byte.
                        output[offset + i] = (byte)((pixels[(x % 4 + i) / 4] >> (2 * (3 - ((x + i) % 4))) & (byte)0x03) * 85);
                    }
                }
                else
                {
                    for (int i = 0; i < w; i++)
                    {
                        output[offset + 2 * i] = (byte)((pixels[(x % 4 + i) / 4] >> (2 * (3 - ((x + i) % 4))) & (byte)0x03) * (indexed ? 1 : 85));
                        output[offset + 2 * i + 1] = 255;
                    }
                }
            }
            else if (image.BitsPerComponent == 4)
            {
                // Same scheme with two pixels per byte: an even column is the high nibble and an
                // odd column the low one.
                int lngth = (x % 2 + w + 1) / 2;
                byte[] pixels = new byte[lngth];
                this.pos = y * this.stride32 + x / 2;
                image.ImageStream.Position = this.pos;
                int count = image.ImageStream.Read(pixels, 0, lngth);
                if (isMask)
                {
                    for (int i = 0; i < w; i++)
                    {
                        output[offset + i] = (byte)(((pixels[(x % 2 + i) / 2] >> (4 * (1 - ((x + i) % 2)))) & (byte)0x0f));
                        // Adding the value shifted left by 4 multiplies it by 17, so 0x0A becomes
                        // 0xAA and 15 becomes 255.
                        output[offset + i] = (byte)(output[offset + i] + (output[offset + i] << 4));
                    }
                }
                else
                {
                    for (int i = 0; i < w; i++)
                    {
                        output[offset + 2 * i] = (byte)(((pixels[(x % 2 + i) / 2] >> (4 * (1 - ((x + i) % 2)))) & (byte)0x0f));
                        if (!indexed) output[offset + 2 * i] = (byte)(output[offset + 2 * i] + (output[offset + 2 * i] << 4));
                        output[offset + 2 * i + 1] = 255;
                    }
                }
            }
            else if (image.BitsPerComponent == 8)
            {
                int lngth = w;
                byte[] pixels = new byte[lngth];
                // Eight-bit samples are copied unchanged, whether gray or indexed.
                this.pos = y * this.stride32 + x;
                image.ImageStream.Position = this.pos;
                int count = image.ImageStream.Read(pixels, 0, lngth);
                if (isMask)
                {
                    for (int i = 0; i < w; i++)
                    {
                        output[offset + i] = pixels[i];
                    }
                }
                else
                {
                    for (int i = 0; i < w; i++)
                    {
                        output[offset + 2 * i] = pixels[i];
                        output[offset + 2 * i + 1] = 255;
                    }
                }
            }
            else if (image.BitsPerComponent == 16)
            {
                // Samples are two bytes, high byte first. Dividing the 16-bit value by 256 keeps
                // only the high byte, so 0x12 0x34 yields 0x12.
                int lngth = 2 * w;
                byte[] pixels = new byte[lngth];
                this.pos = y * this.stride32 + x * 2;
                image.ImageStream.Position = this.pos;
                int count = image.ImageStream.Read(pixels, 0, lngth);
                if (isMask)
                {
                    for (int i = 0; i < w; i++)
                    {
                        output[offset + i] = (byte)((pixels[2 * i] * 256 + pixels[2 * i + 1]) / 256);
                    }
                }
                else
                {
                    for (int i = 0; i < w; i++)
                    {
                        output[offset + 2 * i] = (byte)((pixels[2 * i] * 256 + pixels[2 * i + 1]) / 256);
                        output[offset + 2 * i + 1] = 255;
                    }
                }
            }
        }
    }
}
