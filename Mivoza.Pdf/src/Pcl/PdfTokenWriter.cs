using System.Globalization;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Writes PDF tokens (text, numbers, object numbers, colour operators) as ASCII bytes. Every
    /// number is followed by one space, so "1 0 0 1 " plus WriteNumbers(x, y) plus "cm\n" gives a
    /// complete operator.
    /// </summary>
    internal static class PdfTokenWriter
    {
        /// <summary>
        /// Writes the text one byte per character (the low 8 bits of each character).
        /// </summary>
        internal static void WriteText(this Stream stream, string text)
        {
            if (text == null)
            {
                return;
            }

            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                bytes[i] = (byte)text[i];
            }
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes each number followed by a space.
        /// </summary>
        internal static void WriteNumbers(this Stream stream, params double[] numbers)
        {
            WriteNumbers(stream, numbers, 0, numbers.Length);
        }

        /// <summary>
        /// Writes count numbers starting at offset, each followed by a space.
        /// </summary>
        internal static void WriteNumbers(this Stream stream, double[] numbers, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                WriteText(stream, FormatNumber(numbers[i]));
                stream.WriteByte((byte)' ');
            }
        }

        /// <summary>
        /// Writes each integer followed by a space, for example "12 0 " before "obj" or "R".
        /// </summary>
        internal static void WriteIntegers(this Stream stream, params long[] numbers)
        {
            for (int i = 0; i < numbers.Length; i++)
            {
                WriteText(stream, numbers[i].ToString(CultureInfo.InvariantCulture));
                stream.WriteByte((byte)' ');
            }
        }

        /// <summary>
        /// Writes the file header: "%PDF-" and the version, then a comment line of four bytes above
        /// 127 that marks the file as binary.
        /// </summary>
        internal static void WriteHeader(this Stream stream, string version)
        {
            WriteText(stream, "%PDF-" + version + "\r\n%");
            stream.Write(new byte[] { 0xE2, 0xE3, 0xCF, 0xD3 }, 0, 4);
            WriteText(stream, "\r\n");
        }

        /// <summary>
        /// Writes count colour components and the colour operator that matches their number: 1 is
        /// gray (G/g), 3 is RGB (RG/rg), 4 is CMYK (K/k). The upper-case stroking operator is used
        /// when stroke is true.
        /// </summary>
        internal static void WriteColor(this Stream stream, double[] components, int offset, int count, bool stroke)
        {
            WriteNumbers(stream, components, offset, count);
            string op;
            switch (count)
            {
                case 1:
                    op = "g";
                    break;
                case 4:
                    op = "k";
                    break;
                default:
                    op = "rg";
                    break;
            }
            WriteText(stream, (stroke ? op.ToUpperInvariant() : op) + "\n");
        }

        /// <summary>
        /// Invariant culture, no exponent, at most nine decimals and no trailing zeros: 2.50 gives
        /// "2.5" and 3.0 gives "3".
        /// </summary>
        private static string FormatNumber(double value)
        {
            string text = value.ToString("0.#########", CultureInfo.InvariantCulture);
            return text == "-0" ? "0" : text;
        }
    }
}
