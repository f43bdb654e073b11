/*
 * Stores each pixel as one int, row by row, packing the four exchanged bytes with byte 0 in the
 * low eight bits and byte 3 in the top eight. GetPixel, GetSpan and WriteBitmap unpack in that
 * low-to-high order, and SetPixel and SetSpan pack the same way, so a byte written comes back
 * unchanged. The public bitmap constructor lets a caller hand in its own int array, which then
 * becomes the surface's storage. Clear converts an ARGB int into this layout before filling.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using System.IO;

using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfRgbaIntRenderingSurface : PdfRenderingSurface, IIntBitmapSurface
    {
        public PdfRgbaIntRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        public PdfRgbaIntRenderingSurface()
        {
            Initialize(0, 0, 0, 0);
        }

        /// <summary>
        /// The caller's array becomes the storage as is. Passing null makes InitializeBitmap
        /// allocate width * height ints instead.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRgbaIntRenderingSurface(int[] bitmap, int x, int y, int width, int height)
        {
            InitializeBitmap(bitmap, x, y, width, height);
        }

        internal PdfRgbaIntRenderingSurface(int x, int y, int width, int height)
            : base()
        {
            Initialize(x, y, width, height);
        }

        /// <summary>
        /// Row-major storage with one int per pixel. It may be a caller-supplied array, SetBitmap
        /// can replace it, and clones share it.
        /// </summary>
        private int[] buffer;

        public int[] Bitmap
        {
            get
            {
                return buffer;
            }
        }

        internal override void Initialize(int x, int y, int width, int height)
        {
            // Passes a fresh width * height array, so the null branch in InitializeBitmap is not
            // taken on this path.
            InitializeBitmap(new int[width * height], x, y, width, height);
        }

        internal void InitializeBitmap(int[] bitmap, int x, int y, int width, int height)
        {
            hasAlphaChannel = true;
            this.width = width;
            this.height = height;
            // The reference is kept rather than copied, so the caller and the surface see each
            // other's changes. Its length is not checked against width * height here.
            buffer = bitmap;
            if (bitmap == null)
            {
                buffer = new int[width * height];
            }

            channelCount = 4;

            colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.RgbaInt;
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override PdfRenderingSurface CreateCloneInstance()
        {
            // The clone holds the same array object, so writes through either surface show in
            // both.
            PdfRgbaIntRenderingSurface surface = new PdfRgbaIntRenderingSurface(0, 0);
            surface.buffer = this.buffer;
            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            PdfRgbaIntRenderingSurface surface = new PdfRgbaIntRenderingSurface(x, y, width, height);

            if (copyData)
            {
                for (int i = 0; i < height; i++)
                {
                    // Copies one row per call, counted in ints. For example, with Bounds at (0,
                    // 0), a row width of 100, x = 10, y = 5 and i = 0, the copy starts at source
                    // index 510 and moves width ints to index 0.
                    Array.Copy(buffer, (y - Bounds.Y1 + i) * this.width + (x - Bounds.X1), surface.buffer, i * width, width);
                }
            }

            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(int color)
        {
            // The ARGB colour's red and blue trade places, so red becomes pixel byte 0 on reads.
            int pixel = (color & ~0xff00ff) | ((color >> 16) & 0xff) | ((color & 0xff) << 16);
            // For example, 0xFF102030 becomes 0xFF302010, and GetPixel then returns 0x10, 0x20,
            // 0x30, 0xFF.
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = pixel;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int bufferColor = buffer[y * width + x];
            // Unpacks low bits first: byte 0 is bits 0 to 7 and byte 3 is bits 24 to 31. Masking
            // after each shift removes the sign bits that >> carries in when the int is negative.
            color[colorOffset + 0] = (byte)((bufferColor >> 0) & 0xff);
            color[colorOffset + 1] = (byte)((bufferColor >> 8) & 0xff);
            color[colorOffset + 2] = (byte)((bufferColor >> 16) & 0xff);
            color[colorOffset + 3] = (byte)((bufferColor >> 24) & 0xff);

            // Returns 4, the number of bytes written into color.
            return channelCount;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // The four shifted bytes never overlap, so the additions act as a bitwise OR. A byte 3
            // of 128 or more makes the int negative, and GetPixel still unpacks it correctly.
            int destCoor = (color[colorOffset + 3] << 24) +
                           (color[colorOffset + 2] << 16) +
                           (color[colorOffset + 1] << 8) +
                           color[colorOffset + 0];

            buffer[y * width + x] = destCoor;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            int bufferColor = 0;
            for (int i = 0; i < width; i++)
            {
                // The width parameter is the pixel count, while this.width is the row stride. The
                // span advances 4 bytes per pixel.
                bufferColor = buffer[y * this.width + x + i];
                span[spanOffset + 0] = (byte)((bufferColor >> 0) & 0xff);
                span[spanOffset + 1] = (byte)((bufferColor >> 8) & 0xff);
                span[spanOffset + 2] = (byte)((bufferColor >> 16) & 0xff);
                span[spanOffset + 3] = (byte)((bufferColor >> 24) & 0xff);

                spanOffset += 4;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // pixelOffset counts ints from x, not bytes.
            int pixelOffset = 0;

            int destCoor = 0;
            // Counts the width parameter down, packing one four-byte group from the span per pixel
            // in the same order as SetPixel.
            while (width-- > 0)
            {
                destCoor = (span[spanOffset + 3] << 24) + (span[spanOffset + 2] << 16) + (span[spanOffset + 1] << 8) + span[spanOffset + 0];
                buffer[y * this.width + x + pixelOffset] = destCoor;
                pixelOffset++;
                spanOffset += 4;
            }
        }

        internal override void WriteBitmap(Stream stream)
        {
            // Converts the array in chunks of up to 8192 ints through a reusable 32768-byte
            // scratch buffer, writing each int as four bytes from low bits to high.
            int partSize = Math.Min(8 * 0x400, buffer.Length);
            int copySize = buffer.Length;
            int bufferOffset = 0;
            int copyPosition = 0;
            byte[] buff = new byte[8 * 0x400 * 4];
            // For example, a 20000-int array is written in chunks of 8192, 8192 and 3616 ints. An
            // empty array gives a partSize of 0 and writes nothing.
            while (copySize > 0)
            {
                copyPosition = 0;
                for (int u = 0; u < partSize; u++)
                {
                    buff[copyPosition * 4 + 0] = (byte)((buffer[bufferOffset] >> 0) & 0xff);
                    buff[copyPosition * 4 + 1] = (byte)((buffer[bufferOffset] >> 8) & 0xff);
                    buff[copyPosition * 4 + 2] = (byte)((buffer[bufferOffset] >> 16) & 0xff);
                    buff[copyPosition * 4 + 3] = (byte)((buffer[bufferOffset] >> 24) & 0xff);

                    bufferOffset++;
                    copyPosition++;
                }

                // Writes exactly the bytes filled in this pass, so the last, shorter chunk sends
                // no stale bytes from the scratch buffer.
                stream.Write(buff, 0, copyPosition * 4);
                // After the final chunk, copySize reaches 0 and the loop ends. Unlike the byte
                // surfaces, the whole array length is written rather than width * height.
                copySize -= partSize; partSize = Math.Min(8 * 0x400, copySize);
            }
        }

        internal override RgbaSurfaceStream OpenRgbaStream()
        {
            return new RgbaIntStream(this);
        }

        internal override SurfaceStream OpenImageStream()
        {
            return new RgbaIntStream(this);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // Compares a pixel count with the array length, since each pixel is one int.
            return width * height <= buffer.Length;
        }

        internal override void SetBitmap(object bitmap)
        {
            // The cast throws InvalidCastException for anything but an int array. Width, height
            // and Bounds are left as they were.
            buffer = (int[])bitmap;
        }
    }
}
