namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines drawing position over or under existing page content.
	/// </summary>
	public enum PdfPageGraphicsPosition
	{
		/// <summary>
		/// Under existing page content
		/// </summary>
		UnderExistingPageContent,

		/// <summary>
		/// Over existing page content.
		/// </summary>
		OverExistingPageContent
	}
}
