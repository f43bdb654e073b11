using System.IO;
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Window onto a section of activeValues that starts where that stream stood at construction
    /// and is lastUri bytes long; positions here are relative to that start.
    /// </summary>
    internal class StreamSection : Stream
    {
        private Stream activeValues;
        private long lastUri;
        private long activeGenerator;
        private long nameCollection;
        internal StreamSection(Stream activeValues, long lastUri)
        {
            this.activeValues = activeValues;
            this.nameCollection = lastUri;
            this.lastUri = 0;
            // Captured once; the underlying stream must already sit at the section start when this
            // is built.
            this.activeGenerator = activeValues.Position;
        }
        public override long Length
        {
            get { return this.nameCollection; }
        }
        public override long Position
        {
            get { return this.lastUri; }
            set
            {
                // Moves to the section end or beyond are ignored, as are moves to the current
                // position, so no seek is issued then.
                if ((value != this.Position) && (value < this.nameCollection))
                {
                    this.lastUri = value;
                    // Example: a section starting at 500 with Position set to 20 seeks the
                    // underlying stream to 520.
                    this.activeValues.Seek(this.activeGenerator + this.lastUri, SeekOrigin.Begin);
                }
            }
        }
        public override bool CanRead
        {
            get { return this.activeValues.CanRead; }
        }
        public override bool CanWrite
        {
            get { return this.activeValues.CanWrite; }
        }
        public override bool CanSeek
        {
            get { return this.activeValues.CanSeek; }
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.lastUri + count) > this.nameCollection)
            {
                // Clamps the read so it never passes the section end; at the end count becomes 0.
                count = (int)(this.nameCollection - this.lastUri);
            }
            int bytesRead = this.activeValues.Read(buffer, offset, count);
            this.lastUri += bytesRead;
            return bytesRead;
        }
        public override int ReadByte()
        {
            if (this.lastUri < this.nameCollection)
            {
                this.lastUri++;
                return this.activeValues.ReadByte();
            }
            return -1;
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            this.activeValues.Write(buffer, offset, count);
        }
        public override void WriteByte(byte value)
        {
            this.activeValues.WriteByte(value);
        }
        public override void SetLength(long value)
        {
            // Only changes the reported length; the underlying stream is untouched.
            this.nameCollection = value;
        }
        public override void Flush()
        {
            this.activeValues.Flush();
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            SeekOrigin seekOrigin = origin;
            switch (seekOrigin)
            {
                case SeekOrigin.Begin:
                    {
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
                        this.Position = this.nameCollection + offset;
                        break;
                    }
            }
            return this.Position;
        }
    }
}
