/*
 * Reads samples from a PdfVisualImage's stream as pairs of bytes: the unpacked sample value, then
 * an alpha of 0 or 255 taken from the image's chroma key range. The constructor fixes the packed
 * row length from BitsPerComponent. Every read seeks the image stream to y * rowLength plus the
 * byte that holds x, then reads only the bytes that span the request.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    using Mivoza.Pdf.Content;
    using Mivoza.Pdf.Rendering.Core.PixelProviders;

    internal class LabPixelProvider : PixelProvider

    {
        /// <summary>
        /// Bytes per stored row, rounded up to whole bytes; it stays 0 when BitsPerComponent is not
        /// 1, 2, 4 or 8.
        /// </summary>
        private int rowLength;

        /// <summary>
        /// Byte offset of the current read, recomputed on every call before the stream is
        /// positioned.
        /// </summary>
        private int streamPosition;



        internal LabPixelProvider(PdfVisualImage visualImage)

            : base(visualImage)

        {
            // rowLength counts one packed sample per pixel, with each row padded out to a whole
            // byte.
            switch (visualImage.BitsPerComponent)

            {
                case 1:

                    // Eight samples fit in a byte, rounded up: a width of 10 gives (10 + 7) / 8 =
                    // 2 bytes.
                    rowLength = (visualImage.Width + 7) / 8;

                    break;



                case 2:

                    // Four samples fit in a byte: a width of 10 gives (10 + 3) / 4 = 3 bytes.
                    rowLength = (visualImage.Width + 3) / 4;

                    break;



                case 4:

                    rowLength = (visualImage.Width + 1) / 2;

                    break;



                case 8:

                    rowLength = visualImage.Width;

                    break;
            }
        }



        /// <summary>
        /// Fills two bytes at offset, value then alpha, through a one-pixel GetPixels call.
        /// </summary>
        internal override void GetPixel(int x, int y, byte[] buffer, int offset)

        {
            GetPixels(x, y, 1, buffer, offset);
        }



        internal override void GetPixels(int x, int y, int count, byte[] buffer, int offset)

        {
            int[] keyMask = image.ChromaKeyMask;
            if (keyMask == null || keyMask.Length < 2)
            {
                // With fewer than two key entries the range becomes -1..-1, which no sample
                // (0..255) can fall in, so every alpha comes out 255.
                keyMask = new int[] { -1, -1 };
            }

            // A depth other than 1, 2, 4 or 8 matches no branch, so the buffer is left as it was.
            if (image.BitsPerComponent == 1)
            {
                // Counts the bytes that span the run, starting from x's bit within its byte. For x
                // = 10 and count = 3 this gives (2 + 3 + 7) / 8 = 1 byte, read at y * rowLength +
                // 1. Pixel 10 then comes from a shift of 5 and pixel 12 from a shift of 3, highest
                // bit first.
                int byteCount = (x % 8 + count + 7) / 8;
                byte[] rowData = new byte[byteCount];
                this.streamPosition = y * this.rowLength + x / 8;
                image.ImageStream.Position = this.streamPosition;

                int readCount = image.ImageStream.Read(rowData, 0, byteCount);

                for (int index = 0; index < count; index++)
                {
                    // The value stays 0 or 1 and is not scaled, and the key range is compared
                    // against that raw value.
                    buffer[offset + 2 * index] = (byte)(rowData[(index + x % 8) / 8] >> (7 - (index + x) % 8) & 1);
                    buffer[offset + 2 * index + 1] = buffer[offset + 2 * index] >= keyMask[0] && buffer[offset + 2 * index] <= keyMask[1] ? (byte)0 : (byte)255;
                }
            }
            else if (image.BitsPerComponent == 2)
            {
                // For x = 5 and count = 2 this gives (1 + 2 + 3) / 4 = 1 byte at y * rowLength +
                // 1; pixel 5 is taken with a shift of 4 and pixel 6 with a shift of 2.
                int byteCount = (x % 4 + count + 3) / 4;
                byte[] rowData = new byte[byteCount];
                this.streamPosition = y * this.rowLength + x / 4;
                image.ImageStream.Position = this.streamPosition;

                int readCount = image.ImageStream.Read(rowData, 0, byteCount);
                for (int index = 0; index < count; index++)
                {
                    buffer[offset + 2 * index] = (byte)(rowData[(index + x % 4) / 4] >> (2 * (3 - (index + x) % 4)) & 3);
                    buffer[offset + 2 * index + 1] = buffer[offset + 2 * index] >= keyMask[0] && buffer[offset + 2 * index] <= keyMask[1] ? (byte)0 : (byte)255;
                }
            }
            else if (image.BitsPerComponent == 4)
            {
                int byteCount = (x % 2 + count + 1) / 2;
                byte[] rowData = new byte[byteCount];
                this.streamPosition = y * this.rowLength + x / 2;
                image.ImageStream.Position = this.streamPosition;

                int readCount = image.ImageStream.Read(rowData, 0, byteCount);
                for (int index = 0; index < count; index++)
                {
                    buffer[offset + 2 * index] = (byte)(rowData[(index + x % 2) / 2] >> (4 * (1 - (index + x) % 2)) & 15);
                    buffer[offset + 2 * index + 1] = buffer[offset + 2 * index] >= keyMask[0] && buffer[offset + 2 * index] <= keyMask[1] ? (byte)0 : (byte)255;
                }
            }
            else if (image.BitsPerComponent == 8)
            {
                // At one byte per sample the read starts at y * rowLength + x and covers exactly
                // count bytes.
                int byteCount = count;
                byte[] rowData = new byte[byteCount];
                this.streamPosition = y * this.rowLength + x;
                image.ImageStream.Position = this.streamPosition;

                int readCount = image.ImageStream.Read(rowData, 0, byteCount);
                for (int index = 0; index < count; index++)
                {
                    buffer[offset + 2 * index] = rowData[index];
                    buffer[offset + 2 * index + 1] = rowData[index] >= keyMask[0] && rowData[index] <= keyMask[1] ? (byte)0 : (byte)255;
                }
            }
        }
    }
}
