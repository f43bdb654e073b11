using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represent a group XObject that holds information about compositing usage in a group XObject.
	/// </summary>
	public class PdfGroupXObject
	{
		/// <summary>
		/// dictionary of the group
		/// </summary>
		protected PdfCosDictionary cosGroup;

		/// <summary>
		/// Initializes a new instance of the PdfGroup class.
		/// </summary>
		internal PdfGroupXObject()
		{
			// A new group starts with only /Type /Group; subclasses add /S.
			this.cosGroup = new PdfCosDictionaryContainer();
			cosGroup[PdfNames.Type] = PdfNames.Group;
		}

		/// <summary>
		/// Initializes a new instance of the PdfGroup class based on the specified dictionary object holding a group attributes.
		/// </summary>
		/// <param name="cosDictionary">The PdfCosDictionary object holding group attributes.</param>
		internal PdfGroupXObject(PdfCosDictionary cosDictionary)
		{
			// The dictionary passed in is used directly as the group's backing object, not copied,
			// so later changes made through this instance are written into it.
			this.cosGroup = cosDictionary;
		}

		/// <summary>
		/// Gets a value indicating the PdfCosDictionary associated with this instance.
		/// </summary>
		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return this.cosGroup;
			}
		}

		/// <summary>
		/// Creates a PdfGroupXObject object based on a specified PdfCosDictionary.
		/// </summary>
		/// <param name="cosDictionary">The PdfCosDictionary object used as the internal dictionary of the returned instance.</param>
		/// <returns>A PdfGroupXObject object created based on the specified PdfCosDictionary.</returns>
		internal static PdfGroupXObject CreateFromDictionary(PdfCosDictionary cosDictionary)
		{
			PdfGroupXObject retval = null;

			// Only an /S value of /Transparency produces the subclass. Any other value, or a
			// missing /S, gives a plain PdfGroupXObject.
			if (cosDictionary.GetKeyValueAsString(PdfNames.S, "") == "/Transparency")
			{
				retval = new PdfTransparencyGroup(cosDictionary);
			}
			else
			{
				retval = new PdfGroupXObject(cosDictionary);
			}

			return retval;
		}
	}
}
