namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Specifies the default visibility of the optional content group.
	/// </summary>
	public enum PdfOptionalContentGroupDefaultState
	{
		/// <summary>
		/// Optional content group is visible when the document is opened.
		/// </summary>
		On,

		/// <summary>
		/// Optional content group is invisible when the document is opened.
		/// </summary>
		Off,

		/// <summary>
		/// Do not set default state.
		/// </summary>
		None
	}
}
