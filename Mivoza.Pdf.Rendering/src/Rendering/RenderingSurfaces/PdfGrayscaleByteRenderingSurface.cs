/*
 * Stores one byte per pixel, row by row, but exchanges pixels with callers as two-byte pairs: a
 * value byte followed by an alpha byte. GetPixel and GetSpan write each stored byte and then 255.
 * SetPixel and SetSpan keep only the first byte of each pair. Pixel and span coordinates index the
 * array from its own origin. CreateCompatibleSurface takes Bounds-space coordinates, subtracts the
 * Bounds origin, and widens each copied byte into a pair in an NChannelRenderingSurface.
 */
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfGrayscaleByteRenderingSurface : PdfRenderingSurface, IByteBitmapSurface
    {
        public PdfGrayscaleByteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
            // Runs after Initialize has been called through the chained constructor, so this value
            // stands for surfaces built with this constructor.
            hasAlphaChannel = false;
        }

        public PdfGrayscaleByteRenderingSurface()
        {
            Initialize(0, 0, 0, 0);
        }


        internal PdfGrayscaleByteRenderingSurface(int x, int y, int width, int height)
            : base()
        {
            Initialize(x, y, width, height);
        }

        /// <summary>
        /// Row-major storage with one byte per pixel. SetBitmap can replace it, and clones share
        /// it.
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
            // For example, a 100 x 50 surface allocates 5000 bytes.
            buffer = new byte[width * height];
            // Callers exchange two bytes per pixel even though one is stored, and StoredPixelSize
            // reports that single stored byte.
            channelCount = 2;

            colorSpace = new PdfGrayColorSpace();
            type = PdfRenderingSurfaceType.GrayscaleByte;
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override int StoredPixelSize { get { return 1; } }

        internal override PdfRenderingSurface CreateCloneInstance()
        {
            // The clone holds the same array object, so writes through either surface show in
            // both.
            PdfGrayscaleByteRenderingSurface surface = new PdfGrayscaleByteRenderingSurface(0, 0);
            surface.buffer = this.buffer;
            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            NChannelRenderingSurface surface = new NChannelRenderingSurface(x, y, width, height, 2);

            if (copyData)
            {
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        // For example, with Bounds starting at (5, 5) and a row width of 20, x =
                        // 7, y = 6, i = 1, j = 0 reads source index (6 - 5) * 20 + (7 - 5 + 1) =
                        // 23 and writes destination index 2.
                        surface.Bitmap[(j * width + i) * 2] = buffer[(y - Bounds.Y1 + j) * (this.width) + (x - Bounds.X1 + i)];
                        // The second byte of each destination pair is set to 255.
                        surface.Bitmap[(j * width + i) * 2 + 1] = 255;
                    }
                }
            }

            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(int color)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                // The cast keeps only the low 8 bits of color, so Clear(0x180) stores 0x80
                // everywhere.
                buffer[i] = (byte)color;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // x and y are relative to the array, so the index is y * width + x with no Bounds
            // offset.
            color[colorOffset] = buffer[y * width + x];

            color[colorOffset + 1] = 255;
            // Returns 2, the number of bytes written into color.
            return channelCount;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // Only the first byte of the pair is stored. The alpha byte at colorOffset + 1 is
            // ignored.
            buffer[y * width + x] = color[colorOffset];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // The width parameter is the pixel count, while this.width is the row stride. The span
            // moves two bytes per pixel.
            for (int i = 0; i < width; i++)
            {
                span[spanOffset] = buffer[y * this.width + x + i];
                span[spanOffset + 1] = 255;

                spanOffset += 2;

            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            for (int i = 0; i < width; i++)
            {
                // Takes the first byte of each two-byte pair and skips the alpha byte.
                buffer[y * this.width + x + i] = span[spanOffset];

                spanOffset += 2;
            }
        }

        internal override void WriteBitmap(System.IO.Stream stream)
        {
            // Writes only width * height bytes, even if SetBitmap installed a longer array.
            stream.Write(buffer, 0, this.width * this.height);
        }

        internal override RgbaSurfaceStream OpenRgbaStream()
        {
            return new GrayscaleToRgbaStream(this);
        }

        internal override SurfaceStream OpenImageStream()
        {
            return new GrayscaleStream(this);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // The check is against the current array length, so an array installed by SetBitmap
            // can allow sizes beyond width * height.
            return width * height <= buffer.Length;
        }

        internal override void SetBitmap(object bitmap)
        {
            // The cast throws InvalidCastException for anything but a byte array. Width, height
            // and Bounds are not updated.
            buffer = (byte[])bitmap;
        }
    }
}
