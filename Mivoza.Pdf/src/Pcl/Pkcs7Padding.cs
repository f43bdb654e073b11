/*
 * Adds and measures padding where every pad byte holds the pad count. For example, AddPadding on a
 * 16-byte array with startIndex 11 writes 5 bytes of value 5 and returns 5. If startIndex equals
 * the array length, nothing is written and 0 is returned. The count is cast to byte, so counts
 * above 255 wrap.
 */
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    internal class Pkcs7Padding
    {
        public Pkcs7Padding()
        {
        }

        internal int AddPadding(byte[] data, int startIndex)
        {
            byte paddingValue = (byte)(data.Length - startIndex);

            for (; startIndex < data.Length; startIndex++)
            {
                data[startIndex] = paddingValue;
            }

            return paddingValue;
        }

        internal int PadCount(byte[] data)
        {
            // The last byte gives the claimed pad count. For example, a block ending in 03 03 03
            // gives 3. If that value is not smaller than the array length, the whole length is
            // returned.
            int paddingValue = data[data.Length - 1] & 0xFF;
            if (paddingValue < data.Length)
            {
                for (int i = 1; i <= paddingValue; i++)
                {
                    if (data[data.Length - i] != paddingValue)
                    {
                        paddingValue = data.Length - i;
                    }
                }
            }
            else
            {
                paddingValue = data.Length;
            }

            return paddingValue;
        }
    }
}
