using System;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the collection of margins that will be applied to the content size.
    /// </summary>
    public class PdfFlowContentMargins
    {
        /// <summary>
        /// Values are not validated: negative margins are stored as given and shrink the space the
        /// layout reserves.
        /// </summary>
        double _left;
        double _right;
        double _top;
        double _bottom;

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentMargins class.
        /// </summary>
        public PdfFlowContentMargins()
            : this(0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentMargins class with the specified margins.
        /// </summary>
        /// <param name="margins">The margins to be applied equally on all side.</param>
        public PdfFlowContentMargins(double margins)
            : this(margins, margins, margins, margins)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentMargins class with the specified left, right, top and bottom margins correspondely.
        /// </summary>
        /// <param name="left">The left margin.</param>
        /// <param name="right">The right margin.</param>
        /// <param name="top">The top margin.</param>
        /// <param name="bottom">The bottom margin.</param>
        public PdfFlowContentMargins(double left, double right, double top, double bottom)
        {
            _left = left;
            _right = right;
            _top = top;
            _bottom = bottom;
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentMargins class with the values of the specified object.
        /// </summary>
        /// <param name="margins">The PdfFlowContentMargins instance to copy from.</param>
        public PdfFlowContentMargins(PdfFlowContentMargins margins)
        {
            // Unlike the borders copy constructor, this one rejects a null source with
            // ArgumentNullException.
            if (margins == null)
            {
                throw new ArgumentNullException("margins");
            }

            _left = margins._left;
            _right = margins._right;
            _top = margins._top;
            _bottom = margins._bottom;
        }

        /// <summary>
        /// Gets or sets the left margin.
        /// </summary>
        public double Left
        {
            get { return _left; }
            set { _left = value; }
        }

        /// <summary>
        /// Gets or sets the right margin.
        /// </summary>
        public double Right
        {
            get { return _right; }
            set { _right = value; }
        }

        /// <summary>
        /// Gets or sets the top margin.
        /// </summary>
        public double Top
        {
            get { return _top; }
            set { _top = value; }
        }

        /// <summary>
        /// Gets or sets the bottom margin.
        /// </summary>
        public double Bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }
    }
}
