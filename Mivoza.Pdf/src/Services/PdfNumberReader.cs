using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Services
{
    /// <summary>
    /// This class provides tools to read numbers from the stream.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfNumberReader
    {

        /// <summary>
        /// Reads byte from the stream and move cursor.
        /// </summary>
        /// <param name="stream">Stream to read byte from.</param>
        /// <returns>Read byte.</returns>
        public static int ReadByte(Stream stream)
        {
            int b = stream.ReadByte();

            return b;
        }

        /// <summary>
        /// Reads F2Dot14 from the stream and move cursor.
        /// </summary>
        /// <param name="stream">Stream to read short from.</param>
        /// <param name="buffer">Reustable buffer of length 4+.</param>
        /// <returns>Read F2Dot14.</returns>
        public static double ReadF2Dot14(Stream stream, byte[] buffer)
        {
            ushort i = PdfNumberReader.ReadUShort(stream, buffer);

            // The top two bits of the value hold the signed integer part.
            ushort a = (ushort)(i >> 14);

            if ((a & 0x02) == 0x02)
            {
                // Sign-extends the 2-bit integer part, so the bit pattern 11 becomes -1 and 10
                // becomes -2.
                a |= 0xfffe;
            }

            short s = (short)a;

            // The low 14 bits are the fraction over 16384. For example, 0x7000 gives 1 +
            // 0x3000/0x4000 = 1.75.
            return s + ((i & 0x3fff) / (float)0x4000);
        }

        /// <summary>
        /// Reads uint from the stream and move cursor.
        /// </summary>
        /// <param name="stream">Stream to read short from.</param>
        /// <param name="buffer">Reustable buffer of length 4+.</param>
        /// <returns>Read uint.</returns>
        public static uint ReadUInt(Stream stream, byte[] buffer)
        {
            return (uint)PdfNumberReader.ReadInt(stream, buffer);
        }

        /// <summary>
        /// Reads int from the stream and move cursor.
        /// </summary>
        /// <param name="stream">Stream to read short from.</param>
        /// <param name="buffer">Reustable buffer of length 4+.</param>
        /// <returns>Read int.</returns>
        public static int ReadInt(Stream stream, byte[] buffer)
        {
            // The return value of Read is ignored, so a short read leaves stale bytes in the
            // buffer.
            stream.Read(buffer, 0, 4);

            // The four bytes are big-endian, and a high bit in buffer[0] yields a negative result.
            return (buffer[0] << 24)
                + (buffer[1] << 16)
                + (buffer[2] << 8)
                + (buffer[3]);
        }

        /// <summary>
        /// Reads 24bit uint from the stream and move cursor.
        /// </summary>
        /// <param name="stream">Stream to read short from.</param>
        /// <param name="buffer">Reustable buffer of length 3+.</param>
        /// <returns>Read 24bit uint.</returns>
        public static uint ReadUInt24(Stream stream, byte[] buffer)
        {
            stream.Read(buffer, 0, 3);

            return ((uint)buffer[0] << 16) +
                ((uint)buffer[1] << 8) +
                ((uint)buffer[2]);
        }

        /// <summary>
        /// Reads Fixed from the stream and move cursor.
        /// </summary>
        /// <param name="stream">Stream to read short from.</param>
        /// <param name="buffer">Reustable buffer of length 4+.</param>
        /// <returns>Read Fixed.</returns>
        public static double ReadFixed(Stream stream, byte[] buffer)
        {
            // This is a signed 16.16 fixed-point value, so 0x00018000 gives 1.5. The
            // division uses float precision.
            return PdfNumberReader.ReadInt(stream, buffer) / 65536f;
        }

        /// <summary>
        /// Reads unsigned short from the stream and move cursor.
        /// </summary>
        /// <param name="stream">Stream to read short from.</param>
        /// <param name="buffer">Reustable buffer of length 2+.</param>
        /// <returns>Read unsigned short.</returns>
        public static ushort ReadUShort(Stream stream, byte[] buffer)
        {
            stream.Read(buffer, 0, 2);

            // Big-endian, so the bytes 0x01 0x02 give 258.
            return (ushort)((buffer[0] << 8) + buffer[1]);
        }

        /// <summary>
        /// Reads short from the stream and move cursor.
        /// </summary>
        /// <param name="stream">Stream to read short from.</param>
        /// <param name="buffer">Reustable buffer of length 2+.</param>
        /// <returns>Read short.</returns>
        public static short ReadShort(Stream stream, byte[] buffer)
        {
            // The cast reinterprets the bits as signed, so 0xFFFF gives -1.
            return (short)PdfNumberReader.ReadUShort(stream, buffer);
        }
    }
}
