/*
 * Static byte and name utilities: a Boyer-Moore-style byte search with a bad-character skip table,
 * a range compare, and the character classes that decide which name characters are written as #XX
 * hex escapes and read back. The class also fills an array with one value by repeated doubling
 * copies, and makes seeded pseudo-random bytes. The private constructor leaves only the static
 * members in use.
 */
using System;
using System.Linq;
using System.Text;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class BytePatternSearch
    {
        private BytePatternSearch()
        {
        }


        /// <summary>
        /// The table holds, for each byte, its distance from the pattern's last occurrence of that
        /// byte to the pattern end; bytes absent from the pattern stay 0. It compares right to left
        /// and returns the first match index at or after startIndex, or -1.
        /// </summary>
        internal static int IndexOf(byte[] data, int startIndex, byte[] pattern) // boyer-moore string search
        {
            int i = 0;
            byte[] charactersToTableIndex = new byte[256];
            for (i = 0; i < pattern.Length; i++)
            {
                charactersToTableIndex[pattern[i]] = (byte)(pattern.Length - i - 1);
            }


            i = startIndex;
            while (i <= data.Length - pattern.Length)
            {
                int j = pattern.Length - 1;
                while (j >= 0 && pattern[j] == data[i + j])
                {
                    j--;
                }

                if (j < 0)
                {
                    return i;
                }

                // Shifts to line up the mismatched data byte with its last occurrence in the
                // pattern, at least 1. For pattern "abc", a mismatch at j=2 on data byte 'a' gives
                // 2-3+1+2=2.
                i += Math.Max(charactersToTableIndex[data[i + j]] - pattern.Length + 1 + j, 1);
            }

            return -1;
        }

        /// <summary>
        /// Returns true when length is 0; stops at the first differing byte.
        /// </summary>
        internal static bool Matches(byte[] data, int dataOffset, byte[] pattern, int patternOffset, int length)
        {
            bool found = true;

            for (int i = 0; i < length; i++)
            {
                if (data[dataOffset + i] != pattern[patternOffset + i])
                {
                    found = false;
                    break;
                }
            }

            return found;
        }

        internal static bool IsWhitespace(int value)
        {
            // NUL, tab, line feed, form feed, carriage return and space.
            return value == 0 || value == 9 || value == 10 || value == 12 || value == 13 || value == 32;
        }

        internal static bool IsDelimiter(int value)
        {
            switch (value)
            {
                case '(':
                case ')':
                case '<':
                case '>':
                case '[':
                case ']':
                case '{':
                case '}':
                case '/':
                    {
                        return true;
                    }

                default:
                    return false;
            }
        }


        internal static string EscapeName(string name)
        {
            return EscapeName(name, false);
        }

        /// <summary>
        /// With hasSlash, the first character is taken as the leading '/' and written unescaped.
        /// Delimiters, whitespace, '#', '%' and characters above 127 become '#' plus two hex digits
        /// of the character's low byte, so a space becomes #20.
        /// </summary>
        internal static string EscapeName(string name, bool hasSlash)
        {
            StringBuilder output = new StringBuilder((hasSlash ? "/" : ""));

            for (int i = (hasSlash ? 1 : 0); i < name.Length; i++)
            {
                if (IsDelimiter(name[i]) || IsWhitespace(name[i]) || name[i] > 127 || name[i] == 35 || name[i] == '%')
                {
                    output.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "#{0:X2}", (byte)name[i]);
                }
                else
                {
                    output.Append(name[i]);
                }
            }

            return output.ToString();
        }

        /// <summary>
        /// Each '#' consumes the two characters after it as a hex code. Fewer than two characters
        /// make Substring throw, and non-hex digits make Int32.Parse throw.
        /// </summary>
        internal static string UnescapeName(string name)
        {
            if (name == null)
            {
                return "";
            }

            StringBuilder value = new StringBuilder();
            int valueSize = 0;
            while (valueSize < name.Length)
            {
                if (name[valueSize] == 35)
                {
                    string hexValue = name.Substring(valueSize + 1, 2);
                    int convertedValue = Int32.Parse(hexValue, System.Globalization.NumberStyles.HexNumber);
                    value.Append((char)convertedValue);
                    // Together with the increment below this skips the '#' and both hex digits.
                    valueSize += 2;
                }
                else
                {
                    value.Append(name[valueSize]);
                }

                valueSize++;
            }


            return value.ToString();
        }


        /// <summary>
        /// Sets up to 32 bytes directly, then copies the filled prefix onto itself with doubling
        /// block sizes. For 100 bytes: fill 0-31, copy 32 to 32, copy 36 to 64.
        /// </summary>
        internal static void Fill(byte[] data, byte value)
        {
            int bufferSize = 32;
            int index = 0;

            int block = Math.Min(bufferSize, data.Length);
            while (index < block)
            {
                data[index++] = value;
            }

            block = data.Length;
            while (index < block)
            {
                // Each copied block is no longer than the prefix already filled, so the source is
                // always set.
                Buffer.BlockCopy(data, 0, data, index, Math.Min(bufferSize, block - index));
                index += bufferSize;
                bufferSize *= 2;
            }
        }

        internal static byte[] CreateRandomBytes(int length)
        {
            var value = new byte[length];
            // The long sum is cast to int, keeping its low 32 bits in the default unchecked
            // context.
            var random = new Random((int)(GC.GetTotalMemory(false) + DateTime.Now.Ticks + Environment.TickCount));
            random.NextBytes(value);

            return value;
        }
    }
}
