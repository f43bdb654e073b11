/*
 * Presents a fixed-length slice of another stream that begins where that stream stood when the
 * slice was made. Position counts from that start, and setting it seeks the base stream to start
 * plus position. Reads are cut at the slice length and advance the slice position. Writes,
 * flushing and the capability flags pass straight to the base stream, and writes leave the slice
 * position unchanged.
 */
using System.IO;
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Window onto a section of baseStream that starts where that stream stood at construction
    /// and is length bytes long; positions here are relative to that start.
    /// </summary>
    internal class StreamSection : Stream
    {
        private Stream baseStream;
        private long position;
        private long start;
        private long length;
        internal StreamSection(Stream baseStream, long length)
        {
            this.baseStream = baseStream;
            this.length = length;
            this.position = 0;
            // The base stream must already stand at the section's first byte when this runs.
            this.start = baseStream.Position;
        }
        public override long Length
        {
            get { return this.length; }
        }
        public override long Position
        {
            get { return this.position; }
            set
            {
                // Values equal to the current position, or at or past length, are ignored, so with
                // length 10, setting 10 leaves the position as it was.
                if ((value != this.Position) && (value < this.length))
                {
                    this.position = value;
                    this.baseStream.Seek(this.start + this.position, SeekOrigin.Begin);
                }
            }
        }
        public override bool CanRead
        {
            get { return this.baseStream.CanRead; }
        }
        public override bool CanWrite
        {
            get { return this.baseStream.CanWrite; }
        }
        public override bool CanSeek
        {
            get { return this.baseStream.CanSeek; }
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Clamps the request to the bytes left: length 10, position 8 and count 5 read at most
            // 2. No seek is done, so the base stream must still stand at start + position.
            if ((this.position + count) > this.length)
            {
                count = (int)(this.length - this.position);
            }
            int bytesRead = this.baseStream.Read(buffer, offset, count);
            this.position += bytesRead;
            return bytesRead;
        }
        public override int ReadByte()
        {
            if (this.position < this.length)
            {
                // The position advances even when the base stream returns -1.
                this.position++;
                return this.baseStream.ReadByte();
            }
            return -1;
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            this.baseStream.Write(buffer, offset, count);
        }
        public override void WriteByte(byte value)
        {
            this.baseStream.WriteByte(value);
        }
        public override void SetLength(long value)
        {
            // Changes only this section's length; the base stream is not resized.
            this.length = value;
        }
        public override void Flush()
        {
            this.baseStream.Flush();
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            SeekOrigin seekOrigin = origin;
            switch (seekOrigin)
            {
                case SeekOrigin.Begin:
                    {
                        // Each case goes through the Position setter, so its ignore rule applies,
                        // and the returned value is the unchanged position when a target is
                        // rejected.
                        this.Position = offset;
                        break;
                    }
                case SeekOrigin.Current:
                    {
                        this.Position = this.Position + offset;
                        break;
                    }
                case SeekOrigin.End:
                    {
                        // This adds offset to the length, so a negative offset moves back
                        // from the end.
                        this.Position = this.length + offset;
                        break;
                    }
            }
            return this.Position;
        }
    }
}
