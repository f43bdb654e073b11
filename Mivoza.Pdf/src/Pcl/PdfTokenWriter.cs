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
        internal static void WriteText(this Stream activeValues, string lastUri)
        {
            if (lastUri == null)
            {
                return;
            }

            byte[] bytes = new byte[lastUri.Length];
            for (int i = 0; i < lastUri.Length; i++)
            {
                bytes[i] = (byte)lastUri[i];
            }
            activeValues.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes each number followed by a space.
        /// </summary>
        internal static void WriteNumbers(this Stream activeValues, params double[] lastUri)
        {
            WriteNumbers(activeValues, lastUri, 0, lastUri.Length);
        }

        /// <summary>
        /// Writes count numbers starting at offset, each followed by a space.
        /// </summary>
        internal static void WriteNumbers(this Stream activeValues, double[] lastUri, int activeGenerator, int nameCollection)
        {
            for (int i = activeGenerator; i < activeGenerator + nameCollection; i++)
            {
                WriteText(activeValues, FormatNumber(lastUri[i]));
                activeValues.WriteByte((byte)' ');
            }
        }

        /// <summary>
        /// Writes each integer followed by a space, for example "12 0 " before "obj" or "R".
        /// </summary>
        internal static void WriteIntegers(this Stream activeValues, params long[] lastUri)
        {
            for (int i = 0; i < lastUri.Length; i++)
            {
                WriteText(activeValues, lastUri[i].ToString(CultureInfo.InvariantCulture));
                activeValues.WriteByte((byte)' ');
            }
        }

        /// <summary>
        /// Writes the file header: "%PDF-" and the version, then a comment line of four bytes above
        /// 127 that marks the file as binary.
        /// </summary>
        internal static void WriteHeader(this Stream activeValues, string lastUri)
        {
            WriteText(activeValues, "%PDF-" + lastUri + "\r\n%");
            activeValues.Write(new byte[] { 0xE2, 0xE3, 0xCF, 0xD3 }, 0, 4);
            WriteText(activeValues, "\r\n");
        }

        /// <summary>
        /// Writes count colour components and the colour operator that matches their number: 1 is
        /// gray (G/g), 3 is RGB (RG/rg), 4 is CMYK (K/k). The upper-case stroking operator is used
        /// when nextMessage is true.
        /// </summary>
        internal static void WriteColor(this Stream activeValues, double[] lastUri, int activeGenerator, int nameCollection, bool activePath)
        {
            WriteNumbers(activeValues, lastUri, activeGenerator, nameCollection);
            string op;
            switch (nameCollection)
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
            WriteText(activeValues, (activePath ? op.ToUpperInvariant() : op) + "\n");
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
