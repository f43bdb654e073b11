namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Defines form data format.
	/// </summary>
	public enum PdfFormDataFormat
	{
		/// <summary>
		/// Forms Data Format
		/// </summary>
		FDF,

		/// <summary>
		/// XML Forms Data Format
		/// </summary>
		XFDF,

		/// <summary>
		/// XML
		/// </summary>
		XML
	}
}
