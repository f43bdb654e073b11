using System.Collections.ObjectModel;

using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{

    /// <summary>
    /// Represents collection of table rows.
    /// </summary>
    public class PdfFlowTableRowCollection : Collection<PdfFlowTableRow>
    {

        #region private fields

        private PdfFlowTableContent _table;

        #endregion

        #region constructor

        /// <summary>
        /// Every row added through this collection becomes owned by this table.
        /// </summary>
        internal PdfFlowTableRowCollection(PdfFlowTableContent table)
        {
            _table = table;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Inserts an element into the Collection at the specified index
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The object to insert.</param>
        protected override void InsertItem(int index, PdfFlowTableRow newItem)
        {
            // Ownership is set before insertion so the row's MinHeight fallback sees the table.
            newItem.Table = _table;
            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, PdfFlowTableRow newItem)
        {
            newItem.Table = _table;
            base.SetItem(index, newItem);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element at the specified index.</param>
        protected override void RemoveItem(int index)
        {
            // A removed row is detached so it stops falling back to this table's settings.
            base[index].Table = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all elements from the collection. 
        /// </summary>
        protected override void ClearItems()
        {
            // Rows removed by Clear keep their Table reference.
            base.ClearItems();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds new row at the end of collection.
        /// </summary>
        public PdfFlowTableRow Add()
        {
            PdfFlowTableRow tableRow = new PdfFlowTableRow();
            // InsertItem sets it again; setting it here is repeated work.
            tableRow.Table = _table;
            base.Add(tableRow);
            return tableRow;
        }

        /// <summary>
        /// Adds a row with specified cells into the table.
        /// </summary>
        /// <param name="cellContents">The cells with which to fill the row.</param>
        public PdfFlowTableRow AddRowWithCells(params object[] cellContents)
        {
            // Unlike the row constructor, a null entry becomes an empty string cell, so the row
            // has exactly one cell per argument.
            PdfFlowTableRow row = Add();
            if (cellContents != null)
            {
                // Reads DefaultCell, so _table must not be null here.
                bool tableContainsStringCells = _table.DefaultCell is PdfFlowTableStringCell;
                bool tableContainsImageCells = _table.DefaultCell is PdfFlowTableImageCell;
                bool tableContainsFormXObjectCells = _table.DefaultCell is PdfFlowTableFormXObjectCell;
                for (int i = 0; i < cellContents.Length; i++)
                {
                    if (cellContents[i] == null)
                    {
                        row.Cells.Add(new PdfFlowTableStringCell());
                    }
                    else if (cellContents[i] is PdfImage)
                    {
                        if (tableContainsImageCells)
                        {
                            // When the default cell has the matching type, the table builds the
                            // cell from its template; otherwise a plain cell is made.
                            row.Cells.Add(_table.CreateCell(cellContents[i]));
                        }
                        else
                        {
                            row.Cells.Add(new PdfFlowTableImageCell((PdfImage)cellContents[i]));
                        }
                    }
                    else if (cellContents[i] is PdfFormXObject)
                    {
                        if (tableContainsFormXObjectCells)
                        {
                            row.Cells.Add(_table.CreateCell(cellContents[i]));
                        }
                        else
                        {
                            row.Cells.Add(new PdfFlowTableFormXObjectCell((PdfFormXObject)cellContents[i]));
                        }
                    }
                    else if (cellContents[i] is PdfFlowTableCell)
                    {
                        // A ready cell is added as is, not copied; adding it to two rows shares
                        // one instance.
                        row.Cells.Add(cellContents[i] as PdfFlowTableCell);
                    }
                    else if (cellContents[i] is PdfFlowContent)
                    {
                        PdfFlowTableCompositeCell cell = new PdfFlowTableCompositeCell();
                        cell.Content.Add(cellContents[i] as PdfFlowContent);
                        row.Cells.Add(cell);
                    }
                    else if (tableContainsStringCells)
                    {
                        row.Cells.Add(_table.CreateCell(cellContents[i]));
                    }
                    else
                    {
                        // All remaining values are shown as their ToString text.
                        row.Cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
                    }
                }
            }
            return row;
        }

        #endregion

    }

}
