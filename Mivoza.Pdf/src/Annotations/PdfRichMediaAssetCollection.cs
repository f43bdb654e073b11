/*
 * Keeps a list of rich media assets in step with a flat /Names array of alternating pairs: a name
 * string, then its file specification dictionary. Item k of the list sits at array positions 2k
 * and 2k+1. Loading walks the existing pairs into the list through the base insert. The overridden
 * insert, set, remove and clear then edit the list and the array together. The owning dictionary
 * is exposed so a content object can store it under /Assets.
 */
using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Specifies the collection of names of embedded file streams of a RichMedia.
    /// </summary>
    public class PdfRichMediaAssetCollection : Collection<PdfRichMediaAsset>
    {
        /// <summary>
        /// Holds the /Names array, which every override reads back on each call instead of keeping
        /// a separate reference.
        /// </summary>
        private PdfCosDictionary _dictionary;
        
        internal PdfRichMediaAssetCollection()
        {
            _dictionary = new PdfCosDictionaryContainer();
            // An empty /Names array is stored up front because InsertItem casts this entry to an
            // array and uses it directly.
            _dictionary[PdfNames.Names] = new PdfCosArray();
        }

        internal PdfRichMediaAssetCollection(PdfCosDictionary dictionary)
        {
            _dictionary = dictionary;
            PdfCosArray arr = _dictionary[PdfNames.Names] as  PdfCosArray;
            // A missing or non-array /Names entry is replaced by an empty array, which is written
            // back into the given dictionary.
            if (arr == null)
            {
                arr = new PdfCosArray();
                _dictionary[PdfNames.Names] = arr;
            }
            int m = 0;
            // Integer halving drops an unpaired last element. A pair whose name is not a string,
            // or whose value is not a dictionary, is skipped, and m counts only kept pairs: pairs
            // [good, bad, good] give items 0 and 1.
            for (int i = 0; i < arr.Length / 2; ++i)
            {
                var name = arr[2 * i] as PdfCosString;
                if (name != null)
                {
                    var fs = arr[2 * i + 1] as PdfCosDictionary;
                    if (fs != null)
                    {
                        var fsItem = new PdfRichMediaAsset(name.Value, fs);
                        // The base insert adds to the list alone, because the pair is already in
                        // the array.
                        base.InsertItem(m++, fsItem);
                    }
                }
            }
        }

        protected override void InsertItem(int index, PdfRichMediaAsset newItem)
        {
            var arr = _dictionary[PdfNames.Names] as PdfCosArray;

            // An asset whose file dictionary is already in the array is ignored without error.
            // Otherwise, for index 1 the name goes to array position 2 and the dictionary to
            // position 3.
            if (arr.IndexOf(newItem.FileSpecification.Dictionary) == -1)
            {
                arr.Insert(2 * index, new PdfCosString(newItem.AssetName));
                arr.Insert(2 * index + 1, newItem.FileSpecification.Dictionary);
                base.InsertItem(index, newItem);
            }
        }

        protected override void SetItem(int index, PdfRichMediaAsset newItem)
        {
            var arr = _dictionary[PdfNames.Names] as PdfCosArray;

            if (arr.IndexOf(newItem.FileSpecification.Dictionary) == -1)
            {
                // The name is overwritten in the slot just before the current item's dictionary,
                // keeping the name-then-dictionary order. A replacement whose dictionary is
                // already present changes nothing.
                int pos = arr.IndexOf(this[index].FileSpecification.Dictionary);
                arr[pos - 1] = new PdfCosString(newItem.AssetName);
                arr[pos] = newItem.FileSpecification.Dictionary; 

                base.SetItem(index, newItem);
            }
        }

        protected override void RemoveItem(int index)
        {
            // The item's file dictionary is located in the array and removed before its name so
            // the first removal does not shift the second.
            var item = this[index];
            // The item was read before this call because afterwards this[index] would be the
            // following item.
            base.RemoveItem(index);

            var arr = _dictionary[PdfNames.Names] as PdfCosArray;
            int pos = arr.IndexOf(item.FileSpecification.Dictionary);
            arr.RemoveAt(pos);
            arr.RemoveAt(pos - 1);
        }

        protected override void ClearItems()
        {
            var arr = _dictionary[PdfNames.Names] as PdfCosArray;
            // Clearing both the array and the list leaves them empty together, so later inserts
            // start again at position 0.
            arr.Clear();
            base.ClearItems();
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return _dictionary; }
        }

    }
}
