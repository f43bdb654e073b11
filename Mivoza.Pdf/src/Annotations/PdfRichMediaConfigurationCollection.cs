using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents collection of configurations for rich media.
    /// </summary>
    public class PdfRichMediaConfigurationCollection : Collection<PdfRichMediaConfiguration>
    {
        private PdfRichMediaContent content;

        #region internal PdfRichMediaConfigurationCollection(PdfRichMediaContent content, PdfRichMediaAssetCollection assets)

        /// <summary>
        /// The list mirrors the content's Configurations array, and the array is created when
        /// missing so later edits have a target.
        /// </summary>
        internal PdfRichMediaConfigurationCollection(PdfRichMediaContent content, PdfRichMediaAssetCollection assets)
        {
            this.content = content;

            PdfCosArray confs = content.CosDictionary[PdfNames.Configurations] as PdfCosArray;

            if (confs == null)
            {
                confs = new PdfCosArray();
                content.CosDictionary[PdfNames.Configurations] = confs;
            }

            int counter = 0;

            for (int i = 0; i < confs.Length; i++)
            {
                // Entries that are not dictionaries are skipped, so list indexes can fall behind
                // the array indexes.
                PdfCosDictionary dict = confs[i] as PdfCosDictionary;

                if (dict != null)
                {
                    PdfRichMediaConfiguration conf = new PdfRichMediaConfiguration(dict, assets);
                    // The base insert is called so that loading does not append the same
                    // dictionaries to the array a second time.
                    base.InsertItem(counter, conf);
                    counter++;
                }
            }
        }

        #endregion internal PdfRichMediaConfigurationCollection(PdfRichMediaContent content, PdfRichMediaAssetCollection assets)

        #region protected override void InsertItem(int index, PdfRichMediaConfiguration newItem)

        /// <summary>
        /// Inserts an element into the Collection at the specified index.
        /// </summary>
        /// <param name="index">index – The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The object to insert into rich media content configurations.</param>
        protected override void InsertItem(int index, PdfRichMediaConfiguration newItem)
        {
            // Duplicates are ignored without an error.
            if (IndexOf(newItem) == -1)
            {
                PdfCosArray confs = content.CosDictionary[PdfNames.Configurations] as PdfCosArray;

                if (confs == null)
                {
                    confs = new PdfCosArray();
                    content.CosDictionary[PdfNames.Configurations] = confs;
                }

                int slot = index < Count ? FindArrayIndex(confs, base.Items[index]) : -1;
                base.InsertItem(index, newItem);
                // The item is appended to the array and then moved in front of the array entry
                // of the configuration that held this list index before.
                confs.Add(newItem.CosDictionary);

                if (slot >= 0)
                {
                    for (int j = confs.Length - 1; j > slot; j--)
                    {
                        confs[j] = confs[j - 1];
                    }

                    confs[slot] = newItem.CosDictionary;
                }
            }
        }

        #endregion protected override void InsertItem(int index, PdfRichMediaConfiguration newItem)

        #region protected override void SetItem(int index, PdfRichMediaConfiguration newItem)

        /// <summary>
        /// Replaces the value of the item at the specific index with the specified value.
        /// </summary>
        /// <param name="index">The zero-based index of the item to replace.</param>
        /// <param name="newItem">The new item to replace the old item at the specified index.</param>
        protected override void SetItem(int index, PdfRichMediaConfiguration newItem)
        {
            PdfRichMediaConfiguration item = base.Items[index];
            base.SetItem(index, newItem);

            PdfCosArray confs = content.CosDictionary[PdfNames.Configurations] as PdfCosArray;

            if (confs == null)
            {
                confs = new PdfCosArray();
                content.CosDictionary[PdfNames.Configurations] = confs;
            }

            // The array is updated at the slot that holds the replaced configuration.
            int slot = FindArrayIndex(confs, item);

            if (slot >= 0)
            {
                confs[slot] = newItem.CosDictionary;
            }
            else
            {
                confs.Add(newItem.CosDictionary);
            }
        }

        #endregion protected override void SetItem(int index, PdfRichMediaConfiguration newItem)

        #region protected override void RemoveItem(int index)

        /// <summary>
        /// Removes the item at the specified index;
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            PdfRichMediaConfiguration item = base.Items[index];
            base.RemoveItem(index);

            PdfCosArray confs = content.CosDictionary[PdfNames.Configurations] as PdfCosArray;

            if (confs != null)
            {
                int slot = FindArrayIndex(confs, item);

                if (slot >= 0)
                {
                    confs.RemoveAt(slot);
                }
            }
        }

        #endregion protected override void RemoveItem(int index)

        #region protected override void ClearItems()

        /// <summary>
        /// Removes all items from the Collection.
        /// </summary>
        protected override void ClearItems()
        {
            // The whole Configurations entry is dropped instead of emptied, and later inserts
            // create it again.
            content.CosDictionary[PdfNames.Configurations] = null;
            base.ClearItems();
        }

        #endregion protected override void ClearItems()

        private static int FindArrayIndex(PdfCosArray confs, PdfRichMediaConfiguration item)
        {
            for (int i = 0; i < confs.Length; i++)
            {
                if (object.ReferenceEquals(confs[i], item.CosDictionary))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
