/*
 * Serves reads of an input from a 64 KB buffer that starts at the byte where the last refill
 * began. Position is a separate logical cursor: Seek and the Position setter only move it, and
 * every read calls Fill, which refills the window only when the cursor has left it. The source
 * stream's own position is therefore changed only inside Fill, and writing is refused.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Read-only view of the input PDF for the file reader. The input is read through a window
    /// buffer, so the tokenizer's byte reads and one-byte push backs stay cheap. An input that
    /// cannot seek is copied to memory first.
    /// </summary>
    internal class WindowedInputStream : PdfStream
    {
        private Stream source;
        private byte[] window = new byte[65536];
        private long windowStart;
        private int windowLength;
        private long position;

        internal WindowedInputStream(Stream stream)
        {
            // Fill sets the source position directly, so an input that cannot seek is first copied
            // whole into memory. The copy starts at 0, while a seekable source keeps its current
            // position as the starting point.
            if (!stream.CanSeek)
            {
                MemoryStream copy = new MemoryStream();
                stream.CopyTo(copy);
                copy.Position = 0;
                stream = copy;
            }
            this.source = stream;
            // windowLength is still 0, so the window holds nothing and the first read triggers a
            // refill.
            this.windowStart = stream.Position;
            this.position = stream.Position;
        }

        public override bool CanRead => true;

        public override bool CanSeek => true;

        public override bool CanWrite => false;

        public override long Length => this.source.Length;

        public override long Position
        {
            get { return this.position; }
            // Negative positions clamp to 0. Positions past the end are kept and only make reads
            // return -1 or 0.
            set { this.position = value < 0 ? 0 : value; }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    this.Position = offset;
                    break;
                case SeekOrigin.Current:
                    this.Position = this.position + offset;
                    break;
                case SeekOrigin.End:
                    this.Position = this.Length + offset;
                    break;
            }
            return this.position;
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Makes the window hold the current position; false at the end of the input.
        /// </summary>
        private bool Fill()
        {
            // A cursor still inside the window needs no I/O; for example, windowStart 1000 with
            // windowLength 65536 covers positions 1000 to 66535.
            if (this.position >= this.windowStart && this.position < this.windowStart + this.windowLength)
            {
                return true;
            }
            if (this.position >= this.source.Length)
            {
                return false;
            }
            this.source.Position = this.position;
            int read = 0;
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until the
            // window is full or the source ends.
            while (read < this.window.Length)
            {
                int n = this.source.Read(this.window, read, this.window.Length - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }
            // The window is rebuilt to start at the cursor itself, so stepping back to a byte
            // before windowStart costs a full refill.
            this.windowStart = this.position;
            this.windowLength = read;
            return read > 0;
        }

        public override int ReadByte()
        {
            if (!this.Fill())
            {
                return -1;
            }
            int value = this.window[this.position - this.windowStart];
            this.position++;
            return value;
        }

        public override int Peek()
        {
            if (!this.Fill())
            {
                return -1;
            }
            // Returns the same byte ReadByte would, but the cursor stays where it is.
            return this.window[this.position - this.windowStart];
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            // A request larger than the bytes left in the window is served in pieces, refilling
            // between them; the total falls short only at the end of input.
            while (total < count && this.Fill())
            {
                int start = (int)(this.position - this.windowStart);
                int n = Math.Min(count - total, this.windowLength - start);
                Buffer.BlockCopy(this.window, start, buffer, offset + total, n);
                total += n;
                this.position += n;
            }
            return total;
        }

        /// <summary>
        /// Reads the rest of the current line, its end of line included (CR, LF or CR LF), into
        /// the start of the buffer and ends it with a zero byte.
        /// </summary>
        internal void ReadLine(byte[] buffer)
        {
            int count = 0;
            int value = this.ReadByte();
            // At most buffer.Length - 1 bytes are stored, so the zero terminator always fits. A
            // longer line stops early, and the rest is left for the next read.
            while (value != -1 && count < buffer.Length - 1)
            {
                buffer[count++] = (byte)value;
                if (value == '\n')
                {
                    break;
                }
                if (value == '\r')
                {
                    // The LF of a CR LF pair is taken only if there is room; a lone CR ends the
                    // line without consuming the next byte.
                    if (this.Peek() == '\n' && count < buffer.Length - 1)
                    {
                        buffer[count++] = (byte)this.ReadByte();
                    }
                    break;
                }
                value = this.ReadByte();
            }
            // At end of input nothing is stored, and the buffer starts with the zero byte.
            buffer[count] = 0;
        }
    }
}
