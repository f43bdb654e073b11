using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Collection of interactive form calculated field dictionaries.
	/// </summary>
	public class PdfCalculatedFieldCollection : System.Collections.ObjectModel.Collection<PdfField>
	{
		private PdfForm form;

		/// <summary>
		/// Makes sure the form has a /CO array, so later edits always have a target to keep in step
		/// with.
		/// </summary>
		internal PdfCalculatedFieldCollection(PdfForm form)
		{
			this.form = form;

			if (form != null)
			{
				PdfCosArray calculatedFields = form.CosDictionary[PdfNames.CO] as PdfCosArray;
				if (calculatedFields == null)
				{
					calculatedFields = new PdfCosArray();
					form.CosDictionary[PdfNames.CO] = calculatedFields;
				}
			}
		}

		/// <summary>
		/// Inserts new field into the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="newItem">New PdfField value.</param>
		protected override void InsertItem(int index, Mivoza.Pdf.Forms.PdfField newItem)
		{
			// Duplicates are ignored without an error, so a field appears in the list at most
			// once.
			if (base.IndexOf(newItem) == -1)
			{
				PdfCosArray calculatedFields = this.form.CosDictionary[PdfNames.CO] as PdfCosArray;
				if (calculatedFields == null)
				{
					calculatedFields = new PdfCosArray();
					this.form.CosDictionary[PdfNames.CO] = calculatedFields;
				}

				base.InsertItem(index, newItem);

				// The matching dictionary goes in at the same index, keeping this list and the /CO
				// array in the same order.
				calculatedFields.Insert(index, newItem.CosDictionary);
			}
		}

		/// <summary>
		/// Sets item's new value.
		/// </summary>
		/// <param name="index">The zero-based index of the item to set.</param>
		/// <param name="newItem">New PdfField value.</param>
		protected override void SetItem(int index, Mivoza.Pdf.Forms.PdfField newItem)
		{
			base.SetItem(index, newItem);

			PdfCosArray calculatedFields = this.form.CosDictionary[PdfNames.CO] as PdfCosArray;
			if (calculatedFields == null)
			{
				calculatedFields = new PdfCosArray();
				this.form.CosDictionary[PdfNames.CO] = calculatedFields;
			}

			calculatedFields[index] = newItem.CosDictionary;
		}

		/// <summary>
		/// Removes specified item from the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			PdfCosArray calculatedFields = this.form.CosDictionary[PdfNames.CO] as PdfCosArray;

			// Removes the matching entry at the same index so both stay aligned.
			calculatedFields.RemoveAt(index);
		}

		/// <summary>
		/// Clears items.
		/// </summary>
		protected override void ClearItems()
		{
			// The /CO entry itself is removed, so later inserts must create a new array.
			this.form.CosDictionary[PdfNames.CO] = null;
			base.ClearItems();
		}
	}
}
