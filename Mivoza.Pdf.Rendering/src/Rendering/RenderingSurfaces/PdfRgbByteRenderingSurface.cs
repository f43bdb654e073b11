/*
 * Stores three bytes per pixel, row by row, in the same order as the first three bytes of the
 * four-byte groups callers exchange. Reads and writes are therefore plain three-byte Array.Copy
 * calls. GetPixel and GetSpan set the fourth byte to 255, and SetPixel and SetSpan skip it.
 * CreateCompatibleSurface returns a four-byte PdfRgbaByteRenderingSurface, translating its
 * Bounds-space rectangle into array offsets. Each copied pixel gains a fourth byte of 255.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfRgbByteRenderingSurface : PdfRenderingSurface, IByteBitmapSurface
    {
        public PdfRgbByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
            // Runs after Initialize has been called through the chained constructor, so this value
            // stands for surfaces built with this constructor.
            hasAlphaChannel = false;
        }

        public PdfRgbByteRenderingSurface()
        {
            Initialize(0, 0, 0, 0);
        }


        internal PdfRgbByteRenderingSurface(int x, int y, int width, int height)
            : base()
        {
            Initialize(x, y, width, height);
        }

        /// <summary>
        /// Row-major storage of width * height * 3 bytes. SetBitmap can replace it, and clones
        /// share it.
        /// </summary>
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
            this.width = width;
            this.height = height;
            // For example, a 100 x 50 surface allocates 15000 bytes.
            buffer = new byte[width * height * 3];
            // Callers exchange four bytes per pixel, while StoredPixelSize reports the three bytes
            // kept per pixel.
            channelCount = 4;

            colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.RgbByte;
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override int StoredPixelSize { get { return 3; } }

        internal override PdfRenderingSurface CreateCloneInstance()
        {
            // The clone holds the same array object, so writes through either surface show in
            // both.
            PdfRgbByteRenderingSurface surface = new PdfRgbByteRenderingSurface(0, 0);
            surface.buffer = this.buffer;
            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            PdfRgbaByteRenderingSurface surface = new PdfRgbaByteRenderingSurface(x, y, width, height);

            if (copyData)
            {
                // Both offsets are recomputed for every pixel inside the loop, so their starting
                // values are never read.
                int coor = 0;
                int bufferCoor = 0;

                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        // This offset subtracts the bounds origin as the other surfaces do.
                        bufferCoor = (((j + y - Bounds.Y1) * this.width + (i + x - Bounds.X1)) * 3);
                        // For example, on an 8-pixel-wide destination, i = 3 and j = 2 give (2 * 8
                        // + 3) * 4 = 76.
                        coor = (j * width + i) * 4;

                        surface.Bitmap[coor] = buffer[bufferCoor];
                        surface.Bitmap[coor + 1] = buffer[bufferCoor + 1];
                        surface.Bitmap[coor + 2] = buffer[bufferCoor + 2];
                        surface.Bitmap[coor + 3] = 255;
                    }
                }
            }

            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(int color)
        {
            // Bits 16 to 23 go into the first byte of each pixel and bits 0 to 7 into the third.
            // The top byte is ignored. Clear(0x00FF8040), for example, writes 0xFF, 0x80, 0x40
            // into every pixel.
            byte r = (byte)((color >> 16) & 0xff);
            byte g = (byte)((color >> 8) & 0xff);
            byte b = (byte)(color & 0xff);
            for (int i = 0; i < buffer.Length; i = i + 3)
            {
                buffer[i] = r;
                buffer[i + 1] = g;
                buffer[i + 2] = b;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int pixelOffset = 3 * (y * width + x);
            // Copies the three stored bytes unchanged and adds 255 as the fourth.
            Array.Copy(buffer, pixelOffset, color, colorOffset, 3);
            color[colorOffset + 3] = 255;
            // Returns 4, the number of bytes written into color.
            return channelCount;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int pixelOffset = 3 * (y * width + x);
            // Copies only three bytes, so the caller's fourth byte is not stored.
            Array.Copy(color, colorOffset, buffer, pixelOffset, 3);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // The width parameter is the pixel count, while this.width is the row stride. The span
            // advances 4 bytes per pixel and the array advances 3.
            int pixelOffset = 3 * (y * this.width + x);
            for (int i = 0; i < width; i++)
            {
                Array.Copy(buffer, pixelOffset, span, spanOffset, 3);
                span[spanOffset + 3] = 255;
                pixelOffset += 3;
                spanOffset += 4;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            int pixelOffset = 3 * (y * this.width + x);

            for (int i = 0; i < width; i++)
            {
                // Each pixel's fourth span byte is skipped by the 4-byte span step.
                Array.Copy(span, spanOffset, buffer, pixelOffset, 3);

                spanOffset += 4;
                pixelOffset += 3;
            }
        }

        internal override void WriteBitmap(System.IO.Stream stream)
        {
            // Writes only width * height * 3 bytes, even if SetBitmap installed a longer array.
            stream.Write(buffer, 0, this.width * this.height * 3);
        }

        internal override RgbaSurfaceStream OpenRgbaStream()
        {
            return new RgbToRgbaStream(this);
        }

        internal override SurfaceStream OpenImageStream()
        {
            return new RgbStream(this);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // The check is against the current array length, not against width and height.
            return width * height * 3 <= buffer.Length;
        }

        internal override void SetBitmap(object bitmap)
        {
            // The cast throws InvalidCastException for anything but a byte array. Width, height
            // and Bounds are left as they were.
            buffer = (byte[])bitmap;
        }
    }
}
