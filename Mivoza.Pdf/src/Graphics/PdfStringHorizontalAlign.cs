namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies horizontal alignment of text.
	/// </summary>
	public enum PdfStringHorizontalAlign
	{
		/// <summary>
		/// Near stops at the left side.
		/// </summary>
		Left,

		/// <summary>
		/// Center stops at horizontal center.
		/// </summary>
		Center,

		/// <summary>
		/// Far stops at the right side.
		/// </summary>
		Right,

		/// <summary>
		/// Spread lines evenly, align left and right.
		/// </summary>
		Justified
	}
}
