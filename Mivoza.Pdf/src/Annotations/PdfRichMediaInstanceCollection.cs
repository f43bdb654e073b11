using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents annotation instances collection of selected content configuration.
    /// </summary>
    public class PdfRichMediaInstanceCollection : Collection<PdfRichMediaInstance>
    {
        private PdfRichMediaConfiguration configuration;

        #region internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration configuration, PdfRichMediaAssetCollection assets)

        /// <summary>
        /// The list mirrors the configuration's Instances array, and the array is created when
        /// missing so edits have a target.
        /// </summary>
        internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration configuration, PdfRichMediaAssetCollection assets)
        {
            this.configuration = configuration;

            PdfCosArray instances = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

            if (instances == null)
            {
                instances = new PdfCosArray();
                configuration.CosDictionary[PdfNames.Instances] = instances;
            }

            int counter = 0;

            for (int i = 0; i < instances.Length; i++)
            {
                // Entries that are not dictionaries are skipped, so list indexes can differ from
                // array indexes.
                PdfCosDictionary dict = instances[i] as PdfCosDictionary;

                if (dict != null)
                {
                    PdfRichMediaInstance instance = new PdfRichMediaInstance(dict, assets);
                    // The base insert is used so that loading does not add the dictionaries to the
                    // array again.
                    base.InsertItem(counter, instance);
                    counter++;
                }
            }
        }

        #endregion internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration configuration, PdfRichMediaAssetCollection assets)

        #region protected override void InsertItem(int index, PdfRichMediaInstance newItem)

        /// <summary>
        /// Inserts an element into the Collection at the specified index.
        /// </summary>
        /// <param name="index">index – The zero-based index at which item should be inserted.</param>
        /// <param name="newItem">The object to insert into rich media instances.</param>
        protected override void InsertItem(int index, PdfRichMediaInstance newItem)
        {
            // Duplicates are ignored without an error.
            if (IndexOf(newItem) == -1)
            {
                PdfCosArray instances = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

                if (instances == null)
                {
                    instances = new PdfCosArray();
                    configuration.CosDictionary[PdfNames.Instances] = instances;
                }

                int arrayIndex = index < Count ? FindInArray(instances, base.Items[index].CosDictionary) : -1;
                base.InsertItem(index, newItem);
                // The item is placed before the array entry of the item it precedes in the list,
                // or appended when adding at the end.
                instances.Add(newItem.CosDictionary);
                if (arrayIndex != -1)
                {
                    for (int i = instances.Length - 1; i > arrayIndex; i--)
                        instances[i] = instances[i - 1];
                    instances[arrayIndex] = newItem.CosDictionary;
                }
            }
        }

        #endregion protected override void InsertItem(int index, PdfRichMediaInstance newItem)

        #region protected override void SetItem(int index, PdfRichMediaInstance newItem)

        /// <summary>
        /// Replaces the value of the item at the specific index with the specified value.
        /// </summary>
        /// <param name="index">The zero-based index of the item to replace.</param>
        /// <param name="newItem">The new item to replace the old item at the specified index.</param>
        protected override void SetItem(int index, PdfRichMediaInstance newItem)
        {
            PdfRichMediaInstance item = base.Items[index];
            base.SetItem(index, newItem);

            PdfCosArray instances = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;

            if (instances == null)
            {
                instances = new PdfCosArray();
                configuration.CosDictionary[PdfNames.Instances] = instances;
            }

            // The array entry of the replaced item is overwritten.
            int arrayIndex = FindInArray(instances, item.CosDictionary);
            if (arrayIndex != -1)
                instances[arrayIndex] = newItem.CosDictionary;
            else
                instances.Add(newItem.CosDictionary);
        }

        #endregion protected override void SetItem(int index, PdfRichMediaInstance newItem)

        #region protected override void RemoveItem(int index)

        /// <summary>
        /// Removes the item at the specified index;
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            PdfRichMediaInstance item = base.Items[index];
            base.RemoveItem(index);

            PdfCosArray instances = configuration.CosDictionary[PdfNames.Instances] as PdfCosArray;
            // No null check is made here, so the Instances array must exist; after ClearItems it
            // no longer does.
            int arrayIndex = FindInArray(instances, item.CosDictionary);
            if (arrayIndex != -1)
                instances.RemoveAt(arrayIndex);
        }

        private static int FindInArray(PdfCosArray instances, object client)
        {
            for (int i = 0; i < instances.Length; i++)
            {
                if (ReferenceEquals(instances[i], client))
                    return i;
            }
            return -1;
        }

        #endregion protected override void RemoveItem(int index)

        #region protected override void ClearItems()

        /// <summary>
        /// Removes all items from the Collection.
        /// </summary>
        protected override void ClearItems()
        {
            // The whole Instances entry is dropped, and later inserts recreate it.
            configuration.CosDictionary[PdfNames.Instances] = null;
            base.ClearItems();
        }

        #endregion protected override void ClearItems()
    }
}
