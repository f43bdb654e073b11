/*
 * Supplies pixels of an image whose samples take one byte per color component, read straight from
 * the image stream at row-major offsets. GetPixel scales each byte to 0..1, passes the values to
 * the image's color space for RGB conversion and sets the fourth output byte to 255. GetPixels
 * copies the raw component bytes of a run and appends a 255 byte after each pixel.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;
namespace Mivoza.Pdf.Render.Pcl
{
    class CalRgbPixelProvider : PixelProvider
    {
        #region Fields

        private Dictionary<byte, int> nameDictionary;
        /// <summary>
        /// Scratch buffer of numComps scaled values, reused by every GetPixel call instead of being
        /// allocated per pixel.
        /// </summary>
        private double[] values;
        private int numComps;

        #endregion

        #region Ctor

        internal CalRgbPixelProvider(PdfVisualImage image)
            : base(image)
        {
            this.nameDictionary = new Dictionary<byte, int>();
            this.numComps = image.ColorSpace.ColorComponentCount;
            this.values = new double[numComps];
        }

        #endregion

        #region Overrides

        internal override void GetPixel(int width, int height, byte[] color, int offset)
        {
            var pixel = new byte[numComps];
            // The offset assumes one byte per component and no row padding: width 10, column 3,
            // row 2 and three components give (2*10+3)*3 = 69.
            int pos = (height * image.Width + width) * numComps;
            image.ImageStream.Position = pos;
            image.ImageStream.Read(pixel, 0, pixel.Length);
            for (int i = 0; i < pixel.Length; i++)
                values[i] = System.Convert.ToDouble(pixel[i]) / 255.0;
            image.ColorSpace.ConvertToRgb(values, 0, color, offset);
            color[offset + 3] = 255;
        }

        internal override void GetPixels(int x, int y, int w, byte[] output, int offset)
        {
            byte[] pixels = new byte[w * numComps];
            int pos = (y * image.Width + x) * numComps;
            image.ImageStream.Position = pos;
            image.ImageStream.Read(pixels, 0, pixels.Length);
            int k = 0;
            for (int i = 0; i < w; i++)
            {
                k = 0;
                while (k < numComps)
                {
                    // Each output pixel takes numComps+1 bytes, so with three components pixel i
                    // starts at offset+4i and its last byte is 255.
                    output[offset + i * (numComps + 1) + k] = pixels[i * numComps + k];
                    k++;
                }
                output[offset + i * (numComps + 1) + k] = 255;
            }
        }

        #endregion
    }
}
