namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Represents name action.
	/// </summary>
	public enum PdfActionName
	{
		/// <summary>
		/// Go to next page.
		/// </summary>
		NextPage,
		/// <summary>
		/// Go to previous page.
		/// </summary>
		PrevPage,
		/// <summary>
		/// Go to first page.
		/// </summary>
		FirstPage,
		/// <summary>
		/// Go to last page.
		/// </summary>
		LastPage,
		/// <summary>
		/// Display print dialog.
		/// </summary>
		Print
	}
}
