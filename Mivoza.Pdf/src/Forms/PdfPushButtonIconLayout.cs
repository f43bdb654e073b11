namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies relationship between icon and text of the button annotation appearance.
	/// </summary>
	public enum PdfPushButtonIconLayout
	{
		/// <summary>
		/// There is no icon; only text is displayed inside the push button field.
		/// </summary>
		NoIcon,

		/// <summary>
		/// Only icon is displayed inside the push button field.
		/// </summary>
		IconOnly,

		/// <summary>
		/// Icon is drawn above the text inside the push button field.
		/// </summary>
		IconTop,

		/// <summary>
		/// Icon is drawn below the text inside the push button field.
		/// </summary>
		IconBottom,

		/// <summary>
		/// Icon is drawn on the left of the text inside the push button field.
		/// </summary>
		IconLeft,

		/// <summary>
		/// Icon is drawn on the right of the text inside the push button field.
		/// </summary>
		IconRight,

		/// <summary>
		/// The text is overlaid (drawn directly on top) of the icon inside the push button field.
		/// </summary>
		IconOverlay
	}
}
