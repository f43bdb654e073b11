namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Defines form field widget annotation visibility.
	/// </summary>
	public enum PdfFieldWidgetVisibility
	{
		/// <summary>
		/// Visible and printable widget. 
		/// </summary>
		Visible = 4,

		/// <summary>
		/// Invisible and non-printable widget.
		/// </summary>
		Hidden = 2 | 4,

		/// <summary>
		/// Visible but non-printable widget. 
		/// </summary>
		VisibleNonPrintable = 0,

		/// <summary>
		/// Invisible but printable widget.
		/// </summary>
		HiddenPrintable = 32 | 4,

		// Other names the callers use.
		Nonprintable = VisibleNonPrintable,
	}
}
