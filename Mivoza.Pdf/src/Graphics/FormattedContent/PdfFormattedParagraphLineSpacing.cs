namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Specifies paragraph line spacing.
	/// </summary>
	public enum PdfFormattedParagraphLineSpacing
	{
		/// <summary>
		/// Use single line spacing. This mode uses the default line spacing provided by the font.
		/// </summary>
		Single,

		/// <summary>
		/// Specifies the exact line spacing distance in points.
		/// </summary>
		Exact,

		/// <summary>
		/// Specifies the multiplier for line spacing.
		/// </summary>
		Multiple
	}
}
