using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Provides collection of DeviceN color space colorant names.
	/// </summary>
	public class PdfDeviceNColorantNameCollection : Collection<string>
	{
		private PdfCosArray array;
		internal PdfDeviceNColorantNameCollection(PdfCosArray array)
		{
			this.array = array;
			// Non-name entries are skipped, so collection indexes match array indexes only if
			// every entry is a name.
			int c = 0;
			for (int i = 0; i < array.Length; ++i)
			{
				PdfCosName n = array.GetElement(i) as PdfCosName;
				if (n != null)
				{
					// Strips the leading '/' before decoding the stored name.
					string name = PdfSyntaxHelper.UnescapeName(n.Value.Substring(1));
					// Calls base directly so that loading does not write the names back into the
					// array.
					base.InsertItem(c, name);
					c += 1;
				}
			}
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">Index in the collection at which item should be inserted..</param>
		/// <param name="newItem">Item to insert into the collection.</param>
		protected override void InsertItem(int index, string newItem)
		{
			// Each change is mirrored into the array at the same index, so the two stay in step
			// only while all entries are names.
			base.InsertItem(index, newItem);
			array.Insert(index, new PdfCosName("/" + PdfSyntaxHelper.EscapeName(newItem)));
		}

		/// <summary>
		/// Replaced the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the collection element to replace.</param>
		/// <param name="newItem">A new color space name to replace the collection item.</param>
		protected override void SetItem(int index, string newItem)
		{
			base.SetItem(index, newItem);
			array[index] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(newItem));
		}

		/// <summary>
		/// Removes the element at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the collection element to remove.</param>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			array.RemoveAt(index);
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			array.Clear();
		}
	}
}
