/*
 * Turns the barcode's data into a DataMatrix symbol and draws it as filled rectangles. EncodeData
 * picks an encoding, either the fixed setting or one detected from the bytes, and encodes
 * GetData(). FindSymbolSize then picks the SymbolSizes entry that can hold the result.
 * AddErrorCorrection pads the data and appends check bytes from ReedSolomon.ComputeEcc,
 * interleaving them across blocks for entries with more than one block. Render draws the region
 * borders and maps each placement cell to one bit of those bytes. The width, height and render
 * paths each redo the encoding, so they agree only while the data and the two settings stay
 * unchanged between calls.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a DataMatrix barcode.
    /// </summary>
    public class PdfDataMatrixBarcode : Pdf2DBarcode
    {
        /// <summary>
        /// Passed with 256 to ReedSolomon.ComputeEcc for every error-correction block, so changing it
        /// changes every check byte that is drawn.
        /// </summary>
        private const int FIRST_CONTAINER = 301;
        /// <summary>
        /// Either Auto or an explicit size whose integer value is used as an index into
        /// SymbolSizes.
        /// </summary>
        private DataMatrixBarcodeSize m_size;
        /// <summary>
        /// When this is Auto, ResolveEncoding chooses a mode from the data on every encode.
        /// </summary>
        private DataMatrixEncoding m_encodingMode;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfDataMatrixBarcode class.
        /// </summary>
        public PdfDataMatrixBarcode()
        {
            m_size = DataMatrixBarcodeSize.Auto;
            // The default is ASCII, not Auto, so automatic detection happens only after
            // DataEncoding is set to Auto.
            m_encodingMode = DataMatrixEncoding.ASCII;
            QuietZones.Left = QuietZones.Right = QuietZones.Top = QuietZones.Bottom = 1; //1 x-dimension quiet zone
        }
        #endregion

        /// <summary>
        /// Order matters here. An explicit BarcodeSize is used as an index into this array, so the
        /// DataMatrixBarcodeSize values must line up with these entries. Auto mode scans the
        /// entries top to bottom and takes the first whose DataCodewords holds the data.
        /// </summary>
        private static DataMatrixSymbolSize[] SymbolSizes =
            {
                new DataMatrixSymbolSize(10, 10, 1, 1, 3, 5, 1, 3),
                new DataMatrixSymbolSize(12, 12, 1, 1, 5, 7, 1, 5),
                new DataMatrixSymbolSize(14, 14, 1, 1, 8, 10, 1, 8),
                new DataMatrixSymbolSize(16, 16, 1, 1, 12, 12, 1, 12),
                new DataMatrixSymbolSize(18, 18, 1, 1, 18, 14, 1, 18),
                new DataMatrixSymbolSize(20, 20, 1, 1, 22, 18, 1, 22),
                new DataMatrixSymbolSize(22, 22, 1, 1, 30, 20, 1, 30),
                new DataMatrixSymbolSize(24, 24, 1, 1, 36, 24, 1, 32),
                new DataMatrixSymbolSize(26, 26, 1, 1, 44, 28, 1, 44),
                new DataMatrixSymbolSize(32, 32, 2, 2, 62, 36, 1, 62),
                new DataMatrixSymbolSize(36, 36, 2, 2, 86, 42, 1, 86),
                new DataMatrixSymbolSize(40, 40, 2, 2, 114, 48, 1, 114),
                new DataMatrixSymbolSize(44, 44, 2, 2, 144, 56, 1, 144),
                new DataMatrixSymbolSize(48, 48, 2, 2, 174, 68, 1, 174),
                new DataMatrixSymbolSize(52, 52, 2, 2, 204, 84, 2, 102),
                new DataMatrixSymbolSize(64, 64, 4, 4, 280, 112, 2, 140),
                new DataMatrixSymbolSize(72, 72, 4, 4, 368, 144, 4, 92),
                new DataMatrixSymbolSize(80, 80, 4, 4, 456, 192, 4, 114),
                new DataMatrixSymbolSize(88, 88, 4, 4, 576, 224, 4, 144),
                new DataMatrixSymbolSize(96, 96, 4, 4, 696, 272, 4, 174),
                new DataMatrixSymbolSize(104, 104, 4, 4, 816, 336, 6, 136),
                new DataMatrixSymbolSize(120, 120, 6, 6, 1050, 408, 6, 175),
                new DataMatrixSymbolSize(132, 132, 6, 6, 1304, 496, 8, 163),
                new DataMatrixSymbolSize(144, 144, 6, 6, 1558, 620, 10, 156),
                new DataMatrixSymbolSize(8, 18, 1, 1, 5, 7, 1, 5),
                new DataMatrixSymbolSize(8, 32, 2, 1, 10, 11, 1, 10),
                new DataMatrixSymbolSize(12, 26, 1, 1, 16, 14, 1, 16),
                new DataMatrixSymbolSize(12, 36, 2, 1, 22, 18, 1, 22),
                new DataMatrixSymbolSize(16, 36, 2, 1, 32, 24, 1, 32),
                new DataMatrixSymbolSize(16, 48, 2, 1, 49, 28, 1, 49)
            };
        #region Values

        /// <summary>
        /// Gets or sets data matrix barcode size.
        /// </summary>
        public DataMatrixBarcodeSize BarcodeSize
        {
            get { return m_size; }
            // The value is not checked here. An explicit size is only tested later, in
            // FindSymbolSize, where it becomes an array index.
            set { m_size = value; }
        }

        /// <summary>
        /// Gets or sets data matrix barcode encoding mode.
        /// </summary>
        public DataMatrixEncoding DataEncoding
        {
            get { return m_encodingMode; }
            // Nothing is cached, so a new mode takes effect on the next EncodeData call.
            set { m_encodingMode = value; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns a width of data matrix barcode.
        /// </summary>
        protected override double GetActualWidth()
        {
            double result = 0;
            byte[] data = EncodeData();
            DataMatrixSymbolSize symbolSize = FindSymbolSize(data);
            if (symbolSize != null)
            {
                // Width is SymbolColumns modules plus the left and right quiet zones, all in
                // xDimension units. It is 0 when no entry fits, whereas Render throws in that
                // case. Each call encodes the data again.
                result = symbolSize.SymbolColumns*xDimension + (QuietZoneLeft + QuietZoneRight)*xDimension;
            }
            return result;
        }

        /// <summary>
        /// Returns a height of data matrix barcode.
        /// </summary>
        protected override double GetActualHeight()
        {
            double result = 0;
            byte[] data = EncodeData();
            DataMatrixSymbolSize symbolSize = FindSymbolSize(data);
            if (symbolSize != null)
            {
                // Same rule as the width, using SymbolRows and the top and bottom quiet zones.
                result = symbolSize.SymbolRows*xDimension + (QuietZoneTop + QuietZoneBottom)*xDimension;
            }
            return result;
        }

        /// <summary>
        /// Adds a position-dependent value in 1..253 to padCodeword and brings sums above 254 back
        /// down by 254. For padCodeword 129 at position 5: 149 * 6 = 894, 894 % 253 = 135, plus 1
        /// gives 136. Then 129 + 136 = 265, which is above 254, so the result is 11.
        /// </summary>
        public byte Randomize253State(int padCodeword, int position)
        {
            var pseudoRandom = ((149 * (position + 1)) % 253) + 1;
            var tempVar = padCodeword + pseudoRandom;
            return (byte)((tempVar <= 254) ? tempVar : (tempVar - 254));
        }

        private DataMatrixEncoding ResolveEncoding()
        {
            DataMatrixEncoding EncodingMode = DataMatrixEncoding.ASCII;

            // An explicit mode is returned unchanged. Only Auto scans the data.
            if (m_encodingMode != DataMatrixEncoding.Auto)
            {
                EncodingMode = m_encodingMode;
            }
            else
            {
                // isDigit starts true, so empty data resolves to Numeric.
                bool isDigit = true;
                bool mustUseB256 = false;
                int chars128 = 0;
                byte[] data = GetData();
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] < '0' || data[i] > '9')
                    {
                        isDigit = false;
                    }
                    // Bytes above 127 are counted, and the fourth one forces Base256 and ends the
                    // scan. Such a byte is never a digit, so isDigit is already false by then.
                    // With three or fewer such bytes, and any non-digit, the result is ASCII.
                    if (data[i] > 127)
                    {
                        chars128++;

                        if (chars128 > 3)
                        {
                            mustUseB256 = true;
                            break;
                        }
                    }
                }

                // Digits are checked first, so all-digit data is Numeric regardless of the Base256
                // count.
                if (isDigit)
                {
                    EncodingMode = DataMatrixEncoding.Numeric;
                }
                else if (mustUseB256)
                {
                    EncodingMode = DataMatrixEncoding.Base256;
                }
                else
                {
                    EncodingMode = DataMatrixEncoding.ASCII;
                }
            }
            return EncodingMode;
        }

        /// <summary>
        /// A new encoder object is created on every call. Nothing is kept between encodes.
        /// </summary>
        private DataMatrixEncoder CreateEncoder(DataMatrixEncoding encoding)
        {
            DataMatrixEncoder encoder = null;

            DataMatrixEncoding mode = encoding;
            switch (mode)
            {
                case DataMatrixEncoding.Numeric:
                    encoder = new DataMatrixNumericEncoder();
                    break;

                case DataMatrixEncoding.Base256:
                    encoder = new DataMatrixBase256Encoder();
                    break;

                // Every mode other than Numeric and Base256, ASCII included, gets DataMatrixAsciiEncoder.
                default:
                    encoder = new DataMatrixAsciiEncoder();
                    break;
            }
            return encoder;
        }

        /// <summary>
        /// Returns codewords before padding and error correction. Their count is what
        /// FindSymbolSize compares against DataCodewords.
        /// </summary>
        private byte[] EncodeData()
        {
            DataMatrixEncoding encoding = ResolveEncoding();

            DataMatrixEncoder encoder = CreateEncoder(encoding);

            byte[] data = encoder.Encode(GetData());
            return data;
        }

        private DataMatrixSymbolSize FindSymbolSize(byte[] data)
        {
            DataMatrixSymbolSize symbolSize = null;

            // An explicit size is never widened. If the data does not fit, null is returned and no
            // larger entry is tried.
            if (m_size != DataMatrixBarcodeSize.Auto)
            {
                symbolSize = SymbolSizes[(int) m_size];

                if (data.Length > symbolSize.DataCodewords)
                {
                    symbolSize = null;
                }
            }
            else
            {
                // Every rectangular entry follows the 144 x 144 entry, whose DataCodewords is larger
                // than theirs, so Auto only ever returns a square entry.
                for (int i = 0; i < SymbolSizes.Length; i++)
                {
                    // Example: 40 codewords skip the 22 x 22 entry (30) and the 24 x 24 entry
                    // (36), and stop at 26 x 26 (44). Data longer than 1558 codewords matches
                    // nothing and leaves null.
                    if (data.Length <= SymbolSizes[i].DataCodewords)
                    {
                        symbolSize = SymbolSizes[i];
                        break;
                    }
                }
            }
            return symbolSize;
        }


        /// <summary>
        /// Fills up to DataCodewords bytes: 129 first, then Randomize253State(129, i) with i the
        /// absolute index. If the data already fills the capacity, the same array is returned, not
        /// a copy.
        /// </summary>
        private byte[] PadData(byte[] encodedData, DataMatrixSymbolSize symbolSize)
        {
            var data = encodedData;

            if (encodedData.Length < symbolSize.DataCodewords)
            {
                data = new byte[symbolSize.DataCodewords];

                Array.Copy(encodedData, 0, data, 0, encodedData.Length);

                for (int i = encodedData.Length; i < data.Length; ++i)
                {
                    if (i == encodedData.Length)
                    {
                        data[i] = 129;
                    }
                    else
                    {
                        // i counts from the start of the whole array, so the pad bytes depend on
                        // how long the encoded data was.
                        data[i] = Randomize253State(129, i);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Returns the padded data followed by the check bytes. Render reads codewords from this
        /// array by their index.
        /// </summary>
        private byte[] AddErrorCorrection(byte[] encodedData, DataMatrixSymbolSize symbolSize)
        {
            byte[] result = null;
            byte[] input = PadData(encodedData, symbolSize);
            // Single-block entries compute all ErrorCodewords check bytes over the whole padded
            // input in one call.
            if (symbolSize.DataBlockSize == 1)
            {
                byte[] check = ReedSolomon.ComputeEcc(input, symbolSize.ErrorCodewords, 256, FIRST_CONTAINER);
                result = new byte[input.Length + check.Length - 1];
                Array.Copy(input, 0, result, 0, input.Length);
                // Only check.Length - 1 bytes are copied, so the final byte returned by ComputeEcc
                // is not part of result.
                Array.Copy(check, 0, result, input.Length, check.Length - 1);
            }
            else
            {
                // For the 144 x 144 entry, the last two of its 10 blocks carry one data byte
                // fewer: 8 x 156 + 2 x 155 = 1558, its DataCodewords.
                var useModifierB8 = symbolSize.SymbolRows == 144 && symbolSize.SymbolColumns == 144;
                byte[][] blockData = new byte[symbolSize.DataBlockSize][];
                byte[][] blockErrors = new byte[symbolSize.DataBlockSize][];
                int dataColumns = symbolSize.ErrorBlockSize;
                // Assumes ErrorCodewords divides evenly by the block count. For 144 x 144 this is
                // 620 / 10 = 62 per block.
                int errorWordsBlock = symbolSize.ErrorCodewords / symbolSize.DataBlockSize;
                for (int i = 0; i < symbolSize.DataBlockSize; ++i)
                {
                    blockData[i] = new byte[dataColumns];
                }
                // Byte l of the padded data goes to block l % blocks, at position l / blocks. For
                // 52 x 52 (2 blocks of 102), block 0 takes bytes 0, 2, 4, … and block 1 takes
                // bytes 1, 3, 5, ….
                for (int j = 0; j < dataColumns; ++j)
                {
                    for (int k = 0; k < symbolSize.DataBlockSize; ++k)
                    {
                        int l = j * symbolSize.DataBlockSize + k;
                        // For 144 x 144, the 10 x 156 = 1560 slots exceed the 1558 bytes. Indexes
                        // 1558 and 1559 fall in the last slot of blocks 8 and 9, which therefore
                        // stay zero.
                        if (l < input.Length)
                        {
                            blockData[k][j] = input[l];
                        }
                    }
                }
                for (int m = 0; m < symbolSize.DataBlockSize; ++m)
                {
                    var n = blockData[m].Length;
                    // n tells ComputeEcc how many leading bytes of the block to use, so the zero
                    // slot left above is excluded.
                    if (useModifierB8 && m >= symbolSize.DataBlockSize - 2)
                    {
                        n--;
                    }
                    blockErrors[m] = ReedSolomon.ComputeEcc(blockData[m], n, errorWordsBlock, 256, FIRST_CONTAINER);
                }
                byte[] errors = new byte[symbolSize.ErrorCodewords];
                // Check bytes are interleaved the same way: check byte k of block l lands at k *
                // blocks + l. They are appended after all of the padded data, not mixed into it.
                for (int k = 0; k < errorWordsBlock; ++k)
                {
                    for (int l = 0; l < symbolSize.DataBlockSize; ++l)
                    {
                        errors[k * symbolSize.DataBlockSize + l] = blockErrors[l][k];
                    }
                }

                result = new byte[input.Length + errors.Length];

                Array.Copy(input, 0, result, 0, input.Length);
                Array.Copy(errors, 0, result, input.Length, errors.Length);
            }
            return result;
        }

        /// <summary>
        /// Throws PdfBarcodeException when no entry fits. Otherwise it draws relative to left and
        /// top, using square modules whose side is xDimension.
        /// </summary>
        protected internal override void Render()
        {
            byte[] data = EncodeData();

            var symbolSize = FindSymbolSize(data);

            if (symbolSize == null)
            {
                throw new PdfBarcodeException("The data can not be encoded as a DataMatrix barcode.");
            }

            byte[] bits = AddErrorCorrection(data, symbolSize);

            var placementBuilder = new DataMatrixPlacement();
            // placement is row-major: DataRows rows of DataColumns values, read below at i *
            // DataColumns + j.
            int[] placement = placementBuilder.PlaceModules(symbolSize.DataRows, symbolSize.DataColumns);
            placementBuilder = null;

            double moduleWidth = xDimension;
            double moduleHeight = xDimension;
            double x = left;
            double y = top;

            // The background covers the full Width by Height, quiet zones included. It is drawn
            // first so that the later bars land on top of it.
            if (backgroundColor != null)
            {
                renderer.DrawBar(x, y, Width, Height, backgroundColor);
            }

            x += QuietZoneLeft*xDimension;
            y += QuietZoneTop*xDimension;

            // Each region spans its data modules plus one border module on each side.
            var regionWidth = (symbolSize.RegionDataColumns + 2)*moduleWidth;
            var regionHeight = (symbolSize.RegionDataRows + 2)*moduleHeight;

            for (int i = 0; i < symbolSize.VerticalRegions; ++i)
            {
                for (int j = 0; j < symbolSize.HorizontalRegions; ++j)
                {
                    // These two calls draw a solid left column and a solid bottom row for each
                    // region.
                    renderer.DrawBar(
                        x + j*regionWidth,
                        y + i*regionHeight,
                        moduleWidth,
                        regionHeight,
                        barColor);
                    renderer.DrawBar(
                        x + j*regionWidth,
                        y + i*regionHeight + regionHeight - moduleHeight,
                        regionWidth,
                        moduleHeight,
                        barColor);
                    // The top row is dark only for odd k, one module further right than k. k = 1
                    // marks the region's third module, k = 3 the fifth, and so on, which leaves
                    // light and dark alternating.
                    for (int k = 0; k < symbolSize.RegionDataColumns; ++k)
                    {
                        if (k%2 == 1)
                        {
                            renderer.DrawBar(
                                x + j*regionWidth + moduleWidth + k*moduleWidth,
                                y + i*regionHeight,
                                moduleWidth,
                                moduleHeight,
                                barColor);
                        }
                    }
                    // The right column is dark for odd n, counted from the region's top, so rows
                    // 1, 3, 5, … are marked. The solid bottom row closes it.
                    for (int n = 0; n < symbolSize.RegionDataRows; ++n)
                    {
                        if (n%2 == 1)
                        {
                            renderer.DrawBar(
                                x + j*regionWidth + regionWidth - moduleWidth,
                                y + i*regionHeight + n*moduleHeight,
                                moduleWidth,
                                moduleHeight,
                                barColor);
                        }
                    }
                }
            }

            // Data modules start one module inside the first region's left and top border.
            x = left + QuietZoneLeft*xDimension + moduleWidth;
            y = top + QuietZoneTop*xDimension + moduleHeight;
            for (int i = 0; i < symbolSize.DataRows; ++i)
            {
                for (int j = 0; j < symbolSize.DataColumns; ++j)
                {
                    // A value of 0 means the cell stays light and 1 means it is always dark. Any
                    // other value encodes a codeword and a bit within it.
                    var module = placement[i*symbolSize.DataColumns + j];
                    if (module == 0)
                    {
                        continue;
                    }
                    var moduleX = x + j*moduleWidth;
                    var moduleY = y + i*moduleHeight;
                    // Every region boundary crossed adds two border modules. If RegionDataColumns
                    // is 14, j = 15 is in the second region, so it shifts right by 2 modules.
                    moduleX += (j/symbolSize.RegionDataColumns)*2*moduleWidth;
                    moduleY += (i/symbolSize.RegionDataRows)*2*moduleHeight;
                    if (module == 1)
                    {
                        renderer.DrawBar(moduleX, moduleY, moduleWidth, moduleHeight, barColor);
                    }
                    else
                    {
                        // Example: value 23 gives byte index 1 (the second entry of bits) and bit
                        // index 3.
                        var byteIndex = module/10 - 1;
                        var bitIndex = module%10;
                        var codeword = bits[byteIndex];
                        // The shift moves the chosen bit to position 0. bitIndex 1 picks the most
                        // significant bit, and 8 picks the least; value 23 shifts right by 5.
                        codeword >>= 8 - bitIndex;
                        var bit = ((codeword & 1) == 1);
                        if (bit)
                        {
                            renderer.DrawBar(moduleX, moduleY, moduleWidth, moduleHeight, barColor);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
