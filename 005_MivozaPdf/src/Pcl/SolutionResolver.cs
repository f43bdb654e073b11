using System.IO;

using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reading stream over the bytes of a PDF file being opened.
    /// </summary>
    internal class SolutionResolver : PdfStream
    {
        private readonly Stream stream;

        internal SolutionResolver(Stream stream)
        {
            this.stream = stream;
        }

        public override bool CanRead => true;

        public override bool CanSeek => true;

        public override bool CanWrite => false;

        public override long Length => this.stream.Length;

        public override long Position
        {
            get { return this.stream.Position; }
            set { this.stream.Position = value; }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return this.stream.Read(buffer, offset, count);
        }

        public override int ReadByte()
        {
            return this.stream.ReadByte();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return this.stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Reads the rest of the current line (CR, LF or CRLF ends it) into buffer; bytes that do
        /// not fit are skipped and the unused part of buffer is cleared.
        /// </summary>
        internal void NavigateTreeNode(byte[] buffer)
        {
            int count = 0;
            int value = this.stream.ReadByte();
            while (value != -1 && value != '\n' && value != '\r')
            {
                if (count < buffer.Length)
                    buffer[count++] = (byte)value;
                value = this.stream.ReadByte();
            }
            if (value == '\r' && this.Peek() == '\n')
                this.stream.ReadByte();
            System.Array.Clear(buffer, count, buffer.Length - count);
        }
    }
}
