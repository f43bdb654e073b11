using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the collection of borders that can be drawn for PdfFlowContent object.
    /// </summary>
    public class PdfFlowContentBorders
    {
        PdfPen _top;
        PdfPen _right;
        PdfPen _bottom;
        PdfPen _left;

        /// <summary>
        /// Each flag is set whenever its pen is assigned, even to null. The internal properties
        /// below are the only way to clear it again.
        /// </summary>
        bool _drawTop;
        bool _drawRight;
        bool _drawBottom;
        bool _drawLeft;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContentBorders"/> class.
        /// </summary>
        public PdfFlowContentBorders()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContentBorders"/> class with the values of the specified object.
        /// </summary>
        /// <param name="source">The PdfFlowContentBorders instance to copy from.</param>
        public PdfFlowContentBorders(PdfFlowContentBorders source)
        {
            // This is a shallow copy: the pen instances are shared with the source. A null source
            // throws NullReferenceException, not ArgumentNullException.
            _top = source._top;
            _drawTop = source._drawTop;

            _bottom = source._bottom;
            _drawBottom = source._drawBottom;

            _left = source._left;
            _drawLeft = source._drawLeft;

            _right = source._right;
            _drawRight = source._drawRight;
        }

        /// <summary>
        /// Creates and initializes a new instance of the PdfFlowContentBorders class with the speicifed pen.
        /// </summary>
        /// <param name="border">The pen to decorate the content border.</param>
        public PdfFlowContentBorders(PdfPen border)
        {
            // Assigning through the properties turns on all four draw flags, even when border is
            // null.
            Top = border;
            Right = border;
            Bottom = border;
            Left = border;
        }

        /// <summary>
        /// Gets or sets the color of the border decorated by top pen when content is placed inside of document flow element.
        /// </summary>
        public PdfPen Top
        {
            get { return _top; }
            set
            {
                _top = value;
                _drawTop = true;
            }
        }

        /// <summary>
        /// Exposes the draw flag for the top border.
        /// </summary>
        internal bool DrawTop
        {
            get { return _drawTop; }
            set { _drawTop = value; }
        }

        /// <summary>
        /// Gets or sets the color of the border decorated by right pen when content is placed inside of document flow element.
        /// </summary>
        public PdfPen Right
        {
            get { return _right; }
            set
            {
                _right = value;
                _drawRight = true;
            }
        }

        /// <summary>
        /// Exposes the draw flag for the right border.
        /// </summary>
        internal bool DrawRight
        {
            get { return _drawRight; }
            set { _drawRight = value; }
        }

        /// <summary>
        /// Gets or sets the color of the border decorated by bottom pen when content is placed inside of document flow element.
        /// </summary>
        public PdfPen Bottom
        {
            get { return _bottom; }
            set
            {
                _bottom = value;
                _drawBottom = true;
            }
        }

        /// <summary>
        /// Exposes the draw flag for the bottom border.
        /// </summary>
        internal bool DrawBottom
        {
            get { return _drawBottom; }
            set { _drawBottom = value; }
        }

        /// <summary>
        /// Gets or sets the color of the border decorated by left pen when content is placed inside of document flow element.
        /// </summary>
        public PdfPen Left
        {
            get { return _left; }
            set
            {
                _left = value;
                _drawLeft = true;
            }
        }

        /// <summary>
        /// Exposes the draw flag for the left border.
        /// </summary>
        internal bool DrawLeft
        {
            get { return _drawLeft; }
            set { _drawLeft = value; }
        }
    }
}
