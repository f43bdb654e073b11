using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents text glyph.
    /// </summary>
    public sealed class PdfTextGlyph
    {
        // character code
        private int charCode;
        // character code size
        private int charCodeSize;
        // text
        private string text;
        // corners of the glyph bounding rectangle
        private PdfPoint[] glyphCorners;

        /// <summary>
        /// Internal constructor.
        /// </summary>
        internal PdfTextGlyph()
        {
            this.glyphCorners = new PdfPoint[4] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
            this.charCodeSize = 1;
        }

        /// <summary>
        /// Gets or sets character code.
        /// </summary>
        internal int CharCode
        {
            get { return this.charCode; }
            set { this.charCode = value; }
        }

        /// <summary>
        /// Gets or sets character code size.
        /// </summary>
        internal int CharCodeSize
        {
            get { return this.charCodeSize; }
            set { this.charCodeSize = value; }
        }

        /// <summary>
        /// Gets text representing the char code.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }
            internal set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// Gets corners of the rotated and translated glyph bounding rectangle.
        /// </summary>
        public PdfPoint[] GlyphCorners
        {
            get
            {
                return this.glyphCorners;
            }
            internal set
            {
                this.glyphCorners = value;
            }
        }

        /// <summary>
        /// Gets glyph width based on corner points.
        /// </summary>
        public double Width
        {
            get { return Math.Sqrt((this.glyphCorners[0].X - this.glyphCorners[1].X) * (this.glyphCorners[0].X - this.glyphCorners[1].X) + (this.glyphCorners[0].Y - this.glyphCorners[1].Y) * (this.glyphCorners[0].Y - this.glyphCorners[1].Y)); }
        }

        /// <summary>
        /// Gets glyph height based on corner points.
        /// </summary>
        public double Height
        {
            get { return Math.Sqrt((this.glyphCorners[0].X - this.glyphCorners[3].X) * (this.glyphCorners[0].X - this.glyphCorners[3].X) + (this.glyphCorners[0].Y - this.glyphCorners[3].Y) * (this.glyphCorners[0].Y - this.glyphCorners[3].Y)); }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        public override string ToString()
        {
            return this.text;
        }
    }
}
