/*
 * Keeps a list of views in step with the underlying array of view dictionaries; every insert,
 * replace, remove and clear is applied to both.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class Pdf3DViewCollection : Collection<Pdf3DView>
	{
		#region Private Fields

		private PdfCosArray cosArray;

		#endregion

		#region Constructors

		internal Pdf3DViewCollection(PdfCosArray cosArray)
		{
			this.cosArray = cosArray;

			// Only dictionary entries become views; other elements are left in the array without a
			// view.
			int  count = cosArray.Length, i;
			for (i = 0; i < count; i++)
			{
				PdfCosDictionary dictionary = cosArray[i] as PdfCosDictionary;
				if (dictionary != null)
				{
					Pdf3DView view = new Pdf3DView(dictionary);
					Items.Add(view);
				}
			}
		}

		#endregion

		#region Protected Methods

		protected override void InsertItem(int index, Pdf3DView newItem)
		{
			// A view whose dictionary is already in the array is ignored, so adding the same view
			// twice leaves one copy.
			if (cosArray.IndexOf(newItem.CosDictionary) == -1)
			{
				base.InsertItem(index, newItem);
				cosArray.Insert(index, newItem.CosDictionary);
			}
		}

		protected override void SetItem(int index, Pdf3DView newItem)
		{
			base.SetItem(index, newItem);
			cosArray[index] = newItem.CosDictionary;

		}

		protected override void RemoveItem(int index)
		{
			Pdf3DView removedItem = this[index];
			base.RemoveItem(index);
			// Removes the entry by dictionary identity rather than by index.
			cosArray.Remove(removedItem.CosDictionary);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			cosArray.Clear();
		}

		#endregion

	}
}
