/*
 * Lays out a table inside the flow document: column widths come from absolute or percentage
 * values, row heights from cell content and row spans, and rows are placed into the available
 * height. When the height runs out, a row or a spanning cell is split at the cut. Header rows live
 * in a second instance of this class that shares the column array, and every pass lays them out
 * and draws them ahead of the body rows. A pass is ResetLayoutState followed by one or more
 * TestLayoutCore calls; each call continues after the last row placed by the previous one, and
 * Draw paints the body rows placed by the latest call. These calls share a working copy of the
 * rows, a height per row, a byte map of free, covered and span-start slots, and a dictionary of
 * span cells, and a split changes all four. Split uses one pass to cut the table into a part that
 * fits and a part that remains.
 */
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents flow layout table content.
	/// </summary>
	public class PdfFlowTableContent : PdfFlowContent
	{
        /// <summary>
        /// Column definitions, kept by reference; the header table and the parts built by Split
        /// hold the same array object.
        /// </summary>
        PdfFlowTableColumn[] _columns;
        /// <summary>
        /// Working rows rebuilt from Rows by ResetLayoutState; layout replaces a split row by its
        /// halves and inserts rows, so its indices can drift from those of Rows.
        /// </summary>
        PdfFlowTableRowCollection _calculatedRows;
        /// <summary>
        /// Absolute width per column, refilled by CalculateColumnWidths on every TestLayoutCore
        /// call.
        /// </summary>
        double[] _columnWidths;
        /// <summary>
        /// Height per entry of _calculatedRows, kept parallel to it by InsertRowHeight when a row
        /// is split.
        /// </summary>
        double[] _rowHeights;
        /// <summary>
        /// One byte array per calculated row with one byte per column: 0 is a slot holding an
        /// ordinary cell, 1 a slot covered by a span, 2 the top-left slot of a span.
        /// </summary>
        List<byte[]> _cellMap;
        /// <summary>
        /// Registered span cells keyed by the cell object, giving each span's area and the size it
        /// is drawn with.
        /// </summary>
        Dictionary<PdfFlowTableCell, CellSpan> _spanCells;
        /// <summary>
        /// Nested table holding the header rows; it is null inside that nested table itself.
        /// </summary>
        PdfFlowTableContent _headerRows;
        PdfFlowTableRowCollection _rows;
        double _minRowHeight;
        /// <summary>
        /// Template copied by CreateCell; Split hands the same object to both parts.
        /// </summary>
        PdfFlowTableCell _cell;
        PdfPen _tableBorder;
        /// <summary>
        /// Number of successful TestLayoutCore calls since the last reset; a non-zero value marks a
        /// continuation piece, which drops its top margins.
        /// </summary>
        int _currentRow;
        /// <summary>
        /// Number of TestLayoutCore calls since the last successful one that placed no row;
        /// ResetLayoutState does not clear it.
        /// </summary>
        int _headerRowsProcessed;
        /// <summary>
        /// Index of the first row placed by the current call.
        /// </summary>
        int _rowsProcessed;
        /// <summary>
        /// Index of the last row placed so far, -1 after a reset.
        /// </summary>
        int _lastProcessedRow;

        /// <summary>
        /// Create PdfFlowTableContent
        /// </summary>
        protected PdfFlowTableContent()
        {
            _rows = new PdfFlowTableRowCollection(this);
            _spanCells = new Dictionary<PdfFlowTableCell, CellSpan>();
            // The default template is a string cell with inner margins built from 1.
            _cell = new PdfFlowTableStringCell();
            _cell.InnerMargins = new PdfFlowContentMargins(1);
            _currentRow = 0;
            _rowsProcessed = 0;
        }

        /// <summary>
		/// Create PdfFlowTableContent
		/// </summary>
        /// <param name="columnCount">Number of table columns.</param>
        public PdfFlowTableContent(int columnCount)
            : this()
        {
            // Zero or negative counts are rejected before any column is created.
            if (columnCount <= 0)
                throw new ArgumentOutOfRangeException("columnCount");
            _columns = new PdfFlowTableColumn[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                _columns[i] = new PdfFlowTableColumn();
                // Example: 3 columns get Width 33.33 each, read by CalculateColumnWidths as a
                // percentage of the table's inner width.
                _columns[i].Width = 100d / columnCount;
                _columns[i].WidthIsRelativeToTable = true;
            }
            _columnWidths = new double[columnCount];

            // The header table is built with noHeaderRows set to true, so it gets no header table
            // of its own and the construction does not recurse.
            _headerRows = new PdfFlowTableContent(_columns, true);
        }

		/// <summary>
		/// Create PdfFlowTableContent
		/// </summary>
		public PdfFlowTableContent(PdfFlowTableColumn[] columns)
            : this(columns, false)
        {
        }

        /// <summary>
        /// noHeaderRows is true only for the nested header table built by the other constructors,
        /// which then keeps _headerRows null.
        /// </summary>
        PdfFlowTableContent(PdfFlowTableColumn[] columns, bool noHeaderRows)
            : this()
		{
			if (columns == null)
				throw new ArgumentNullException("columns");

			// An empty array is rejected, as is any null entry in the loop below.
			if (columns.Length <= 0)
				throw new ArgumentOutOfRangeException("columns.Length");

			for (int i = 0; i < columns.Length; i++)
			{
				if (columns[i] == null)
					throw new ArgumentNullException("columns[" + i + "]");
			}

			// The array is stored as given, so later changes to its column objects are seen by
			// this table, its header table and any Split parts.
			_columns = columns;
            _columnWidths = new double[columns.Length];
            if (!noHeaderRows)
            {
                _headerRows = new PdfFlowTableContent(columns, true);
            }
		}

		/// <summary>
		/// Table columns.
		/// </summary>
		public PdfFlowTableColumn[] Columns
		{
			get
			{
				return _columns;
			}
            internal set
            {
                _columns = value;
            }
		}

        /// <summary>
        /// Absolute widths from the latest CalculateColumnWidths call, indexed like Columns.
        /// </summary>
        internal double[] ColumnWidths
        {
            get
            {
                return _columnWidths;
            }
        }

		/// <summary>
        /// HeaderRows
		/// </summary>
		public PdfFlowTableRowCollection HeaderRows
        {
            get
            {
                // The rows of the nested header table, so rows added here are laid out and drawn
                // by that table.
                return _headerRows.Rows;
            }
        }

        /// <summary>
        /// Rows
        /// </summary>
        public PdfFlowTableRowCollection Rows
        {
            get
            {
                return _rows;
            }
        }

		/// <summary>
		/// MinRowHeight
		/// </summary>
		public double MinRowHeight
		{
			get
			{
				return _minRowHeight;
			}
			set
			{
				// Zero is allowed; only negative heights throw.
				if (value < 0)
					throw new ArgumentOutOfRangeException("MinRowHeight");

				_minRowHeight = value;
			}
		}

        /// <summary>
        /// DefaultCell used as template when creating new cells.
        /// </summary>
        public PdfFlowTableCell DefaultCell
        {
            get
            {
                return _cell;
            }
            set
            {
                _cell = value;
            }
        }

		/// <summary>
		/// Table content border.
		/// </summary>
		public PdfPen Border
		{
			get
			{
				return _tableBorder;
			}
			set
			{
				_tableBorder = value;
			}
		}

        /// <summary>
        /// Create new cell from the default cell.
        /// </summary>
        /// <param name="cellContent">Specifies cell content.</param>
        /// <returns></returns>
        public PdfFlowTableCell CreateCell(object cellContent)
        {
            // The template is required because every new cell is copied from it.
            if (_cell == null)
                throw new NullReferenceException("A new cell cannot be created when DefaultCell is null.");

            PdfFlowTableCell cell = null;

            // The copy depends on the template's type: string cells copy their properties one by
            // one, while image and form XObject cells use their copy constructors.
            PdfFlowTableStringCell stringCell = _cell as PdfFlowTableStringCell;
            if (stringCell != null)
            {
                var newStringCell = new PdfFlowTableStringCell();
                newStringCell.Background = stringCell.Background;
                newStringCell.Color = stringCell.Color;
                newStringCell.Content = stringCell.Content;
                newStringCell.Font = stringCell.Font;
                newStringCell.HorizontalAlign = stringCell.HorizontalAlign;
                newStringCell.RemoveMethod = stringCell.RemoveMethod;
                newStringCell.VerticalAlign = stringCell.VerticalAlign;
                newStringCell.ViewDialog = stringCell.ViewDialog;
                // Inner margins are copied into a new object, so changing them on the new cell
                // leaves the template's margins unchanged.
                newStringCell.InnerMargins = new PdfFlowContentMargins(stringCell.InnerMargins);
                newStringCell.Multiline = stringCell.Multiline;
                // A null cellContent keeps the template's text; any other value is stored through
                // its ToString.
                if (cellContent != null)
                    newStringCell.Content = cellContent.ToString();
                cell = newStringCell;
            }
            else
            {
                PdfFlowTableImageCell imageCell = _cell as PdfFlowTableImageCell;
                if (imageCell != null)
                {
                    var newImageCell = new PdfFlowTableImageCell(imageCell);
                    // Content is replaced only by a PdfImage; any other value leaves the content
                    // as the copy constructor set it.
                    PdfImage image = cellContent as PdfImage;
                    if (image != null)
                    {
                        newImageCell.Content = image;
                    }
                    cell = newImageCell;
                }
                else
                {
                    PdfFlowTableFormXObjectCell formXObjectCell = _cell as PdfFlowTableFormXObjectCell;
                    if (formXObjectCell != null)
                    {
                        var newFormXObjectCell = new PdfFlowTableFormXObjectCell(formXObjectCell);
                        // Likewise, only a PdfFormXObject replaces the content.
                        PdfFormXObject formXObject = cellContent as PdfFormXObject;
                        if (formXObject != null)
                        {
                            newFormXObjectCell.Content = formXObject;
                        }
                        cell = newFormXObjectCell;
                    }
                }
            }

            // Each new cell gets its own borders object with the template's pens and draw flags,
            // so setting a side on one cell does not change the template's borders object.
            if (_cell.Borders != null)
            {
                cell.Borders = new PdfFlowContentBorders();
                cell.Borders.Top = _cell.Borders.Top;
                cell.Borders.DrawTop = _cell.Borders.DrawTop;
                cell.Borders.Bottom = _cell.Borders.Bottom;
                cell.Borders.DrawBottom = _cell.Borders.DrawBottom;
                cell.Borders.Left = _cell.Borders.Left;
                cell.Borders.DrawLeft = _cell.Borders.DrawLeft;
                cell.Borders.Right = _cell.Borders.Right;
                cell.Borders.DrawRight = _cell.Borders.DrawRight;
            }

            return cell;
        }

        /// <summary>
        /// Get the content height for specified width.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <returns>Returns the content height.</returns>
        public override double GetContentHeight(double width)
        {
            // Layout is redone only when the width differs from the width of the last measurement;
            // otherwise the stored height is returned.
            if (widthForContentHeight != width)
            {
                widthForContentHeight = width;
                double nextColumnLeft = 0;
                PdfVisualRectangle[] sizeAndCutExtents = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
                ResetLayoutState();
                // The very large height lets all rows fit, so the call finishes with the bottom
                // margins included.
                TestLayoutCore(0, 0, width, 999999999, sizeAndCutExtents, ref nextColumnLeft);
                // Index 2 is the outermost box, margins included.
                contentHeight = sizeAndCutExtents[2].Height;
            }
            return contentHeight;
        }

        internal override PdfFlowContent[] Split(double availableWidth, double availableHeight)
        {
            PdfFlowContent[] splitPackageParts = new PdfFlowContent[2];

            double nextColumnLeft = 0;
            PdfVisualRectangle[] sizeAndCutExtents = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
            ResetLayoutState();
            // The result is -1 when no row fits, 0 when some rows fit and others remain, and 1
            // when every row fits.
            int fitStatus = TestLayoutCore(0, 0, availableWidth, availableHeight, sizeAndCutExtents, ref nextColumnLeft);
            if (fitStatus == -1)
            {
                splitPackageParts[0] = null;
                splitPackageParts[1] = this;
            }
            else if (fitStatus == 0)
            {
                // The first part takes the rows that fitted and keeps the top margins but no
                // bottom margins.
                var tableContent1 = new PdfFlowTableContent(_columns);
                if (_headerRows != null)
                {
                    for (int i = 0; i < _headerRows.Rows.Count; i++)
                    {
                        // Header rows are cloned into both parts, so each part repeats them.
                        tableContent1.HeaderRows.Add(_headerRows.Rows[i].Clone());
                    }
                }
                tableContent1.DefaultCell = _cell;
                tableContent1.Background = Background;
                tableContent1.Border = _tableBorder;
                tableContent1.MinRowHeight = MinRowHeight;
                if (OuterMargins != null)
                {
                    tableContent1.OuterMargins = new PdfFlowContentMargins(OuterMargins);
                    // The bottom margin is zeroed because this part ends at the cut.
                    tableContent1.OuterMargins.Bottom = 0;
                }
                if (InnerMargins != null)
                {
                    tableContent1.InnerMargins = new PdfFlowContentMargins(InnerMargins);
                    tableContent1.InnerMargins.Bottom = 0;
                }
                // _calculatedRows may already contain the rows created by splitting a row in
                // TestLayoutCore, so the two parts divide at _lastProcessedRow.
                for (int i = 0; i <= _lastProcessedRow; i++)
                {
                    tableContent1.Rows.Add(_calculatedRows[i].Clone());
                }

                var tableContent2 = new PdfFlowTableContent(_columns);
                if (_headerRows != null)
                {
                    for (int i = 0; i < _headerRows.Rows.Count; i++)
                    {
                        tableContent2.HeaderRows.Add(_headerRows.Rows[i].Clone());
                    }
                }
                tableContent2.DefaultCell = _cell;
                tableContent2.Background = Background;
                tableContent2.Border = _tableBorder;
                tableContent2.MinRowHeight = MinRowHeight;
                if (OuterMargins != null)
                {
                    tableContent2.OuterMargins = new PdfFlowContentMargins(OuterMargins);
                    // The second part starts at the cut, so its top margins are zeroed.
                    tableContent2.OuterMargins.Top = 0;
                }
                if (InnerMargins != null)
                {
                    tableContent2.InnerMargins = new PdfFlowContentMargins(InnerMargins);
                    tableContent2.InnerMargins.Top = 0;
                }
                // Rows after _lastProcessedRow, including a second half produced by a row split,
                // go to the second part.
                for (int i = _lastProcessedRow + 1; i < _calculatedRows.Count; i++)
                {
                    tableContent2.Rows.Add(_calculatedRows[i].Clone());
                }
                splitPackageParts[0] = tableContent1;
                splitPackageParts[1] = tableContent2;
            }
            else
            {
                splitPackageParts[0] = this;
                splitPackageParts[1] = null;
            }

            return splitPackageParts;
        }

        /// <summary>
        /// Resets all progress and restores the calculated rows from Rows. This must run before
        /// each TestLayoutCore pass from the top, because a pass changes _calculatedRows, _rowHeights
        /// and _cellMap.
        /// </summary>
        internal override void ResetLayoutState()
        {
            // The header table takes this table's background and border so both look the same.
            if (_headerRows != null && _headerRows.Rows.Count > 0)
            {
                _headerRows.Background = Background;
                _headerRows.Border = _tableBorder;
                _headerRows.ResetLayoutState();
            }

            _currentRow = 0;
            _rowsProcessed = 0;
            // With -1, the next TestLayoutCore call computes its first row as 0.
            _lastProcessedRow = -1;
            _rowHeights = new double[_rows.Count];
            for (int i = 0; i < _rowHeights.Length; i++)
            {
                _rowHeights[i] = _rows[i].MinHeight;
            }

            // A new collection holding the same row objects as Rows, so the rows a previous pass
            // split or inserted are discarded.
            _calculatedRows = new PdfFlowTableRowCollection(this);
            for (int i = 0; i < _rows.Count; i++)
            {
                _calculatedRows.Add(_rows[i]);
            }

            // Rebuilds the slot map and span cells for the restored rows.
            CalculateSpanCells();
        }

        /// <summary>
        /// Places the rows that follow the previous call's last row into a column of the given
        /// size. sizeAndCutExtents gets three boxes: index 0 is the cell area, index 1 the area
        /// inside the outer margins that takes the background, and index 2 the whole content with
        /// all margins. columnContentBottom gets the height used. Run ResetLayoutState first for a
        /// pass from the top.
        /// </summary>
        internal override int TestLayoutCore(double columnLeft, double columnTop, double columnWidth, double columnHeight, PdfVisualRectangle[] sizeAndCutExtents, ref double columnContentBottom)
        {
            double headerRowsHeight = 0;
            double contentHeight = columnHeight;

            // calculate header row heights.
            if (_headerRows != null && _headerRows.Rows.Count > 0)
            {
                // The header table is reset and laid out again on every call, with this table's
                // margins and no bottom margins.
                _headerRows.ResetLayoutState();
                _headerRows.OuterMargins = new PdfFlowContentMargins(OuterMargins);
                _headerRows.OuterMargins.Bottom = 0;
                _headerRows.InnerMargins = new PdfFlowContentMargins(InnerMargins);
                _headerRows.InnerMargins.Bottom = 0;
                // if this content is repeated, top margin should be 0.
                if (_currentRow > 0)
                {
                    _headerRows.OuterMargins.Top = 0;
                    _headerRows.InnerMargins.Top = 0;
                }
                // The header writes into the same extents array; the values are overwritten below
                // unless this call returns -1.
                _headerRows.TestLayoutCore(columnLeft, columnTop, columnWidth, columnHeight, sizeAndCutExtents, ref columnContentBottom);

                contentHeight -= sizeAndCutExtents[2].Height;
                headerRowsHeight = sizeAndCutExtents[2].Height;
            }

            // Continue with the row after the last row placed by the previous call.
            _rowsProcessed = _lastProcessedRow + 1;

            // Example: columnWidth 500 with outer margins 10 and 10 and inner margins 5 and 5
            // leaves 470 for the columns.
            double tableWidth = columnWidth - OuterMargins.Left - OuterMargins.Right;
            double totalWidth = tableWidth - InnerMargins.Left - InnerMargins.Right;

            double totalWidthAfterColumnWidthCalculation = CalculateColumnWidths(totalWidth);

            CalculateRowHeights(contentHeight);

            // A first piece without header rows starts below its own top margins; with header
            // rows, those margins are inside the header's height, which is added after the loop.
            double tableContentHeight = OuterMargins.Top + InnerMargins.Top;
            // in the second page after row split, outer margin top and inner margine top are set to 0.
            if (_currentRow > 0 || (_headerRows != null && _headerRows.Rows.Count > 0))
            {
                tableContentHeight = 0;
            }

            int lastRowIndex = 0;
            double rowHeight = 0;

            for (lastRowIndex = _rowsProcessed; lastRowIndex < _calculatedRows.Count; lastRowIndex++)
            {
                rowHeight = _rowHeights[lastRowIndex];
                // Rows are added until one would pass contentHeight, the height left after the
                // header.
                if (tableContentHeight + rowHeight > contentHeight)
                {
                    if (lastRowIndex == _rowsProcessed)
                    {
                        // When the first row of this call overflows and its CanSplit or
                        // EnableRowSplit is false, the call throws if this table already placed
                        // rows in an earlier call, or if at least three calls since the last
                        // successful one placed nothing. Otherwise the code goes on to the split
                        // attempt below.
                        if (!_calculatedRows[lastRowIndex].CanSplit || !_calculatedRows[lastRowIndex].EnableRowSplit)
                        {
                            if (_currentRow > 0 || _headerRowsProcessed > 2)
                                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because a row cannot be fitted in the available space.");
                        }
                    }

                    bool rowSplitted = false;
                    double remainingHeight = contentHeight - tableContentHeight;
                    // split the row.

                    if (remainingHeight > _calculatedRows[lastRowIndex].MinHeight &&
                        _calculatedRows[lastRowIndex].EnableRowSplit)
                    {
                        // The row is split only when the space left exceeds its MinHeight and
                        // EnableRowSplit is set; SplitRow returns a null first half when no cell
                        // yields a non-empty first part, and the row then waits whole for the next
                        // call.
                        var rows = SplitRow(_calculatedRows[lastRowIndex], remainingHeight);
                        if (rows[0] != null)
                        {
                            // The first half fills exactly the space left, and its map row is
                            // copied for the second half. The second half gets height 0 here, and
                            // the next call recomputes it because CalculateRowHeights starts at
                            // _rowsProcessed, which then points at it.
                            _rowHeights[lastRowIndex] = remainingHeight;
                            DuplicateCellMapRow(lastRowIndex);
                            InsertRowHeight(lastRowIndex + 1, 0);
                            _calculatedRows[lastRowIndex] = rows[0];
                            _calculatedRows.Insert(lastRowIndex + 1, rows[1]);
                            tableContentHeight = contentHeight;

                            rowSplitted = true;
                            // lastRowIndex now points at the second half, so the first half counts
                            // as placed.
                            lastRowIndex++;
                        }
                    }

                    // lastRowIndex - 1 is the last row placed in this call, split or not; span
                    // cells crossing it are cut there.
                    RevisingSpanCells(lastRowIndex - 1, rowSplitted);
                    break;
                }

                tableContentHeight += rowHeight;
            }

            // The header height is added only now, because rows were measured against
            // contentHeight, which already excludes it.
            tableContentHeight += headerRowsHeight;
            // No row was placed: the failure is counted for the throw rule above and -1 is
            // returned.
            if (lastRowIndex == _rowsProcessed)
            {
                _headerRowsProcessed++;
                return -1;
            }

            // Example on a first piece with outer top 10, inner top 5, no header and rows of 20
            // and 30: tableContentHeight is 15 + 50 = 65. Box 0 starts 15 below columnTop with
            // height 50, box 1 starts 10 below with height 55, and box 2 keeps 65 until bottom
            // margins are added.
            sizeAndCutExtents[0].Left = columnLeft + OuterMargins.Left + InnerMargins.Left;
            sizeAndCutExtents[0].Top = columnTop;
            sizeAndCutExtents[0].Width = totalWidthAfterColumnWidthCalculation;
            sizeAndCutExtents[0].Height = tableContentHeight;
            if (_currentRow == 0) // content is not second page.
            {
                sizeAndCutExtents[0].Top += OuterMargins.Top + InnerMargins.Top;
                sizeAndCutExtents[0].Height -= OuterMargins.Top + InnerMargins.Top;
            }

            sizeAndCutExtents[1].Left = columnLeft + OuterMargins.Left;
            sizeAndCutExtents[1].Top = columnTop;
            sizeAndCutExtents[1].Width = totalWidthAfterColumnWidthCalculation + InnerMargins.Left + InnerMargins.Right;
            sizeAndCutExtents[1].Height = tableContentHeight;
            if (_currentRow == 0) // content is not second page.
            {
                sizeAndCutExtents[1].Top += OuterMargins.Top;
                sizeAndCutExtents[1].Height -= OuterMargins.Top;
            }

            sizeAndCutExtents[2].Left = columnLeft;
            sizeAndCutExtents[2].Top = columnTop;
            sizeAndCutExtents[2].Width = totalWidthAfterColumnWidthCalculation + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right;
            sizeAndCutExtents[2].Height = tableContentHeight;

            columnContentBottom = tableContentHeight;

            // After success the next call counts as a continuation, the failure counter restarts,
            // and _lastProcessedRow records where the next call resumes.
            _currentRow++;
            _headerRowsProcessed = 0;
            _lastProcessedRow = lastRowIndex - 1;

            // Rows remain, so a partial fit is reported without bottom margins, because this piece
            // ends at a cut.
            if (lastRowIndex < _calculatedRows.Count)
                return 0;

            // Everything fitted: bottom margins are added and each box is clamped to columnHeight,
            // so the reported bottom can be less than rows plus margins.
            sizeAndCutExtents[1].Height += InnerMargins.Bottom;
            if (sizeAndCutExtents[1].Height > columnHeight)
            {
                sizeAndCutExtents[1].Height = columnHeight;
            }

            sizeAndCutExtents[2].Height += InnerMargins.Bottom + OuterMargins.Bottom;
            if (sizeAndCutExtents[2].Height > columnHeight)
            {
                sizeAndCutExtents[2].Height = columnHeight;
            }

            columnContentBottom = sizeAndCutExtents[2].Height;

            return 1;
        }

        /// <summary>
        /// Paints the background over box 1, then the header rows, then each body row placed by the
        /// latest TestLayoutCore call from left to right, using the widths, heights and extents
        /// that call produced.
        /// </summary>
        internal override void Draw(PdfGraphics graphics, double columnLeft, double columnTop, double columnWidth, double columnHeight, double beginningY, PdfVisualRectangle[] sizeAndCutExtents)
        {
            if (Background != null)
            {
                graphics.DrawRectangle(Background, sizeAndCutExtents[1].Left, sizeAndCutExtents[1].Top, sizeAndCutExtents[1].Width, sizeAndCutExtents[1].Height);
            }

            var headerRowsHeight = 0d;
            if (_headerRows != null && _headerRows.Rows.Count > 0)
            {
                _headerRows.Draw(graphics, columnLeft, columnTop, columnWidth, columnHeight, beginningY, sizeAndCutExtents);
                // The first body row starts below the header's measured height less the header's
                // top and bottom outer and inner margins.
                headerRowsHeight = _headerRows.MeasureContentHeight(columnWidth);
                headerRowsHeight -= _headerRows.OuterMargins.Top + _headerRows.OuterMargins.Bottom;
                headerRowsHeight -= _headerRows.InnerMargins.Top + _headerRows.InnerMargins.Bottom;
            }

            PdfFlowTableCell cell = null;
            double top = sizeAndCutExtents[0].Top + headerRowsHeight;
            double rowHeight = 0;

            // Only the rows placed by the latest call are drawn; after a call that returned -1
            // this range is empty.
            for (int i = _rowsProcessed; i <= _lastProcessedRow; i++)
            {
                double left = sizeAndCutExtents[0].Left;
                rowHeight = _rowHeights[i];
                for (int j = 0; j < _columns.Length; j++)
                {
                    // Covered slots of a span give null and draw nothing; the span's cell is drawn
                    // once from its top-left slot, with the stored span width and height reaching
                    // over later columns and rows.
                    cell = GetCellAtPosition(i, j);
                    if (cell != null)
                    {
                        double width = ColumnWidths[j];
                        double height = rowHeight;

                        if (_spanCells.ContainsKey(cell))
                        {
                            CellSpan site = _spanCells[cell];
                            width = site.width;
                            height = site.height;
                        }

                        cell.Draw(graphics, j, left, top, width, height);
                    }

                    // left advances by the column width even for empty or covered slots, so every
                    // cell stays aligned with its column.
                    left += ColumnWidths[j];
                }

                top += rowHeight;
            }
        }

        /// <summary>
        /// Rebuilds _cellMap and _spanCells from Rows. A cell with RowSpan or ColSpan above 1 is
        /// registered only when, after clamping to the table's edges, its area covers more than one
        /// slot and none of those slots are already marked; otherwise it stays an ordinary cell in
        /// the map.
        /// </summary>
        void CalculateSpanCells()
        {
            _spanCells.Clear();

            _cellMap = new List<byte[]>();
            for (int i = 0; i < _rows.Count; i++)
            {
                _cellMap.Add(new byte[_columns.Length]);
            }

            int n = 0;
            int m = 0;
            int k = 0;
            int l = 0;

            PdfFlowTableRow row;
            PdfFlowTableCell cell;
            bool nextCellBlocked = false;

            for (int i = 0; i < _rows.Count; i++)
            {
                row = _rows[i];
                for (int j = 0; j < row.Cells.Count; j++)
                {
                    cell = row.Cells[j];
                    if (cell.ColSpan > 1 || cell.RowSpan > 1)
                    {
                        // find x index.
                        n = -1;
                        l = -1;
                        // The cell's column is the j-th slot not covered by an earlier span.
                        // Example: a first cell spanning two columns leaves the map at 2,1,0 when
                        // the second cell (j = 1) is checked, so slot 0 counts as 0, slot 1 is
                        // skipped and the cell lands in column 2. n stays -1 when the row holds
                        // more cells than free slots.
                        for (int p = 0; p < _columns.Length; p++)
                        {
                            if (_cellMap[i][p] != 1)
                            {
                                l++;
                                if (l == j)
                                {
                                    n = p;
                                    break;
                                }
                            }
                        }

                        if (n >= 0)
                        {
                            // Spans are clamped to the table; a RowSpan of 5 on row index 2 of 4
                            // rows covers only rows 2 and 3.
                            m = Math.Min(_rows.Count, i + (int)cell.RowSpan);
                            k = Math.Min(_columns.Length, n + (int)cell.ColSpan);
                            // A span that shrinks to a single slot after clamping is not
                            // registered.
                            if (m - i > 1 || k - n > 1)
                            {
                                // check if no other span cell is included.
                                nextCellBlocked = false;
                                for (int p = i; p < m && !nextCellBlocked; p++)
                                {
                                    for (int q = n; q < k && !nextCellBlocked; q++)
                                    {
                                        if (_cellMap[p][q] != 0)
                                            nextCellBlocked = true;
                                    }
                                }

                                // if not, fill the map.
                                if (!nextCellBlocked)
                                {
                                    for (int p = i; p < m; p++)
                                    {
                                        for (int q = n; q < k; q++)
                                        {
                                            _cellMap[p][q] = 1;
                                        }
                                    }
                                    // The starting position is overwritten with 2 after the whole
                                    // area is filled with 1, so that GetCellAtPosition and
                                    // GetColumnIndex still count it as a cell index.
                                    _cellMap[i][n] = 2;

                                    // Width and height of the span are filled in later by
                                    // CalculateRowHeights.
                                    var site = new CellSpan();
                                    site.cell = cell;
                                    site.row = i;
                                    site.column = n;
                                    site.rowSpan = m - i;
                                    site.columnSpan = k - n;
                                    _spanCells[cell] = site;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills _columnWidths for the given inner table width. Absolute columns take their Width,
        /// relative columns take Width percent of the table width, and columns whose Width is 0
        /// share what is left equally. It throws when the absolute widths alone exceed the width,
        /// or when absolute plus relative widths exceed it by more than 0.1. The return value is
        /// the sum before the zero-width columns get their share.
        /// </summary>
        double CalculateColumnWidths(double columnWidth)
        {
            double columnWidthTotal = 0;
            double zeroWidthColumns = 0;
            for (int i = 0; i < _columns.Length; i++)
            {
                if (!_columns[i].WidthIsRelativeToTable)
                {
                    _columnWidths[i] = _columns[i].Width;
                    columnWidthTotal += _columnWidths[i];
                }

                // Any column whose Width is 0 counts here, relative or absolute; it contributes 0
                // in the loops around this one.
                if (_columns[i].Width == 0)
                    zeroWidthColumns++;
            }

            if (columnWidthTotal > columnWidth)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }

            double totalWidthAfterColumnWidthCalculation = columnWidthTotal;
            for (int i = 0; i < _columns.Length; i++)
            {
                if (_columns[i].WidthIsRelativeToTable)
                {
                    _columnWidths[i] = columnWidth * _columns[i].Width / 100;
                    totalWidthAfterColumnWidthCalculation += _columnWidths[i];
                }
            }

            if (totalWidthAfterColumnWidthCalculation - columnWidth > 0.1)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }

            if (zeroWidthColumns > 0)
            {
                // Example: width 400 with an absolute 100, a relative 50 and a zero-width column
                // gives widths 100, 200 and 100, and the method returns 300.
                var width = (columnWidth - totalWidthAfterColumnWidthCalculation) / zeroWidthColumns;
                for (int i = 0; i < _columns.Length; i++)
                {
                    if (_columns[i].Width == 0)
                    {
                        _columnWidths[i] = width;
                    }
                }
            }

            return totalWidthAfterColumnWidthCalculation;
        }

        /// <summary>
        /// Recomputes the heights of rows not yet placed in three steps. It resets them to
        /// MinHeight, raises each row to its tallest cell that covers only that row, then
        /// reconciles span cells covering several rows with the rows under them. Rows placed by
        /// earlier calls keep their heights.
        /// </summary>
        void CalculateRowHeights(double contentHeight)
        {
            for (int i = _rowsProcessed; i < _calculatedRows.Count; i++)
            {
                _rowHeights[i] = _calculatedRows[i].MinHeight;
            }

            // find cell with row span and add row height if the height is larger than current cell height.
            for (int i = _rowsProcessed; i < _calculatedRows.Count; i++)
            {
                var height = _rowHeights[i];
                var potentialHeight = 0d;
                for (int j = 0; j < _columns.Length; j++)
                {
                    PdfFlowTableCell cell = GetCellAtPosition(i, j);
                    if (cell != null)
                    {
                        var width = 0d;
                        // The width a cell is measured at is the sum of the columns its ColSpan
                        // covers, clamped at the last column.
                        var count = Math.Min(j + (int)cell.ColSpan, _columns.Length);
                        for (int k = j; k < count; k++)
                        {
                            width += _columnWidths[k];
                        }

                        potentialHeight = cell.GetCellHeight(width);
                        if (_spanCells.ContainsKey(cell))
                        {
                            CellSpan site = _spanCells[cell];
                            site.width = width;
                            site.height = 0;

                            // At this point a span's height sums the current heights of its rows,
                            // where rows below are still at MinHeight, and is raised to the
                            // content height when that is larger.
                            count = Math.Min(i + (int)cell.RowSpan, _calculatedRows.Count);
                            for (int k = i; k < count; k++)
                            {
                                site.height += _rowHeights[k];
                            }

                            if (site.height < potentialHeight)
                            {
                                site.height = potentialHeight;
                            }

                            // if more than 1 row, no adjust row height except last row.
                            if (site.rowSpan > 1)
                            {
                                potentialHeight = 0;
                            }
                        }
                    }

                    // potentialHeight is 0 for spans over several rows, so they do not raise their
                    // top row here; a span of one row and several columns raises its row like an
                    // ordinary cell.
                    if (potentialHeight > height)
                    {
                        height = potentialHeight;
                    }
                }

                if (height > _rowHeights[i])
                {
                    _rowHeights[i] = height;
                }
            }

            // check that cell height is insufficient for cell content height.

            var spanCellHeight = 0d;
            // Each span's height is compared with the sum of its rows' heights. Example: a span
            // over two rows of 20 whose content needs 60 has height 60, its rows sum to 40, so the
            // last row grows by 20 to 40. Had the rows summed to 70, the span's height would have
            // grown to 70 instead.
            foreach (var pair in _spanCells)
            {
                CellSpan site = pair.Value;
                spanCellHeight = 0;
                for (int i = site.row; i < site.row + site.rowSpan; i++)
                {
                    spanCellHeight += _rowHeights[i];
                }

                if (site.height < spanCellHeight)
                {
                    site.height = spanCellHeight;
                }
                else
                {
                    _rowHeights[site.row + site.rowSpan - 1] += site.height - spanCellHeight;
                }
            }
        }

        /// <summary>
        /// Returns a copy one entry longer with height at rowIndex and later entries moved up;
        /// example: [10, 20, 30] with rowIndex 1 and height 0 becomes [10, 0, 20, 30].
        /// </summary>
        void InsertRowHeight(int rowIndex, double height)
        {
            double[] newRowHeights = new double[_rowHeights.Length + 1];
            Array.Copy(_rowHeights, 0, newRowHeights, 0, rowIndex);
            Array.Copy(_rowHeights, rowIndex, newRowHeights, rowIndex + 1, _rowHeights.Length - rowIndex);
            newRowHeights[rowIndex] = height;
            _rowHeights = newRowHeights;
        }

        /// <summary>
        /// Inserts a copy of the map row after rowIndex, so the second half of a split row has the
        /// same free, covered and start slots as the first and _cellMap stays parallel to
        /// _calculatedRows.
        /// </summary>
        void DuplicateCellMapRow(int rowIndex)
        {
            byte[] cells = new byte[_columns.Length];
            Array.Copy(_cellMap[rowIndex], cells, cells.Length);
            _cellMap.Insert(rowIndex + 1, cells);
        }

        /// <summary>
        /// In the map row below rowIndex, turns the leftmost 1 of each run of 1s with no 2 since
        /// the last 0 into a 2, so a span continuing into that row gets a start slot. Example:
        /// 0,1,1,0 becomes 0,2,1,0, while 2,1,1 stays unchanged.
        /// </summary>
        void MarkSpanCellStarts(int rowIndex)
        {
            byte[] cellFlags = _cellMap[rowIndex + 1];
            bool first = true;
            for (int i = 0; i < cellFlags.Length; i++)
            {
                if (cellFlags[i] == 2)
                {
                    first = false;
                }

                if (cellFlags[i] == 1)
                {
                    if (first)
                    {
                        cellFlags[i] = 2;
                        first = false;
                    }
                }

                if (cellFlags[i] == 0)
                {
                    first = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds _spanCells after a call ends at lastRow. Spans wholly above or below the cut
        /// are kept, and those starting below it move down one row when a row was split. Each span
        /// that crosses the cut, or whose last row was split, is cut into a part ending at lastRow
        /// and a part starting at lastRow + 1.
        /// </summary>
        void RevisingSpanCells(int lastRow, bool rowSplitted)
        {
            var newSpanCells = new Dictionary<PdfFlowTableCell, CellSpan>();
            var processedSpanCells = new List<CellSpan>();

            foreach (var pair in _spanCells)
            {
                var site = pair.Value;
                if (site.row <= lastRow && lastRow < site.row + site.rowSpan)
                {
                    if (lastRow == site.row + site.rowSpan - 1 && !rowSplitted)
                    {
                        newSpanCells[pair.Key] = pair.Value;
                    }
                    else
                    {
                        processedSpanCells.Add(site);
                    }
                }
                else
                {
                    if (site.row > lastRow)
                    {
                        // Rows after the split row moved down one index when its second half was
                        // inserted.
                        if (rowSplitted)
                        {
                            site.row++;
                        }
                    }

                    newSpanCells[pair.Key] = pair.Value;
                }
            }

            // Processed spans go left to right, so the s-th of them matches the s-th start slot in
            // the next row's map below.
            processedSpanCells.Sort(new CellSpanColumnComparer());

            for (int s = 0; s < processedSpanCells.Count; s++)
            {
                CellSpan site = processedSpanCells[s];
                if (site.row <= lastRow && lastRow < site.row + site.rowSpan)
                {
                    double height = 0d;
                    // height is what the span occupies on this side of the cut: its rows from the
                    // start through lastRow.
                    for (int i = site.row; i <= lastRow; i++)
                    {
                        height += _rowHeights[i];
                    }
                    var newCells = site.cell.Split(site.width, height);

                    // A null first part is replaced by an empty clone, so the rows on this side
                    // still have a cell covering them.
                    if (newCells[0] == null)
                        newCells[0] = site.cell.CloneEmpty();

                    var site1 = new CellSpan();
                    site1.cell = newCells[0];
                    site1.column = site.column;
                    site1.columnSpan = site.columnSpan;
                    site1.row = site.row;
                    site1.rowSpan = lastRow - site.row + 1;
                    site1.width = site.width;
                    site1.height = height;
                    site1.cell.ColSpan = (uint)site1.columnSpan;
                    site1.cell.RowSpan = (uint)site1.rowSpan;

                    var site2 = new CellSpan();
                    site2.cell = newCells[1];
                    site2.column = site.column;
                    site2.columnSpan = site.columnSpan;
                    site2.row = lastRow + 1;
                    site2.rowSpan = site.rowSpan - site1.rowSpan;
                    // Example: a span starting at row 2 with RowSpan 4 and lastRow 3 becomes rows
                    // 2–3 and rows 4–5; if row 3 was split, the inserted half makes the second
                    // part rows 4–6 with RowSpan 3.
                    if (rowSplitted)
                    {
                        site2.rowSpan++;
                    }
                    site2.width = site.width;
                    site2.height = site.height - height;
                    site2.cell.ColSpan = (uint)site2.columnSpan;
                    site2.cell.RowSpan = (uint)site2.rowSpan;

                    newSpanCells[newCells[0]] = site1;
                    newSpanCells[newCells[1]] = site2;

                    // Row lastRow + 1 is the span's first row after the cut, so its covered slots
                    // get a start marker there.
                    MarkSpanCellStarts(lastRow);

                    byte[] newRow = _cellMap[lastRow + 1];
                    int newCellIndex = -1;
                    int k = 0;
                    // newCellIndex counts slots that hold cells (0 or 2) to find the cell index,
                    // while k counts only start slots to match the s-th span.
                    for (int i = 0; i < newRow.Length; i++)
                    {
                        if (newRow[i] == 2)
                        {
                            newCellIndex++;
                            k++;
                            if (s == k - 1)
                            {
                                // Pads the row with nulls until the index exists, then inserts the
                                // second part's cell.
                                while (newCellIndex > _calculatedRows[lastRow + 1].Cells.Count)
                                {
                                    _calculatedRows[lastRow + 1].Cells.Add(null);
                                }
                                _calculatedRows[lastRow + 1].Cells.Insert(newCellIndex, site2.cell);
                            }
                        }

                        if (newRow[i] == 0)
                        {
                            newCellIndex++;
                        }
                    }

                    // The first part replaces the original cell, in place when the span starts at
                    // lastRow; otherwise it goes into a Clone() of the start row, which takes that
                    // row's place in _calculatedRows.
                    if (site.row == lastRow)
                    {
                        int index = _calculatedRows[lastRow].Cells.IndexOf(site.cell);
                        _calculatedRows[lastRow].Cells[index] = site1.cell;
                    }
                    else
                    {
                        var row = _calculatedRows[site.row].Clone();
                        var index = _calculatedRows[site.row].Cells.IndexOf(site.cell);
                        _calculatedRows[site.row] = row;
                        row.Cells[index] = site1.cell;
                    }
                }
            }

            _spanCells = newSpanCells;
        }

        /// <summary>
        /// Returns the cell drawn at a slot. A registered span gives its cell at its top-left slot
        /// and null at its other slots. Otherwise the cell index is the number of non-covered slots
        /// up to and including the column, minus one; the result is null when the row has fewer
        /// cells or the slot lies outside the table.
        /// </summary>
        PdfFlowTableCell GetCellAtPosition(int row, int column)
        {
            PdfFlowTableCell cell = null;

            // if row and column located at the position where span cell started, return the cell.
            foreach (var pair in _spanCells)
            {
                var site = pair.Value;
                if (row >= site.row && row < site.row + site.rowSpan && column >= site.column && column < site.column + site.columnSpan)
                {
                    if (row == site.row && column == site.column)
                    {
                        return pair.Key;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            // otherwise, calculate index.
            if (row >= _calculatedRows.Count || column >= _columns.Length)
                return null;

            // Example: map 2,1,0 and column 2 count slots 0 and 2, giving index 1, the row's
            // second cell.
            var index = -1;
            for (int i = 0; i <= column; i++)
            {
                if (_cellMap[row][i] != 1)
                    index++;
            }

            if (index >= 0 && index < _calculatedRows[row].Cells.Count)
                cell = _calculatedRows[row].Cells[index];

            return cell;
        }

        /// <summary>
        /// Find the column position index of the cell in its row.
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        internal int GetColumnIndex(PdfFlowTableCell cell)
        {
            // Walks the map row of cell.Row counting slots that hold cells (0 or 2) and stops when
            // the count reaches the cell's index in its row. It returns that count, which then
            // equals the index, or -1 when the row has too few such slots.
            int newCellIndex = -1;
            int rowIndex = _calculatedRows.IndexOf(cell.Row);
            int index = cell.Row.Cells.IndexOf(cell);
            for (int i = 0; i < _columns.Length; i++)
            {
                if (_cellMap[rowIndex][i] == 2 || _cellMap[rowIndex][i] == 0)
                {
                    newCellIndex++;
                }

                if (newCellIndex == index)
                    break;
            }

            if (newCellIndex != index)
                newCellIndex = -1;

            return newCellIndex;
        }

        /// <summary>
        /// Splits one calculated row at splitPosition into two rows with an entry for each slot
        /// that draws a cell. Ordinary cells are split at their width; a registered span keeps its
        /// whole cell in the first row and adds nothing to the second, because RevisingSpanCells
        /// cuts spans. Returns both rows, or null and the original row when no ordinary cell gives
        /// a non-empty first part.
        /// </summary>
        internal PdfFlowTableRow[] SplitRow(PdfFlowTableRow row, double splitPosition)
        {
            var firstNewRow = new PdfFlowTableRow();
            var secondNewRow = new PdfFlowTableRow();
            firstNewRow.Background = secondNewRow.Background = row.Background;

            var rowIndex = row.Table._calculatedRows.IndexOf(row);
            var rowSplitAllowed = false;
            PdfFlowTableCell[] newCells = null;

            for (int i = 0; i < _columns.Length; i++)
            {
                var cell = GetCellAtPosition(rowIndex, i);
                if (cell != null)
                {
                    CellSpan site = null;
                    double widthUntilThisCell = _columnWidths[i];
                    // A span cell is measured at its stored span width instead of one column.
                    if (_spanCells.ContainsKey(cell))
                    {
                        site = _spanCells[cell];
                        widthUntilThisCell = site.width;
                    }

                    var j = _calculatedRows[rowIndex].Cells.IndexOf(cell);
                    // Null entries and span cells are not split here; both of their parts start as
                    // null.
                    if (row.Cells[j] != null && site == null)
                    {
                        newCells = row.Cells[j].Split(widthUntilThisCell, splitPosition);
                    }
                    else
                    {
                        newCells = new PdfFlowTableCell[2] { null, null };
                    }

                    // The cut edge gets no border line: the first part loses its bottom side and
                    // the second part its top side.
                    if (newCells[0] != null && newCells[0].Borders != null && newCells[0].Borders.Bottom != null)
                    {
                        newCells[0].Borders.Bottom = null;
                        newCells[0].Borders.DrawBottom = false;
                    }

                    if (newCells[1] != null && newCells[1].Borders != null && newCells[1].Borders.Top != null)
                    {
                        newCells[1].Borders.Top = null;
                        newCells[1].Borders.DrawTop = false;
                    }

                    // One non-empty first part is enough to allow the split; span cells don't
                    // count because their first part is still null here.
                    if (newCells[0] != null)
                    {
                        rowSplitAllowed = rowSplitAllowed || !newCells[0].IsEmptySplitPart;
                    }

                    if (site != null)
                    {
                        newCells[0] = site.cell;
                    }

                    firstNewRow.Cells.Add(newCells[0]);
                    if (site == null)
                    {
                        secondNewRow.Cells.Add(newCells[1]);
                    }
                }
            }

            var result = new PdfFlowTableRow[2];
            if (rowSplitAllowed)
            {
                result[0] = firstNewRow;
                result[1] = secondNewRow;
            }
            else
            {
                result[0] = null;
                result[1] = row;
                // When the split is refused, each non-null cell of the original row gets its Row
                // set back to that row.
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    if (row.Cells[i] != null)
                    {
                        row.Cells[i].Row = row;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Layout record of one registered span: its top-left slot, the rows and columns it covers
        /// after clamping, and the width and height set by CalculateRowHeights or by
        /// RevisingSpanCells when it is cut. The same instance sits in the old and new dictionaries
        /// during revision, so changing its row there affects both.
        /// </summary>
        class CellSpan
        {
            internal PdfFlowTableCell cell;
            internal int row;
            internal int column;
            internal int rowSpan;
            internal int columnSpan;
            internal double width;
            internal double height;
        }

        /// <summary>
        /// Orders spans by starting column only; spans with the same column compare equal.
        /// </summary>
        class CellSpanColumnComparer : IComparer<CellSpan>
        {
            public int Compare(CellSpan x, CellSpan y)
            {
                if (x.column < y.column) return -1;
                if (x.column > y.column) return 1;
                return 0;
            }
        }
    }
}
