namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Indicates image storage format in PDF.
	/// </summary>
	public enum PdfVisualImageFormat
	{
		/// <summary>
		/// The image is stored as collection of sample values.
		/// </summary>
		Raw,

		/// <summary>
		/// Image format is JPEG
		/// </summary>
		Jpeg,

		/// <summary>
		/// Image format is JPEG2000
		/// </summary>
		Jpeg2000
	}
}
