/*
 * Keeps bytes in an array that is grown on demand, with count marking how many of them are
 * content. At returns a byte as 0..255, and AppendByte adds one byte after the current content.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A growable array of bytes.
    /// </summary>
    internal sealed class ByteArray
    {
        private const int CHUNK_SIZE = 32;

        private byte[] bytes;
        private int count;

        internal ByteArray()
        {
            bytes = null;
            count = 0;
        }

        internal ByteArray(int size)
        {
            bytes = new byte[size];
            // count equals size, so the zeroed bytes count as content and AppendByte appends after
            // them.
            count = size;
        }

        internal ByteArray(byte[] bytes)
        {
            // Keeps the caller's array itself, so Set writes show up there until AppendByte
            // grows the storage.
            this.bytes = bytes;
            count = this.bytes.Length;
        }

        internal int At(int index)
        {
            // Masks with 0xff so that a stored byte reads back as 0..255.
            return bytes[index] & 0xff;
        }

        internal void Set(int index, int value)
        {
            // Stores the low 8 bits of value. The index is bounded only by the array length, not
            // by count.
            bytes[index] = (byte) value;
        }

        internal int Size()
        {
            return count;
        }

        internal bool IsEmpty()
        {
            return count == 0;
        }

        internal void AppendByte(int value)
        {
            // The count == 0 test covers the parameterless constructor, where bytes is still null.
            // Growth goes to max(32, 2 × count), so 32 full bytes become 64.
            if (count == 0 || count >= bytes.Length)
            {
                int newSize = Math.Max(CHUNK_SIZE, count << 1);
                Reserve(newSize);
            }
            bytes[count] = (byte) value;
            count++;
        }

        internal void Reserve(int desiredCapacity)
        {
            // Reserve never shrinks the array, and it keeps the existing bytes at the front.
            if (bytes == null || bytes.Length < desiredCapacity)
            {
                byte[] newArray = new byte[desiredCapacity];
                if (bytes != null)
                {
                    Array.Copy(bytes, 0, newArray, 0, bytes.Length);
                }
                bytes = newArray;
            }
        }

        internal void Set(byte[] source, int offset, int length)
        {
            // Replaces the storage with a fresh copy of length bytes starting at offset. After
            // this call, nothing is shared with an array passed to the constructor.
            bytes = new byte[length];
            count = length;
            for (int i = 0; i < length; i++)
            {
                bytes[i] = source[offset + i];
            }
        }
    }
}
