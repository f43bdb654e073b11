/*
 * Stores a width-by-height grid of signed bytes as one array per row, so storage is indexed [y][x]
 * while Get and Set take x first. Cells start at zero, Clear overwrites every cell with one value,
 * and ToText renders the grid as text for inspection.
 */
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A 2D array of signed bytes.
    /// </summary>
    internal sealed class ByteMatrix
    {
        /// <summary>
        /// Row y is bytes[y], of length width; GetArray hands out this same array, so writes
        /// through it show up in Get.
        /// </summary>
        private sbyte[][] bytes;
        private int width;
        private int height;

        internal ByteMatrix(int width, int height)
        {
            bytes = new sbyte[height][];
            for (int y = 0; y < height; y++)
            {
                bytes[y] = new sbyte[width];
            }
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// GetHeight returns the height and GetWidth returns the width.
        /// </summary>
        internal int GetHeight()
        {
            return height;
        }

        internal int GetWidth()
        {
            return width;
        }

        internal sbyte Get(int x, int y)
        {
            return bytes[y][x];
        }

        internal sbyte[][] GetArray()
        {
            return bytes;
        }

        internal void Set(int x, int y, sbyte value)
        {
            bytes[y][x] = value;
        }

        internal void Set(int x, int y, int value)
        {
            // The int is narrowed to sbyte; in an unchecked context 255 becomes -1 and 128 becomes
            // -128.
            bytes[y][x] = (sbyte) value;
        }

        internal void Clear(sbyte value)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bytes[y][x] = value;
                }
            }
        }

        /// <summary>
        /// Returns a string representation of the array.
        /// </summary>
        public string ToText()
        {
            StringBuilder result = new StringBuilder(2 * width * height + 2);
            for (int y = 0; y < height; ++y)
            {
                sbyte[] bytesY = bytes[y];
                for (int x = 0; x < width; x++)
                {
                    // Each cell gives two characters: 0 and 1 print with a leading space and any
                    // other value prints as two spaces, so a row 0, 1, -1 becomes " 0 1  "
                    // followed by a newline.
                    switch (bytesY[x])
                    {
                        case 0:
                            result.Append(" 0");
                            break;

                        case 1:
                            result.Append(" 1");
                            break;

                        default:
                            result.Append("  ");
                            break;
                    }
                }
                result.Append('\n');
            }
            return result.ToString();
        }
    }
}
