/*
 * Lays out a table cell whose body is a list of flow content items stacked top to bottom.
 * GetCellHeight measures the items at the width left after margins and half border widths, and
 * caches the total per width. Split walks the items against an available height and returns a
 * first part that fits and a second part holding the rest. Draw paints background and borders,
 * then lays out and draws each item in turn. All three take pens from the base resolvers and
 * subtract half of each pen's width on its side, so content sits inside the stroked border; copies
 * share the content item objects with their source.
 */
namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a table cell which contain <see cref="PdfFlowContent"/>.
    /// </summary>
    public class PdfFlowTableCompositeCell : PdfFlowTableCell
    {
        /// <summary>
        /// Created in the constructor and never replaced; exposed read-only through Content.
        /// </summary>
        private PdfFlowContentCollection content;

        /// <summary>
        /// Creates a new instance of a table composite cell.
        /// </summary>
        public PdfFlowTableCompositeCell() 
        {
            this.content = new PdfFlowContentCollection();
        }

        /// <summary>
        /// Creates copy of a table cell.
        /// </summary>
        /// <param name="source">
        /// Source table cell to copy.
        /// </param>
        public PdfFlowTableCompositeCell(PdfFlowTableCompositeCell source) : this()
        {
            this.Background = source.Background;
            // Each copy gets a new margins object, so Split can zero a margin on one part without
            // changing this cell.
            this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

            if (source.Borders != null)
            {
                this.Borders = new PdfFlowContentBorders(source.Borders);
            }
            // The flag is copied in every case, so a copy of a cell whose borders were explicitly
            // set to null keeps them off.
            this.BordersIsSet = source.BordersIsSet;

            this.HorizontalAlign = source.HorizontalAlign;
            // The flags are copied after the setters, so the copy inherits column alignment only
            // where the source did not set its own.
            this.HorizontalAlignIsSet = source.HorizontalAlignIsSet;
            this.VerticalAlign = source.VerticalAlign;
            this.VerticalAlignIsSet = source.VerticalAlignIsSet;
            this.ColSpan = source.ColSpan;
            this.RowSpan = source.RowSpan;

            // Items are added by reference, so the copy and the source share the same content
            // objects.
            for (int i = 0; i < source.content.Count; i++)
            {
                this.content.Add(source.content[i]);
            }
        }

        /// <summary>
        /// Gets the collection of the content of the cell.
        /// </summary>
        public PdfFlowContentCollection Content
        {
            get
            {
                return this.content;
            }
        }

        /// <summary>
        /// Gets table cell without content.
        /// </summary>
        /// <returns>
        /// Table cell instance.
        /// </returns>
        internal override PdfFlowTableCell Clone()
        {
            // The copy keeps all settings and references the same content items.
            return new PdfFlowTableCompositeCell(this);
        }

        /// <summary>
        /// Gets table cell stub without content.
        /// </summary>
        /// <returns>
        /// Table cell instance.
        /// </returns>
        internal override PdfFlowTableCell CloneEmpty()
        {
            // The copy constructor has already filled the content, so it is cleared to leave only
            // the settings.
            PdfFlowTableCompositeCell tableCell = this.Clone() as PdfFlowTableCompositeCell;
            tableCell.content.Clear();
            return tableCell;
        }

        /// <summary>
        /// Calculates cell height by cell width.
        /// </summary>
        /// <param name="cellWidth">
        /// Cell width.
        /// </param>
        /// <returns>
        /// Calculated height value.
        /// </returns>
        internal override double GetCellHeight(double cellWidth)
        {
            // The height is recomputed only when the width differs from the last width measured;
            // the -1 start value forces the first call to compute.
            if (this.widthForCellHeight != cellWidth)
            {
                this.widthForCellHeight = cellWidth;
                this.cellHeight = 0.0;

                Graphics.PdfPen preferredTopBorder = this.GetTopBorder();
                // Half of each resolved pen's width counts as the border's share inside the cell.
                double topBorderBoundsAdjustment = preferredTopBorder != null ? preferredTopBorder.Width / 2.0 : 0.0;

                Graphics.PdfPen preferredRightBorder = this.GetRightBorder();
                double tightBorderBoundsAdjustment = preferredRightBorder != null ? preferredRightBorder.Width / 2.0 : 0.0;

                Graphics.PdfPen preferredBottomBorder = this.GetBottomBorder();
                double bottomBorderBoundsAdjustment = preferredBottomBorder != null ? preferredBottomBorder.Width / 2.0 : 0.0;

                Graphics.PdfPen preferredLeftBorder = this.GetLeftBorder();
                double leftBorderBoundsAdjustment = preferredLeftBorder != null ? preferredLeftBorder.Width / 2.0 : 0.0;

                // Example: margins of 4 on every side and pens 1 wide give 4 + 4 + 0.5 + 0.5 = 9
                // before content, and at cellWidth 100 the inner width is 100 - 8 - 1 = 91.
                this.cellHeight = this.InnerMargins.Top + this.InnerMargins.Bottom + topBorderBoundsAdjustment + bottomBorderBoundsAdjustment;
                double innerWidth = cellWidth - this.InnerMargins.Left - this.InnerMargins.Right - leftBorderBoundsAdjustment - tightBorderBoundsAdjustment;

                for (int i = 0; i < this.content.Count; i++)
                {
                    // Each item is reset before it is measured, as Draw also does, and its height
                    // at the inner width is then added.
                    this.content[i].ResetLayoutState();
                    this.cellHeight += this.content[i].GetContentHeight(innerWidth);
                }
            }
                
            return this.cellHeight;
        }

        /// <summary>
        /// Splits cell to cells to fit into specified bounds.
        /// </summary>
        /// <param name="cellWidth">
        /// Cell width.
        /// </param>
        /// <param name="cellHeight">
        /// Cell height.
        /// </param>
        /// <returns>
        /// One or two (if the row needs to be splitted) cell objects.
        /// </returns>
        internal override PdfFlowTableCell[] Split(double cellWidth, double cellHeight)
        {
            // secondCell defaults to this cell; the branches below may replace it.
            PdfFlowTableCompositeCell firstCell = null;
            PdfFlowTableCompositeCell secondCell = this;

            Graphics.PdfPen topOuterPen = GetTopBorder();
            double topAdjustment = topOuterPen != null ? topOuterPen.Width / 2.0 : 0.0;
            Graphics.PdfPen bottomOuterPen = GetBottomBorder();
            double bottomAdjustment = bottomOuterPen != null ? bottomOuterPen.Width / 2.0 : 0.0;
            Graphics.PdfPen leftOuterPen = GetLeftBorder();
            double leftAdjustment = leftOuterPen != null ? leftOuterPen.Width / 2.0 : 0.0;
            Graphics.PdfPen rightOuterPen = GetRightBorder();
            double rightAdjustment = rightOuterPen != null ? rightOuterPen.Width / 2.0 : 0.0;

            double cellInnerWidth = cellWidth - this.InnerMargins.Left - this.InnerMargins.Right - leftAdjustment - rightAdjustment;

            // Only the top margin is subtracted; the first part gets its bottom margin zeroed.
            // Example: cellHeight 50, a top margin of 5 and top and bottom pens 2 wide leave 50 -
            // 5 - 1 - 1 = 43.
            double cellContentHeight = (cellHeight - this.InnerMargins.Top - topAdjustment - bottomAdjustment);
            double heightToUse = 0.0;

            double contentHeight = 0.0;

            int contentIndex = 0;

            // Adds whole items while they fit, and contentIndex stops at the first one that does
            // not. With 43 available and heights 20, 15 and 30, the loop stops at index 2 with
            // heightToUse at 35.
            for (contentIndex = 0; contentIndex < this.content.Count; contentIndex++)
            {
                contentHeight = this.content[contentIndex].GetContentHeight(cellInnerWidth);
                if ((heightToUse + contentHeight) > cellContentHeight)
                    break;
                heightToUse += contentHeight;
            }

            // There is no room even for the top margin and borders, so the first part is an empty
            // stub flagged IsEmptySplitPart and the whole cell moves on as the second part.
            if (cellContentHeight < 0.0)
            {
                firstCell = (PdfFlowTableCompositeCell)this.CloneEmpty();
                firstCell.IsEmptySplitPart = true;
                secondCell = this;
            }
            else if (contentIndex < this.content.Count)
            {
                // The item that overflows is split into the space left, 43 - 35 = 8 in the
                // example; either half may come back null.
                PdfFlowContent[] contentSplitted = content[contentIndex].Split(cellInnerWidth, cellContentHeight - heightToUse);

                // Nothing fits at all (the first item has no first half), which gives the same
                // placeholder result as the negative-height case.
                if ((contentIndex == 0) && (contentSplitted[0] == null))
                {
                    firstCell = (PdfFlowTableCompositeCell)this.CloneEmpty();
                    firstCell.IsEmptySplitPart = true;
                    secondCell = this;
                }
                else
                {
                    // The first part keeps the items before the split point plus the first half,
                    // with no bottom margin. The second part starts with the other half and then
                    // the remaining items, with no top margin, so no margin shows at the break.
                    firstCell = (PdfFlowTableCompositeCell)this.CloneEmpty();
                    firstCell.InnerMargins.Bottom = 0.0;

                    secondCell = (PdfFlowTableCompositeCell)this.CloneEmpty();
                    secondCell.InnerMargins.Top = 0.0;

                    for (int i = 0; i < contentIndex; i++)
                    {
                        firstCell.Content.Add(this.content[i]);
                    }

                    if (contentSplitted[0] != null)
                    {
                        firstCell.Content.Add(contentSplitted[0]);
                    }

                    if (contentSplitted[1] != null)
                    {
                        secondCell.Content.Add(contentSplitted[1]);
                    }

                    for (int i = contentIndex + 1; i < this.content.Count; i++)
                    {
                        secondCell.Content.Add(this.content[i]);
                    }
                }
            }
            else
            {
                // Every item fit: the first part is a full copy without a bottom margin and the
                // second is an empty copy. An empty content list also ends here when the height is
                // not negative.
                firstCell = (PdfFlowTableCompositeCell)this.Clone();
                firstCell.InnerMargins.Bottom = 0.0;

                secondCell = (PdfFlowTableCompositeCell)this.CloneEmpty();
            }

            // The array always holds two entries, and neither is null.
            PdfFlowTableCell[] resultCells = new PdfFlowTableCell[2];
            resultCells[0] = firstCell;
            resultCells[1] = secondCell;

            return resultCells;
        }

        /// <summary>
        /// Draws a table cell using specified graphics.
        /// </summary>
        /// <param name="graphics">
        /// Graphics context to use.
        /// </param>
        /// <param name="columnIndex">
        /// Column index to use.
        /// </param>
        /// <param name="x">
        /// X-coordinate to use.
        /// </param>
        /// <param name="y">
        /// Y-ccordinate to use.
        /// </param>
        /// <param name="cellWidth">
        /// Cell width to use.
        /// </param>
        /// <param name="cellHeight">
        /// Cell height to use.
        /// </param>
        internal override void Draw(Graphics.PdfGraphics graphics, int columnIndex, double x, double y, double cellWidth, double cellHeight)
        {
            // The background is drawn first so that borders and content paint over it.
            this.DrawBackground(graphics, columnIndex, x, y, cellWidth, cellHeight);

            Graphics.PdfPen preferredTopBorder = this.GetTopBorder();
            double topBorderBoundsAdjustment = preferredTopBorder != null ? preferredTopBorder.Width / 2.0 : 0.0;

            Graphics.PdfPen preferredRightBorder = this.GetRightBorder();
            double tightBorderBoundsAdjustment = preferredRightBorder != null ? preferredRightBorder.Width / 2.0 : 0.0;

            Graphics.PdfPen preferredBottomBorder = this.GetBottomBorder();
            double bottomBorderBoundsAdjustment = preferredBottomBorder != null ? preferredBottomBorder.Width / 2.0 : 0.0;

            Graphics.PdfPen preferredLeftBorder = this.GetLeftBorder();
            double leftBorderBoundsAdjustment = preferredLeftBorder != null ? preferredLeftBorder.Width / 2.0 : 0.0;

            // The inner size is what remains after margins and half border widths on each side;
            // content is laid out within it.
            double cellInnerWidth = cellWidth - this.InnerMargins.Left - this.InnerMargins.Right - leftBorderBoundsAdjustment - tightBorderBoundsAdjustment;
            double cellInnerHeight = cellHeight - this.InnerMargins.Top - this.InnerMargins.Bottom - topBorderBoundsAdjustment - bottomBorderBoundsAdjustment;

            // Passed as top, right, bottom and left, matching the positions DrawBorders draws.
            this.DrawBorders(graphics, preferredTopBorder, preferredRightBorder, preferredBottomBorder, preferredLeftBorder, x, y, cellWidth, cellHeight);

            double contentX = x + this.InnerMargins.Left + leftBorderBoundsAdjustment;
            double contentY = y + this.InnerMargins.Top + topBorderBoundsAdjustment;

            // Uses the cell's VerticalAlign property; Near, and any other value, keep the content
            // at the top. Center adds half the unused height: cellHeight 100 with GetCellHeight 60
            // moves content 20 down.
            switch (this.VerticalAlign)
            {
                case Graphics.PdfGraphicAlign.Center:
                    contentY = y + (cellHeight - this.GetCellHeight(cellWidth)) / 2.0 + this.InnerMargins.Top + topBorderBoundsAdjustment;
                    break;
                case Graphics.PdfGraphicAlign.Far:
                    contentY = y + cellHeight - this.GetCellHeight(cellWidth) + this.InnerMargins.Top + topBorderBoundsAdjustment;
                    break;
            }

            double heightUsed = 0.0;
            // Shared by all items and passed to both TestLayoutCore and Draw; the first rectangle
            // starts at the cell origin with zero size.
            Graphics.PdfVisualRectangle[] bounds = new Graphics.PdfVisualRectangle[3] { new Graphics.PdfVisualRectangle(x, y, 0.0, 0.0), new Graphics.PdfVisualRectangle(), new Graphics.PdfVisualRectangle() };

            for (int i = 0; i < this.content.Count; i++)
            {
                // Reset for each item because aligning the previous item may have moved it.
                contentX = x + this.InnerMargins.Left + leftBorderBoundsAdjustment;

                this.content[i].ResetLayoutState();

                this.content[i].TestLayoutCore(contentX, contentY, cellInnerWidth, cellInnerHeight, bounds, ref heightUsed);

                // Only items whose GetHorizontalAlign returns Top are moved sideways, by the
                // cell's HorizontalAlign and the width in bounds[2]; the three bounds are then
                // shifted to the new x before drawing.
                if (this.content[i].GetHorizontalAlign() == PdfFlowVerticalAlign.Top)
                {
                    switch (this.HorizontalAlign)
                    {
                        case Graphics.PdfGraphicAlign.Center:
                            contentX = x + (cellWidth - bounds[2].Width) / 2.0;
                            break;
                        case Graphics.PdfGraphicAlign.Far:
                            contentX = x + cellWidth - bounds[2].Width;
                            break;
                    }
                    bounds[0].Left = contentX + this.content[i].OuterMargins.Left;
                    bounds[1].Left = contentX + this.content[i].OuterMargins.Left + this.content[i].InnerMargins.Left;
                    bounds[2].Left = contentX;
                }

                this.content[i].Draw(graphics, contentX, contentY, cellInnerWidth, cellInnerHeight, bounds);
                // The next item starts below this one, by heightUsed as TestLayoutCore left it.
                contentY += heightUsed;
            }
        }
    }
}
