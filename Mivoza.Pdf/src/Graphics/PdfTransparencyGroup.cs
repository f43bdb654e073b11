using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a transparency group XObject.
	/// </summary>
	public class PdfTransparencyGroup : PdfGroupXObject
	{
		PdfColorSpace m_colorSpace;

		/// <summary>
		/// Initializes a new instance of the PdfTransparencyGroup class.
		/// </summary>
		public PdfTransparencyGroup()
		{
			// The base constructor has already set /Type; this adds /S so that
			// CreateFromDictionary maps the group back to this class.
			this.cosGroup[PdfNames.S] = PdfNames.Transparency;
		}

		internal PdfTransparencyGroup(PdfCosDictionary cosDictionary)
			: base(cosDictionary)
		{
			// A group with no /CS entry leaves ColorSpace null.
			PdfCosObject csObject = cosDictionary[PdfNames.CS];
			if (csObject != null)
			{
				this.m_colorSpace = PdfColorSpace.CreateFromCosColorSpace(csObject);
			}
		}

		/// <summary>
		/// Gets or sets the color space to use.
		/// </summary>
		public PdfColorSpace ColorSpace
		{
			get
			{
				return this.m_colorSpace;
			}
			set
			{
				this.m_colorSpace = value;
				if(this.m_colorSpace != null)
				{
					this.cosGroup[PdfNames.CS] = this.m_colorSpace.CosObject;
				}
				else
				{
					// Clearing the colour space stores null under /CS.
					this.cosGroup[PdfNames.CS] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether individual objects within the group should be composited against the group's backdrop or against a fully transparent initial backdrop.
		/// </summary>
		public bool Isolated
		{
			get
			{
				// A missing /I or /K entry reads as false.
				return this.cosGroup.GetKeyValueAsBool(PdfNames.I, false);
			}
			set
			{
				this.cosGroup[PdfNames.I] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether individual objects within the group should be composited against the group's initial backdrop or against the results of compositing earlier objects within the group.
		/// </summary>
		public bool Knockout
		{
			get
			{
				return this.cosGroup.GetKeyValueAsBool(PdfNames.K, false);
			}
			set
			{
				this.cosGroup[PdfNames.K] = new PdfCosBoolean(value);
			}
		}
	}
}
