/*
 * Computes a running 32-bit CRC over bytes using a 256-entry lookup table that the constructor
 * builds from a polynomial. Each Update overload folds bytes into the register crc, Value returns
 * the register's complement, and Reset restores the start value. The reversed flag chooses between
 * two steps: a right-shifting step using the table as built, or a left-shifting step using a table
 * whose indexes and entries are bit-reversed. UpdateChecksum runs the right-shifting step on a
 * value the caller passes and leaves crc alone. Combine advances the register as if a given number
 * of zero bytes followed, then XORs another checksum in.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    internal class Crc32
    {
        private const int BufferSize = 8192;
        private uint polynomial;
        private long totalLength;
        private bool reversed;
        private uint[] table;
        /// <summary>
        /// Starts with all bits set, so a fresh instance reports a Value of 0.
        /// </summary>
        private uint crc = 0xFFFFFFFF;

        internal Crc32() : this(false)
        {
        }

        /// <summary>
        /// 0xEDB88320 is the bit-reflected form of the standard CRC-32 polynomial; it is passed as
        /// seed, which the next constructor stores as the polynomial.
        /// </summary>
        internal Crc32(bool reverted) : this(unchecked((int)0xEDB88320), reverted)
        {
        }

        internal Crc32(int seed, bool reverted)
        {
            reversed = reverted;
            polynomial = (uint)seed;
            // BuildTable reads both reversed and polynomial, so they must be assigned before this
            // call.
            BuildTable();
        }

        internal long TotalLength
        {
            get { return totalLength; }
        }

        internal int Value
        {
            // The register is not complemented during updates; the complement is applied only
            // here, so more Update calls can continue from the same state.
            get { return ~(int)crc; }
        }

        internal int UpdateChecksum(int checkSum, byte input)
        {
            return UpdateChecksum((uint)checkSum, input);
        }

        internal int UpdateChecksum(uint checkSum, byte input)
        {
            // The low byte of the given value, XORed with input, selects the table entry, which is
            // then XORed with the value shifted right by 8; crc is neither read nor changed.
            return (int)table[(checkSum ^ input) & 0xFF] ^ (int)(checkSum >> 8);
        }

        internal void Update(byte[] input, int offset, int length)
        {
            // Only null is checked; an offset and length that run past the end of the array fail
            // on the array index.
            if (input == null)
            {
                throw new Exception("The data buffer must not be null.");
            }

            for (int i = 0; i < length; i++)
            {
                int c = offset + i;
                byte b = input[c];

                // In reversed mode the register's top byte picks the entry and the register shifts
                // left; otherwise its low byte picks it and it shifts right, matching how
                // BuildTable laid the table out for that mode.
                if (reversed)
                {
                    uint temp = (crc >> 24) ^ b;
                    crc = (crc << 8) ^ table[temp];
                }
                else
                {
                    uint temp = (crc & 0xFF) ^ b;
                    crc = (crc >> 8) ^ table[temp];
                }
            }

            // TotalLength counts only the bytes passed through this overload; the single-byte
            // overloads do not add to it.
            totalLength += length;
        }

        internal void Update(byte input)
        {
            if (reversed)
            {
                uint temp = (crc >> 24) ^ input;
                crc = (crc << 8) ^ table[temp];
            }
            else
            {
                uint temp = (crc & 0xFF) ^ input;
                crc = (crc >> 8) ^ table[temp];
            }
        }

        internal void Update(byte input, int count)
        {
            // Feeds the same byte count times; a count of zero or less leaves the register
            // unchanged.
            while (count-- > 0)
            {
                if (reversed)
                {
                    uint temp = (crc >> 24) ^ input;
                    crc = (crc << 8) ^ table[temp >= 0 ? temp : temp + 256];
                }
                else
                {
                    uint temp = (crc & 0xFF) ^ input;
                    crc = (crc >> 8) ^ table[temp >= 0 ? temp : temp + 256];
                }
            }
        }

        private static uint ReverseBits(uint value)
        {
            // Swaps adjacent bits, then bit pairs, then nibbles, and finally reverses the order of
            // the four bytes.
            uint x = value;

            x = ((x & 0x55555555) << 1) | ((x >> 1) & 0x55555555);
            x = ((x & 0x33333333) << 2) | ((x >> 2) & 0x33333333);
            x = ((x & 0x0F0F0F0F) << 4) | ((x >> 4) & 0x0F0F0F0F);
            x = ((x << 24) | ((x & 0xFF00) << 8) | ((x >> 8) & 0xFF00) | (x >> 24));

            return x;
        }

        private static byte ReverseBits(byte value)
        {
            // Spreads copies of the byte with one multiply, keeps selected bits with the mask and
            // its shifted copy, then gathers them into the top byte with a second multiply.
            uint spread = value * 0x20202U;
            uint mask = 0x1044010U;
            uint low = spread & mask;
            uint high = (spread << 2) & (mask << 1);
            return (byte)((0x1001001U * (low + high)) >> 24);
        }

        private void BuildTable()
        {
            table = new uint[256];

            uint t;

            // i is a byte, so after 255 the increment wraps to 0, which ends the loop after
            // exactly 256 entries.
            byte i = 0;

            do
            {
                t = i;

                // Eight rounds of shifting right, XORing in the polynomial whenever the low bit
                // was 1, give the table value for byte i.
                for (byte j = 8; j > 0; j--)
                {
                    if ((t & 1) == 1)
                    {
                        t = (t >> 1) ^ polynomial;
                    }
                    else
                    {
                        t >>= 1;
                    }
                }

                // In reversed mode both the index and the entry are bit-reversed, so the
                // left-shifting update can index by the register's top byte.
                if (reversed)
                {
                    table[(int)ReverseBits(i)] =
                        ReverseBits(t);
                }
                else
                {
                    table[i] = t;
                }

                i++;

            } while (i != 0);
        }

        /// <summary>
        /// Treats matrix as 32 columns over GF(2): each set bit i of vector XORs in matrix[i], so
        /// vector 5 yields matrix[0] ^ matrix[2].
        /// </summary>
        private uint MultiplyMatrix(uint[] matrix, uint vector)
        {
            uint value = 0;

            int i = 0;
            while (vector != 0)
            {
                if ((vector & 1) == 1)
                {
                    value ^= matrix[i];
                }

                vector >>= 1;
                i++;
            }

            return value;
        }

        private void SquareMatrix(uint[] result, uint[] matrix)
        {
            for (int i = 0; i < 32; i++)
            {
                // Applies matrix to each of its own columns, which gives the matrix multiplied by
                // itself.
                result[i] = MultiplyMatrix(matrix, matrix[i]);
            }
        }

        internal void Combine(int checkSum, int length)
        {
            uint[] even = new uint[32];
            uint[] odd = new uint[32];

            // A length of zero leaves the register untouched.
            if (length == 0)
            {
                return;
            }

            uint result = ~crc;

            uint tempLength = (uint)checkSum;

            // odd starts as the operator for one zero bit: column 0 is the polynomial, and columns
            // 1 to 31 are single bits shifted one place.
            odd[0] = polynomial;

            uint row = 1;

            int i;
            for (i = 1; i < 32; i++)
            {
                odd[i] = row;
                row <<= 1;
            }

            // Squaring twice gives the operators for two and then four zero bits, so the first
            // square inside the loop gives one zero byte.
            SquareMatrix(even, odd);
            SquareMatrix(odd, even);

            uint tempLength2 = (uint)length;

            // Walks the bits of length, squaring into even and odd in turn so each pass doubles
            // the number of zero bytes, and applies the operator wherever the bit is set; a length
            // of 5 applies the 1-byte and 4-byte operators.
            do
            {
                SquareMatrix(even, odd);

                if ((tempLength2 & 1) == 1)
                {
                    result = MultiplyMatrix(even, result);
                }

                tempLength2 >>= 1;

                if (tempLength2 == 0)
                {
                    break;
                }

                SquareMatrix(odd, even);

                if ((tempLength2 & 1) == 1)
                {
                    result = MultiplyMatrix(odd, result);
                }

                tempLength2 >>= 1;
            } while (tempLength2 != 0);

            // The other checksum is XORed in after the shift, and the result is complemented back
            // into register form.
            result ^= tempLength;

            crc = ~result;
        }

        internal void Reset()
        {
            // TotalLength keeps its count.
            crc = 0xFFFFFFFF;
        }
    }
}
