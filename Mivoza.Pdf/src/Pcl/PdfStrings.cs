using System;
using System.Globalization;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// PDF text strings, dates and numbers: encoding and decoding of text strings (PDFDocEncoding
    /// or UTF-16BE with a byte order mark), the date format "D:YYYYMMDDHHmmSSOHH'mm'", the XMP
    /// date format, number parsing and hexadecimal strings.
    /// </summary>
    internal class PdfStrings
    {
        /// <summary>
        /// Separator written between an operand and its operator.
        /// </summary>
        internal const byte ENAVAIL = (byte)' ';

        /// <summary>
        /// Opens an array.
        /// </summary>
        internal const byte SQOPEN = (byte)'[';

        /// <summary>
        /// Closes an array.
        /// </summary>
        internal const byte SQCLOSE = (byte)']';

        /// <summary>
        /// PDFDocEncoding characters for codes 0x18 to 0x1F and 0x80 to 0xA0, where the encoding
        /// differs from Latin-1. Code 0x9F is undefined.
        /// </summary>
        private const string DocLow = "\u02D8\u02C7\u02C6\u02D9\u02DD\u02DB\u02DA\u02DC";
        private const string DocHigh = "\u2022\u2020\u2021\u2026\u2014\u2013\u0192\u2044\u2039\u203A\u2212\u2030\u201E\u201C\u201D\u2018\u2019\u201A\u2122\uFB01\uFB02\u0141\u0152\u0160\u0178\u017D\u0131\u0142\u0153\u0161\u017E\uFFFD\u20AC";

        /// <summary>
        /// Encodes a text string: PDFDocEncoding when every character has a code there, otherwise
        /// UTF-16BE after the bytes FE FF. A null string gives null.
        /// </summary>
        internal static byte[] EncodeTextString(string text)
        {
            if (text == null)
            {
                return null;
            }

            byte[] result = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                int code = ToDocCode(text[i]);
                if (code < 0)
                {
                    byte[] unicode = Encoding.BigEndianUnicode.GetBytes(text);
                    result = new byte[unicode.Length + 2];
                    result[0] = 0xFE;
                    result[1] = 0xFF;
                    Array.Copy(unicode, 0, result, 2, unicode.Length);
                    return result;
                }
                result[i] = (byte)code;
            }
            return result;
        }

        /// <summary>
        /// Decodes a text string: UTF-16BE when it starts with FE FF, otherwise PDFDocEncoding.
        /// </summary>
        internal static string DecodeTextString(byte[] data, int offset, int count)
        {
            if (count >= 2 && data[offset] == 0xFE && data[offset + 1] == 0xFF)
            {
                return Encoding.BigEndianUnicode.GetString(data, offset + 2, count - 2);
            }

            StringBuilder text = new StringBuilder(count);
            for (int i = offset; i < offset + count; i++)
            {
                int code = data[i];
                if (code >= 0x18 && code <= 0x1F)
                {
                    text.Append(DocLow[code - 0x18]);
                }
                else if (code >= 0x80 && code <= 0xA0)
                {
                    text.Append(DocHigh[code - 0x80]);
                }
                else
                {
                    text.Append((char)code);
                }
            }
            return text.ToString();
        }

        private static int ToDocCode(char c)
        {
            if ((c < 0x18 || (c > 0x1F && c < 0x80) || (c > 0xA0 && c <= 0xFF)) && c != 0xAD)
            {
                return c;
            }

            int index = DocLow.IndexOf(c);
            if (index >= 0)
            {
                return 0x18 + index;
            }

            index = DocHigh.IndexOf(c);
            if (index >= 0 && c != '\uFFFD')
            {
                return 0x80 + index;
            }
            return -1;
        }

        /// <summary>
        /// Parses a PDF number ("12", "-3.5", ".25", "+7.") from count bytes at offset. Parsing
        /// stops at the first byte that is not part of a number.
        /// </summary>
        internal static double ParseNumber(byte[] data, int offset, int count)
        {
            int i = offset;
            int end = offset + count;
            bool negative = false;
            if (i < end && (data[i] == '-' || data[i] == '+'))
            {
                negative = data[i] == '-';
                i++;
            }

            double value = 0;
            while (i < end && data[i] >= '0' && data[i] <= '9')
            {
                value = value * 10 + (data[i] - '0');
                i++;
            }

            if (i < end && data[i] == '.')
            {
                i++;
                double scale = 0.1;
                while (i < end && data[i] >= '0' && data[i] <= '9')
                {
                    value += (data[i] - '0') * scale;
                    scale /= 10;
                    i++;
                }
            }
            return negative ? -value : value;
        }

        /// <summary>
        /// Writes bytes as a hexadecimal string with its angle brackets, for example "&lt;0AFF&gt;".
        /// </summary>
        internal static string ToHexString(byte[] data)
        {
            StringBuilder text = new StringBuilder(data.Length * 2 + 2);
            text.Append('<');
            for (int i = 0; i < data.Length; i++)
            {
                text.Append(data[i].ToString("X2", CultureInfo.InvariantCulture));
            }
            text.Append('>');
            return text.ToString();
        }

        /// <summary>
        /// Formats a date as a PDF date, for example "D:20240131142500+01'00'". UTC dates end
        /// with "Z"; other dates carry the local offset.
        /// </summary>
        internal static string FormatDate(DateTime value)
        {
            string date = "D:" + value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            if (value.Kind == DateTimeKind.Utc)
            {
                return date + "Z";
            }

            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(value);
            string sign = offset < TimeSpan.Zero ? "-" : "+";
            offset = offset.Duration();
            return date + sign + offset.Hours.ToString("00", CultureInfo.InvariantCulture) + "'" + offset.Minutes.ToString("00", CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// Formats a date for XMP metadata, for example "2024-01-31T14:25:00+01:00".
        /// </summary>
        internal static string FormatXmpDate(DateTime value)
        {
            string date = value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            if (value.Kind == DateTimeKind.Utc)
            {
                return date + "Z";
            }

            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(value);
            string sign = offset < TimeSpan.Zero ? "-" : "+";
            offset = offset.Duration();
            return date + sign + offset.Hours.ToString("00", CultureInfo.InvariantCulture) + ":" + offset.Minutes.ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a PDF date. "D:" is optional and every field after the year may be left out
        /// (month and day default to 1, the rest to 0). A date with an offset or "Z" is converted
        /// to local time; one without is returned as given. Parsing stops at the first field that
        /// is not made of digits.
        /// </summary>
        internal static DateTime ParseDate(string dateString)
        {
            string text = dateString.Trim();
            if (text.StartsWith("D:"))
            {
                text = text.Substring(2);
            }

            int position = 0;
            int[] fields = new int[] { 0, 1, 1, 0, 0, 0 };
            int[] lengths = new int[] { 4, 2, 2, 2, 2, 2 };
            for (int i = 0; i < fields.Length; i++)
            {
                int value;
                if (position + lengths[i] > text.Length || !int.TryParse(text.Substring(position, lengths[i]), NumberStyles.None, CultureInfo.InvariantCulture, out value))
                {
                    break;
                }
                fields[i] = value;
                position += lengths[i];
            }

            DateTime date = new DateTime(Math.Max(1, fields[0]), Math.Max(1, Math.Min(12, fields[1])), 1, Math.Min(23, fields[3]), Math.Min(59, fields[4]), Math.Min(59, fields[5]));
            date = date.AddDays(Math.Max(1, Math.Min(DateTime.DaysInMonth(date.Year, date.Month), fields[2])) - 1);

            if (position < text.Length && (text[position] == 'Z' || text[position] == '+' || text[position] == '-'))
            {
                int offsetMinutes = 0;
                if (text[position] != 'Z')
                {
                    string digits = text.Substring(position + 1).Replace("'", "");
                    int hours;
                    int minutes = 0;
                    if (digits.Length >= 2 && int.TryParse(digits.Substring(0, 2), NumberStyles.None, CultureInfo.InvariantCulture, out hours))
                    {
                        if (digits.Length >= 4)
                        {
                            int.TryParse(digits.Substring(2, 2), NumberStyles.None, CultureInfo.InvariantCulture, out minutes);
                        }
                        offsetMinutes = hours * 60 + minutes;
                        if (text[position] == '-')
                        {
                            offsetMinutes = -offsetMinutes;
                        }
                    }
                }
                return DateTime.SpecifyKind(date.AddMinutes(-offsetMinutes), DateTimeKind.Utc).ToLocalTime();
            }
            return date;
        }
    }
}
