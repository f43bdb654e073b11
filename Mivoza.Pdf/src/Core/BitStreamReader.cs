using System.IO;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Reads unsigned values of 1 to 32 bits from a stream, high bit first, as sample tables
    /// and shading data pack them.
    /// </summary>
    public class BitStreamReader
    {
        private Stream stream;
        private ulong bitBuffer;
        private int bufferedBits;
        private bool moreData;

        public BitStreamReader(Stream stream)
        {
            this.stream = stream;
            this.MoreData = true;
        }

        /// <summary>
        /// False once a read ran past the end of the stream, or when only the padding bits of
        /// the last byte are left.
        /// </summary>
        public bool MoreData
        {
            get
            {
                if (!this.moreData || !this.stream.CanSeek)
                {
                    return this.moreData;
                }
                return this.bufferedBits >= 8 || this.stream.Position < this.stream.Length;
            }
            set
            {
                this.moreData = value;
            }
        }

        /// <summary>
        /// The next count bits as an unsigned number; bits past the end of the stream read as 0.
        /// </summary>
        public int ReadBits(int count)
        {
            while (this.bufferedBits < count)
            {
                int value = this.stream.ReadByte();
                if (value < 0)
                {
                    this.MoreData = false;
                    value = 0;
                }
                this.bitBuffer = (this.bitBuffer << 8) | (uint)value;
                this.bufferedBits += 8;
            }
            this.bufferedBits -= count;
            return (int)((this.bitBuffer >> this.bufferedBits) & ((1UL << count) - 1));
        }
    }
}
