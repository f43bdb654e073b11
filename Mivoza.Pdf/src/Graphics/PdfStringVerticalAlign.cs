namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies vertical alignment of text.
	/// </summary>
	public enum PdfStringVerticalAlign
	{
		/// <summary>
		/// Near stops at the top side.
		/// </summary>
		Top,

		/// <summary>
		/// Middle stops at vertical center.
		/// </summary>
		Middle,

		/// <summary>
		/// Far stops at the bottom side.
		/// </summary>
		Bottom
	}
}
