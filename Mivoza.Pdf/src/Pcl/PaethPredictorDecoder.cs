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
        private byte[] activeValues;
        private byte[] lastUri;
        private int activeGenerator;

        /// <summary>
        /// Starts a new image. The row above the first row is all zero; when nameCollection is
        /// true the caller primes it by passing that row through Decode first.
        /// </summary>
        internal void Start(bool nameCollection, byte[] activePath, byte[] optionsDisposed)
        {
            this.activeValues = new byte[optionsDisposed.Length];
            this.lastUri = new byte[optionsDisposed.Length];
            this.activeGenerator = 0;
        }

        /// <summary>
        /// Number of bytes given out when count more bytes are passed in: whole rows only.
        /// </summary>
        internal int GetOutputLength(int count)
        {
            return ((this.activeGenerator + count) / this.activeValues.Length) * this.activeValues.Length;
        }

        /// <summary>
        /// Decodes count bytes; each completed row is written to output at outputOffset and
        /// onward. A null output takes no rows, as GetOutputLength reported none.
        /// </summary>
        internal void Decode(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            for (int i = inputOffset; i < inputOffset + count; i++)
            {
                int x = this.activeGenerator;
                int left = x > 0 ? this.activeValues[x - 1] : 0;
                int up = this.lastUri[x];
                int upLeft = x > 0 ? this.lastUri[x - 1] : 0;
                this.activeValues[x] = (byte)(input[i] + Paeth(left, up, upLeft));
                this.activeGenerator++;

                if (this.activeGenerator == this.activeValues.Length)
                {
                    if (output != null)
                    {
                        Array.Copy(this.activeValues, 0, output, outputOffset, this.activeValues.Length);
                        outputOffset += this.activeValues.Length;
                    }
                    byte[] row = this.lastUri;
                    this.lastUri = this.activeValues;
                    this.activeValues = row;
                    this.activeGenerator = 0;
                }
            }
        }

        /// <summary>
        /// Size needed for the final output: the incomplete last row, if any.
        /// </summary>
        internal int GetFinalOutputLength(int count)
        {
            return this.activeGenerator + count;
        }

        /// <summary>
        /// Gives out the incomplete last row as it stands, returns its length and starts over with
        /// an all-zero row above.
        /// </summary>
        internal int Finish(byte[] output, int outputOffset)
        {
            int length = this.activeGenerator;
            Array.Copy(this.activeValues, 0, output, outputOffset, length);
            this.activeGenerator = 0;
            Array.Clear(this.lastUri, 0, this.lastUri.Length);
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
