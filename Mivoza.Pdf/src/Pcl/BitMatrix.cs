using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Represents a 2D matrix of bits. x is the column position and y is the row position.
    /// The origin is at the top-left.
    /// </summary>
    internal sealed class BitMatrix
    {
        /// <summary>
        /// Each row starts on its own int and is rowSize ints long, so bit (x, y) is in bits[y *
        /// rowSize + (x &gt;&gt; 5)] at position x &amp; 31.
        /// </summary>
        internal int width;
        internal int height;
        internal int rowSize;
        internal int[] bits;

        /// <summary>
        /// Creates an empty square matrix.
        /// </summary>
        internal BitMatrix(int size)
            : this(size, size)
        {
        }

        /// <summary>
        /// Creates an empty matrix.
        /// </summary>
        internal BitMatrix(int width, int height)
        {
            if (width < 1 || height < 1)
            {
                throw new ArgumentException("Width and Height cannot be less than zero.");
            }
            this.width = width;
            this.height = height;
            // rowSize is width rounded up to whole ints. Width 40 gives 2, so a 40 x 10 matrix
            // uses 20 ints.
            int rowSize = width >> 5;
            if ((width & 0x1F) != 0)
            {
                rowSize++;
            }
            this.rowSize = rowSize;
            bits = new int[rowSize * height];
        }

        /// <summary>
        /// Gets the requested bit, where true means black.
        /// </summary>
        internal bool Get(int x, int y)
        {
            // There is no bounds check against width. An x up to rowSize * 32 - 1 falls in the
            // row's padding; beyond that it reads the next row.
            int offset = y * rowSize + (x >> 5);
            return ((bits[offset] >> (x & 0x1F)) & 1) != 0;
        }

        /// <summary>
        /// Sets the given bit.
        /// </summary>
        internal void Set(int x, int y)
        {
            int offset = y * rowSize + (x >> 5);
            bits[offset] |= 1 << (x & 0x1F);
        }

        /// <summary>
        /// Flips the given bit.
        /// </summary>
        internal void Flip(int x, int y)
        {
            int offset = y * rowSize + (x >> 5);
            bits[offset] ^= 1 << (x & 0x1F);
        }

        /// <summary>
        /// Clears all bits (sets to false).
        /// </summary>
        internal void Clear()
        {
            int max = bits.Length;
            for (int i = 0; i < max; i++)
            {
                bits[i] = 0;
            }
        }

        /// <summary>
        /// Sets a rectangular region of the matrix to true.
        /// </summary>
        internal void SetRegion(int left, int top, int regionWidth, int regionHeight)
        {
            if (top < 0 || left < 0)
            {
                throw new ArgumentException("Left and top must be greater than 0.");
            }
            if (regionHeight < 1 || regionWidth < 1)
            {
                throw new ArgumentException("Height and Width must greater than 1");
            }

            // right and bottom are exclusive, so a region ending exactly at width or height fits.
            int right = left + regionWidth;
            int bottom = top + regionHeight;

            if (bottom > height || right > width)
            {
                throw new ArgumentException("Region does not fit the matrix");
            }

            for (int y = top; y < bottom; y++)
            {
                int offset = y * rowSize;
                for (int x = left; x < right; x++)
                {
                    bits[offset + (x >> 5)] |= 1 << (x & 0x1F);
                }
            }
        }

        /// <summary>
        /// Retrieves one row of the matrix as a bit array.
        /// </summary>
        internal BitArray GetRow(int y, BitArray row)
        {
            // A row shorter than width is replaced, not resized, so the caller must use the
            // returned array.
            if (row == null || row.GetSize() < width)
            {
                row = new BitArray(width);
            }
            int offset = y * rowSize;
            for (int i = 0; i < rowSize; i++)
            {
                // Copies whole words, so padding bits past width come along. In a longer row,
                // words after the first rowSize keep their old contents.
                row.SetBulk(i << 5, bits[offset + i]);
            }
            return row;
        }

        /// <summary>
        /// Returns the width of the matrix.
        /// </summary>
        internal int GetWidth()
        {
            return width;
        }

        /// <summary>
        /// Returns the height of the matrix.
        /// </summary>
        internal int GetHeight()
        {
            return height;
        }

        internal int GetDimension()
        {
            return width;
        }

        /// <summary>
        /// Returns a string representation of the matrix.
        /// </summary>
        public string ToText()
        {
            StringBuilder result = new StringBuilder(height * (width + 1));

            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    result.Append(Get(col, row) ? "X " : "  ");
                }
                result.Append('\n');
            }
            return result.ToString();
        }
    }
}
