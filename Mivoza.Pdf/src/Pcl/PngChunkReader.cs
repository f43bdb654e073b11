using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reads the big-endian fields of PNG chunks: four-byte lengths, types and sizes, and single
    /// bytes. Missing bytes at the end of the stream read as 0.
    /// </summary>
    internal class PngChunkReader
    {
        private Stream stream;

        internal PngChunkReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Reads a big-endian 32-bit integer.
        /// </summary>
        internal int ReadInt32()
        {
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                value = (value << 8) | this.ReadByte();
            }
            return value;
        }

        /// <summary>
        /// Reads one byte.
        /// </summary>
        internal int ReadByte()
        {
            int value = this.stream.ReadByte();
            return value == -1 ? 0 : value;
        }
    }
}
