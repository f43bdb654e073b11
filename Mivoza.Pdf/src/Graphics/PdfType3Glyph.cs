/*
 * Represents one Type 3 glyph as its own content stream tagged with a character code and size. The
 * constructor starts the stream with the glyph-width operator, then writes a rotation setup
 * through ContentStreamWriter. Drawing through Graphics appends to that same stream, after this
 * header. A null size becomes 0 by 0, and a null bounding box becomes a default rectangle.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfType3Glyph : PdfContentStreamContainer
    {
        private byte code;
        private PdfGraphics graphics;
        private PdfSize size;
        public PdfType3Glyph(byte code)
            : this(code, null)
        {
        }
        public PdfType3Glyph(byte code, PdfSize size)
            : this(code, size, null)
        {
        }
        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox)
            : this(code, size, bbox, false)
        {
        }
        public PdfType3Glyph(byte code, PdfSize size, PdfStandardRectangle bbox, bool coloredGlyph)
            : base(new PdfCosStream())
        {
            this.code = code;
            if (size == null)
            {
                size = new PdfSize(0, 0);
            }
            this.size = size;
            if (bbox == null)
            {
                bbox = new PdfStandardRectangle();
            }
            this.graphics = new PdfGraphics(this);
            // Points the graphics object at this glyph's own stream, so everything drawn through
            // Graphics becomes part of the glyph procedure.
            this.graphics.ContentStream = (PdfCosStream)this.contentStreamContainer;
            this.graphics.ContentStream.InternalStream = new PdfBlockStream();
            // A coloured glyph writes "width 0 d0", which lets the procedure set its own colours.
            // Otherwise "width 0 llx lly urx ury d1" declares a bounding box, and the glyph takes
            // its colour from the text that uses it. In both cases the operator must come first in
            // the stream.
            if (coloredGlyph)
            {
                PdfTokenWriter.WriteNumbers(this.graphics.ContentStream.InternalStream, new double[] { size.Width });
                PdfTokenWriter.WriteText(this.graphics.ContentStream.InternalStream, " 0 d0\n");
            }
            else
            {
                PdfTokenWriter.WriteNumbers(this.graphics.ContentStream.InternalStream, new double[] { size.Width, 0, bbox.LLX, bbox.LLY, bbox.URX, bbox.URY });
                PdfTokenWriter.WriteText(this.graphics.ContentStream.InternalStream, " d1\n");
            }
            // Written after d0 or d1 so that the width operator remains the first operator in the
            // stream.
            ContentStreamWriter.WriteRotation(this.graphics.ContentStream.InternalStream, 0, 0, size.Width, size.Height, 0);
        }
        internal byte Code
        {
            get
            {
                return this.code;
            }
        }
        public PdfGraphics Graphics
        {
            get
            {
                return this.graphics;
            }
        }
        public PdfSize Size
        {
            get
            {
                return this.size;
            }
        }
    }
}
