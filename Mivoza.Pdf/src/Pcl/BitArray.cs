using System;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A simple, fast array of bits, represented compactly by an array of ints internally.
    /// </summary>
    internal sealed class BitArray
    {
        /// <summary>
        /// Bit i lives in word i &gt;&gt; 5 at position i &amp; 31, lowest bit first. The last word
        /// may hold unused high bits beyond size.
        /// </summary>
        internal int[] bits;
        internal int size;

        internal BitArray(int size)
        {
            if (size < 1)
            {
                // Sizes below 1 are rejected. A size of 1 is accepted.
                throw new ArgumentException("Array size must be greater than 1.");
            }
            this.size = size;
            this.bits = MakeArray(size);
        }

        /// <summary>
        /// Returns the number of bits.
        /// </summary>
        internal int GetSize()
        {
            return size;
        }

        /// <summary>
        /// Gets the requested bit, where true means black.
        /// </summary>
        internal bool Get(int i)
        {
            return (bits[i >> 5] & (1 << (i & 0x1F))) != 0;
        }

        /// <summary>
        /// Sets the given bit.
        /// </summary>
        internal void Set(int i)
        {
            bits[i >> 5] |= 1 << (i & 0x1F);
        }

        /// <summary>
        /// Flips the given bit.
        /// </summary>
        internal void Flip(int i)
        {
            bits[i >> 5] ^= 1 << (i & 0x1F);
        }

        /// <summary>
        /// Sets a block of 32 bits, starting at bit i.
        /// </summary>
        internal void SetBulk(int i, int newBits)
        {
            // Overwrites the whole word that holds bit i, so i should be a multiple of 32 or the
            // neighbouring bits are replaced.
            bits[i >> 5] = newBits;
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
        /// Checks if a range of bits is set, or not set.
        /// </summary>
        /// <param name="start">start of range, inclusive.</param>
        /// <param name="end">end of range, exclusive</param>
        /// <param name="value">if true, checks that bits in range are set, otherwise checks that they are not set</param>
        internal bool IsRange(int start, int end, bool value)
        {
            if (end < start)
            {
                throw new ArgumentException();
            }
            if (end == start)
            {
                return true; // empty range matches
            }
            // Example: start 30 and end 35 check bits 30..34. This spans words 0 and 1, with masks
            // for bits 30-31 and bits 0-2.
            end--; // treated as the last bit, inclusive
            int firstInt = start >> 5;
            int lastInt = end >> 5;
            for (int i = firstInt; i <= lastInt; i++)
            {
                int firstBit = i > firstInt ? 0 : start & 0x1F;
                int lastBit = i < lastInt ? 31 : end & 0x1F;
                int mask;
                if (firstBit == 0 && lastBit == 31)
                {
                    // A full word needs all 32 bits set, which is -1 as an int.
                    mask = -1;
                }
                else
                {
                    mask = 0;
                    for (int j = firstBit; j <= lastBit; j++)
                    {
                        mask |= 1 << j;
                    }
                }

                if ((bits[i] & mask) != (value ? mask : 0))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the underlying array of ints.
        /// </summary>
        internal int[] GetBitArray()
        {
            return bits;
        }

        /// <summary>
        /// Reverses all bits in the array.
        /// </summary>
        internal void Reverse()
        {
            // Builds into a fresh array, so bits past size in the last word end up 0.
            int[] newBits = new int[bits.Length];
            for (int i = 0; i < size; i++)
            {
                if (Get(size - i - 1))
                {
                    newBits[i >> 5] |= 1 << (i & 0x1F);
                }
            }
            bits = newBits;
        }

        private static int[] MakeArray(int size)
        {
            // Rounds up to whole ints, so 33 bits need 2.
            int arraySize = size >> 5;
            if ((size & 0x1F) != 0)
            {
                arraySize++;
            }
            return new int[arraySize];
        }

        /// <summary>
        /// Returns a string representation of the bits.
        /// </summary>
        public string ToText()
        {
            StringBuilder result = new StringBuilder(size);
            for (int i = 0; i < size; i++)
            {
                // A space starts each group of 8 bits, including the first group.
                if ((i & 0x07) == 0)
                {
                    result.Append(' ');
                }
                result.Append(Get(i) ? 'X' : '.');
            }
            return result.ToString();
        }
    }
}
