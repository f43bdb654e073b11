using System;
using System.IO;
using System.Text;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Base of the library's data streams. Besides the stream contract it carries the writer calls
    /// used to put content stream operators into the stream.
    /// </summary>
    public abstract class PdfStream : Stream
    {
        /// <summary>
        /// Returns the next byte without moving the position, or -1 at the end of the stream.
        /// </summary>
        public virtual int Peek()
        {
            if (!this.CanSeek)
                return -1;
            long position = this.Position;
            int value = this.ReadByte();
            this.Position = position;
            return value;
        }

        /// <summary>
        /// Copies the stream from its start to the given stream. The position is kept.
        /// </summary>
        public virtual void WriteTo(Stream stream)
        {
            long position = this.Position;
            this.Position = 0;
            byte[] buffer = new byte[65536];
            int rb = this.Read(buffer, 0, buffer.Length);
            while (rb > 0)
            {
                stream.Write(buffer, 0, rb);
                rb = this.Read(buffer, 0, buffer.Length);
            }
            this.Position = position;
        }

        /// <summary>
        /// Copies the whole stream into a new block stream.
        /// </summary>
        public virtual PdfStream Clone()
        {
            PdfBlockStream copy = new PdfBlockStream();
            this.WriteTo(copy);
            copy.Position = 0;
            return copy;
        }

        /// <summary>
        /// Reads byte by byte through ReadByte; streams with a buffer override it.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = 0;
            while (read < count)
            {
                int value = this.ReadByte();
                if (value < 0)
                    break;
                buffer[offset + read] = (byte)value;
                read++;
            }
            return read;
        }

        /// <summary>
        /// Writes the string as ASCII.
        /// </summary>
        public void WriteString(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            this.Write(data, 0, data.Length);
        }

        internal void WriteRaw(string text)
        {
            this.WriteString(text);
        }

        /// <summary>
        /// Writes the numbers, each followed by a space.
        /// </summary>
        internal void WriteDoubles(params double[] values)
        {
            PdfTokenWriter.WriteNumbers(this, values);
        }

        /// <summary>
        /// Writes a device colour operator for the components: G/g for one, RG/rg for three, K/k
        /// for four. stroke chooses the stroking operator.
        /// </summary>
        internal void WriteBufferArray(double[] values, int offset, int length, bool stroke)
        {
            PdfTokenWriter.WriteColor(this, values, offset, length, stroke);
        }

        internal void WritePoint(double x, double y)
        {
            PdfTokenWriter.WriteNumbers(this, x, y);
        }

        /// <summary>
        /// Rectangle (re). The last argument is kept for the callers' corner mode; 0 draws a plain rectangle.
        /// </summary>
        internal void Rectangle(double x, double y, double width, double height, int mode)
        {
            PdfTokenWriter.WriteNumbers(this, x, y, width, height);
            this.WriteString("re\n");
        }

        /// <summary>
        /// Clips to the current path and ends it (W n).
        /// </summary>
        internal void ClipPath()
        {
            this.WriteString("W n\n");
        }

        /// <summary>
        /// Begins a subpath (m).
        /// </summary>
        internal void MoveTo(double x, double y)
        {
            PdfTokenWriter.WriteNumbers(this, x, y);
            this.WriteString("m\n");
        }

        /// <summary>
        /// Appends a line (l).
        /// </summary>
        internal void LineTo(double x, double y)
        {
            PdfTokenWriter.WriteNumbers(this, x, y);
            this.WriteString("l\n");
        }

        /// <summary>
        /// Closes the subpath (h).
        /// </summary>
        internal void ClosePath()
        {
            this.WriteString("h\n");
        }

        /// <summary>
        /// Sets the stroking colour space (CS).
        /// </summary>
        internal void SetStrokeColorSpace(string colorSpaceName)
        {
            this.WriteString(colorSpaceName + " CS\n");
        }

        /// <summary>
        /// Sets the non-stroking colour space (cs).
        /// </summary>
        internal void SetFillColorSpace(string colorSpaceName)
        {
            this.WriteString(colorSpaceName + " cs\n");
        }

        /// <summary>
        /// Sets the stroking colour in the given space.
        /// </summary>
        internal void SetStrokeColor(PdfColorSpace colorSpace, double[] values, int offset, int count)
        {
            PdfTokenWriter.WriteNumbers(this, values, offset, count);
            this.WriteString(colorSpace.StrokeOperator + "\n");
        }

        /// <summary>
        /// Sets the non-stroking colour in the given space.
        /// </summary>
        internal void SetFillColor(PdfColorSpace colorSpace, double[] values, int offset, int count)
        {
            PdfTokenWriter.WriteNumbers(this, values, offset, count);
            this.WriteString(colorSpace.FillOperator + "\n");
        }

        /// <summary>
        /// Sets the line width (w).
        /// </summary>
        internal void SetLineWidth(double width)
        {
            PdfTokenWriter.WriteNumbers(this, new double[] { width });
            this.WriteString("w\n");
        }

        /// <summary>
        /// Strokes the path (S).
        /// </summary>
        internal void StrokePath()
        {
            this.WriteString("S\n");
        }

        /// <summary>
        /// Fills the path with the non-zero winding rule (f).
        /// </summary>
        internal void FillPath()
        {
            this.WriteString("f\n");
        }
    }
}
