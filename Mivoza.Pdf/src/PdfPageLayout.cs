namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents how document would be presented.
	/// </summary>
	public enum PdfPageLayout
	{
		/// <summary>
		/// Pages displayed one at a time.
		/// </summary>
		SinglePage,
		/// <summary>
		/// Pages displayed one column at a time.
		/// </summary>
		OneColumn,
		/// <summary>
		/// Pages displayed in double sided view.
		/// </summary>
		TwoColumnLeft,
		/// <summary>
		/// Pages displayed in double sided view.
		/// </summary>
		TwoColumnRight,
		/// <summary>
		/// Pages are displayed two at a time. Odd numbered pages to the left.
		/// </summary>
		TwoPageLeft,
		/// <summary>
		/// Pages are displayed two at a time. Even numbered pages to the left.
		/// </summary>
		TwoPageRight
	}
}
