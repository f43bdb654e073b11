/*
 * Converts RGB image samples of 16, 8 or 4 bits per component, read from the image stream at a
 * pixel's position, into four bytes per pixel: red, green, blue, and an alpha that is zero when
 * the pixel falls inside the chroma key ranges. GetPixel reads a single pixel through GetPixels.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    using Mivoza.Pdf.Content;
    using Mivoza.Pdf.Rendering.Core.PixelProviders;

    internal class RgbPixelProvider : PixelProvider

    {


        internal RgbPixelProvider(PdfVisualImage visualImage)

            : base(visualImage)

        {
        }



        internal override void GetPixel(int x, int y, byte[] buffer, int offset)

        {
            GetPixels(x, y, 1, buffer, offset);
        }



        internal override void GetPixels(int x, int y, int count, byte[] buffer, int offset)

        {
            byte[] rgbvalue = new byte[3 * count];



            if (image.BitsPerComponent == 16)

            {
                byte[] rgbValue = new byte[2 * 3 * count];
                int imagepos = (y * image.Width + x) * 6; //pixel size in bytes 3 * 2
                image.ImageStream.Position = imagepos;
                int readCount = image.ImageStream.Read(rgbValue, 0, 2 * 3 * count);
                for (int i = 0; i < rgbvalue.Length; i++)
                {
                    // Keeps the high byte of each big-endian sample: bytes 0x12 and 0x34 give 4660
                    // / 256 = 18.
                    rgbvalue[i] = (byte)((rgbValue[2 * i] * 256 + rgbValue[2 * i + 1]) / 256);
                }
            }
            else if (image.BitsPerComponent == 8)
            {
                // At 8 bits the offset is the pixel index times three.
                int imagepos = (y * image.Width + x) * 3; //pixel size in bytes 3 * 1
                image.ImageStream.Position = imagepos;
                int readCount = image.ImageStream.Read(rgbvalue, 0, 3 * count);
            }
            else if (image.BitsPerComponent == 4)
            {
                int imageRowWidthInBytes = (image.Width * 3 * image.BitsPerComponent + 7) / 8;
                // Each pixel spans three nibbles, so an odd x starts halfway through a byte: x = 1
                // gives byte 1, whose high nibble ends pixel 0.
                int imagepos = x * 3 / 2; //pixel size in bytes 3 * 0.5

                image.ImageStream.Position = y * imageRowWidthInBytes + imagepos;

                bool pickLowNibble = true;
                int nneibleOffset = 4;
                int oneByte = 0;


                int j = 0;

                // Starting at -1 consumes that leftover high nibble without storing it.
                if (x % 2 == 1)
                {
                    j = -1;
                }

                while (j < rgbvalue.Length)
                {
                    // On a fresh byte the high nibble (shift 4) is taken first, and the next pass
                    // takes the low nibble (shift 0) of the same byte.
                    if (pickLowNibble)
                    {
                        oneByte = image.ImageStream.ReadByte();
                        nneibleOffset = 4;
                    }

                    if (j >= 0)
                    {
                        // Stretches 0 to 15 onto 0 to 255: 15 gives 255, 8 gives 136.
                        rgbvalue[j] = (byte)((255 * ((oneByte >> nneibleOffset) & 15)) / 15);
                    }

                    pickLowNibble = !pickLowNibble;
                    nneibleOffset = 0;
                    j++;
                }
            }

            byte alpha = 255;
            int[] chromaKeyMask = image.ChromaKeyMask;



            for (int i = 0; i < count; i++)

            {
                alpha = 255;
                // Bounds are min and max for red, green and blue in turn, tested on the 8-bit
                // values, and all three channels must match.
                if (chromaKeyMask != null && chromaKeyMask.Length >= 6 && rgbvalue[3 * i] >= chromaKeyMask[0] && rgbvalue[3 * i] <= chromaKeyMask[1] && rgbvalue[3 * i + 1] >= chromaKeyMask[2] && rgbvalue[3 * i + 1] <= chromaKeyMask[3] && rgbvalue[3 * i + 2] >= chromaKeyMask[4] && rgbvalue[3 * i + 2] <= chromaKeyMask[5])
                {
                    alpha = 0;
                }



                // The buffer needs offset + 4 * count bytes.
                buffer[offset + 4 * i] = rgbvalue[3 * i];

                buffer[offset + 4 * i + 1] = rgbvalue[3 * i + 1];

                buffer[offset + 4 * i + 2] = rgbvalue[3 * i + 2];

                buffer[offset + 4 * i + 3] = alpha;
            }
        }
    }
}
