using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a collection of PdfFlowContent objects.
    /// </summary>
    public class PdfFlowContentCollection : Collection<PdfFlowContent>
    {
        /// <summary>
        /// The constructor is internal, so only the library creates these collections.
        /// </summary>
        internal PdfFlowContentCollection()
        {
        }

        /// <summary>
        /// Inserts an element into the Collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which newItem should be inserted.</param>
        /// <param name="newItem">The object to insert. The value can be null for reference types.</param>
        protected override void InsertItem(int index, PdfFlowContent newItem)
        {
            // This passes straight through to the base, so null items and duplicates are accepted.
            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index. The value can be null for reference types.</param>
        protected override void SetItem(int index, PdfFlowContent newItem)
        {
            base.SetItem(index, newItem);
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all elements from the Collection.
        /// </summary>
        protected override void ClearItems()
        {
            // This removes the items only and does not reset any state inside them.
            base.ClearItems();
        }
    }
}
