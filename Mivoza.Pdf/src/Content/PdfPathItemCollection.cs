/*
 * Read-only wrapper over a list of path steps; later changes to the wrapped list show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public class PdfPathItemCollection : ReadOnlyCollection<PdfPathItem>
	{
		#region Constructors

		internal PdfPathItemCollection(IList<PdfPathItem> items) : base(items)
		{
		}

		#endregion
	}
}
