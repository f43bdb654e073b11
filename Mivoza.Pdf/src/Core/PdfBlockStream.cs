/*
 * A seekable in-memory stream that keeps its data in the first Length bytes of one array, and
 * grows that array by doubling when a write or SetLength needs more room. Reads and writes work
 * directly on the array at Position. Blocks exposes the array as a one-element list, and
 * ReplaceBuffer keeps that list pointing at the current array whenever the array is swapped.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Growable in-memory stream. The data is held in one buffer that doubles when it runs out.
    /// </summary>
    public class PdfBlockStream : PdfStream
    {
        /// <summary>
        /// Only the first length bytes are data. Bytes past that point may still hold old values
        /// until a write or SetLength zero-fills them.
        /// </summary>
        private byte[] buffer;
        private long length;
        private long position;
        /// <summary>
        /// Created the first time Blocks is read. Its element 0 is kept equal to buffer.
        /// </summary>
        private List<byte[]> blocks;

        public PdfBlockStream() : this(256)
        {
        }

        public PdfBlockStream(int capacity)
        {
            // A capacity of 0 or less falls back to 256.
            this.buffer = new byte[capacity > 0 ? capacity : 256];
        }

        public PdfBlockStream(byte[] data)
        {
            this.buffer = (byte[])data.Clone();
            this.length = data.Length;
        }

        /// <summary>
        /// Wraps data without copying it; the stream starts with all of it.
        /// </summary>
        protected PdfBlockStream(byte[] data, bool wrap)
        {
            this.buffer = wrap ? data : (byte[])data.Clone();
            this.length = data.Length;
        }

        /// <summary>
        /// The buffer behind the stream; it may be longer than the data.
        /// </summary>
        protected byte[] InternalBuffer
        {
            get { return this.buffer; }
        }

        public override bool CanRead => true;

        public override bool CanSeek => true;

        public override bool CanWrite => true;

        public override long Length => this.length;

        public override long Position
        {
            get { return this.position; }
            set
            {
                // The position may go past the end. Reads there return nothing, and a write there
                // zero-fills the gap first.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                this.position = value;
            }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            long available = this.length - this.position;
            if (available <= 0)
                return 0;
            // For example, with length 10, position 7 and count 5, three bytes are read.
            int n = (int)Math.Min(available, count);
            Buffer.BlockCopy(this.buffer, (int)this.position, buffer, offset, n);
            this.position += n;
            return n;
        }

        public override int ReadByte()
        {
            if (this.position >= this.length)
                return -1;
            return this.buffer[this.position++];
        }

        public override int Peek()
        {
            if (this.position >= this.length)
                return -1;
            return this.buffer[this.position];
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
                    this.Position = this.length + offset;
                    break;
            }
            return this.position;
        }

        public override void SetLength(long value)
        {
            this.EnsureCapacity(value);
            if (value > this.length)
                Array.Clear(this.buffer, (int)this.length, (int)(value - this.length));
            this.length = value;
            // Keeps the position inside the data after the stream is shortened.
            if (this.position > value)
                this.position = value;
        }

        /// <summary>
        /// Sets the length; with releaseBuffer the buffer is also cut down to the new length.
        /// </summary>
        internal void SetLength(long value, bool releaseBuffer)
        {
            this.SetLength(value);
            if (releaseBuffer && this.buffer.Length > value)
            {
                // The new buffer is at least 1 byte long, even when value is 0.
                byte[] newBuffer = new byte[Math.Max(value, 1)];
                Buffer.BlockCopy(this.buffer, 0, newBuffer, 0, (int)value);
                this.ReplaceBuffer(newBuffer);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            long end = this.position + count;
            this.EnsureCapacity(end);
            // Bytes between the old end and a position beyond it are zeroed, so the gap reads as
            // 0.
            if (this.position > this.length)
                Array.Clear(this.buffer, (int)this.length, (int)(this.position - this.length));
            Buffer.BlockCopy(buffer, offset, this.buffer, (int)this.position, count);
            this.position = end;
            if (end > this.length)
                this.length = end;
        }

        public override void WriteByte(byte value)
        {
            this.EnsureCapacity(this.position + 1);
            if (this.position > this.length)
                Array.Clear(this.buffer, (int)this.length, (int)(this.position - this.length));
            this.buffer[this.position++] = value;
            if (this.position > this.length)
                this.length = this.position;
        }

        public override void WriteTo(Stream stream)
        {
            stream.Write(this.buffer, 0, (int)this.length);
        }

        public override PdfStream Clone()
        {
            // The copy gets only the used bytes, not the spare capacity, but it keeps the same
            // position.
            PdfBlockStream copy = new PdfBlockStream((int)Math.Max(this.length, 1));
            copy.Write(this.buffer, 0, (int)this.length);
            copy.position = this.position;
            return copy;
        }

        /// <summary>
        /// Returns a copy of the data.
        /// </summary>
        internal byte[] ToArray()
        {
            byte[] data = new byte[this.length];
            Buffer.BlockCopy(this.buffer, 0, data, 0, (int)this.length);
            return data;
        }

        /// <summary>
        /// Copies the data into the start of target, which must be at least Length bytes long.
        /// </summary>
        internal void CopyDataTo(byte[] target)
        {
            Buffer.BlockCopy(this.buffer, 0, target, 0, (int)this.length);
        }

        /// <summary>
        /// The data as a list of blocks that can be read and changed in place. The stream keeps
        /// its data in one block, which is cut to the data length here.
        /// </summary>
        internal List<byte[]> Blocks
        {
            get
            {
                // Cuts the buffer to exactly Length so that block 0 holds only the data. A later
                // write that grows the stream replaces the buffer, and ReplaceBuffer updates block
                // 0 to match.
                if (this.buffer.Length != this.length)
                {
                    byte[] exact = new byte[this.length];
                    Buffer.BlockCopy(this.buffer, 0, exact, 0, (int)this.length);
                    this.ReplaceBuffer(exact);
                }
                if (this.blocks == null)
                    this.blocks = new List<byte[]> { this.buffer };
                return this.blocks;
            }
        }

        /// <summary>
        /// Every buffer swap goes through this method, so a list handed out by Blocks keeps
        /// pointing at the live buffer.
        /// </summary>
        private void ReplaceBuffer(byte[] newBuffer)
        {
            this.buffer = newBuffer;
            if (this.blocks != null)
                this.blocks[0] = newBuffer;
        }

        private void EnsureCapacity(long size)
        {
            if (size <= this.buffer.Length)
                return;
            // The buffer grows to twice its size, or to the requested size when that is larger.
            // For example, a 256-byte buffer that needs 300 bytes grows to 512, and one that needs
            // 1000 grows to 1000. The size is capped at int.MaxValue.
            long newSize = Math.Max(size, (long)this.buffer.Length * 2);
            if (newSize > int.MaxValue)
                newSize = int.MaxValue;
            byte[] newBuffer = new byte[newSize];
            // Only the data bytes are carried over. Spare capacity in the new buffer starts as
            // zeros.
            Buffer.BlockCopy(this.buffer, 0, newBuffer, 0, (int)this.length);
            this.ReplaceBuffer(newBuffer);
        }
    }
}
