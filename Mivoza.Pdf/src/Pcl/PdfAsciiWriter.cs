using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Writes a content stream operator as ASCII, ended by a line feed so the next operator's
    /// operands start on a new line.
    /// </summary>
    internal class PdfAsciiWriter
    {
        internal static void Write(Stream stream, string text)
        {
            PdfTokenWriter.WriteText(stream, text);
            stream.WriteByte((byte)'\n');
        }
    }
}
