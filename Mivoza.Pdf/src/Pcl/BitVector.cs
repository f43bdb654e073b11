/*
 * Collects bits, singly or in groups, into a byte array that doubles whenever a new byte is needed
 * and none is free. bitCount is the only record of how much of data is in use. Both append methods
 * obtain new bytes through AddWord, which writes at bitCount >> 3 and adds 8, so it relies on
 * being called at a byte boundary.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A growable vector of bits.
    /// </summary>
    internal sealed class BitVector
    {
        private const int DEFAULT_SIZE_IN_BYTES = 32;

        /// <summary>
        /// Bits fill each byte from the most significant end, the reverse of BitArray. data
        /// may be longer than the bytes in use.
        /// </summary>
        private int bitCount;
        private byte[] data;

        internal BitVector()
        {
            bitCount = 0;
            data = new byte[DEFAULT_SIZE_IN_BYTES];
        }

        /// <summary>
        /// Index 0 is the top bit of byte 0. Index 9 is in byte 1, shifted right by 7 - 1 = 6.
        /// </summary>
        internal int At(int index)
        {
            if (index < 0 || index >= bitCount)
            {
                throw new IndexOutOfRangeException("index");
            }
            int value = data[index >> 3] & 0xFF;
            return (value >> (7 - (index & 0x07))) & 0x01;
        }

        internal int Size()
        {
            return bitCount;
        }

        internal int SizeInBytes()
        {
            // Rounds up to whole bytes, so 9 bits give 2.
            return (bitCount + 7) >> 3;
        }

        internal void AppendBit(int bit)
        {
            if (bit != 0 && bit != 1)
            {
                throw new ArgumentOutOfRangeException("bit");
            }
            // At a byte boundary, AddWord(0) secures a zeroed byte and advances bitCount by 8.
            // Subtracting 8 puts bitCount back, so the new bit is written into that fresh byte.
            int numBitsInLastByte = bitCount & 0x07;
            if (numBitsInLastByte == 0)
            {
                AddWord(0);
                bitCount -= 8;
            }
            data[bitCount >> 3] |= (byte)(bit << (7 - numBitsInLastByte));
            bitCount++;
        }

        /// <summary>
        /// Appends the low numBits of value, highest bit first. For example, AppendBits(5, 3)
        /// appends 1, 0, 1. Whole bytes go straight through AddWord, but only while bitCount is on
        /// a byte boundary.
        /// </summary>
        internal void AppendBits(int value, int numBits)
        {
            if (numBits < 0 || numBits > 32)
            {
                throw new ArgumentOutOfRangeException("numberOfBits");
            }
            int numBitsLeft = numBits;
            while (numBitsLeft > 0)
            {
                if ((bitCount & 0x07) == 0 && numBitsLeft >= 8)
                {
                    int newByte = (value >> (numBitsLeft - 8)) & 0xFF;
                    AddWord(newByte);
                    numBitsLeft -= 8;
                }
                else
                {
                    int bit = (value >> (numBitsLeft - 1)) & 0x01;
                    AppendBit(bit);
                    numBitsLeft--;
                }
            }
        }

        internal void AppendBitVector(BitVector other)
        {
            int otherSize = other.Size();
            for (int i = 0; i < otherSize; i++)
            {
                AppendBit(other.At(i));
            }
        }

        internal void Xor(BitVector other)
        {
            // Works byte by byte over this vector's used bytes, including any unused low bits of
            // the last byte.
            for (int i = 0, length = (bitCount + 7) >> 3; i < length; i++)
            {
                data[i] ^= other.data[i];
            }
        }

        /// <summary>
        /// Returns a string representation of the bits.
        /// </summary>
        public string ToText()
        {
            StringBuilder result = new StringBuilder(bitCount);
            for (int i = 0; i < bitCount; i++)
            {
                if (At(i) == 0)
                {
                    result.Append('0');
                }
                else if (At(i) == 1)
                {
                    result.Append('1');
                }
            }
            return result.ToString();
        }

        internal byte[] GetArray()
        {
            // Returns the live buffer, not a copy, so callers must bound it with SizeInBytes().
            return data;
        }

        // Appends the least significant 8 bits of value, as a byte value
        private void AddWord(int value)
        {
            // Grows only when the next byte index reaches the end of the array, for example from
            // 32 to 64 bytes.
            if ((bitCount >> 3) == data.Length)
            {
                byte[] newData = new byte[data.Length << 1];
                Array.Copy(data, 0, newData, 0, data.Length);
                data = newData;
            }
            data[bitCount >> 3] = (byte)value;
            bitCount += 8;
        }
    }
}
