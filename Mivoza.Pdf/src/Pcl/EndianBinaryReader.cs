using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Binary reader over a stream for TIFF and PFM data, with the byte order chosen at
    /// construction. Reads past the end give the bytes that were there, padded with zeros.
    /// </summary>
    internal class EndianBinaryReader
    {
        private readonly Stream stream;
        private readonly bool bigEndian;

        internal EndianBinaryReader(Stream stream, bool bigEndian)
        {
            this.stream = stream;
            this.bigEndian = bigEndian;
        }

        /// <summary>
        /// The stream being read.
        /// </summary>
        internal Stream BaseStream
        {
            get { return this.stream; }
        }

        /// <summary>
        /// Reads one byte; -1 at the end of the stream.
        /// </summary>
        internal int ReadByte()
        {
            return this.stream.ReadByte();
        }

        /// <summary>
        /// Reads an unsigned 16-bit value.
        /// </summary>
        internal ushort ReadUInt16()
        {
            return (ushort)this.ReadValue(2);
        }

        /// <summary>
        /// Reads a signed 16-bit value.
        /// </summary>
        internal short ReadInt16()
        {
            return (short)this.ReadValue(2);
        }

        /// <summary>
        /// Reads an unsigned 32-bit value.
        /// </summary>
        internal uint ReadUInt32()
        {
            return (uint)this.ReadValue(4);
        }

        /// <summary>
        /// Reads count bytes.
        /// </summary>
        internal byte[] ReadBytes(int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = this.stream.Read(data, read, count - read);
                if (n <= 0)
                    break;
                read += n;
            }
            return data;
        }

        private ulong ReadValue(int size)
        {
            byte[] data = this.ReadBytes(size);
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                int index = this.bigEndian ? i : size - 1 - i;
                value = (value << 8) | data[index];
            }
            return value;
        }
    }
}
