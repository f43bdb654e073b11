using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the PDF DeviceN Attributes used in PDF document. 
	/// Contains additional information about the component colors 
	/// and the blending function assumed when the DeviceN color space is used as the blending color space.
	/// </summary>
	public class PdfDeviceNAttributes
	{
		private PdfCosDictionary dictionary;
		internal PdfDeviceNAttributes(PdfCosDictionary dictionary)
		{
			// Wraps the given dictionary as-is; changes go straight into it.
			this.dictionary = dictionary;
		}

		/// <summary>
		/// Initializes new instance of the PdfDeviceNAttributes class.
		/// </summary>
		public PdfDeviceNAttributes()
			: this((PdfCosDictionary)new PdfCosDictionaryContainer())
		{
		}

		internal PdfCosDictionary CosDictionary
		{
			get { return dictionary; }
			set { dictionary = value; }
		}
	}
}
