namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Specifies the visibility state of the optional group.
	/// </summary>
	public enum PdfOptionalContentGroupVisibilityState
	{
		/// <summary>
		/// Make content visible when the optional content group is turned on.
		/// </summary>
		VisibleWhenOn,

		/// <summary>
		/// Always make content visible. 
		/// </summary>
		AlwaysVisible,

		/// <summary>
		/// Never make content visible.
		/// </summary>
		NeverVisible
	}
}
