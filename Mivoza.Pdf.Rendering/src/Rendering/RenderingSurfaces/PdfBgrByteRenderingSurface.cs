/*
 * Keeps a raster in a flat byte array of three bytes per pixel, row by row, stored in the reverse
 * order of the four-byte groups that callers exchange. GetPixel and GetSpan flip each stored
 * triple into caller order and add a fourth byte of 255. SetPixel and SetSpan flip it back and
 * drop the fourth byte. Pixel and span coordinates index the array from its own origin.
 * CreateCompatibleSurface instead takes coordinates in Bounds space and subtracts the Bounds
 * origin. WriteBitmap and the two stream wrappers read the same array.
 */
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using System.IO;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfBgrByteRenderingSurface : PdfRenderingSurface, IByteBitmapSurface
    {
        public PdfBgrByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
            // This runs after the chained constructor has already called Initialize, so it is the
            // last value written to the flag for surfaces built this way.
            hasAlphaChannel = false;
        }

        public PdfBgrByteRenderingSurface()
        {
            Initialize(0, 0, 0, 0);
        }


        internal PdfBgrByteRenderingSurface(int x, int y, int width, int height)
            : base()
        {
            Initialize(x, y, width, height);
        }

        /// <summary>
        /// Row-major storage of width * height * 3 bytes. SetBitmap can swap it for another array,
        /// and clones share it rather than copying it.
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
            // For example, a 100 x 50 surface allocates 15000 bytes, and a zero-sized surface gets
            // an empty array.
            buffer = new byte[width * height * 3];
            // channelCount counts the bytes per pixel that callers exchange (four).
            // StoredPixelSize reports the three bytes actually kept per pixel.
            channelCount = 4;

            colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.BgrByte;
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override int StoredPixelSize { get { return 3; } }

        internal override PdfRenderingSurface CreateCloneInstance()
        {
            // The clone holds the same array object, so pixel writes through either surface show
            // in both.
            PdfBgrByteRenderingSurface surface = new PdfBgrByteRenderingSurface(0, 0);
            surface.buffer = this.buffer;
            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            // Returns a four-byte-per-pixel surface, so copied pixels gain an alpha byte.
            PdfBgraByteRenderingSurface surface = new PdfBgraByteRenderingSurface(x, y, width, height);

            if (copyData)
            {
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        // For example, with Bounds starting at (10, 20) and a row width of 100, x
                        // = 15, y = 25, i = 0, j = 0 gives ((25 - 20) * 100 + (15 - 10)) * 3 =
                        // 1515.
                        int bufferCoor = ((j + y - Bounds.Y1) * this.width + (i + x - Bounds.X1)) * 3;
                        int coor = (j * width + i) * 4;

                        // The bytes are copied in stored order with no reordering, so the new
                        // surface keeps this surface's byte order and every pixel gets an alpha of
                        // 255.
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
            // Byte 0 of each pixel takes bits 0 to 7 of the colour and byte 2 takes bits 16 to 23;
            // the top byte is dropped.
            byte r = (byte)((color >> 16) & 0xff);
            byte g = (byte)((color >> 8) & 0xff);
            byte b = (byte)(color & 0xff);
            for (int i = 0; i < buffer.Length; i = i + 3)
            {
                buffer[i] = b;
                buffer[i + 1] = g;
                buffer[i + 2] = r;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // x and y are relative to the array, not to Bounds. For example, x = 2, y = 1 on a
            // 4-pixel-wide surface gives 3 * (4 + 2) = 18.
            int pixelOffset = 3 * (y * width + x);
            // The stored order is reversed: output byte 0 comes from stored byte 2, and output
            // byte 2 from stored byte 0.
            color[colorOffset] = buffer[pixelOffset + 2];
            color[colorOffset + 1] = buffer[pixelOffset + 1];
            color[colorOffset + 2] = buffer[pixelOffset];
            color[colorOffset + 3] = 255;
            // Returns 4, the number of bytes written into color.
            return channelCount;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int pixelOffset = 3 * (y * width + x);
            // The caller's byte 3 is ignored, because the array has no room for alpha.
            buffer[pixelOffset] = color[colorOffset + 2];
            buffer[pixelOffset + 1] = color[colorOffset + 1];
            buffer[pixelOffset + 2] = color[colorOffset + 0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // The width parameter is the pixel count. The field this.width is the row stride used
            // to find the first pixel.
            int pixelOffset = 3 * (y * this.width + x);
            for (int i = 0; i < width; i++)
            {
                // The same flip as GetPixel. The span advances 4 bytes per pixel while the array
                // advances 3.
                span[spanOffset] = buffer[pixelOffset + 2];
                span[spanOffset + 1] = buffer[pixelOffset + 1];
                span[spanOffset + 2] = buffer[pixelOffset];
                span[spanOffset + 3] = 255;


                spanOffset += 4;
                pixelOffset += 3;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            int pixelOffset = 3 * (y * this.width + x);

            // The loop counts the parameter down, copying exactly the requested number of pixels
            // and consuming four span bytes for each one.
            while (width-- > 0)
            {
                buffer[pixelOffset] = span[spanOffset + 2];
                buffer[pixelOffset + 1] = span[spanOffset + 1];
                buffer[pixelOffset + 2] = span[spanOffset];
                spanOffset += 4;
                pixelOffset += 3;
            }
        }

        internal override void WriteBitmap(Stream stream)
        {
            // Writes only width * height * 3 bytes. If SetBitmap installed a longer array, only
            // that leading part is written.
            stream.Write(buffer, 0, this.width * this.height * 3);
        }

        internal override RgbaSurfaceStream OpenRgbaStream()
        {
            return new BgrByteToRgbaStream(this);
        }

        internal override SurfaceStream OpenImageStream()
        {
            return new BgrByteToRgbStream(this);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // The check is against the current array length, not against width and height. An
            // array installed by SetBitmap can therefore allow larger sizes.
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
