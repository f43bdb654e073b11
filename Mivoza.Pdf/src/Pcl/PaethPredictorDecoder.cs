using System;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Streaming Paeth predictor decoder (PNG filter type 4) over rows of one byte per pixel.
    /// Input is taken in any amount; a row is given out once it is complete, decoded against the
    /// row above it. The row length is the length of the template row passed to Start.
    /// </summary>
    internal class PaethPredictorDecoder
    {
        private byte[] currentRow;
        private byte[] previousRow;
        private int rowPosition;

        /// <summary>
        /// Starts a new image. The row above the first row is all zero; when nameCollection is
        /// true the caller primes it by passing that row through Decode first.
        /// </summary>
        internal void Start(bool nameCollection, byte[] activePath, byte[] optionsDisposed)
        {
            this.currentRow = new byte[optionsDisposed.Length];
            this.previousRow = new byte[optionsDisposed.Length];
            this.rowPosition = 0;
        }

        /// <summary>
        /// Number of bytes given out when count more bytes are passed in: whole rows only.
        /// </summary>
        internal int GetOutputLength(int count)
        {
            return ((this.rowPosition + count) / this.currentRow.Length) * this.currentRow.Length;
        }

        /// <summary>
        /// Decodes count bytes; each completed row is written to output at outputOffset and
        /// onward. A null output takes no rows, as GetOutputLength reported none.
        /// </summary>
        internal void Decode(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            for (int i = inputOffset; i < inputOffset + count; i++)
            {
                int x = this.rowPosition;
                int left = x > 0 ? this.currentRow[x - 1] : 0;
                int up = this.previousRow[x];
                int upLeft = x > 0 ? this.previousRow[x - 1] : 0;
                this.currentRow[x] = (byte)(input[i] + Paeth(left, up, upLeft));
                this.rowPosition++;

                if (this.rowPosition == this.currentRow.Length)
                {
                    if (output != null)
                    {
                        Array.Copy(this.currentRow, 0, output, outputOffset, this.currentRow.Length);
                        outputOffset += this.currentRow.Length;
                    }
                    byte[] row = this.previousRow;
                    this.previousRow = this.currentRow;
                    this.currentRow = row;
                    this.rowPosition = 0;
                }
            }
        }

        /// <summary>
        /// Size needed for the final output: the incomplete last row, if any.
        /// </summary>
        internal int GetFinalOutputLength(int count)
        {
            return this.rowPosition + count;
        }

        /// <summary>
        /// Gives out the incomplete last row as it stands, returns its length and starts over with
        /// an all-zero row above.
        /// </summary>
        internal int Finish(byte[] output, int outputOffset)
        {
            int length = this.rowPosition;
            Array.Copy(this.currentRow, 0, output, outputOffset, length);
            this.rowPosition = 0;
            Array.Clear(this.previousRow, 0, this.previousRow.Length);
            return length;
        }

        private static int Paeth(int left, int up, int upLeft)
        {
            int p = left + up - upLeft;
            int pa = Math.Abs(p - left);
            int pb = Math.Abs(p - up);
            int pc = Math.Abs(p - upLeft);
            if (pa <= pb && pa <= pc)
            {
                return left;
            }
            return pb <= pc ? up : upLeft;
        }
    }
}
