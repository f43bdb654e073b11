/*
 * Keeps a decoded image as packed ARGB ints that callers write through Buffer, and exposes them as
 * an RGB byte stream. The conversion is lazy: the first call to Length, Position, a read, Seek,
 * WriteTo or Clone runs Fill once and copies the pixels into the base stream. Changes made to
 * Buffer after that first call never reach the stream bytes.
 */
using System.IO;

using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Decoded image held as one ARGB int a pixel. Read as a stream it gives the RGB bytes of the
    /// pixels, 3 a pixel; they are taken from Buffer the first time the stream is used.
    /// </summary>
    internal class PdfArgbStream : PdfBlockStream
    {
        /// <summary>
        /// One int a pixel; Fill reads bits 16 to 23 as red, 8 to 15 as green and 0 to 7 as blue.
        /// </summary>
        private readonly int[] pixels;
        /// <summary>
        /// Set by the first Fill and never cleared, so the conversion runs at most once.
        /// </summary>
        private bool filled;

        internal PdfArgbStream(int pixelCount) : base(pixelCount * 3)
        {
            this.pixels = new int[pixelCount];
        }

        internal int[] Buffer
        {
            get { return this.pixels; }
        }

        public override long Length
        {
            get { this.Fill(); return base.Length; }
        }

        public override long Position
        {
            get { this.Fill(); return base.Position; }
            // Fill runs before the new position is applied, so Fill's own rewind to 0 cannot undo
            // a position set before the first read.
            set { this.Fill(); base.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            this.Fill();
            return base.Read(buffer, offset, count);
        }

        public override int ReadByte()
        {
            this.Fill();
            return base.ReadByte();
        }

        public override int Peek()
        {
            this.Fill();
            return base.Peek();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            this.Fill();
            return base.Seek(offset, origin);
        }

        public override void WriteTo(Stream stream)
        {
            this.Fill();
            base.WriteTo(stream);
        }

        public override PdfStream Clone()
        {
            this.Fill();
            return base.Clone();
        }

        private void Fill()
        {
            if (this.filled)
                return;
            // The flag is set before writing, so any override of this class reached during the
            // write returns at once instead of converting again.
            this.filled = true;
            byte[] rgb = new byte[this.pixels.Length * 3];
            for (int i = 0, j = 0; i < this.pixels.Length; i++, j += 3)
            {
                int argb = this.pixels[i];
                // The byte cast keeps only the low 8 bits, and alpha is dropped. For 0x80FF8040
                // the shift gives 0xFFFF80FF, so red is 0xFF, green 0x80 and blue 0x40.
                rgb[j] = (byte)(argb >> 16);
                rgb[j + 1] = (byte)(argb >> 8);
                rgb[j + 2] = (byte)argb;
            }
            base.Write(rgb, 0, rgb.Length);
            // The writes leave the position at the end, so it is rewound to let reads start at the
            // first pixel's red byte.
            base.Position = 0;
        }
    }
}
