using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents list of items for list box or combo box field.
    /// </summary>
    /// <remarks>See also <seealso cref="PdfListItem" />, <seealso cref="PdfListBoxField" />, <seealso cref="PdfComboBoxField" />.</remarks>
    public class PdfListItemCollection : Collection<PdfListItem>
    {
        private PdfListField field;

        internal PdfListItemCollection(PdfListField field)
        {
            this.field = field;
        }


        private bool suspendOptSync;

        /// <summary>
        /// While this is true, edits change only the in-memory list and leave /Opt alone, for
        /// example while items are loaded from an existing /Opt.
        /// </summary>
        internal bool SuspendOptSync
        {
            get
            {
                return suspendOptSync;
            }
            set
            {
                suspendOptSync = value;
            }
        }



        /// <summary>
        /// Inserts the new item into the <see cref="System.Collections.ObjectModel.Collection&lt;PdfListItem&gt;" /> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The new item.</param>
        protected override void InsertItem(int index, PdfListItem newItem)
        {
            if (!suspendOptSync)
            {
                // Each /Opt entry is a pair of export value then visible name, kept at the same
                // index as the item; this relies on /Opt having been set by the field.
                PdfCosArray opt = field.CosDictionary[PdfNames.Opt] as PdfCosArray;
                PdfCosArray arrayopt = new PdfCosArray();
                arrayopt.Add(new PdfCosString(newItem.Value));
                arrayopt.Add(new PdfCosString(newItem.Name));

                opt.Insert(index, arrayopt);
            }

            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Replaces the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, PdfListItem newItem)
        {
            if (!suspendOptSync)
            {
                PdfCosArray opt = field.CosDictionary[PdfNames.Opt] as PdfCosArray;

                PdfCosArray arrayopt = new PdfCosArray();
                arrayopt.Add(new PdfCosString(newItem.Value));
                arrayopt.Add(new PdfCosString(newItem.Name));

                opt[index] = arrayopt;
            }

            base.SetItem(index, newItem);
        }

        /// <summary>
        /// Removes item at specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            if (!suspendOptSync)
            {
                PdfCosArray opt = field.CosDictionary[PdfNames.Opt] as PdfCosArray;
                opt.RemoveAt(index);
            }
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all items.
        /// </summary>
        protected override void ClearItems()
        {
            // Clearing also empties /Opt unless the read-only flag is set.
            if (!suspendOptSync)
            {
                PdfCosArray opt = field.CosDictionary[PdfNames.Opt] as PdfCosArray;
                opt.Clear();
            }
            base.ClearItems();
        }


        internal int IndexOfValue(string value)
        {

            // A linear search by export value using ordinal string equality; it returns the first
            // match, or -1 when there is none.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Value == value)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
