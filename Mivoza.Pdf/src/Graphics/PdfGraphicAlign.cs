namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies horizontal alignment.
	/// </summary>
	public enum PdfGraphicAlign
	{
		/// <summary>
		///  Near stops at the left side.
		/// </summary>
		Near,

		/// <summary>
		/// Center stops at horizontal center.
		/// </summary>
		Center,

		/// <summary>
		/// Far stops at the right side.
		/// </summary>
		Far
	}
}
