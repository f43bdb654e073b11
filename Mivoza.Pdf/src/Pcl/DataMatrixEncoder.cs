/*
 * Turns input bytes into Data Matrix codewords and maps codeword bits onto a symbol grid. Three
 * encoders override a base Encode that returns null. The ASCII one packs digit pairs and shifts
 * high bytes. The base 256 one adds a latch and length prefix and randomises every later byte. The
 * numeric one accepts only digits. The encoders keep no state, so an instance can be reused.
 * DataMatrixPlacement fills a rows-by-columns array whose cells name the codeword and bit they
 * carry, and DataMatrixSymbolSize stores one size's dimensions and codeword counts and derives its
 * data area from them.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Base type for the encoders; callers reach the chosen encoding through the virtual Encode.
    /// </summary>
    internal class DataMatrixEncoder
    {
        public DataMatrixEncoder()
        {
        }

        /// <summary>
        /// Returns null here; each subclass supplies its own codewords.
        /// </summary>
        internal virtual byte[] Encode(byte[] data)
        {
            return null;
        }
    }

    internal class DataMatrixAsciiEncoder : DataMatrixEncoder
    {
        internal DataMatrixAsciiEncoder()
        {

        }

        internal override byte[] Encode(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            MemoryStream stream = new MemoryStream();
            // i advances by one for each input byte, or by two when a digit pair is packed; an
            // empty input gives an empty array.
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < 128)
                {
                    bool written = false;
                    if ((data[i] >= 0x30 && data[i] <= 0x39) &&
                        (i + 1 < data.Length) && (data[i + 1] >= 0x30 && data[i + 1] <= 0x39))
                    {
                        // Two consecutive digits pack into one codeword, 130 plus their value, so
                        // "42" gives 172.
                        byte b = (byte)((130) + ((data[i] - 0x30) * 10) + (data[i + 1] - 0x30));
                        stream.WriteByte(b);
                        // Skips the second digit of the pair, since it is already packed into b.
                        i++;
                        written = true;
                    }
                    // 'A' (65) becomes 66, and a digit with no digit after it, such as a final '7'
                    // (55), becomes 56.
                    if (!written)
                    {
                        // Single values below 128 are written plus one.
                        stream.WriteByte((byte)(data[i] + 1));
                    }
                }
                else
                {
                    // Values of 128 and up are written as a shift codeword 235 followed by the
                    // value minus 127.
                    stream.WriteByte((byte)235);
                    // A byte of 200 becomes 235 followed by 73.
                    stream.WriteByte((byte)(data[i] - 128 + 1));
                }
            }
            return stream.ToArray();
        }
    }

    internal class DataMatrixBase256Encoder : DataMatrixEncoder
    {
        internal DataMatrixBase256Encoder()
        {
            
        }

        /// <summary>
        /// At position 1, r is (149 * 2) % 255 + 1 = 44, so a value of 10 becomes 54 and a value of
        /// 250 gives 294, which wraps to 38.
        /// </summary>
        private byte Randomize255(int value, int position)
        {
            // Position-dependent pseudo-random offset added to each value and wrapped into 0..255,
            // where position is 1-based.
            int r = ((149 * (position + 1)) % 255) + 1;
            int result = value + r;
            if (result <= 255)
            {
                return (byte)result;
            }
            return (byte)(result - 256);
        }

        internal override byte[] Encode(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            // length_score is the number of length bytes: 1 for up to 249 data bytes and 2 above
            // that.
            int length_score = 1;
            if (data.Length > 249)
            {
                length_score++;
            }

            // The layout is the latch, then the length bytes, then the data; 10 data bytes give a
            // 12-byte array and 300 give 303.
            byte[] result = new byte[1 + length_score + data.Length];
            // Latch codeword, followed by a one- or two-byte length.
            result[0] = 0xe7;
            if (data.Length <= 249)
            {
                // An empty input still gets the latch and a length byte of 0, which is then
                // randomised.
                result[1] = (byte)(data.Length);
            }
            else
            {
                // Lengths over 249 use two bytes; 300 gives 250 and 50.
                result[1] = (byte)((data.Length) / 250 + 249);
                result[2] = (byte)((data.Length) % 250);
            }

            // The data starts right after the length bytes, at index 2 or 3.
            Array.Copy(data, 0, result, 1 + length_score, data.Length);

            // Index 0, the latch codeword, is left unrandomised; every later byte, length
            // included, is randomised with its 1-based position.
            for (int i = 1; i < result.Length; i++)
            {
                // Each byte is widened to int for the call and written back as its randomised
                // value.
                result[i] = Randomize255(result[i], i);
            }

            return result;
        }
    }

    internal class DataMatrixPlacement
    {
        /// <summary>
        /// PlaceModules sets rows, columns and modules, and the private placement helpers read
        /// them, so the helpers run only inside a PlaceModules call.
        /// </summary>
        int rows;
        int columns;
        int[] modules;

        internal DataMatrixPlacement()
        {
            
        }

        /// <summary>
        /// With 10 rows, (-1, 3) wraps to row 9 and column 3 + 4 - 14 % 8 = 1. Codewords are
        /// numbered from 1, so every placed cell holds 11 or more; codeword 3, bit 5 is stored as
        /// 35.
        /// </summary>
        private void PlaceModule(int row, int column, int codeword, int bit)
        {
            // Positions off the top or left wrap to the opposite edge, with a shift that depends
            // on the symbol size.
            if (row < 0)
            {
                row += rows;
                column = column + 4 - (rows + 4) % 8;
            }
            if (column < 0)
            {
                column += columns;
                row = row + 4 - (columns + 4) % 8;
            }
            // Each cell stores codeword*10+bit, with bit 1..8; 0 means unfilled.
            modules[row * columns + column] = codeword * 10 + bit;
        }

        /// <summary>
        /// Cells above or to the left of the grid go through PlaceModule's wrap, so a block near
        /// the top or left edge continues on the opposite edge.
        /// </summary>
        private void PlaceUtah(int row, int column, int codeword)
        {
            // Places the eight bits of one codeword in the usual block shape ending at (row,
            // column).
            PlaceModule(row - 2, column - 2, codeword, 1);
            PlaceModule(row - 2, column - 1, codeword, 2);
            PlaceModule(row - 1, column - 2, codeword, 3);
            PlaceModule(row - 1, column - 1, codeword, 4);
            PlaceModule(row - 1, column, codeword, 5);
            PlaceModule(row, column - 2, codeword, 6);
            PlaceModule(row, column - 1, codeword, 7);
            PlaceModule(row, column, codeword, 8);
        }

        /// <summary>
        /// Splits one codeword between the left end of the bottom row (bits 1 to 3) and the
        /// top-right corner and right column (bits 4 to 8).
        /// </summary>
        private void PlaceCorner1(int codeword)
        {
            PlaceModule(rows - 1, 0, codeword, 1);
            PlaceModule(rows - 1, 1, codeword, 2);
            PlaceModule(rows - 1, 2, codeword, 3);
            PlaceModule(0, columns - 2, codeword, 4);
            PlaceModule(0, columns - 1, codeword, 5);
            PlaceModule(1, columns - 1, codeword, 6);
            PlaceModule(2, columns - 1, codeword, 7);
            PlaceModule(3, columns - 1, codeword, 8);
        }

        /// <summary>
        /// Bits 1 to 3 go down the last three cells of the left column, bits 4 to 7 along the right
        /// end of the top row, and bit 8 into the cell below the top-right corner.
        /// </summary>
        private void PlaceCorner2(int codeword)
        {
            PlaceModule(rows - 3, 0, codeword, 1);
            PlaceModule(rows - 2, 0, codeword, 2);
            PlaceModule(rows - 1, 0, codeword, 3);
            PlaceModule(0, columns - 4, codeword, 4);
            PlaceModule(0, columns - 3, codeword, 5);
            PlaceModule(0, columns - 2, codeword, 6);
            PlaceModule(0, columns - 1, codeword, 7);
            PlaceModule(1, columns - 1, codeword, 8);
        }

        /// <summary>
        /// Uses the same left-column cells as PlaceCorner2, but bits 4 and 5 go into the last two
        /// cells of the top row and bits 6 to 8 down the right column.
        /// </summary>
        private void PlaceCorner3(int codeword)
        {
            PlaceModule(rows - 3, 0, codeword, 1);
            PlaceModule(rows - 2, 0, codeword, 2);
            PlaceModule(rows - 1, 0, codeword, 3);
            PlaceModule(0, columns - 2, codeword, 4);
            PlaceModule(0, columns - 1, codeword, 5);
            PlaceModule(1, columns - 1, codeword, 6);
            PlaceModule(2, columns - 1, codeword, 7);
            PlaceModule(3, columns - 1, codeword, 8);
        }

        /// <summary>
        /// Bits 1 and 2 go into the two bottom corners, and bits 3 to 8 fill a 2-by-3 block at the
        /// right end of the top two rows.
        /// </summary>
        private void PlaceCorner4(int codeword)
        {
            PlaceModule(rows - 1, 0, codeword, 1);
            PlaceModule(rows - 1, columns - 1, codeword, 2);
            PlaceModule(0, columns - 3, codeword, 3);
            PlaceModule(0, columns - 2, codeword, 4);
            PlaceModule(0, columns - 1, codeword, 5);
            PlaceModule(1, columns - 3, codeword, 6);
            PlaceModule(1, columns - 2, codeword, 7);
            PlaceModule(1, columns - 1, codeword, 8);
        }

        internal int[] PlaceModules(int rowCount, int columnCount)
        {
            rows = rowCount;
            columns = columnCount;
            // A new array is made on each call; the returned array is the one this field holds
            // until the next call.
            modules = new int[(rowCount * columnCount)];

            int row = 0;
            int column;
            for (; row < rowCount; row++)
            {
                for (column = 0; column < columnCount; column++)
                {
                    // Every cell starts at 0, which marks it as unfilled.
                    modules[row * columnCount + column] = 0;
                }
            }

            // Codeword numbering starts at 1, so a stored value of 0 can only mean an unfilled
            // cell.
            int codeword = 1;
            row = 4;
            column = 0;

            // Walks diagonals from (4,0), alternating up-right and down-left; the corner patterns
            // fire only at specific positions for some sizes.
            do
            {
                /* corner 1 */
                if (row == rowCount && column == 0)
                {
                    PlaceCorner1(codeword++);
                }
                /* corner 2 */
                if (row == rowCount - 2 && column == 0 && columnCount % 4 != 0)
                {
                    PlaceCorner2(codeword++);
                }
                /* corner 3 */
                if (row == rowCount - 2 && column == 0 && columnCount % 8 == 4)
                {
                    // Corner 2 needs columnCount % 4 != 0, and corner 3 needs columnCount % 8 ==
                    // 4, which is a multiple of 4, so at most one of them fires at row rowCount -
                    // 2.
                    PlaceCorner3(codeword++);
                }
                /* corner 4 */
                if (row == rowCount + 4 && column == 2 && columnCount % 8 == 0)
                {
                    PlaceCorner4(codeword++);
                }
                /* moving up and right */
                do
                {
                    // Cells already filled, for example by a corner pattern, are skipped so no
                    // codeword overwrites another.
                    if ((row < rowCount) && (column >= 0) && (modules[(row * columnCount + column)] == 0))
                    {
                        PlaceUtah(row, column, codeword++);
                    }
                    // Steps two rows up and two columns right along the diagonal.
                    row = row - 2;
                    column = column + 2;
                } while ((row >= 0) && (column < columnCount));
                // Moves from just past the top-right end of that diagonal to the start of the next
                // one.
                row = row + 1;
                column = column + 3;

                /* moving down and left */
                do
                {
                    if ((row >= 0) && (column < columnCount) && (modules[(row * columnCount + column)] == 0))
                    {
                        PlaceUtah(row, column, codeword++);
                    }
                    row = row + 2;
                    column = column - 2;
                } while ((row < rowCount) && (column >= 0));
                // Likewise moves from past the bottom-left end to the start of the next up-right
                // diagonal; the outer loop stops only once both row and column are past the grid.
                row = row + 3;
                column = column + 1;
            } while ((row < rowCount) || (column < columnCount));

            // If the bottom-right cell is left unfilled, it and one other cell are set to 1 as
            // fixed modules.
            if (modules[(rowCount * columnCount - 1)] == 0)
            {
                // These are the bottom-right cell and the cell one row up and one column left; for
                // a 10 by 10 grid that is indexes 99 and 88. They hold 1, a value no codeword cell
                // can hold.
                modules[(rowCount * columnCount - 1)] = 1;
                modules[(rowCount * columnCount - columnCount - 2)] = 1;
            }

            // Each cell holds 0, 1 or codeword * 10 + bit.
            return modules;
        }
    }

    internal class DataMatrixNumericEncoder : DataMatrixEncoder
    {
        internal DataMatrixNumericEncoder()
        {
            
        }

        internal override byte[] Encode(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            byte[] input = data;
            // "123" is padded to "0123" and becomes 131 and 153; an empty array gives an empty
            // result.
            if ((input.Length % 2) == 1)
            {
                // Odd-length input gets a leading '0' so digits pair up; error positions then
                // refer to the padded input.
                input = new byte[data.Length + 1];
                input[0] = 0x30;
                Array.Copy(data, 0, input, 1, data.Length);
            }
            byte[] result = new byte[input.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                // Both digits of each pair are checked, and the first non-digit found throws with
                // its position.
                if ((input[2 * i] < 0x30) || (input[2 * i] > 0x39))
                {
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i).ToString());
                }
                if ((input[2 * i + 1] < 0x30) || (input[2 * i + 1] > 0x39))
                {
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i + 1).ToString());
                }
                // Each digit pair becomes 130 plus its value.
                result[i] = (byte)((input[2 * i] - 0x30) * 10 + (input[2 * i + 1] - 0x30) + 0x82);
            }
            return result;
        }

    }

    /// <summary>
    /// Stores one symbol size's values as given, without checks; the region properties divide by
    /// the region counts, so a count of 0 makes them throw.
    /// </summary>
    internal class DataMatrixSymbolSize
    {
        private int symbolRows;
        private int symbolColumns;
        private int horizontalRegions;
        private int verticalRegions;
        private int dataCodewords;
        private int errorCodewords;
        private int dataBlockSize;
        private int errorBlockSize;

        internal DataMatrixSymbolSize(int symbolRows, int symbolColumns, int horizontalRegions,
                     int verticalRegions, int dataCodewords, int errorCodewords, int dataBlockSize, int errorBlockSize)
        {
            this.symbolRows = symbolRows;
            this.symbolColumns = symbolColumns;
            this.horizontalRegions = horizontalRegions;
            this.verticalRegions = verticalRegions;
            this.dataCodewords = dataCodewords;
            this.errorCodewords = errorCodewords;
            this.dataBlockSize = dataBlockSize;
            this.errorBlockSize = errorBlockSize;
        }

        internal int SymbolRows
        {
            get
            {
                return symbolRows;
            }
        }

        internal int SymbolColumns
        {
            get
            {
                return symbolColumns;
            }
        }

        internal int RegionDataRows
        {
            get
            {
                // Rows per region without the two finder rows of each region; 18 rows with 1
                // region gives 16.
                return (symbolRows - 2 * verticalRegions) / (verticalRegions);
            }
        }

        internal int RegionDataColumns
        {
            get
            {
                // With 36 columns and 2 horizontal regions, (36 - 4) / 2 gives 16 data columns per
                // region.
                return (symbolColumns - 2 * horizontalRegions) / horizontalRegions;
            }
        }

        internal int HorizontalRegions
        {
            get
            {
                return horizontalRegions;
            }
        }

        internal int VerticalRegions
        {
            get
            {
                return verticalRegions;
            }
        }

        internal int DataRows
        {
            get
            {
                // Total data rows across all regions, excluding finder rows.
                return RegionDataRows * verticalRegions;
            }
        }

        internal int DataColumns
        {
            get
            {
                // In that example, 16 columns across 2 regions give 32 data columns.
                return RegionDataColumns * horizontalRegions;
            }
        }

        internal int DataCodewords
        {
            get
            {
                return dataCodewords;
            }
        }

        internal int ErrorCodewords
        {
            get
            {
                return errorCodewords;
            }
        }

        internal int DataBlockSize
        {
            get
            {
                return dataBlockSize;
            }
        }

        internal int ErrorBlockSize
        {
            get
            {
                return errorBlockSize;
            }
        }

    }
}
