/*
 * Read-only list of visual objects that wraps the given list without copying it, so later changes
 * to that list show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public class PdfVisualObjectCollection : ReadOnlyCollection<PdfVisualObject>
	{
		#region Constructors
		internal PdfVisualObjectCollection(IList<PdfVisualObject> objects)
			: base(objects)
		{

		}

		#endregion
	}
}
