using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Contains Pdf3DNode objects.
	/// </summary>
	public class Pdf3DNodeCollection : Collection<Pdf3DNode>
	{
		#region Constructors
		internal Pdf3DNodeCollection(PdfCosDictionary viewDictionary)
		{
			this.viewDictionary = viewDictionary;

			// Builds the list from the existing NA array. Entries that are not dictionaries are
			// skipped.
			var na = viewDictionary.GetArrayValue(PdfNames.NA, null);
			if (na != null)
			{
				for (int i = 0; i < na.Length; i++)
				{
					var splitPage = na[i] as PdfCosDictionary;
					if (splitPage != null)
					{
						Pdf3DNode node = new Pdf3DNode(splitPage);
						Items.Add(node);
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
		/// Inserts node at the specified index.
		/// </summary>
		/// <param name="index">The item index.</param>
		/// <param name="newItem">New item.</param>
		protected override void InsertItem(int index, Pdf3DNode newItem)
		{
			// The NA array is created on first insert, so a collection that was never filled
			// writes no NA entry.
			var naArray = viewDictionary.GetArrayValue(PdfNames.NA, null);
			if (naArray == null)
			{
				naArray = new PdfCosArray();
				viewDictionary[PdfNames.NA] = naArray;
			}

			// A node whose dictionary is already in the array is ignored without error, so one
			// node cannot appear twice.
			if (naArray.IndexOf(newItem.CosDictionary) == -1)
			{
				base.InsertItem(index, newItem);
				naArray.Insert(index, newItem.CosDictionary);
			}
		}

		/// <summary>
		/// Sets the item at the specified index.
		/// </summary>
		/// <param name="index">The item index.</param>
		/// <param name="newItem">New item.</param>
		protected override void SetItem(int index, Pdf3DNode newItem)
		{
			var naArray = viewDictionary.GetArrayValue(PdfNames.NA, null);
			if (naArray == null)
			{
				naArray = new PdfCosArray();
				viewDictionary[PdfNames.NA] = naArray;
			}

			// Replacing writes the same index in the list and in the array, so the array must
			// already hold that index.
			base.SetItem(index, newItem);
			naArray[index] = newItem.CosDictionary;
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">Item index.</param>
		protected override void RemoveItem(int index)
		{
			// The node is captured before removal so that its dictionary can still be found in the
			// array afterwards.
			var removedItem = this[index];
			base.RemoveItem(index);
			var naArray = viewDictionary.GetArrayValue(PdfNames.NA, null);
			if (naArray != null)
			{
				naArray.Remove(removedItem.CosDictionary);
				// An array left empty is dropped rather than kept as an empty entry.
				if (naArray.Length == 0)
				{
					viewDictionary[PdfNames.NA] = null;
				}
			}
		}

		/// <summary>
		/// Clears all items from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			viewDictionary[PdfNames.NA] = null;
		}

		#endregion
	}
}
