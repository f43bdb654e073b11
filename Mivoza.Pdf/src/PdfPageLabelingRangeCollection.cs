/*
 * Keeps a list of page-labeling ranges in step with the Nums array of the PageLabels dictionary
 * inside a wrapped dictionary. The constructor fills the list from any existing PageLabels tree,
 * walking Kids nodes before each node's own Nums pairs of start page and label dictionary. After
 * loading, each insert, replace, remove and clear on the list is mirrored into the top-level Nums
 * array. Item i always maps to array positions 2i (start page number) and 2i+1 (label dictionary).
 */
using System;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents PdfPageLabelingRangeCollection class.
    /// </summary>
    public class PdfPageLabelingRangeCollection : Collection<PdfPageLabelingRange>
    {
        #region Fields

        /// <summary>
        /// Holds the PageLabels entry; it is read once here and again on every later change through
        /// GetNums.
        /// </summary>
        private PdfCosDictionary dictionary;

        #endregion

        #region Constructors and Destructors

        internal PdfPageLabelingRangeCollection(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;

            // Without a PageLabels dictionary the collection starts empty, and nothing is created
            // until the first insert or set.
            PdfCosDictionary cosDictionary = this.dictionary[PdfNames.PageLabels] as PdfCosDictionary;
            if (cosDictionary != null)
            {
                this.LoadRanges(cosDictionary);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Walks depth-first, so ranges from Kids nodes are appended before this node's own Nums
        /// pairs.
        /// </summary>
        private void LoadRanges(PdfCosDictionary node)
        {
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    if (kid != null)
                    {
                        this.LoadRanges(kid);
                    }
                }
            }

            PdfCosArray nums = node[PdfNames.Nums] as PdfCosArray;
            if (nums != null)
            {
                // The bound Length - 1 reads only whole pairs; a Nums array of 5 elements yields
                // pairs at 0 and 2 and skips element 4.
                for (int i = 0; i < nums.Length - 1; i = i + 2)
                {
                    int rangeStartPageIndex = nums.GetElementAsInt(i);
                    PdfCosDictionary item = nums[i + 1] as PdfCosDictionary;
                    PdfPageLabelingRange range = new PdfPageLabelingRange(item);
                    range.DocumentPageNumber = rangeStartPageIndex;
                    // Calls the base method directly so loading does not run the override and add
                    // the same pair to Nums a second time.
                    base.InsertItem(this.Count, range);
                }
            }
        }

        /// <summary>
        /// With create false, returns null when either PageLabels or Nums is missing; with create
        /// true, adds whichever is missing.
        /// </summary>
        private PdfCosArray GetNums(bool create)
        {
            PdfCosArray nums = null;

            PdfCosDictionary pageLabels = this.dictionary[PdfNames.PageLabels] as PdfCosDictionary;
            if (pageLabels == null)
            {
                if (create)
                {
                    pageLabels = new PdfCosDictionaryContainer();
                    this.dictionary[PdfNames.PageLabels] = pageLabels;
                }
            }

            if (pageLabels != null)
            {
                nums = pageLabels[PdfNames.Nums] as PdfCosArray;
                if (nums == null)
                {
                    if (create)
                    {
                        nums = new PdfCosArray();
                        pageLabels[PdfNames.Nums] = nums;
                    }
                }
            }
            return nums;
        }
        #endregion

        #region Override methods

        /// <summary>
        /// Inserts item to the collection.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="newItem">The item to insert.</param>
        protected override void InsertItem(int index, PdfPageLabelingRange newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("PageLabelingRange");
            }

            // The base call runs first, so a bad index throws before the Nums array is touched.
            base.InsertItem(index, newItem);

            PdfCosArray nums = this.GetNums(true);
            // Inserting at index 1 places the number at 2 and the dictionary at 3, shifting later
            // pairs up by two.
            nums.Insert(2 * index, new PdfCosNumber(newItem.DocumentPageNumber));
            nums.Insert(2 * index + 1, newItem.CosDictionary);
        }

        /// <summary>
        /// Sets item in the collection.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="newItem">The item to insert.</param>
        protected override void SetItem(int index, PdfPageLabelingRange newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("PageLabelingRange");
            }

            base.SetItem(index, newItem);

            PdfCosArray nums = this.GetNums(true);
            nums[2 * index] = new PdfCosNumber(newItem.DocumentPageNumber);
            nums[2 * index + 1] = newItem.CosDictionary;
        }

        /// <summary>
        /// Removes item from the collection.
        /// </summary>
        /// <param name="index">The index.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            // Passing false means removal never creates an empty PageLabels or Nums entry.
            PdfCosArray nums = this.GetNums(false);
            if (nums != null)
            {
                nums.RemoveAt(2 * index);
                // The same position is removed twice because the first removal shifts the label
                // dictionary down into 2 * index.
                nums.RemoveAt(2 * index);
            }
        }

        /// <summary>
        /// Clears all items in the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            PdfCosArray nums = this.GetNums(false);
            if (nums != null)
            {
                nums.Clear();
            }
        }
        #endregion
    }
}
