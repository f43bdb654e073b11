/*
 * Reads samples of a one-component gray image straight from its image stream by seeking to a
 * computed byte position before every read, so each call depends only on the coordinates and not
 * on the previous stream position. Rows hold Width bytes at 8 bits per component and are padded to
 * whole bytes at 1 bit. GetPixel sends the sample through the image's color space to RGB.
 * GetPixels copies gray values as they are and pairs each with an alpha byte.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    using System.Collections.Generic;
    using Mivoza.Pdf.Content;
    using Mivoza.Pdf.Rendering.Core.PixelProviders;

    /// <summary>
    /// Emits gray-plus-alpha pairs for 1-bit and 8-bit samples only; other bit depths write nothing
    /// to the buffer.
    /// </summary>
    internal class CalGrayPixelProvider : PixelProvider

    {
        private Dictionary<byte,int> valueCache;

        /// <summary>
        /// One-slot input for ConvertToRgb, reused on every GetPixel call instead of being
        /// allocated per pixel.
        /// </summary>
        private double[] components;



        internal CalGrayPixelProvider(PdfVisualImage visualImage)

            : base(visualImage)

        {
            this.valueCache = new Dictionary<byte, int>();
            components = new double[1];
        }



        internal override void GetPixel(int x, int y, byte[] buffer, int offset)

        {
            // Byte offset of the sample. For example, with Width 10 at 1 bit a row takes (10 + 7)
            // / 8 = 2 bytes, so pixel (9, 3) lies at byte 3 * 2 + 9 / 8 = 7.
            int imagePos = y * image.Width + x;
            if (image.BitsPerComponent == 1)
                imagePos = y * ((image.Width + 7) / 8) + x / 8;
            image.ImageStream.Position = imagePos;
            byte value = (byte)image.ImageStream.ReadByte();
            // Picks the bit for column x, most significant first, and spreads it to 0 or 255. For
            // example x = 9 selects bit 7 - 1 = 6.
            if (image.BitsPerComponent == 1)
                value = (byte)(((value >> (7 - x % 8)) & 1) * 255);
            // The sample is normalized to 0..1 for the color space, which writes RGB at offset;
            // alpha then goes at offset + 3.
            this.components[0] = value / (255.0);
            image.ColorSpace.ConvertToRgb(this.components, 0, buffer, offset);
            buffer[offset + 3] = 255;
        }



        internal override void GetPixels(int x, int y, int count, byte[] buffer, int offset)
        {
            byte[] data = null;
            switch (image.BitsPerComponent)
            {
                case 1:
                    {
                        // Enough bytes to cover the run starting at bit x % 8. For example x = 5
                        // and count = 10 give (5 + 10 + 7) / 8 = 2 bytes.
                        data = new byte[(x % 8 + count + 7) / 8];
                        int width = (image.Width + 7) / 8;
                        image.ImageStream.Position = y * width + x / 8;
                        int j = image.ImageStream.Read(data, 0, data.Length);

                        for (int i = 0; i < count; i++)
                        {
                            // Expands each bit, most significant first, to 0 or 255 gray.
                            buffer[offset] = (byte)(((data[(x % 8 + i) / 8] >> (7 - (x + i) % 8)) & 1) * 255);
                            // Always opaque, since this provider applies no key mask.
                            buffer[offset + 1] = 255;
                            offset += 2;
                        }
                    }
                    break;
                case 8:
                    {
                        data = new byte[count];
                        // At 8 bits the stored byte is used as the gray value directly, with no
                        // color space conversion, unlike GetPixel.
                        image.ImageStream.Position = y * image.Width + x;
                        int j = image.ImageStream.Read(data, 0, data.Length);

                        for (int i = 0; i < count; i++)
                        {
                            buffer[offset] = data[i];
                            buffer[offset + 1] = 255;
                            offset += 2;
                        }
                    }
                    break;
            }
        }
    }
}
