using System;

using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents table cell, that contents <see cref="Mivoza.Pdf.Graphics.PdfImage"/> object.
    /// </summary>
    public class PdfFlowTableImageCell : PdfFlowTableCell
    {

        #region private fields

        /// <summary>
        /// Image to draw; when null only background and borders are painted. Split and CloneEmpty
        /// clear it on the part without content.
        /// </summary>
        private PdfImage _content;
        /// <summary>
        /// Requested drawing width and height; 0 means "not set", and SetSize then derives that
        /// dimension from the image's aspect ratio or from the available width.
        /// </summary>
        private double _width;
        private double _height;

        /// <summary>
        /// Drawn size from the last SetSize run, read by Draw; it keeps its old value when there is
        /// neither a full requested size nor an image.
        /// </summary>
        private PdfSize _imageSize;

        /// <summary>
        /// Width _imageSize was last computed for; it starts at 0, so a measurement at width 0
        /// keeps the current size.
        /// </summary>
        private double _valueForSize;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes new instance of the PdfFlowTableImageCell class.
        /// </summary>
        public PdfFlowTableImageCell()
            : this((PdfImage)null)
        {
        }

        /// <summary>
        /// Initializes new instance of the PdfFlowTableImageCell class.
        /// </summary>
        /// <param name="content">Image that contents table cell.</param>
        public PdfFlowTableImageCell(PdfImage content)
        {
            _content = content;
            // Until GetCellHeight measures the cell, Draw would use this zero size.
            _imageSize = new PdfSize();
        }

        /// <summary>
        /// Initializes new instance of the PdfFlowTableImageCell class.
        /// </summary>
        /// <param name="source">Source table image cell.</param>
        public PdfFlowTableImageCell(PdfFlowTableImageCell source)
        {
            _content = source._content;
            _width = source.ImageWidth;
            _height = source._height;
            Background = source.Background;
            // A new margins object is built so that Split can zero Top or Bottom on the copy and
            // leave the source's margins instance alone.
            InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
            if (source.Borders != null)
            {
                Borders = new PdfFlowContentBorders(source.Borders);
                // RegisterConnection is copied only along with copied borders.
                RegisterConnection = source.RegisterConnection;
            }
            BordersIsSet = source.BordersIsSet;
            HorizontalAlign = source.HorizontalAlign;
            RemoveMethod = false;
            VerticalAlign = source.VerticalAlign;
            ViewDialog = false;
            // Unlike the form XObject cell, the computed size is carried over; _valueForSize is 0
            // in the copy, so the first measurement at a nonzero width replaces it.
            _imageSize = new PdfSize(source._imageSize.Width, source._imageSize.Height);
            ColSpan = source.ColSpan;
            RowSpan = source.RowSpan;
        }

        #endregion

        #region internal properties

        /// <summary>
        /// Image cells never report themselves through the row's CanSplit check.
        /// </summary>
        internal override bool CanSplit
        {
            get
            {
                // The row's CanSplit ORs its cells, so a row holding only image cells reports
                // false.
                return false;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets Content - image, that shall be drawn in the table cell.
        /// </summary>
        public PdfImage Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        /// <summary>
        /// Gets or sets width of the image when it is drawn in the table cell.
        /// </summary>
        public double ImageWidth
        {
            get
            {
                return _width;
            }
            set
            {
                // Negative sizes are rejected; 0 is allowed and leaves the dimension to SetSize.
                if (value < 0d)
                {
                    throw new ArgumentOutOfRangeException("ImageWidth");
                }
                _width = value;
            }
        }

        /// <summary>
        /// Gets or sets height of the image when it is drawn in the table cell.
        /// </summary>
        public double ImageHeight
        {
            get
            {
                return _height;
            }
            set
            {
                if (value < 0d)
                {
                    throw new ArgumentOutOfRangeException("ImageHeight");
                }
                _height = value;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Recomputes _imageSize only when size differs from the last call. Example: size 300, left
        /// and right inner margins 10, half border widths 2 and 2 give s = 276; a 400 by 200 image
        /// (ratio 2) with nothing requested is drawn at 276 by 138.
        /// </summary>
        private void SetSize(double size, double innerHorizontalMargins, double cellBorderWidth)
        {
            if (size != _valueForSize)
            {
                _valueForSize = size;
                double s = size - InnerMargins.Left - InnerMargins.Right - innerHorizontalMargins - cellBorderWidth;
                if (_width > 0d && _height > 0d)
                {
                    // With both dimensions requested the width is capped at s but the height stays
                    // as set, so capping changes the proportions.
                    _imageSize = new PdfSize(_width > s ? s : _width, _height);
                }
                else if (_content != null)
                {
                    // The casts make this a floating-point division of width by height.
                    double ratio = (double)_content.Width / (double)_content.Height;
                    if (_width > 0d)
                    {
                        // Width only: capped at s, with height from the ratio; a requested 500 on
                        // the example becomes 276 by 138.
                        _imageSize = new PdfSize(_width > s ? s : _width, 0d);
                        _imageSize.Height = _imageSize.Width / ratio;
                    }
                    else if (_height > 0d)
                    {
                        // Height only: width follows the ratio and is capped at s if needed, with
                        // height recomputed; height 150 gives width 300, so the result is 276 by
                        // 138.
                        _imageSize = new PdfSize(_height * ratio, _height);
                        if (_imageSize.Width > s)
                        {
                            _imageSize.Width = s;
                            _imageSize.Height = _imageSize.Width / ratio;
                        }
                    }
                    else
                    {
                        // No size requested: the image fills the available width.
                        _imageSize = new PdfSize(s, s / ratio);
                    }
                }
            }
        }

        #endregion

        #region internal methods

        internal override PdfFlowTableCell Clone()
        {
            return new PdfFlowTableImageCell(this);
        }

        internal override PdfFlowTableCell CloneEmpty()
        {
            // A full copy keeps margins, borders, spans and alignment; only the image is dropped.
            PdfFlowTableImageCell cell = Clone() as PdfFlowTableImageCell;
            cell._content = null;
            return cell;
        }

        internal override double GetCellHeight(double size)
        {
            // Recomputes only for a new width and otherwise returns the cached cellHeight.
            if (widthForCellHeight != size)
            {
                widthForCellHeight = size;
                cellHeight = 0d;
                PdfPen borderLeft = GetTopBorder();
                // Half the top pen's width, or 0 without a top border. The next three hold the
                // right, bottom and left halves, in that order.
                double borderLeftLineWidth = borderLeft != null ? borderLeft.Width / 2d : 0d;
                PdfPen borderTop = GetRightBorder();
                double borderTopLineWidth = borderTop != null ? borderTop.Width / 2d : 0d;
                PdfPen borderRight = GetBottomBorder();
                double borderRightLineWidth = borderRight != null ? borderRight.Width / 2d : 0d;
                PdfPen borderBottom = GetLeftBorder();
                double borderBottomLineWidth = borderBottom != null ? borderBottom.Width / 2d : 0d;
                SetSize(size, borderBottomLineWidth, borderTopLineWidth);
                // Example: image height 138, top and bottom inner margins 4, and top and bottom
                // pens 1 wide give 138 + 4 + 4 + 0.5 + 0.5 = 147.
                cellHeight = _imageSize.Height + InnerMargins.Top + InnerMargins.Bottom + borderLeftLineWidth + borderRightLineWidth;
            }
            return cellHeight;
        }

        internal override PdfFlowTableCell[] Split(double size, double height)
        {
            PdfFlowTableImageCell firstCell = null;
            PdfFlowTableImageCell secondCell = this;
            double cellHeight = GetCellHeight(size);
            // This comparison is strict, so a cell exactly as tall as the space takes the else
            // branch. A cell that fits keeps the image in the first part, and the second part is
            // an empty continuation with no top margin.
            if (cellHeight < height)
            {
                firstCell = new PdfFlowTableImageCell(this);
                firstCell.InnerMargins.Bottom = 0d;
                firstCell.ColSpan = ColSpan;
                firstCell.RowSpan = RowSpan;
                secondCell = new PdfFlowTableImageCell(this);
                secondCell._content = null;
                secondCell.InnerMargins.Top = 0d;
                secondCell.ColSpan = ColSpan;
                secondCell.RowSpan = RowSpan;
                secondCell.IsEmptySplitPart = true;
            }
            else
            {
                // When the cell does not fit, the first part is an empty placeholder with no
                // bottom margin and the whole image moves to the second part. For example, a
                // 147-high cell offered 100 puts nothing but borders on the current piece.
                firstCell = new PdfFlowTableImageCell(this);
                firstCell._content = null;
                firstCell.InnerMargins.Bottom = 0d;
                firstCell.ColSpan = ColSpan;
                firstCell.RowSpan = RowSpan;
                firstCell.IsEmptySplitPart = true;
                secondCell = new PdfFlowTableImageCell(this);
                secondCell.InnerMargins.Top = 0d;
                secondCell.ColSpan = ColSpan;
                secondCell.RowSpan = RowSpan;
            }
            PdfFlowTableCell[] cells = new PdfFlowTableCell[2];
            cells[0] = firstCell;
            cells[1] = secondCell;
            return cells;
        }

        internal override void Draw(PdfGraphics graphics, int columnIndex, double x, double y, double columnWidth, double rowHeight)
        {
            // Background and borders go down first, so the image is painted over them.
            DrawBackground(graphics, columnIndex, x, y, columnWidth, rowHeight);
            PdfPen borderLeft = GetTopBorder();
            double borderLeftLineWidth = borderLeft != null ? borderLeft.Width / 2d : 0d;
            PdfPen borderTop = GetRightBorder();
            double borderTopLineWidth = borderTop != null ? borderTop.Width / 2d : 0d;
            PdfPen borderRight = GetBottomBorder();
            double borderRightLineWidth = borderRight != null ? borderRight.Width / 2d : 0d;
            PdfPen borderBottom = GetLeftBorder();
            double borderBottomLineWidth = borderBottom != null ? borderBottom.Width / 2d : 0d;
            DrawBorders(graphics, borderLeft, borderTop, borderRight, borderBottom, x, y, columnWidth, rowHeight);
            if (_content != null)
            {
                // Near alignment is the default: after the left inner margin and half the left
                // border, and below the top margin and half the top border.
                double contentX = x + InnerMargins.Left + borderBottomLineWidth;
                double contentY = y + InnerMargins.Top + borderLeftLineWidth;
                PdfGraphicAlign horizontalAlign = GetHorizontalAlign(columnIndex);
                switch (horizontalAlign)
                {
                    case PdfGraphicAlign.Center:
                        // Centers on the whole column width, ignoring margins; x 20, column 300
                        // and width 276 give 20 + 150 - 138 = 32.
                        contentX = x + columnWidth / 2d - _imageSize.Width / 2d;
                        break;
                    case PdfGraphicAlign.Far:
                        // Aligns against the right margin and half the right border; with margin
                        // 10 and half width 2 that is 20 + 300 - 10 - 2 - 276 = 32.
                        contentX = x + columnWidth - InnerMargins.Right - borderTopLineWidth - _imageSize.Width;
                        break;
                }
                PdfGraphicAlign verticalAlign = GetVerticalAlign(columnIndex);
                switch (verticalAlign)
                {
                    case PdfGraphicAlign.Center:
                        // Centers on the whole row height, ignoring the top and bottom margins.
                        contentY = y + rowHeight / 2d - _imageSize.Height / 2d;
                        break;
                    case PdfGraphicAlign.Far:
                        // Aligns against the bottom margin and half the bottom border.
                        contentY = y + rowHeight - InnerMargins.Bottom - borderRightLineWidth - _imageSize.Height;
                        break;
                }
                // Uses the size from the last measurement, so GetCellHeight must run before
                // drawing.
                graphics.DrawImage(_content, contentX, contentY, _imageSize.Width, _imageSize.Height);
            }
        }

        #endregion
    }
}
