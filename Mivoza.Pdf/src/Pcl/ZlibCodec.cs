using System;
using System.IO;
using System.IO.Compression;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Flate codec with zlib framing (RFC 1950) over DeflateStream: a two-byte header, the
    /// deflate data and the Adler-32 checksum of the uncompressed data. Data is pushed in with
    /// Write and the result goes to the target stream.
    /// </summary>
    internal class ZlibCodec
    {
        /// <summary>
        /// Target stream, mode (activeValues compresses, lastUri decompresses) and deflate stream.
        /// </summary>
        private Stream target;
        private FlateCodecMode mode;
        private DeflateStream deflater;

        /// <summary>
        /// Compression: level, Adler-32 sums and the count of bytes taken in.
        /// </summary>
        private FlateCompressionLevel level;
        private uint adlerA = 1;
        private uint adlerB = 0;
        private long bytesIn;

        /// <summary>
        /// Decompression: bytes still to skip before and after the deflate data, whether the
        /// deflate data has ended, and the stream the inflater reads from.
        /// </summary>
        private int headerLeft = 2;
        private int trailerLeft = 4;
        private bool finished;
        private InputQueue input;
        private byte[] buffer;

        internal ZlibCodec(Stream target, FlateCodecMode mode, FlateCompressionLevel level)
        {
            this.target = target;
            this.mode = mode;
            this.level = level;
        }

        /// <summary>
        /// Passes count bytes through the codec. When decompressing, returns how many of these
        /// bytes lie after the end of the compressed data (checksum excluded), so the caller can
        /// step back over them; otherwise returns 0.
        /// </summary>
        internal int Write(byte[] data, int offset, int count)
        {
            if (this.mode == FlateCodecMode.Compress)
            {
                this.Compress(data, offset, count);
                return 0;
            }
            return this.Decompress(data, offset, count);
        }

        /// <summary>
        /// Ends the data: a compressed stream gets its final block and checksum.
        /// </summary>
        internal void Finish()
        {
            if (this.mode == FlateCodecMode.Compress)
            {
                if (this.deflater == null)
                {
                    this.Compress(new byte[0], 0, 0);
                }

                this.deflater.Dispose();
                if (this.bytesIn == 0)
                {
                    // An empty final block, since DeflateStream writes nothing for no data.
                    this.target.WriteByte(0x03);
                    this.target.WriteByte(0x00);
                }

                uint adler = (this.adlerB << 16) | this.adlerA;
                this.target.WriteByte((byte)(adler >> 24));
                this.target.WriteByte((byte)(adler >> 16));
                this.target.WriteByte((byte)(adler >> 8));
                this.target.WriteByte((byte)adler);
            }
        }

        /// <summary>
        /// Releases the deflate stream; the target stream stays open.
        /// </summary>
        internal void Close()
        {
            if (this.deflater != null)
            {
                this.deflater.Dispose();
                this.deflater = null;
            }
        }

        private void Compress(byte[] data, int offset, int count)
        {
            if (this.deflater == null)
            {
                int level = (int)this.level;
                CompressionLevel compressionLevel = level <= 0 ? CompressionLevel.NoCompression : (level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal);
                this.target.WriteByte(0x78);
                this.target.WriteByte((byte)(level < 6 ? 0x01 : 0x9C));
                this.deflater = new DeflateStream(this.target, compressionLevel, true);
            }

            for (int i = offset; i < offset + count; i++)
            {
                this.adlerA = (this.adlerA + data[i]) % 65521;
                this.adlerB = (this.adlerB + this.adlerA) % 65521;
            }
            this.bytesIn += count;
            this.deflater.Write(data, offset, count);
        }

        private int Decompress(byte[] data, int offset, int count)
        {
            if (this.finished)
            {
                return this.SkipTrailer(count);
            }

            while (this.headerLeft > 0 && count > 0)
            {
                // A preset dictionary flag (0x20 in the second byte) adds a four-byte dictionary id.
                if (this.headerLeft == 1 && (data[offset] & 0x20) != 0)
                {
                    this.headerLeft += 4;
                }
                this.headerLeft--;
                offset++;
                count--;
            }

            if (this.deflater == null)
            {
                this.input = new InputQueue();
                this.buffer = new byte[16384];
                this.deflater = new DeflateStream(this.input, CompressionMode.Decompress, true);
            }

            this.input.Add(data, offset, count);
            this.input.Starved = false;
            int read;
            while ((read = this.deflater.Read(this.buffer, 0, this.buffer.Length)) > 0)
            {
                this.target.Write(this.buffer, 0, read);
            }

            // The inflater stops without asking for more input only at the end of the deflate data.
            if (!this.input.Starved)
            {
                this.finished = true;
                return this.SkipTrailer(this.input.Count);
            }
            return 0;
        }

        private int SkipTrailer(int count)
        {
            int skip = Math.Min(this.trailerLeft, count);
            this.trailerLeft -= skip;
            return count - skip;
        }

        /// <summary>
        /// Input of the inflater. It hands out one byte per read, so the inflater never takes
        /// bytes beyond the end of the deflate data, and it notes when it had nothing to give.
        /// </summary>
        private class InputQueue : Stream
        {
            private byte[] data = new byte[0];
            private int start;
            private int end;

            internal bool Starved;

            internal int Count
            {
                get { return this.end - this.start; }
            }

            internal void Add(byte[] bytes, int offset, int count)
            {
                if (this.end + count > this.data.Length)
                {
                    byte[] grown = this.Count + count > this.data.Length ? new byte[(this.Count + count) * 2] : this.data;
                    Array.Copy(this.data, this.start, grown, 0, this.Count);
                    this.end = this.Count;
                    this.start = 0;
                    this.data = grown;
                }
                Array.Copy(bytes, offset, this.data, this.end, count);
                this.end += count;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (this.start == this.end || count == 0)
                {
                    this.Starved = true;
                    return 0;
                }
                buffer[offset] = this.data[this.start++];
                return 1;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
