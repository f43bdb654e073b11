using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a collection of <see cref="PdfFlowTableCell"/> objects.
    /// </summary>
    public class PdfFlowTableCellCollection : Collection<PdfFlowTableCell>
    {
        /// <summary>
        /// The owning row, assigned to every cell added so that cells can reach the table for
        /// inherited settings.
        /// </summary>
        private PdfFlowTableRow row;

        /// <summary>
        /// Creates a new instance of a table row cell collection.
        /// </summary>
        /// <param name="row">
        /// The owning row of a collection.
        /// </param>
        internal PdfFlowTableCellCollection(PdfFlowTableRow row)
        {
            this.row = row;
        }

        /// <summary>
        /// Inserts an element into the <see cref="System.Collections.ObjectModel.Collection{T}"/>
        /// at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which item should be inserted.
        /// </param>
        /// <param name="newItem">
        /// The object to insert.
        /// </param>
        protected override void InsertItem(int index, PdfFlowTableCell newItem)
        {
            // Null items are allowed in, but are left unlinked.
            if (newItem != null)
            {
                newItem.Row = this.row;
            }

            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to replace.
        /// </param>
        /// <param name="newItem">
        /// The new value for the element at the specified index.
        /// </param>
        protected override void SetItem(int index, PdfFlowTableCell newItem)
        {
            // Unlike insertion, a null item throws here; the replaced cell keeps its old row link.
            newItem.Row = this.row;
            base.SetItem(index, newItem);
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="System.Collections.ObjectModel.Collection{T}"/>.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to remove.
        /// </param>
        protected override void RemoveItem(int index)
        {
            // Detaches the cell so that it stops inheriting from this row.
            this[index].Row = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all elements from the <see cref="System.Collections.ObjectModel.Collection{T}"/>.
        /// </summary>
        protected override void ClearItems()
        {
            // Cleared cells keep their Row link, unlike cells removed one at a time.
            base.ClearItems();
        }
    }
}
