/*
 * Keeps a packed two-level raster in which each row is rounded up to whole bytes, together with a
 * binarization filter. Initialize resets the filter to Floyd-Steinberg dithering every time it
 * runs. Clear fills every byte with one value, WriteBitmap writes the whole array, and
 * OpenImageStream wraps the surface in a BlackWhiteStream. CreateCompatibleSurface returns an
 * NChannelRenderingSurface for the requested rectangle rather than another packed surface.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Imaging;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfBlackWhiteByteRenderingSurface : PdfRenderingSurface, IByteBitmapSurface
    {
        public PdfBlackWhiteByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        public PdfBlackWhiteByteRenderingSurface()
        {
            Initialize(0, 0, 0, 0);
        }


        internal PdfBlackWhiteByteRenderingSurface(int x, int y, int width, int height)
            : base()
        {
            Initialize(x, y, width, height);
        }

        private byte[] buffer;

        public byte[] Bitmap
        {
            get
            {
                return buffer;
            }
        }

        /// <summary>
        /// Set by Initialize and guarded by the setter, so it holds a filter after construction.
        /// </summary>
        private PdfBinarizationFilter binarizationFilter;
        public PdfBinarizationFilter BinarizationFilter
        {
            get
            {
                return binarizationFilter;
            }
            set
            {
                if (value == null)
                {
                    // Passing null throws ArgumentNullException and leaves the current filter in
                    // place.
                    throw new ArgumentNullException("BinarizationFilter");
                }

                binarizationFilter = value;
            }
        }

        internal override void Initialize(int x, int y, int width, int height)
        {
            hasAlphaChannel = false;
            // Calling Initialize again replaces any filter a caller assigned earlier.
            binarizationFilter = new PdfFloydSteinbergDitheringFilter();

            this.width = width;
            this.height = height;
            // Each row takes (width + 7) / 8 bytes, that is, eight pixels per byte rounded up. For
            // example, width 10 and height 3 gives 2 bytes per row, 6 bytes in all, while width 0
            // gives an empty array.
            buffer = new byte[((this.width + 7) / 8) * this.height];
            channelCount = 1;

            colorSpace = new PdfGrayColorSpace();
            type = PdfRenderingSurfaceType.BlackWhiteByte;

            Bounds = new Core.BoundingBox(x, y, x + this.width, y + this.height);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            return new NChannelRenderingSurface(x, y, width, height, 2);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(int color)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                // The cast keeps only the low 8 bits, and every byte covers up to eight pixels.
                // Clear(0x1FF), for instance, stores 0xFF in each byte.
                buffer[i] = (byte)color;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            return 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
        }

        internal override void WriteBitmap(System.IO.Stream stream)
        {
            // Writes the full array, including any unused bits at the end of each row.
            stream.Write(buffer, 0, buffer.Length);
        }

        internal override RgbaSurfaceStream OpenRgbaStream()
        {
            return null;
        }

        internal override SurfaceStream OpenImageStream()
        {
            return new BlackWhiteStream(this);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // Uses the same row rounding as Initialize. For example, width 9 and height 4 needs 2
            // * 4 = 8 bytes.
            return ((width + 7) / 8) * height <= buffer.Length;
        }

        internal override void SetBitmap(object bitmap)
        {
            // The cast throws InvalidCastException for anything but a byte array. Width, height
            // and Bounds are left as they were.
            buffer = (byte[])bitmap;
        }
    }
}
