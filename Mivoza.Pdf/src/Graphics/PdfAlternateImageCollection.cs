using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a collection of PdfAlternateImage objects.
    /// </summary>
    public class PdfAlternateImageCollection : Collection<PdfAlternateImage>
    {
        private PdfCosArray mCosArray;

        /// <summary>
        /// Creates a new instance of PdfAlternateImageCollection.
        /// </summary>
        public PdfAlternateImageCollection()
        {
            mCosArray = new PdfCosArray();
        }

        internal PdfCosArray CosObject
        {
            get { return mCosArray; }
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        protected override void InsertItem(int index, PdfAlternateImage alternateImage)
        {
            // Adding the same alternate image a second time is silently ignored, so this
            // collection and the COS array always hold the same items in the same order.
            if (mCosArray.IndexOf(alternateImage.CosObject) == -1)
            {
                base.InsertItem(index, alternateImage);
                mCosArray.Insert(index, alternateImage.CosObject);
            }
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        protected override void SetItem(int index, PdfAlternateImage alternateImage)
        {
            base.SetItem(index, alternateImage);
            // The old COS object is overwritten at the same position, which keeps the two lists in
            // step.
            mCosArray[index] = alternateImage.CosObject;
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // The item is fetched before the base removal so that its COS object can still be
            // found and removed from the array.
            PdfAlternateImage alternateImage = this[index];
            base.RemoveItem(index);
            mCosArray.Remove(alternateImage.CosObject);
        }

        /// <summary>
        /// Removes all objects from collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            mCosArray.Clear();
        }
    }
}
