/*
 * Keeps a list of outline items in step with the PDF linked-list form of one outline level. Each
 * item's dictionary points to its siblings through /Prev and /Next, and the owning dictionary
 * holds /First, /Last and a signed /Count. The owning dictionary is the parent item's dictionary,
 * or, for the root collection with no parent, the catalog's /Outlines dictionary reached through
 * Document. InsertItem, SetItem and RemoveItem first change the in-memory list through the base
 * Collection and then rewrite links, so LinkItem sees the updated Count and neighbors. ClearItems
 * empties nested collections depth first before dropping its own items.
 */
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents PDF outline items collection.
    /// </summary>
    public class PdfOutlineItemCollection : Collection<PdfOutlineItem>
    {
        /// <summary>
        /// Null marks the root collection, whose items hang off the catalog's /Outlines dictionary
        /// instead of an item dictionary.
        /// </summary>
        private PdfOutlineItem parent;
        /// <summary>
        /// Read only when parent is null; a root collection needs it set before any insert, remove
        /// or clear, since those reach document.File.Catalog.
        /// </summary>
        private PdfFixedDocument document;
        /// <summary>
        /// Only InsertItem reads this; when true, insertions leave /Count unchanged, while removals
        /// and clears still write it.
        /// </summary>
        private bool suppressCountUpdate;

        /// <summary>
        /// Initializes a new instance of the PdfOutlineItemCollection class.
        /// </summary>
        /// <param name="parent">The parent outline item.</param>
        internal PdfOutlineItemCollection(PdfOutlineItem parent)
        {
            this.parent = parent;
            this.suppressCountUpdate = false;
        }

        /// <summary>
        /// Gets or sets parent outline item.
        /// </summary>
        internal PdfOutlineItem Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        /// <summary>
        /// Gets or sets document for root items collection.
        /// </summary>
        internal PdfFixedDocument Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
            }
        }

        /// <summary>
        /// Gets or sets value indicating that count must not be updated.
        /// </summary>
        internal bool SuppressCountUpdate
        {
            get
            {
                return suppressCountUpdate;
            }
            set
            {
                suppressCountUpdate = value;
            }
        }

        /// <summary>
        /// Inserts an element into the Collection&lt;T&gt; at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The item to be inserted.</param>
        protected override void InsertItem(int index, PdfOutlineItem newItem)
        {
            // A null item is refused before the list changes, so links and /Count stay untouched.
            if (newItem == null)
            {
                throw new System.ArgumentNullException("outline");
            }

            // The base insert runs first so that LinkItem finds the new item at index and its
            // neighbors at index - 1 and index + 1.
            base.InsertItem(index, newItem);
            newItem.Parent = parent;

            // Parent stays null for root items, so their /Parent is pointed at the catalog's
            // /Outlines dictionary here, if the catalog has one.
            if (parent == null)
            {
                PdfCosDictionary catalogOutlines = document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;

                if (catalogOutlines != null)
                {
                    newItem.OutlineDictionary[PdfNames.Parent] = catalogOutlines;
                }
            }
            LinkItem(index, newItem);

            PdfCosDictionary cosDictionary = null;

            if (parent != null)
            {
                cosDictionary = parent.OutlineDictionary;
            }
            else
            {
                cosDictionary = document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
            }

            // The count keeps its sign and grows by one in size: 2 becomes 3, -2 becomes -3, and 0
            // becomes -1 because zero takes the else branch.
            if (!suppressCountUpdate)
            {
                int count = cosDictionary.GetIntValue("/Count", 0);
                if (count > 0)
                {
                    count++;
                }
                else
                {
                    count--;
                }

                cosDictionary[PdfNames.Count] = new PdfCosNumber(count);
            }
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="newItem">The new value.</param>
        protected override void SetItem(int index, PdfOutlineItem newItem)
        {
            if (newItem == null)
            {
                throw new System.ArgumentNullException("outline");
            }

            // The outgoing item's sibling links and /Parent are cleared, and LinkItem then
            // repoints its former neighbors to newItem. /Count is left alone because the number of
            // children does not change.
            PdfOutlineItem removedItem = this.Items[index];
            removedItem.OutlineDictionary[PdfNames.Prev] = null;
            removedItem.OutlineDictionary[PdfNames.Next] = null;
            removedItem.Parent = null;

            base.SetItem(index, newItem);
            newItem.Parent = parent;
            LinkItem(index, newItem);
        }

        /// <summary>
        /// Removes the element at the specified index of the Collection&lt;T&gt;.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            PdfOutlineItem removedItem = this.Items[index];
            // After the base removal this.Count is one less, which the first and last checks below
            // rely on.
            base.RemoveItem(index);
            // Both neighbors lose their link to the removed item, and they are joined to each
            // other only when both exist. Removing the first or last item therefore leaves its
            // single neighbor as the new end, with a null /Prev or /Next.
            PdfCosDictionary removedPrevItem = removedItem.OutlineDictionary[PdfNames.Prev] as PdfCosDictionary;

            if (removedPrevItem != null)
            {
                removedPrevItem[PdfNames.Next] = null;
            }

            PdfCosDictionary removedNextItem = removedItem.OutlineDictionary[PdfNames.Next] as PdfCosDictionary;

            if (removedNextItem != null)
            {
                removedNextItem[PdfNames.Prev] = null;
            }

            if (removedPrevItem != null && removedNextItem != null)
            {
                removedPrevItem[PdfNames.Next] = removedItem.OutlineDictionary[PdfNames.Next];
                removedNextItem[PdfNames.Prev] = removedItem.OutlineDictionary[PdfNames.Prev];
            }
            removedItem.OutlineDictionary[PdfNames.Prev] = null;
            removedItem.OutlineDictionary[PdfNames.Next] = null;
            PdfCosDictionary cosDictionary = null;

            if (parent != null)
            {
                cosDictionary = parent.OutlineDictionary;
            }
            else
            {
                cosDictionary = document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
            }

            if (index == 0)
            {
                cosDictionary[PdfNames.First] = null;

                if (this.Count > 0)
                {
                    cosDictionary[PdfNames.First] = this.Items[0].OutlineDictionary;
                }
            }

            // index equals the new Count only when the removed item was the last one; for example,
            // removing index 2 from three items leaves Count at 2.
            if (index == this.Count)
            {
                cosDictionary[PdfNames.Last] = null;

                if (this.Count > 0)
                {
                    cosDictionary[PdfNames.Last] = this.Items[this.Count - 1].OutlineDictionary;
                }
            }
            // The count moves one step toward zero in size: 3 becomes 2 and -3 becomes -2, while a
            // count of 0 becomes 1.
            int count = cosDictionary.GetIntValue("/Count", 0);
            if (count > 0)
            {
                count--;
            }
            else
            {
                count++;
            }

            cosDictionary[PdfNames.Count] = new PdfCosNumber(count);
            // Parent is cleared only after the owning dictionary's links and count have been
            // updated.
            removedItem.Parent = null;
        }

        /// <summary>
        /// Removes all elements from the Collection&lt;T&gt;.
        /// </summary>
        protected override void ClearItems()
        {
            PdfCosDictionary cosDictionary = null;

            if (parent != null)
            {
                cosDictionary = parent.OutlineDictionary;
            }
            else
            {
                cosDictionary = document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
            }

            // The owning dictionary is reset before the items are dropped. Each child's own
            // collection is cleared first, which resets that child's /First, /Last and /Count the
            // same way down the whole subtree, while the items themselves keep their Parent and
            // sibling entries.
            cosDictionary[PdfNames.First] = null;
            cosDictionary[PdfNames.Last] = null;
            cosDictionary[PdfNames.Count] = new PdfCosNumber(0);

            foreach (PdfOutlineItem item in this.Items)
            {
                item.Items.Clear();
            }
            base.ClearItems();
        }

        /// <summary>
        /// Sets the sibling links for an item already placed at index, and points the owning
        /// dictionary's /First or /Last at it when it sits at an end. A single item (Count 1)
        /// passes both end checks, so it becomes both /First and /Last with null /Prev and /Next.
        /// The middle branch runs only when 0 &lt; index &lt; Count - 1.
        /// </summary>
        private void LinkItem(int index, PdfOutlineItem item)
        {
            if (index == 0)
            {
                item.OutlineDictionary[PdfNames.Prev] = null;

                // Count > 1 here means another item follows at index 1.
                if (this.Count > 1)
                {
                    item.OutlineDictionary[PdfNames.Next] = this.Items[1].OutlineDictionary;
                    this.Items[1].OutlineDictionary[PdfNames.Prev] = item.OutlineDictionary;
                    // Each dictionary whose sibling link changes gets IsModified set to false.
                    this.Items[1].OutlineDictionary.IsModified = false;
                }
                else
                {
                    item.OutlineDictionary[PdfNames.Next] = null;
                }

                PdfCosDictionary cosDictionary = null;

                if (parent != null)
                {
                    cosDictionary = parent.OutlineDictionary;
                }
                else
                {
                    cosDictionary = document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
                }
                cosDictionary[PdfNames.First] = item.OutlineDictionary;
            }

            if (index == this.Count - 1)
            {
                item.OutlineDictionary[PdfNames.Next] = null;

                // Count > 1 here means index - 1 is a valid preceding item.
                if (this.Count > 1)
                {
                    item.OutlineDictionary[PdfNames.Prev] = this.Items[index - 1].OutlineDictionary;
                    this.Items[index - 1].OutlineDictionary[PdfNames.Next] = item.OutlineDictionary;
                    this.Items[index - 1].OutlineDictionary.IsModified = false;
                }
                else
                {
                    item.OutlineDictionary[PdfNames.Prev] = null;
                }

                PdfCosDictionary cosDictionary = null;

                if (parent != null)
                {
                    cosDictionary = parent.OutlineDictionary;
                }
                else
                {
                    cosDictionary = document.File.Catalog[PdfNames.Outlines] as PdfCosDictionary;
                }
                cosDictionary[PdfNames.Last] = item.OutlineDictionary;
            }

            if (index > 0 && index < this.Count - 1)
            {
                item.OutlineDictionary[PdfNames.Prev] = this.Items[index - 1].OutlineDictionary;
                this.Items[index - 1].OutlineDictionary[PdfNames.Next] = item.OutlineDictionary;
                this.Items[index - 1].OutlineDictionary.IsModified = false;
                item.OutlineDictionary[PdfNames.Next] = this.Items[index + 1].OutlineDictionary;
                this.Items[index + 1].OutlineDictionary[PdfNames.Prev] = item.OutlineDictionary;
                this.Items[index + 1].OutlineDictionary.IsModified = false;
            }
        }
    }
}
