/*
 * Holds the layout settings shared by every kind of flow table cell, and resolves each setting
 * against the cell's row, table and column when the cell has none of its own. Settings that can be
 * inherited pair a value with an IsSet flag. The public setters raise the flag, and the Get*
 * resolvers use the cell's value only while it is raised; otherwise they fall back to the column's
 * alignment, the row or column background, or the table border. Subclasses supply Clone,
 * CloneEmpty and Split, override GetCellHeight and Draw, and call DrawBackground and DrawBorders
 * with the pens the four border resolvers return. Row is set by the cell collection when the cell
 * is inserted, and until then the resolvers have nothing to fall back to.
 */
namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a flow document table cell.
    /// </summary>
    public abstract class PdfFlowTableCell
    {
        #region Protected fields
        /// <summary>
        /// Width for which cell height was calculated.
        /// </summary>
        protected double widthForCellHeight;

        /// <summary>
        /// Cell height for specified width.
        /// </summary>
        protected double cellHeight;
        #endregion

        #region Private fields
        /// <summary>
        /// Set by the cell collection on insert or replace and cleared by its RemoveItem; it is the
        /// only path to the table and column defaults.
        /// </summary>
        private PdfFlowTableRow row;
        private Graphics.PdfBrush background;
        private PdfFlowContentMargins innerMargins;
        /// <summary>
        /// Both spans start at 1 and the setters reject 0.
        /// </summary>
        private uint rowSpan;
        private uint colSpan;
        private Graphics.PdfGraphicAlign horizontalAlign;
        private Graphics.PdfGraphicAlign verticalAlign;
        /// <summary>
        /// Raised by the alignment setters; while false, GetHorizontalAlign and GetVerticalAlign
        /// return the column's value instead.
        /// </summary>
        private bool horizontalAlignIsSet;
        private bool verticalAlignIsSet;
        private PdfFlowContentBorders borders;
        /// <summary>
        /// Tells Borders left unset (null, flag false: the table border applies) apart from Borders
        /// explicitly set to null (null, flag true: no border on any side).
        /// </summary>
        private bool bordersIsSet;
        /// <summary>
        /// Backs IsEmptySplitPart.
        /// </summary>
        private bool splittable;
        #endregion

        #region Constructors and eventually destructors
        /// <summary>
        /// Creates a new instance of a table cell.
        /// </summary>
        public PdfFlowTableCell()
        {
            this.background = null;
            this.innerMargins = new PdfFlowContentMargins();
            // Written to the fields rather than through the setters, so the IsSet flags stay false
            // and the column alignment applies until a caller sets one.
            this.horizontalAlign = Graphics.PdfGraphicAlign.Near;
            this.verticalAlign = Graphics.PdfGraphicAlign.Near;
            // Starts at -1 so that a subclass's first GetCellHeight call with a non-negative width
            // misses the cache and computes the height.
            this.widthForCellHeight = -1.0;
            this.cellHeight = 0.0;
            this.rowSpan = 1;
            this.colSpan = 1;
            this.splittable = false;
        }
        #endregion

        #region Virtual Properties
        internal virtual bool CanSplit
        {
            get
            {
                // The flag is true on the empty placeholder half made when content cannot start on
                // the current page, so such a cell reports that it should not be split.
                return !this.IsEmptySplitPart;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets Row.
        /// </summary>
        public PdfFlowTableRow Row
        {
            get
            {
                return this.row;
            }
            internal set
            {
                this.row = value;
            }
        }

        /// <summary>
        /// Gets or sets Background.
        /// </summary>
        public Graphics.PdfBrush Background
        {
            get
            {
                return this.background;
            }
            set
            {
                this.background = value;
            }
        }

        /// <summary>
        /// Gets or sets InnerMargins.
        /// </summary>
        public PdfFlowContentMargins InnerMargins
        {
            get
            {
                return this.innerMargins;
            }
            set
            {
                // Keeps InnerMargins non-null, which GetCellHeight, Split and Draw in the subclass
                // read without checking.
                if (value == null)
                {
                    throw new System.ArgumentNullException("InnerMargins");
                }

                this.innerMargins = value;
            }
        }

        /// <summary>
        /// Gets or sets RowSpan.
        /// </summary>
        public uint RowSpan
        {
            get
            {
                return this.rowSpan;
            }
            set
            {
                // The type is uint, so 0 is the only value this rejects.
                if (value < 1)
                {
                    throw new System.ArgumentOutOfRangeException("RowSpan cannot be less than 1.");
                }

                this.rowSpan = value;
            }
        }

        /// <summary>
        /// Gets or sets ColSpan.
        /// </summary>
        public uint ColSpan
        {
            get
            {
                return this.colSpan;
            }
            set
            {
                if (value < 1)
                {
                    throw new System.ArgumentOutOfRangeException("ColSpan cannot be less than 1.");
                }

                this.colSpan = value;
            }
        }

        /// <summary>
        /// Gets or sets HorizontalAlign.
        /// </summary>
        public Graphics.PdfGraphicAlign HorizontalAlign
        {
            get
            {
                return this.horizontalAlign;
            }
            set
            {
                this.horizontalAlign = value;
                // Marks the value as the cell's own, so GetHorizontalAlign stops taking the column
                // alignment.
                this.horizontalAlignIsSet = true;
            }
        }

        /// <summary>
        /// Gets or sets VerticalAlign.
        /// </summary>
        public Graphics.PdfGraphicAlign VerticalAlign
        {
            get
            {
                return this.verticalAlign;
            }
            set
            {
                this.verticalAlign = value;
                this.verticalAlignIsSet = true;
            }
        }

        /// <summary>
        /// Gets or sets HorizontalAlignIsSet.
        /// </summary>
        internal bool HorizontalAlignIsSet
        {
            get
            {
                return this.horizontalAlignIsSet;
            }
            set
            {
                this.horizontalAlignIsSet = value;
            }
        }

        /// <summary>
        /// Gets or sets VerticalAlignIsSet.
        /// </summary>
        internal bool VerticalAlignIsSet
        {
            get
            {
                return this.verticalAlignIsSet;
            }
            set
            {
                this.verticalAlignIsSet = value;
            }
        }

        /// <summary>
        /// Gets or sets Borders.
        /// </summary>
        public PdfFlowContentBorders Borders
        {
            get
            {
                return this.borders;
            }
            set
            {
                this.borders = value;
                // The flag is raised even for null, so assigning null switches the table border
                // off instead of restoring it; see GetTopBorder.
                this.bordersIsSet = true;
            }
        }

        /// <summary>
        /// Gets or sets BordersIsSet.
        /// </summary>
        internal bool BordersIsSet
        {
            get
            {
                return this.bordersIsSet;
            }
            set
            {
                this.bordersIsSet = value;
            }
        }

        /// <summary>
        /// Gets or sets IsEmptySplitPart.
        /// </summary>
        internal bool IsEmptySplitPart
        {
            get
            {
                // The flag is named for splitting but is exposed as IsEmptySplitPart; it is only
                // set on the empty leading half of a split.
                return this.splittable;
            }
            set
            {
                this.splittable = value;
            }
        }
        #endregion

        #region Protected or Internal Methods
        /// <summary>
        /// Subclasses return a copy of the cell with and without its content; Split builds its two
        /// parts from these copies.
        /// </summary>
        internal abstract PdfFlowTableCell Clone();
        internal abstract PdfFlowTableCell CloneEmpty();
        /// <summary>
        /// The base returns the stored cellHeight (0 unless a subclass fills it) whatever the
        /// width; the composite cell computes and caches it per width.
        /// </summary>
        internal virtual double GetCellHeight(double width)
        {
            return this.cellHeight;
        }
        /// <summary>
        /// Returns two cells: the part that fits in the given height and the part that carries on.
        /// </summary>
        internal abstract PdfFlowTableCell[] Split(double cellWidth, double cellHeight);
        /// <summary>
        /// Does nothing in the base; subclasses draw background, borders and content here.
        /// </summary>
        internal virtual void Draw(Graphics.PdfGraphics graphics, int columnIndex, double x, double y, double cellWidth, double cellHeight)
        {
        }
        /// <summary>
        /// Fills the whole cell rectangle with the brush GetBackground resolves; nothing is drawn
        /// when the cell, row and column all lack one.
        /// </summary>
        internal void DrawBackground(Graphics.PdfGraphics graphics, int columnIndex, double x, double y, double cellWidth, double cellHeight)
        {
            Graphics.PdfBrush backgroundBrush = GetBackground(columnIndex);

            if (backgroundBrush != null)
            {
                graphics.DrawRectangle(backgroundBrush, x, y, cellWidth, cellHeight);
            }
        }
        /// <summary>
        /// The pens act by position, whatever their parameter names: the first draws the top edge,
        /// the second the right edge, the third the bottom edge and the fourth the left edge.
        /// </summary>
        internal void DrawBorders(Graphics.PdfGraphics graphics, Graphics.PdfPen leftOuterPen, Graphics.PdfPen topOuterPen, Graphics.PdfPen rightOuterPen, Graphics.PdfPen bottomOuterPen, double left, double top, double width, double height)
        {
            // When all four arguments are the same non-null pen (compared with ==), the outline is
            // drawn as one rectangle.
            if ((leftOuterPen != null) && (leftOuterPen == topOuterPen) && (topOuterPen == rightOuterPen) && (rightOuterPen == bottomOuterPen) && (bottomOuterPen == leftOuterPen))
            {
                graphics.DrawRectangle(leftOuterPen, left, top, width, height);
            }
            else
            {
                double topAdjustment = 0.0;

                if (leftOuterPen != null)
                {
                    // Top edge, drawn left to right; half its width is kept so the vertical edges
                    // can reach this line's outer corner.
                    graphics.DrawLine(leftOuterPen, left, top, left + width, top);

                    topAdjustment = (double)leftOuterPen.Width / 2.0;
                }

                double bottomAdjustment = 0.0;

                if (rightOuterPen != null)
                {
                    // Bottom edge, drawn right to left; half its width extends the vertical edges
                    // downward.
                    graphics.DrawLine(rightOuterPen, left + width, top + height, left, top + height);

                    bottomAdjustment = (double)rightOuterPen.Width / 2.0;
                }

                if (topOuterPen != null)
                {
                    double xAdjustment = topAdjustment;
                    double widthAdjustment = bottomAdjustment;

                    // Only flat caps stop exactly at the endpoint; round and projecting caps
                    // already reach half a width past it, so the extension is dropped. Example: a
                    // top pen 2 wide gives topAdjustment 1, so a flat-capped right edge starts at
                    // top - 1 and fills the corner.
                    if (topOuterPen.LineCap != Graphics.PdfLineCap.Flat)
                    {
                        xAdjustment = 0.0;
                        widthAdjustment = 0.0;
                    }

                    // Right edge, drawn top to bottom at x = left + width.
                    graphics.DrawLine(topOuterPen, left + width, top - xAdjustment, left + width, top + height + widthAdjustment);
                }

                if (bottomOuterPen != null)
                {
                    double yAdjustment = topAdjustment;
                    double heightAdjustment = bottomAdjustment;

                    if (bottomOuterPen.LineCap != Graphics.PdfLineCap.Flat)
                    {
                        yAdjustment = 0.0;
                        heightAdjustment = 0.0;
                    }

                    // Left edge, drawn bottom to top.
                    graphics.DrawLine(bottomOuterPen, left, top + height + heightAdjustment, left, top - yAdjustment);
                }
            }
        }
        internal int GetColumnIndex()
        {
            // Needs Row and Row.Table to be set; the table looks up this cell's index.
            return this.Row.Table.GetColumnIndex(this);
        }
        /// <summary>
        /// A pen set on Borders.Top wins. Otherwise the table border is used when Borders was never
        /// assigned, or when Borders exists with no Top pen and DrawTop false. In every other case
        /// (Borders set to null, or DrawTop true with no pen) the result is null, and it is also
        /// null when the cell has no row or table.
        /// </summary>
        internal Graphics.PdfPen GetTopBorder()
        {
            Graphics.PdfPen resultPen = null;

            if ((this.Borders != null) && (this.Borders.Top != null))
            {
                resultPen = this.Borders.Top;
            }
            else if (((this.Borders == null) && (!this.BordersIsSet)) || ((this.Borders != null) && (this.Borders.Top == null) && (!this.Borders.DrawTop)))
            {
                if ((this.Row != null) && (this.Row.Table != null))
                {
                    resultPen = this.Row.Table.Border;
                }
            }

            return resultPen;
        }
        /// <summary>
        /// Same resolution as GetTopBorder, using Right and DrawRight.
        /// </summary>
        internal Graphics.PdfPen GetRightBorder()
        {
            Graphics.PdfPen resultPen = null;

            if ((this.Borders != null) && (this.Borders.Right != null))
            {
                resultPen = this.Borders.Right;
            }
            else if (((this.Borders == null) && (!this.BordersIsSet)) || ((this.Borders != null) && (this.Borders.Right == null) && (!this.Borders.DrawRight)))
            {
                if ((this.Row != null) && (this.Row.Table != null))
                {
                    resultPen = this.Row.Table.Border;
                }
            }

            return resultPen;
        }
        /// <summary>
        /// Same resolution as GetTopBorder, using Bottom and DrawBottom.
        /// </summary>
        internal Graphics.PdfPen GetBottomBorder()
        {
            Graphics.PdfPen resultPen = null;

            if ((this.Borders != null) && (this.Borders.Bottom != null))
            {
                resultPen = this.Borders.Bottom;
            }
            else if (((this.Borders == null) && (!this.BordersIsSet)) || ((this.Borders != null) && (this.Borders.Bottom == null) && (!this.Borders.DrawBottom)))
            {
                if ((this.Row != null) && (this.Row.Table != null))
                {
                    resultPen = this.Row.Table.Border;
                }
            }

            return resultPen;
        }
        /// <summary>
        /// Same resolution as GetTopBorder, using Left and DrawLeft.
        /// </summary>
        internal Graphics.PdfPen GetLeftBorder()
        {
            Graphics.PdfPen resultPen = null;

            if ((this.Borders != null) && (this.Borders.Left != null))
            {
                resultPen = this.Borders.Left;
            }
            else if (((this.Borders == null) && (!this.BordersIsSet)) || ((this.Borders != null) && (this.Borders.Left == null) && (!this.Borders.DrawLeft)))
            {
                if ((this.Row != null) && (this.Row.Table != null))
                {
                    resultPen = this.Row.Table.Border;
                }
            }

            return resultPen;
        }
        /// <summary>
        /// Takes the cell's own background first, then the row's, then the background of the column
        /// at columnIndex; with no row, the cell's value is returned as it is.
        /// </summary>
        internal Graphics.PdfBrush GetBackground(int columnIndex)
        {
            Graphics.PdfBrush cellBackground = this.Background;

            if (cellBackground == null)
            {
                if (this.Row != null)
                {
                    cellBackground = this.Row.Background;

                    if (cellBackground == null)
                    {
                        // Assumes Row.Table is set and columnIndex is within Columns.
                        cellBackground = this.Row.Table.Columns[columnIndex].Background;
                    }
                }
            }

            return cellBackground;
        }
        /// <summary>
        /// Returns the cell's own alignment once it has been set, else the column's at columnIndex,
        /// else Near when the cell has no row or table.
        /// </summary>
        internal Graphics.PdfGraphicAlign GetHorizontalAlign(int columnIndex)
        {
            Graphics.PdfGraphicAlign columnHorizontalAlign = Graphics.PdfGraphicAlign.Near;

            if (this.HorizontalAlignIsSet)
            {
                columnHorizontalAlign = this.horizontalAlign;
            }
            else if (this.Row != null && this.Row.Table != null)
            {
                columnHorizontalAlign = this.Row.Table.Columns[columnIndex].HorizontalAlign;
            }

            return columnHorizontalAlign;
        }
        /// <summary>
        /// Same order as GetHorizontalAlign, for vertical alignment.
        /// </summary>
        internal Graphics.PdfGraphicAlign GetVerticalAlign(int columnIndex)
        {
            Graphics.PdfGraphicAlign columnVerticalAlign = Graphics.PdfGraphicAlign.Near;

            if (this.VerticalAlignIsSet)
            {
                columnVerticalAlign = this.verticalAlign;
            }
            else if (this.Row != null && this.Row.Table != null)
            {
                columnVerticalAlign = this.Row.Table.Columns[columnIndex].VerticalAlign;
            }

            return columnVerticalAlign;
        }
        #endregion

        /// <summary>
        /// Border setting copied along with Borders when a cell is copied.
        /// </summary>
        internal object RegisterConnection { get; set; }

        /// <summary>
        /// Layout flags of a cell; a copied cell starts with both cleared.
        /// </summary>
        internal bool RemoveMethod { get; set; }

        internal bool ViewDialog { get; set; }

    }
}
