using System.IO;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Reads unsigned values of 1 to 32 bits from a stream, high bit first, as sample tables
    /// and shading data pack them.
    /// </summary>
    public class BitStreamReader
    {
        private Stream activeValues;
        private ulong lastUri;
        private int activeGenerator;
        private bool nameCollection;

        public BitStreamReader(Stream stream)
        {
            this.activeValues = stream;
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
                if (!this.nameCollection || !this.activeValues.CanSeek)
                {
                    return this.nameCollection;
                }
                return this.activeGenerator >= 8 || this.activeValues.Position < this.activeValues.Length;
            }
            set
            {
                this.nameCollection = value;
            }
        }

        /// <summary>
        /// The next count bits as an unsigned number; bits past the end of the stream read as 0.
        /// </summary>
        public int ReadBits(int count)
        {
            while (this.activeGenerator < count)
            {
                int value = this.activeValues.ReadByte();
                if (value < 0)
                {
                    this.MoreData = false;
                    value = 0;
                }
                this.lastUri = (this.lastUri << 8) | (uint)value;
                this.activeGenerator += 8;
            }
            this.activeGenerator -= count;
            return (int)((this.lastUri >> this.activeGenerator) & ((1UL << count) - 1));
        }
    }
}
