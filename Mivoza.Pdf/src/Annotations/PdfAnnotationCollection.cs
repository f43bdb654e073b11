using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a PDF annotation collection.
	/// </summary>
	/// <remarks>
	/// For more information see PDF reference 1.7 Section 8 Annotations.
	/// </remarks>
	public class PdfAnnotationCollection : Collection<PdfAnnotation>
	{
		// Owning page.
		private PdfPage page;

		/// <summary>
		/// Creates new instance of PdfAnnotationCollection.
		/// </summary>
		/// <param name="page">Owning page.</param>
		internal PdfAnnotationCollection(PdfPage page)
		{
			// The page is kept so every insert, set or remove can mirror itself into the page's
			// /Annots array.
			this.page = page;
		}

		/// <summary>
		/// Implement <see cref="Collection{PdfAnnotation}"/>.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="newItem">The object to insert. The value can be null for reference types.</param>
		protected override void InsertItem(int index, PdfAnnotation newItem)
		{
            // An annotation already in the list is ignored, so inserting it twice neither
            // duplicates nor moves it.
            if (this.IndexOf(newItem) == -1)
			{
				// The /Annots array is created on first use, so a page with no annotations carries
				// no empty entry.
				PdfCosArray annots = page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
				if (annots == null)
				{
					annots = new PdfCosArray();
					page.ContentStreamContainer[PdfNames.Annots] = annots;
				}

				base.InsertItem(index, newItem);
                // Set page for the annotation.
                newItem.Page = page;

				// The dictionary is added to /Annots only if absent, so indexes stay aligned only
				// while both lists hold the same items in the same order.
				if (annots.IndexOf(newItem.AnnotationDictionary) == -1)
				{
					annots.Insert(index, newItem.AnnotationDictionary);
                    newItem.AnnotationDictionary[PdfNames.P] = this.page.ContentStreamContainer;
				}
			}
		}

		/// <summary>
		/// Implement <see cref="Collection{PdfAnnotation}"/>.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be set.</param>
		/// <param name="newItem">The object to set. The value can be null for reference types.</param>
		protected override void SetItem(int index, PdfAnnotation newItem)
		{
			// The replaced annotation is detached from the page before the new one takes its slot.
			PdfAnnotation sourceAnnotation = this.Items[index];
            sourceAnnotation.Page = null;
			base.SetItem(index, newItem);
            // Set page for the annotation.
            newItem.Page = page;

			PdfCosArray array = page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			if (array == null)
			{
				array = new PdfCosArray();
				page.ContentStreamContainer[PdfNames.Annots] = array;
			}

			// This overwrites the same index in /Annots, assuming it already has an entry there; a
			// freshly created empty array has none.
			array[index] = newItem.AnnotationDictionary;
            newItem.AnnotationDictionary[PdfNames.P] = this.page.ContentStreamContainer;
		}

		/// <summary>
		/// Implement <see cref="Collection{PdfAnnotation}"/>.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			PdfAnnotation annotation = this.Items[index];
            annotation.Page = null;
			base.RemoveItem(index);

			// There is no null check here, so removal relies on /Annots having been set up by an
			// earlier insert.
			PdfCosArray array = page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			array.RemoveAt(index);
		}

		/// <summary>
		/// Implement <see cref="Collection{PdfAnnotation}"/>.
		/// </summary>
		protected override void ClearItems()
		{
			// Each annotation's /P back-reference is cleared before the page's /Annots entry is
			// dropped, so no dictionary still points at the page.
			for (int i = this.Count - 1; i >= 0; i--)
			{
				this[i].AnnotationDictionary[PdfNames.P] = null;
			}

            page.ContentStreamContainer[PdfNames.Annots] = null;
			base.ClearItems();
		}

		/// <summary>
		/// Moves an annotation in annotation collection on a specified number of position.
		/// </summary>
		/// <param name="annotation">Annotation to move.</param>
		/// <param name="step">Move step, increases annotation index by step.</param>
		/// <returns>If false then move was failed. Step was equal to zero, index a a specified annotation was out of range, 
		/// statement index + step was less then zero or statement index + step was greater or equal then count.</returns>
		public bool MoveAnnotation(PdfAnnotation annotation, int step)
		{
			int index = this.IndexOf(annotation);
			// Fails when the annotation is absent, step is zero, or the target index leaves the
			// range; with 5 items, index 3 and step 2 gives 5, which is rejected.
			if (index == -1 || step == 0 || index + step < 0 && step < 0 || index + step >= Count && step > 0)
			{
				return false;
			}

			// The base methods are called directly so the overridden InsertItem and RemoveItem do
			// not touch /Annots a second time.
			base.RemoveItem(index);
			base.InsertItem(index + step, annotation);
			PdfCosArray annots = page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			// The /Annots entry is moved by the same step so both lists keep the same order.
			PdfCosObject dictionary = annots[index];
			annots.RemoveAt(index);
			annots.Insert(index + step, dictionary);

			return true;
		}
	}
}
