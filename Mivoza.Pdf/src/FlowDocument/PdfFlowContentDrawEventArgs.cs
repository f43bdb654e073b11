using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Provides event data for the PdfDocumentFlowElement.ContentDraw event.
    /// </summary>
    public class PdfFlowContentDrawEventArgs : EventArgs
    {
        PdfPage _page;
        PdfFlowContent _content;

        PdfVisualRectangle _contentBounds;
        PdfVisualRectangle _contentInnerBounds;
        PdfVisualRectangle _contentOuterBounds;

        /// <summary>
        /// The bounds start as default values, and the library sets them before the event is
        /// raised.
        /// </summary>
        internal PdfFlowContentDrawEventArgs(PdfPage page, PdfFlowContent content)
        {
            _page = page;
            _content = content;
        }

        /// <summary>
        /// Gets the PdfPage instance where content is placed.
        /// </summary>
        public PdfPage Page
        {
            get { return _page; }
        }

        /// <summary>
        /// Gets the PdfFlowContent instance containing the drawn content.
        /// </summary>
        public PdfFlowContent Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Gets the drawing bounds of the content.
        /// </summary>
        public PdfVisualRectangle ContentBounds
        {
            // Corresponds to the first rectangle from layout: the content alone, without margins.
            get { return _contentBounds; }
            internal set { _contentBounds = value; }
        }

        /// <summary>
        /// Gets the drawing bounds of the content.
        /// </summary>
        public PdfVisualRectangle ContentInnerBounds
        {
            // Corresponds to the second rectangle: content plus inner margins, which is where the
            // background is filled.
            get { return _contentInnerBounds; }
            internal set { _contentInnerBounds = value; }
        }

        /// <summary>
        /// Gets the drawing bounds of the content.
        /// </summary>
        public PdfVisualRectangle ContentOuterBounds
        {
            // Corresponds to the third rectangle: the inner box plus outer margins.
            get { return _contentOuterBounds; }
            internal set { _contentOuterBounds = value; }
        }
    }
}
