/*
 * Converts a whole rendering surface from one colour space to another, row by row, carrying each
 * pixel's alpha across unchanged. Convert picks a direct routine for each pair among gray, RGB and
 * CMYK. Every other pair, including same-space ones such as RGB to RGB, goes through ToGeneral.
 * ToGeneral draws into a four-byte RGB surface using the source colour space, then reuses
 * RgbToGray or RgbToCmyk when the destination needs it. The routines expect gray pixels of two
 * bytes, RGB of four and CMYK of five, with alpha as the last byte. ConvertColor and RgbToGrayByte
 * do the same work for one colour held as doubles or bytes.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class SurfaceColorConverter
    {
        /// <summary>
        /// Converts the width by height area starting at the source's top-left corner. The result
        /// is a new surface of that size, and the source pixels are only read.
        /// </summary>
        internal static PdfRenderingSurface Convert(PdfRenderingSurface source, int width, int height, PdfColorSpace destColorSpace)
        {
            PdfRenderingSurface destImage = null;

            if (source.ColorSpace.Type == PdfColorSpaceType.Gray)
            {
                if (destColorSpace.Type == PdfColorSpaceType.RGB)
                {
                    destImage = GrayToRgb(source, width, height);
                }
                else if (destColorSpace.Type == PdfColorSpaceType.CMYK)
                {
                    destImage = GrayToCmyk(source, width, height);
                }
                else
                {
                    destImage = ToGeneral(source, width, height, destColorSpace);
                }
            }
            else if (source.ColorSpace.Type == PdfColorSpaceType.RGB)
            {
                if (destColorSpace.Type == PdfColorSpaceType.Gray)
                {
                    destImage = RgbToGray(source, width, height);
                }
                else if (destColorSpace.Type == PdfColorSpaceType.CMYK)
                {
                    destImage = RgbToCmyk(source, width, height);
                }
                else
                {
                    destImage = ToGeneral(source, width, height, destColorSpace);
                }
            }
            else if (source.ColorSpace.Type == PdfColorSpaceType.CMYK)
            {
                if (destColorSpace.Type == PdfColorSpaceType.Gray)
                {
                    destImage = CmykToGray(source, width, height);
                }
                else if (destColorSpace.Type == PdfColorSpaceType.RGB)
                {
                    destImage = CmykToRgb(source, width, height);
                }
                else
                {
                    destImage = ToGeneral(source, width, height, destColorSpace);
                }
            }
            else
            {
                // Any source space other than gray, RGB or CMYK takes the general path whatever
                // the destination is.
                destImage = ToGeneral(source, width, height, destColorSpace);
            }

            return destImage;
        }

        /// <summary>
        /// The result is an RGB surface unless the destination is gray or CMYK, in which case it is
        /// converted a second time. Any other destination type gets the RGB surface back.
        /// </summary>
        private static PdfRenderingSurface ToGeneral(PdfRenderingSurface source, int width, int height, PdfColorSpace destColorSpace)
        {
            PdfArgbIntRenderingSurface argbImage = new PdfArgbIntRenderingSurface(width, height);
            PdfRenderingSurface destImage = argbImage;

            byte[] tmp = new byte[width * 4];

            double[] tmpValues = new double[source.ColorSpace.ColorComponentCount];
            // Each source pixel is its colour components followed by one alpha byte, so a
            // three-component space gives a span of 4 bytes.
            int span = source.ColorSpace.ColorComponentCount+1;
            byte[] tmpValues1 = new byte[span * width];

            // Runs once before the loop, ahead of every ConvertToRgb call on this colour space.
            source.ColorSpace.Init();

            for (int y = 0; y < height; y++)
            {
                // One GetSpan call fills the whole row, so each pixel's components start at span *
                // x.
                source.GetSpan(0, y, width, tmpValues1, 0);

                for (int x = 0; x < width; x++)
                {
                    FillTempValues(source.ColorSpace, tmpValues1, span * x, source.ColorSpace.ColorComponentCount, tmpValues, 0);

                    source.ColorSpace.ConvertToRgb(tmpValues, 0, tmp, 4* x);

                    // Alpha is the last byte of the source pixel and is copied unchanged into byte
                    // 3 of the RGB pixel.
                    tmp[4 * x + 3] = tmpValues1[span * x + span-1];
                }

                argbImage.SetSpan(0, y, width, tmp, 0);
            }

            if (destColorSpace.Type == PdfColorSpaceType.Gray)
            {
                destImage = RgbToGray(argbImage, width, height);
            }
            else if (destColorSpace.Type == PdfColorSpaceType.CMYK)
            {
                destImage = RgbToCmyk(argbImage, width, height);
            }

            return destImage;
        }

        /// <summary>
        /// Indexed values stay as raw bytes because they are palette indices, not fractions. Every
        /// other space is scaled to 0..1, so 128 becomes about 0.502. Lab throws before anything is
        /// written.
        /// </summary>
        private static void FillTempValues(PdfColorSpace destSpace, byte[] srcTmp, int srcTmpOffset, int count, double[] dstTmp, int dstTmpOffset)
        {
            if (destSpace.Type == PdfColorSpaceType.Lab)
            {
                throw new NotImplementedException();
            }

            if (destSpace.Type == PdfColorSpaceType.Indexed)
            {
                for (int i = 0; i < count; i++)
                {
                    dstTmp[dstTmpOffset + i] = srcTmp[srcTmpOffset + i];
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    dstTmp[dstTmpOffset + i] = srcTmp[srcTmpOffset + i] / 255.0;
                }
            }
        }

        internal static PdfRenderingSurface GrayToRgb(PdfRenderingSurface source, int width, int height)
        {
            PdfArgbIntRenderingSurface destImage = new PdfArgbIntRenderingSurface(width, height);

            byte[] row = new byte[width*2];

            byte[] tmp = new byte[width*4];

            for (int y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, row, 0);

                for (int x = 0; x < width; x++)
                {
                    // Gray pixels are read as a value byte and an alpha byte, and the value is
                    // copied into all three colour bytes.
                    byte b = row[2*x];

                    tmp[4*x] = tmp[4*x + 1] = tmp[4*x + 2] = b;
                    tmp[4 * x + 3] = row[2 * x + 1];
                }

                destImage.SetSpan(0, y, width, tmp, 0);
            }

            return destImage;
        }

        internal static PdfRenderingSurface GrayToCmyk(PdfRenderingSurface source, int width, int height)
        {
            NChannelRenderingSurface destImage = new NChannelRenderingSurface(width, height, 5);

            byte[] row = new byte[width * 2];

            byte[] tmp = new byte[width * 5];

            for (int y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, row, 0);

                for (int x = 0; x < width; x++)
                {
                    // Gray maps to black ink only: C, M and Y are zero and K is the inverted gray,
                    // so gray 200 gives K 55.
                    tmp[5*x] = tmp[5*x + 1] = tmp[5*x + 2] = 0;
                    tmp[5 * x + 3] = (byte)(255 - row[2 * x + 0]);
                    tmp[5 * x + 4] = row[2 * x + 1];
                }

                destImage.SetSpan(0, y, width, tmp, 0);
            }

            return destImage;
        }

        internal static PdfRenderingSurface RgbToCmyk(PdfRenderingSurface source, int width, int height)
        {
            NChannelRenderingSurface destImage = new NChannelRenderingSurface(width, height, 5);

            byte[] row = new byte[width * 4];

            byte[] tmp = new byte[width * 5];

            for (int y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, row, 0);

                for (int x = 0; x < width; x++)
                {
                    // Inverting gives C, M and Y, and their shared part becomes K and is removed
                    // from each. For 255, 128, 0 the inverse is 0, 127, 255 and K is 0. For 100,
                    // 100, 100 all three are 155, so K is 155 and C, M and Y are 0.
                    int r = 255 - row[4 * x];
                    int g = 255 - row[4 * x + 1];
                    int b = 255 - row[4 * x + 2];

                    int k = Math.Min(r, Math.Min(g, b));

                    tmp[5 * x + 0] = (byte)(r - k);
                    tmp[5 * x + 1] = (byte)(g - k);
                    tmp[5 * x + 2] = (byte)(b - k);
                    tmp[5 * x + 3] = (byte) k;
                    tmp[5 * x + 4] = row[4 * x + 3];
                }

                destImage.SetSpan(0, y, width, tmp, 0);
            }

            return destImage;
        }

        internal static PdfRenderingSurface RgbToGray(PdfRenderingSurface source, int width, int height)
        {
            PdfGrayscaleByteRenderingSurface destImage = new PdfGrayscaleByteRenderingSurface(width, height);

            byte[] row = new byte[width * 4];

            byte[] tmp = new byte[width * 2];

            for (int y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, row, 0);

                for (int x = 0; x < width; x++)
                {
                    tmp[2 * x] = RgbToGrayByte(row, 4 * x);
                    // Alpha at byte 3 of the RGB pixel becomes the second byte of the gray pixel.
                    tmp[2 * x + 1] = row[4*x+3];
                }

                destImage.SetSpan(0, y, width, tmp, 0);
            }

            return destImage;
        }

        internal static PdfRenderingSurface CmykToGray(PdfRenderingSurface source, int width, int height)
        {
            PdfGrayscaleByteRenderingSurface destImage = new PdfGrayscaleByteRenderingSurface(width, height);

            byte[] row = new byte[width * 5];

            byte[] tmp = new byte[width * 2];

            for (int y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, row, 0);

                for (int x = 0; x < width; x++)
                {
                    // C, M and Y are weighted like red, green and blue in RgbToGrayByte, and K is
                    // then added. The sum is capped at 255 before the inversion, so heavy ink
                    // gives black instead of wrapping.
                    int r = BlendMath.Multiply(row[5*x], 77);
                    int g = BlendMath.Multiply(row[5 * x + 1], 150);
                    int b = BlendMath.Multiply(row[5 * x + 2], 28);

                    tmp[2 * x] = (byte)(255 - Math.Min(r + g + b + row[5 * x + 3], 255));
                    tmp[2 * x + 1] = row[5*x+4];
                }

                destImage.SetSpan(0, y, width, tmp, 0);
            }

            return destImage;
        }

        internal static PdfRenderingSurface CmykToRgb(PdfRenderingSurface source, int width, int height)
        {
            PdfArgbIntRenderingSurface destImage = new PdfArgbIntRenderingSurface(width, height);

            byte[] row = new byte[width * 5];

            // The doubles hold the whole row, alpha bytes included, so each pixel's CMYK starts at
            // 5 * x. Alpha itself is taken from the byte row instead.
            double[] tmpValues = new double[width * 5];
            byte[] tmp = new byte[width * 4];

            // These are declared outside the loops because ConvertCmykToRgb returns its results by
            // ref.
            double r = 0.0;
            double g = 0.0;
            double b = 0.0;

            for (int y = 0; y < height; y++)
            {
                source.GetSpan(0, y, width, row, 0);

                for (int i = 0; i < tmpValues.Length; i++)
                {
                    tmpValues[i] = row[i] / 255.0;
                }

                for (int x = 0; x < width; x++)
                {
                    PdfColorUtility.ConvertCmykToRgb(tmpValues, 5 * x, ref r, ref g, ref b);

                    // Adding 0.5 before the cast rounds to the nearest value, so 0.5 becomes 128
                    // rather than 127.
                    tmp[4 * x + 0] = (byte)(r * 255d + 0.5);
                    tmp[4 * x + 1] = (byte)(g * 255d + 0.5);
                    tmp[4 * x + 2] = (byte)(b * 255d + 0.5);
                    tmp[4 * x + 3] = row[5 * x + 4];
                }

                destImage.SetSpan(0, y, width, tmp, 0);
            }

            return destImage;
        }

        /// <summary>
        /// Converts one colour held as doubles in 0..1. Only RGB and gray destinations are handled,
        /// and any other destination throws. Non-RGB sources pass through ConvertToRgb into bytes,
        /// so the result is quantised to steps of 1/255.
        /// </summary>
        internal static void ConvertColor(PdfColorSpace srcSpace, double[] src, int srcOffset, PdfColorSpace destSpace, double[] dest, int destOffset)
        {
            if (destSpace.Type == PdfColorSpaceType.RGB)
            {
                if (srcSpace.Type == PdfColorSpaceType.RGB)
                {
                    // RGB to RGB copies the three values with no rounding.
                    Array.Copy(src, srcOffset, dest, destOffset, 3);
                    return;
                }

                byte[] tmp = new byte[3];
                srcSpace.ConvertToRgb(src, srcOffset, tmp, 0);

                dest[destOffset + 0] = tmp[0] / 255.0;
                dest[destOffset + 1] = tmp[1] / 255.0;
                dest[destOffset + 2] = tmp[2] / 255.0;
            }
            else if (destSpace.Type == PdfColorSpaceType.Gray)
            {
                byte[] tmp = new byte[3];
                srcSpace.ConvertToRgb(src, srcOffset, tmp, 0);

                // Gray output always goes through RGB first, even when the source is already gray.
                byte b = RgbToGrayByte(tmp, 0);

                dest[destOffset + 0] = b / 255.0;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        internal static byte RgbToGrayByte(byte[] tmp, int offset)
        {
            // The weights 77, 150 and 28 sum to 255, and adding 1 to each channel lets the shift
            // by 8 reach both ends exactly. White gives 256 * 255 >> 8 = 255, and black gives 255
            // >> 8 = 0. Pure red gives 19890 >> 8 = 77.
            byte b = (byte)((((tmp[offset + 0] + 1) * 77) + ((tmp[offset + 1] + 1) * 150) + ((tmp[offset + 2] + 1) * 28) >> 8));
            return b;
        }
    }
}
