using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Encapsulates logic determining visual object in a content stream.
    /// </summary>
    public abstract class PdfVisualObject
    {
        /// <summary>
        /// Visual object type.
        /// </summary>
        protected PdfVisualObjectType type;
        private PdfMatrix ctm;
        private PdfVisualObjectGraphicsState graphicsState;

        /// <summary>
        /// Instantiates new instance of the class.
        /// </summary>
        public PdfVisualObject()
        {
        }

        /// <summary>
        /// Gets visual object type.
        /// </summary>
        public PdfVisualObjectType Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Gets current transformation matrix.
        /// </summary>
        public PdfMatrix CTM
        {
            get { return this.ctm; }
            internal set { this.ctm = value; }
        }

        /// <summary>
        /// Gets graphics state.
        /// </summary>
        public PdfVisualObjectGraphicsState GraphicsState
        {
            get { return this.graphicsState; }
            internal set { this.graphicsState = value; }
        }
    }
}
