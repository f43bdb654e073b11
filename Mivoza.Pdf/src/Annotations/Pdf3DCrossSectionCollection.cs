using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Contains Pdf3DCrossSection objects.
	/// </summary>
	public class Pdf3DCrossSectionCollection : Collection<Pdf3DCrossSection>
	{
		#region Constructors
		/// <summary>
		/// Builds the list from the existing SA array. Entries that are not dictionaries are
		/// skipped.
		/// </summary>
		internal Pdf3DCrossSectionCollection(PdfCosDictionary viewDictionary)
		{
			this.viewDictionary = viewDictionary;

			var sa = viewDictionary.GetArrayValue(PdfNames.SA, null);
			if (sa != null)
			{
				for (int i = 0; i < sa.Length; i++)
				{
					var splitPage = sa[i] as PdfCosDictionary;
					if (splitPage != null)
					{
						Pdf3DCrossSection crossSection = new Pdf3DCrossSection(splitPage);
						Items.Add(crossSection);
					}
				}
			}
		}
		#endregion

		#region Fields

		private PdfCosDictionary viewDictionary;

		#endregion

		#region Properties
		#endregion

		#region Methods

		/// <summary>
		/// Inserts cross section at the specified index.
		/// </summary>
		/// <param name="index">The item index.</param>
		/// <param name="newItem">New item.</param>
		protected override void InsertItem(int index, Pdf3DCrossSection newItem)
		{
			// The SA array is created on first insert, so a collection that was never filled
			// writes no SA entry.
			var saArray = viewDictionary.GetArrayValue(PdfNames.SA, null);
			if (saArray == null)
			{
				saArray = new PdfCosArray();
				viewDictionary[PdfNames.SA] = saArray;
			}

			// An item whose dictionary is already in the array is ignored without error, so one
			// cross section cannot appear twice.
			if (saArray.IndexOf(newItem.CosDictionary) == -1)
			{
				base.InsertItem(index, newItem);
				saArray.Insert(index, newItem.CosDictionary);
			}
		}

		/// <summary>
		/// Sets the item at the specified index.
		/// </summary>
		/// <param name="index">The item index.</param>
		/// <param name="newItem">New item.</param>
		protected override void SetItem(int index, Pdf3DCrossSection newItem)
		{
			var saArray = viewDictionary.GetArrayValue(PdfNames.SA, null);
			if (saArray == null)
			{
				saArray = new PdfCosArray();
				viewDictionary[PdfNames.SA] = saArray;
			}

			// Replacing writes the same index in the list and in the array, so the array must
			// already hold that index.
			base.SetItem(index, newItem);
			saArray[index] = newItem.CosDictionary;
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">Item index.</param>
		protected override void RemoveItem(int index)
		{
			// The item is captured before removal so that its dictionary can still be found in the
			// array afterwards.
			var removedItem = this[index];
			base.RemoveItem(index);
			var saArray = viewDictionary[PdfNames.SA] as PdfCosArray;
			if (saArray != null)
			{
				saArray.Remove(removedItem.CosDictionary);
				// An array left empty is dropped rather than kept as an empty entry.
				if (saArray.Length == 0)
				{
					viewDictionary[PdfNames.SA] = null;
				}
			}
		}

		/// <summary>
		/// Clears all items from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			viewDictionary[PdfNames.SA] = null;
		}

		#endregion
	}
}
