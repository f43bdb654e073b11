using System;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Represents PDF document security store item collection.
	/// </summary>
	public class PdfDocumentSecurityStoreItemCollection : Collection<PdfDocumentSecurityStoreItem>
	{
		#region Fields

		/// <summary>
		/// Mirrors the collection; every change is applied to this array at the same index so the
		/// two stay aligned.
		/// </summary>
		private PdfCosArray cosArray;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfDocumentSecurityStoreItemCollection class.
		/// </summary>
		public PdfDocumentSecurityStoreItemCollection()
			: base()
		{
			this.cosArray = new PdfCosArray();
		}

		internal PdfDocumentSecurityStoreItemCollection(PdfCosArray cosArray)
		{
			this.cosArray = cosArray;

			// Calls base.InsertItem so that loading items does not insert them a second time into
			// the array they came from.
			for (int i = 0; i < cosArray.Length; i++)
			{
				base.InsertItem(i, new PdfDocumentSecurityStoreItem(cosArray[i] as PdfCosStream));
			}
		}

		#endregion

		#region Properties

		internal PdfCosArray CosArray
		{
			get
			{
				return this.cosArray;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Insert new item in the PDF Digital signature Store.
		/// </summary>
		protected override void InsertItem(int index, PdfDocumentSecurityStoreItem newItem)
		{
			// An item already present is ignored silently, so the array never holds the same item
			// twice.
			if (this.IndexOf(newItem) == -1)
			{
				base.InsertItem(index, newItem);

				this.cosArray.Insert(index, newItem.CosStream);
			}
		}

		/// <summary>
		/// Sets item at specified index.
		/// </summary>
		protected override void SetItem(int index, PdfDocumentSecurityStoreItem newItem)
		{
			// Does not check for duplicates, unlike insert.
			base.SetItem(index, newItem);

			this.cosArray[index] = newItem.CosStream;
		}

		/// <summary>
		/// Removes item at specified index.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			this.cosArray.RemoveAt(index);
		}

		/// <summary>
		/// Clears the PDF Digital signature store item collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();

			this.cosArray.Clear();
		}

		#endregion
	}
}
