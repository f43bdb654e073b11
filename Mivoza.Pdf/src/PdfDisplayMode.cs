namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents how document would be opened in application.
	/// </summary>
	public enum PdfDisplayMode
	{
		/// <summary>
		/// No display.
		/// </summary>
		UseNone,
		/// <summary>
		/// Bookmarks view.
		/// </summary>
		UseOutlines,
		/// <summary>
		/// Thumbnails view.
		/// </summary>
		UseThumbs,
		/// <summary>
		/// Full screen view.
		/// </summary>
		FullScreen,
		/// <summary>
		/// May try to open layer view.
		/// </summary>
		UseOC,
		/// <summary>
		/// Attachments view.
		/// </summary>
		UseAttachments
	}
}
