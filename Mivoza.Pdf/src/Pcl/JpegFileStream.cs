using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Reads the markers of a JPEG file up to the start of the scan: size and number of
    /// components from the frame header, and the Adobe APP14 marker, whose presence means the
    /// components are stored inverted (Adobe CMYK files). The stream is left where it was.
    /// </summary>
    internal class JpegFileStream
    {
        private Stream stream;

        internal JpegFileStream(Stream stream)
        {
            this.stream = stream;
            this.DataType = ImageSourceType.jpeg;
        }

        internal int Width { get; set; }

        internal int Height { get; set; }

        internal int Components { get; set; }

        internal bool IsInverted { get; set; }

        internal ImageSourceType DataType { get; set; }

        /// <summary>
        /// Reads the markers. A stream that does not start with the JPEG start-of-image marker
        /// leaves the size at 0.
        /// </summary>
        internal void ReadJpeg()
        {
            long position = this.stream.Position;
            try
            {
                if (this.stream.ReadByte() != 0xFF || this.stream.ReadByte() != 0xD8)
                {
                    return;
                }

                while (true)
                {
                    int marker = this.stream.ReadByte();
                    if (marker == -1)
                    {
                        return;
                    }
                    if (marker != 0xFF)
                    {
                        continue;
                    }

                    // Fill bytes (0xFF) may come before the marker code.
                    do
                    {
                        marker = this.stream.ReadByte();
                    }
                    while (marker == 0xFF);

                    // Start of scan, end of image or end of stream: the header is over.
                    if (marker == 0xDA || marker == 0xD9 || marker == -1)
                    {
                        return;
                    }
                    // Markers without a length.
                    if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    {
                        continue;
                    }

                    int length = this.ReadWord();
                    if (length < 2)
                    {
                        return;
                    }
                    byte[] segment = new byte[length - 2];
                    if (this.ReadFully(segment) != segment.Length)
                    {
                        return;
                    }

                    // Frame headers: baseline, extended, progressive and lossless, Huffman or
                    // arithmetic coded (C0 to CF without C4, C8 and CC).
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC && segment.Length >= 6)
                    {
                        this.Height = (segment[1] << 8) | segment[2];
                        this.Width = (segment[3] << 8) | segment[4];
                        this.Components = segment[5];
                    }
                    else if (marker == 0xEE && segment.Length >= 5 && segment[0] == 'A' && segment[1] == 'd' && segment[2] == 'o' && segment[3] == 'b' && segment[4] == 'e')
                    {
                        this.IsInverted = true;
                    }
                }
            }
            finally
            {
                this.stream.Position = position;
            }
        }

        private int ReadWord()
        {
            int high = this.stream.ReadByte();
            int low = this.stream.ReadByte();
            if (high == -1 || low == -1)
            {
                return -1;
            }
            return (high << 8) | low;
        }

        private int ReadFully(byte[] buffer)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                int read = this.stream.Read(buffer, total, buffer.Length - total);
                if (read <= 0)
                {
                    break;
                }
                total += read;
            }
            return total;
        }
    }
}
