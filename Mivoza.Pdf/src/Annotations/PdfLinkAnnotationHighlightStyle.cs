namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies link annotation highlights.
	/// </summary>
	public enum PdfLinkAnnotationHighlightStyle
	{
		/// <summary>
		/// No highlights.
		/// </summary>
		None,

		/// <summary>
		/// An appearance's content is replaced by application-specific alternate content.
		/// </summary>
		Invert,

		/// <summary>
		/// The appearance stream's rectangle edge is be offset by a distance specified in the PdfLinkAnnotationAppearanceCharacteristics.BorderWidth.
		/// </summary>
		Outline,

		/// <summary>
		/// An appearance's content is display exactly as if it were in the down or rollover state.
		/// </summary>
		Push
	}
}
