using System.Collections.ObjectModel;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents an Output Intent collection.
    /// </summary>
    public class PdfOutputIntentCollection : Collection<PdfOutputIntent>
    {
        private PdfCosArray cosArray;

        /// <summary>
        /// Initializes a new instance of the PdfOutputIntentCollection class.
        /// </summary>
        public PdfOutputIntentCollection()
        {
            cosArray = new PdfCosArray();
        }

        /// <summary>
        /// Initializes a new instance of the PdfOutputIntentCollection class.
        /// </summary>
        /// <param name="cosArray">The COS array.</param>
        internal PdfOutputIntentCollection(PdfCosArray cosArray)
        {
            this.cosArray = cosArray;

            // Array entries that are not dictionaries are skipped, so collection indexes may not
            // match array indexes when the file contains such entries.
            for (int i = 0; i < cosArray.Length; i++)
            {
                PdfCosDictionary outputIntentCosDictionary = cosArray[i] as PdfCosDictionary;

                if (outputIntentCosDictionary != null)
                {
                    PdfOutputIntent outputIntent = new PdfOutputIntent(outputIntentCosDictionary);
                    // The base insert is called directly so existing dictionaries are not added to
                    // the array a second time.
                    base.InsertItem(this.Count, outputIntent);
                }
            }
        }

        /// <summary>
        /// Gets or sets the output intent collection COS array.
        /// </summary>
        internal PdfCosArray CosArray
        {
            get
            {
                return cosArray;
            }
            set
            {
                cosArray = value;
            }
        }

        /// <summary>
        /// Inserts an element into the Collection&lt;T&gt; at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The item to be inserted.</param>
        protected override void InsertItem(int index, PdfOutputIntent newItem)
        {
            // An intent that is already in the collection is ignored, keeping the array free of
            // duplicates.
            if (this.IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
                cosArray.Insert(index, newItem.CosDictionary);
            }
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value.</param>
        protected override void SetItem(int index, PdfOutputIntent newItem)
        {
            // The base call and the array update go to the same index, keeping the wrapper list
            // and the array in step.
            base.SetItem(index, newItem);
            cosArray[index] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes the element at the specified index of the Collection&lt;T&gt;.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            cosArray.RemoveAt(index);
        }

        /// <summary>
        /// Removes all elements from the Collection&lt;T&gt;.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            cosArray.Clear();
        }
    }
}
