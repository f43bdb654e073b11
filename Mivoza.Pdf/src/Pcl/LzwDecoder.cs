using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// LZW decoder for the /LZWDecode filter and for LZW-compressed TIFF strips. Codes are read
    /// high bit first, 9 to 12 bits wide; 256 clears the table and 257 ends the data. With
    /// /EarlyChange 1 (the default, and what TIFF writers use) the code width grows one code
    /// early. A /Predictor in the decode parameters is applied to the decoded data.
    /// </summary>
    internal class LzwDecoder
    {
        private const int ClearCode = 256;
        private const int EndOfData = 257;

        private PdfCosDictionary decodeParms;
        private bool tiffStrip;
        private int earlyChange = 1;
        private int predictor;
        private byte[][] table = new byte[4096][];
        private int nextCode;
        private int codeWidth;
        private int bitBuffer;
        private int bitCount;

        internal LzwDecoder(PdfCosDictionary decodeParms) : this(decodeParms, false)
        {
        }

        /// <summary>
        /// tiffStrip: the caller applies any predictor itself (TIFF strips), so the decoder only
        /// expands the codes.
        /// </summary>
        internal LzwDecoder(object decodeParms, bool tiffStrip)
        {
            this.SetParameters(decodeParms, tiffStrip);
            for (int i = 0; i < 256; i++)
            {
                this.table[i] = new byte[] { (byte)i };
            }
            this.Reset();
        }

        internal LzwDecoder() : this(null, false)
        {
        }

        /// <summary>
        /// Sets new decode parameters; Reset reads them.
        /// </summary>
        internal void SetParameters(object decodeParms, bool tiffStrip)
        {
            this.decodeParms = decodeParms as PdfCosDictionary;
            this.tiffStrip = tiffStrip;
            this.Reset();
        }

        /// <summary>
        /// Reads /EarlyChange and /Predictor from the decode parameters and starts a fresh table.
        /// </summary>
        internal void Reset()
        {
            this.earlyChange = 1;
            this.predictor = 1;
            if (this.decodeParms != null)
            {
                this.earlyChange = this.decodeParms.GetIntValue("/EarlyChange", 1);
                this.predictor = this.decodeParms.GetIntValue("/Predictor", 1);
            }
            this.ClearTable();
        }

        /// <summary>
        /// Empties the string table (as a clear code does).
        /// </summary>
        internal void ClearTable()
        {
            for (int i = 258; i < this.table.Length; i++)
            {
                this.table[i] = null;
            }
            this.nextCode = 258;
            this.codeWidth = 9;
        }

        /// <summary>
        /// Decodes the input from its position into the output.
        /// </summary>
        internal void DecodeData(Stream input, PdfBlockStream output)
        {
            this.Decode(input, output);
        }

        internal PdfBlockStream DecodeData(MemoryStream input)
        {
            PdfBlockStream output = new PdfBlockStream();
            this.Decode(input, output);
            output.Position = 0;
            return output;
        }

        private void Decode(Stream input, PdfBlockStream output)
        {
            if (this.predictor > 1 && !this.tiffStrip)
            {
                PdfBlockStream expanded = new PdfBlockStream();
                this.Expand(input, expanded);
                expanded.Position = 0;
                StreamFilters.RemovePredictor(expanded, this.decodeParms, output);
                return;
            }
            this.Expand(input, output);
        }

        private void Expand(Stream input, Stream output)
        {
            this.ClearTable();
            this.bitBuffer = 0;
            this.bitCount = 0;
            byte[] previous = null;

            while (true)
            {
                int code = this.ReadCode(input);
                if (code < 0 || code == EndOfData)
                {
                    break;
                }
                if (code == ClearCode)
                {
                    this.ClearTable();
                    previous = null;
                    continue;
                }

                byte[] entry;
                if (code < this.nextCode && this.table[code] != null)
                {
                    entry = this.table[code];
                    if (previous != null)
                    {
                        this.AddEntry(previous, entry[0]);
                    }
                }
                else if (code == this.nextCode && previous != null)
                {
                    entry = this.AddEntry(previous, previous[0]);
                }
                else
                {
                    // A code that is not in the table: the data is broken, keep what was decoded.
                    break;
                }

                output.Write(entry, 0, entry.Length);
                previous = entry;

                if (this.nextCode + this.earlyChange >= (1 << this.codeWidth) && this.codeWidth < 12)
                {
                    this.codeWidth++;
                }
            }
        }

        private byte[] AddEntry(byte[] prefix, byte last)
        {
            byte[] entry = new byte[prefix.Length + 1];
            Buffer.BlockCopy(prefix, 0, entry, 0, prefix.Length);
            entry[prefix.Length] = last;
            if (this.nextCode < this.table.Length)
            {
                this.table[this.nextCode++] = entry;
            }
            return entry;
        }

        private int ReadCode(Stream input)
        {
            while (this.bitCount < this.codeWidth)
            {
                int value = input.ReadByte();
                if (value < 0)
                {
                    return -1;
                }
                this.bitBuffer = (this.bitBuffer << 8) | value;
                this.bitCount += 8;
            }
            this.bitCount -= this.codeWidth;
            return (this.bitBuffer >> this.bitCount) & ((1 << this.codeWidth) - 1);
        }
    }
}
