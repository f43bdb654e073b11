using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a check box field widget that is the visible part of the check box field.
	/// </summary>
	public class PdfCheckBoxWidget : PdfCheckWidget
	{
		/// <summary>
		/// Initializes new instance of PdfCheckBoxWidget class.
		/// </summary>
		public PdfCheckBoxWidget() : base()
		{}

		/// <summary>
		/// Initializes new instance of PdfCheckBoxWidget class.
		/// </summary>
		/// <param name="dictionary"></param>
		internal PdfCheckBoxWidget(PdfCosDictionary dictionary) : base(dictionary)
		{}
	}
}
