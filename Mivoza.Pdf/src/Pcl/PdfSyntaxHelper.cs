using System.Globalization;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDF name escaping ("#20" for a space), the white-space test of the PDF lexer and byte
    /// search and compare helpers.
    /// </summary>
    internal class PdfSyntaxHelper
    {
        /// <summary>
        /// Escapes a name without its leading slash. Characters below 33, '#' and the delimiters
        /// become "#" and two hex digits; characters above 126 are written as their UTF-8 bytes,
        /// each escaped the same way.
        /// </summary>
        internal static string EscapeName(string text)
        {
            return EscapeName(text, false);
        }

        /// <summary>
        /// As EscapeName(string); when keepLeadingSlash is true the first character is the name's leading
        /// slash and is kept as it is.
        /// </summary>
        internal static string EscapeName(string text, bool keepLeadingSlash)
        {
            StringBuilder name = new StringBuilder(text.Length + 8);
            int start = 0;
            if (keepLeadingSlash && text.Length > 0)
            {
                name.Append(text[0]);
                start = 1;
            }

            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if (c > 126)
                {
                    foreach (byte b in Encoding.UTF8.GetBytes(text[i].ToString()))
                    {
                        name.Append('#').Append(b.ToString("X2", CultureInfo.InvariantCulture));
                    }
                }
                else if (c < 33 || c == '#' || "()<>[]{}/%".IndexOf(c) >= 0)
                {
                    name.Append('#').Append(((int)c).ToString("X2", CultureInfo.InvariantCulture));
                }
                else
                {
                    name.Append(c);
                }
            }
            return name.ToString();
        }

        /// <summary>
        /// Undoes the "#XX" escapes of a name. The bytes are read as UTF-8 when they form valid
        /// UTF-8, otherwise one character per byte.
        /// </summary>
        internal static string UnescapeName(string escapedName)
        {
            if (escapedName.IndexOf('#') < 0)
            {
                return escapedName;
            }

            byte[] bytes = new byte[escapedName.Length];
            int count = 0;
            for (int i = 0; i < escapedName.Length; i++)
            {
                int value;
                if (escapedName[i] == '#' && i + 2 < escapedName.Length && int.TryParse(escapedName.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
                {
                    bytes[count++] = (byte)value;
                    i += 2;
                }
                else
                {
                    bytes[count++] = (byte)escapedName[i];
                }
            }

            try
            {
                return new UTF8Encoding(false, true).GetString(bytes, 0, count);
            }
            catch (DecoderFallbackException)
            {
                StringBuilder name = new StringBuilder(count);
                for (int i = 0; i < count; i++)
                {
                    name.Append((char)bytes[i]);
                }
                return name.ToString();
            }
        }

        /// <summary>
        /// True for the PDF white-space bytes: NUL, tab, line feed, form feed, carriage return
        /// and space.
        /// </summary>
        internal static bool IsWhiteSpace(int value)
        {
            return value == 32 || value == 10 || value == 13 || value == 9 || value == 12 || value == 0;
        }

        /// <summary>
        /// Returns the index of the first occurrence of pattern in data at or
        /// after startIndex, or -1.
        /// </summary>
        internal static int IndexOf(byte[] data, int startIndex, byte[] pattern)
        {
            for (int i = startIndex; i <= data.Length - pattern.Length; i++)
            {
                if (BytesEqual(data, i, pattern, 0, pattern.Length))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when count bytes of both arrays, from their offsets, are equal.
        /// </summary>
        internal static bool BytesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            if (firstOffset + count > first.Length || secondOffset + count > second.Length)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                if (first[firstOffset + i] != second[secondOffset + i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
