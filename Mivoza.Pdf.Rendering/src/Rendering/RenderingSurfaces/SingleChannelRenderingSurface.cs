/*
 * Keeps a one-byte-per-pixel surface in one array of width times height bytes, using a gray color
 * space. Pixel and span access use coordinates relative to the surface's own origin, while
 * CreateCompatibleSurface subtracts the Bounds origin to copy a sub-rectangle. CreateCloneInstance
 * and SetBitmap replace the array reference rather than copying data.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System.ComponentModel;
namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SingleChannelRenderingSurface : PdfRenderingSurface, IByteBitmapSurface
    {
        /// <summary>
        /// Pixel data of width times height bytes, replaced wholesale by SetBitmap and shared by
        /// clones.
        /// </summary>
        private byte[] bitmap;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SingleChannelRenderingSurface(int width, int height): this(0, 0, width, height)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public SingleChannelRenderingSurface(int x, int y, int width, int height)
        {
            // surfaceWidth holds the width and surfaceHeight the height; every index below is computed
            // as y * surfaceWidth + x.
            base.surfaceWidth = width;
            this.surfaceHeight = height;
            this.bitmap = new byte[base.surfaceWidth * this.surfaceHeight];
            this.channelCount = 1;
            this.colorSpace = new PdfGrayColorSpace();
            // Bounds run from (x, y) to (x + width, y + height), so x 5, y 7 and 10x4 give (5,
            // 7)-(15, 11) and a 40-byte bitmap.
            base.Bounds = new BoundingBox(x, y, x + base.surfaceWidth, y + this.surfaceHeight);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Bitmap
        {
            get
            {
                return this.bitmap;
            }
        }

        internal override PdfRenderingSurface CreateCloneInstance()
        {
            // The clone starts as a 0x0 surface and then takes the same array reference, so writes
            // through either surface show in both; this method leaves its width and height at 0.
            return new SingleChannelRenderingSurface(0, 0)
            {
                bitmap = this.bitmap
            };
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            SingleChannelRenderingSurface singleChannelRenderingSurface = new SingleChannelRenderingSurface(x, y, width, height);
            if (copyData)
            {
                for (int i = 0; i < height; i++)
                {
                    // The source row start is the requested rectangle in local coordinates: with
                    // Bounds at (10, 20), x 12 and y 25, row 0 starts at 5 * surfaceWidth + 2. A
                    // rectangle that reaches outside this surface makes Array.Copy throw.
                    Array.Copy(this.bitmap, (y - base.Bounds.Y1 + i) * base.surfaceWidth + (x - base.Bounds.X1), singleChannelRenderingSurface.bitmap, i * width, width);
                }
            }
            return singleChannelRenderingSurface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(int color)
        {
            for (int i = 0; i < this.bitmap.Length; i++)
            {
                // The cast keeps only the low 8 bits, so 0x1FF clears to 0xFF and 256 clears to 0.
                this.bitmap[i] = (byte)color;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            color[colorOffset] = this.bitmap[y * base.surfaceWidth + x];
            // Returns channelCount, set to 1 in the constructor, which matches the single byte
            // written.
            return this.channelCount;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            this.bitmap[y * base.surfaceWidth + x] = color[colorOffset];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // Copies width bytes from the row start; a width past the row end continues into the
            // next row, because the array is contiguous.
            Array.Copy(this.bitmap, y * base.surfaceWidth + x, span, spanOffset, width);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            Array.Copy(span, spanOffset, this.bitmap, y * base.surfaceWidth + x, width);
        }

        internal override void WriteBitmap(Stream stream)
        {
            // Writes the whole array raw, with no header.
            stream.Write(this.bitmap, 0, this.bitmap.Length);
        }

        internal override bool CanHoldSize(int width, int height)
        {
            // Compares the area to the current array length, so a 100-byte array holds 10x10 but
            // not 11x10.
            return width * height <= this.bitmap.Length;
        }

        internal override void SetBitmap(object data)
        {
            // The cast throws InvalidCastException for anything but a byte array; null is
            // accepted.
            this.bitmap = (byte[])data;
        }
    }
}
