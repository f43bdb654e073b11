using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Small hand-made PDF files and an LZW encoder for the reader tests.
    /// </summary>
    internal static class TestPdfs
    {
        /// <summary>
        /// One page whose content stream is the given (filtered) data, with Helvetica as /F1.
        /// </summary>
        internal static byte[] SinglePage(byte[] content, string filter)
        {
            MemoryStream pdf = new MemoryStream();
            List<long> offsets = new List<long>();
            Write(pdf, "%PDF-1.4\n");
            string[] objects = new string[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                null,
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Position);
                Write(pdf, (i + 1) + " 0 obj\n");
                if (objects[i] != null)
                {
                    Write(pdf, objects[i] + "\nendobj\n");
                }
                else
                {
                    Write(pdf, "<< /Length " + content.Length + " /Filter " + filter + " >>\nstream\n");
                    pdf.Write(content, 0, content.Length);
                    Write(pdf, "\nendstream\nendobj\n");
                }
            }
            long xref = pdf.Position;
            Write(pdf, "xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
            {
                Write(pdf, offset.ToString("D10") + " 00000 n \n");
            }
            Write(pdf, "trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return pdf.ToArray();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// LZW with 9 to 12 bit codes, high bit first, early change, clear code first and end
        /// of data last, as /LZWDecode reads it.
        /// </summary>
        internal static byte[] LzwEncode(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            int buffer = 0;
            int bits = 0;
            int width = 9;
            Dictionary<string, int> table = new Dictionary<string, int>();
            int next = 258;

            void Put(int code)
            {
                buffer = (buffer << width) | code;
                bits += width;
                while (bits >= 8)
                {
                    output.WriteByte((byte)(buffer >> (bits - 8)));
                    bits -= 8;
                }
            }

            Put(256);
            string current = "";
            foreach (byte b in data)
            {
                string candidate = current + (char)b;
                if (candidate.Length == 1 || table.ContainsKey(candidate))
                {
                    current = candidate;
                    continue;
                }
                Put(current.Length == 1 ? current[0] : table[current]);
                table[candidate] = next++;
                if (next + 1 > (1 << width) && width < 12)
                {
                    width++;
                }
                current = ((char)b).ToString();
            }
            if (current.Length > 0)
            {
                Put(current.Length == 1 ? current[0] : table[current]);
            }
            Put(257);
            if (bits > 0)
            {
                output.WriteByte((byte)(buffer << (8 - bits)));
            }
            return output.ToArray();
        }

        /// <summary>
        /// The data as rows of the given width (the last one padded with spaces), each row a PNG
        /// "Up" filter byte (2) and its differences from the row above.
        /// </summary>
        internal static byte[] PngUpRows(byte[] data, int columns)
        {
            int rows = (data.Length + columns - 1) / columns;
            byte[] previous = new byte[columns];
            MemoryStream output = new MemoryStream();
            for (int r = 0; r < rows; r++)
            {
                output.WriteByte(2);
                for (int c = 0; c < columns; c++)
                {
                    int at = r * columns + c;
                    byte value = at < data.Length ? data[at] : (byte)' ';
                    output.WriteByte((byte)(value - previous[c]));
                    previous[c] = value;
                }
            }
            return output.ToArray();
        }
    }
}
