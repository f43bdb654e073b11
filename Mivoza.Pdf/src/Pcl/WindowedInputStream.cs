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
        private Stream activeValues;
        private byte[] lastUri = new byte[65536];
        private long activeGenerator;
        private int nameCollection;
        private long activePath;

        internal WindowedInputStream(Stream stream)
        {
            if (!stream.CanSeek)
            {
                MemoryStream copy = new MemoryStream();
                stream.CopyTo(copy);
                copy.Position = 0;
                stream = copy;
            }
            this.activeValues = stream;
            this.activeGenerator = stream.Position;
            this.activePath = stream.Position;
        }

        public override bool CanRead => true;

        public override bool CanSeek => true;

        public override bool CanWrite => false;

        public override long Length => this.activeValues.Length;

        public override long Position
        {
            get { return this.activePath; }
            set { this.activePath = value < 0 ? 0 : value; }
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
                    this.Position = this.activePath + offset;
                    break;
                case SeekOrigin.End:
                    this.Position = this.Length + offset;
                    break;
            }
            return this.activePath;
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
            if (this.activePath >= this.activeGenerator && this.activePath < this.activeGenerator + this.nameCollection)
            {
                return true;
            }
            if (this.activePath >= this.activeValues.Length)
            {
                return false;
            }
            this.activeValues.Position = this.activePath;
            int read = 0;
            while (read < this.lastUri.Length)
            {
                int n = this.activeValues.Read(this.lastUri, read, this.lastUri.Length - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }
            this.activeGenerator = this.activePath;
            this.nameCollection = read;
            return read > 0;
        }

        public override int ReadByte()
        {
            if (!this.Fill())
            {
                return -1;
            }
            int value = this.lastUri[this.activePath - this.activeGenerator];
            this.activePath++;
            return value;
        }

        public override int Peek()
        {
            if (!this.Fill())
            {
                return -1;
            }
            return this.lastUri[this.activePath - this.activeGenerator];
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count && this.Fill())
            {
                int start = (int)(this.activePath - this.activeGenerator);
                int n = Math.Min(count - total, this.nameCollection - start);
                Buffer.BlockCopy(this.lastUri, start, buffer, offset + total, n);
                total += n;
                this.activePath += n;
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
            while (value != -1 && count < buffer.Length - 1)
            {
                buffer[count++] = (byte)value;
                if (value == '\n')
                {
                    break;
                }
                if (value == '\r')
                {
                    if (this.Peek() == '\n' && count < buffer.Length - 1)
                    {
                        buffer[count++] = (byte)this.ReadByte();
                    }
                    break;
                }
                value = this.ReadByte();
            }
            buffer[count] = 0;
        }
    }
}
