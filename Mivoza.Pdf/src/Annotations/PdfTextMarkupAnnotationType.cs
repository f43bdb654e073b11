namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines the text markup annotation type.
	/// </summary>
	public enum PdfTextMarkupAnnotationType
	{
		/// <summary>
		/// Highlight text annotation type.
		/// </summary>
		Highlight,

		/// <summary>
		/// Underline text annotation type.
		/// </summary>
		Underline,

		/// <summary>
		/// Squiggly-underline text annotation type.
		/// </summary>
		Squiggly,

		/// <summary>
		/// Strikeout text annotation type.
		/// </summary>
		StrikeOut
	}
}
