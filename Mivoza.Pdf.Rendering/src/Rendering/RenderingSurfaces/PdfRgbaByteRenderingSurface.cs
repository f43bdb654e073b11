/*
 * Stores four bytes per pixel, row by row, in exactly the layout callers exchange. Pixel and span
 * access is therefore a single Array.Copy with no conversion, and the stored alpha is returned as
 * written. Initialize also publishes the array through the base rawBitmap field.
 * CreateCompatibleSurface builds another surface of this type and copies whole rows out of a
 * Bounds-space rectangle. Both stream methods wrap the surface in an RgbaByteStream.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using System.IO;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfRgbaByteRenderingSurface : PdfRenderingSurface, IByteBitmapSurface
    {
        public PdfRgbaByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        public PdfRgbaByteRenderingSurface()
        {
            Initialize(0, 0, 0, 0);
        }


        internal PdfRgbaByteRenderingSurface(int x, int y, int width, int height)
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

        internal override void Initialize(int x, int y, int width, int height)
        {
            // Unlike the three-byte surfaces, every constructor path sets this through Initialize.
            hasAlphaChannel = true;
            this.width = width;
            this.height = height;
            // For example, a 100 x 50 surface allocates 20000 bytes.
            buffer = new byte[width * height * 4];
            channelCount = 4;

            colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.RgbaByte;
            // Exposes the same array as rawBitmap; SetBitmap changes buffer but not
            // rawBitmap.
            rawBitmap = buffer;
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override PdfRenderingSurface CreateCloneInstance()
        {
            // The clone holds the same array object in buffer, so writes through either surface
            // show in both.
            PdfRgbaByteRenderingSurface surface = new PdfRgbaByteRenderingSurface(0, 0);
            surface.buffer = this.buffer;
            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            PdfRgbaByteRenderingSurface surface = new PdfRgbaByteRenderingSurface(x, y, width, height);

            if (copyData)
            {
                for (int i = 0; i < height; i++)
                {
                    // Copies one destination row per call. For example, with Bounds at (0, 0), a
                    // row width of 100, x = 10, y = 5 and i = 0, the copy starts at source byte (5
                    // * 100 + 10) * 4 = 2040 and moves width * 4 bytes to offset 0.
                    System.Array.Copy(buffer, ((y - Bounds.Y1 + i) * this.width + (x - Bounds.X1)) * 4, surface.buffer, i * width * 4, width * 4);
                }
            }

            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(int color)
        {
            // The top byte of an ARGB colour is alpha; each pixel stores the four bytes as red,
            // green, blue, alpha.
            byte a = (byte)((color >> 24) & 0xff);
            // For example, Clear(0x80FF0000) stores 0xFF, 0x00, 0x00, 0x80 in every pixel.
            byte r = (byte)((color >> 16) & 0xff);
            byte g = (byte)((color >> 8) & 0xff);
            byte b = (byte)(color & 0xff);
            for (int i = 0; i < buffer.Length; i = i + 4)
            {
                buffer[i] = r;
                buffer[i + 1] = g;
                buffer[i + 2] = b;
                buffer[i + 3] = a;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int pixelOffset = 4 * (y * width + x);
            // All four stored bytes are copied, so alpha comes back exactly as it was stored.
            Array.Copy(buffer, pixelOffset, color, colorOffset, 4);

            // Returns 4, the number of bytes written into color.
            return channelCount;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int pixelOffset = 4 * (y * width + x);
            // Stores all four bytes, including the caller's alpha.
            Array.Copy(color, colorOffset, buffer, pixelOffset, 4);

        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            int pixelOffset = 4 * (y * this.width + x);
            // The span is copied in one block of 4 * width bytes, because stored and exchanged
            // layouts match.
            Array.Copy(buffer, pixelOffset, span, spanOffset, 4 * width);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            int pixelOffset = 4 * (y * this.width + x);
            // Writes 4 * width bytes in one block starting at the pixel at (x, y) in array
            // coordinates.
            Array.Copy(span, spanOffset, buffer, pixelOffset, 4 * width);
        }

        internal override void WriteBitmap(Stream stream)
        {
            // Writes only width * height * 4 bytes, even if SetBitmap installed a longer array.
            stream.Write(buffer, 0, this.width * this.height * 4);
        }


        internal override RgbaSurfaceStream OpenRgbaStream()
        {
            return new RgbaByteStream(this);
        }

        internal override SurfaceStream OpenImageStream()
        {
            return new RgbaByteStream(this);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // The check is against the current array length, not against width and height.
            return width * height * 4 <= buffer.Length;
        }

        internal override void SetBitmap(object bitmap)
        {
            // The cast throws InvalidCastException for anything but a byte array. rawBitmap,
            // width, height and Bounds are left unchanged.
            buffer = (byte[])bitmap;
        }
    }
}
