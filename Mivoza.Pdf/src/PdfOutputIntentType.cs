namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents type of outpurt intent.
	/// </summary>
	public enum PdfOutputIntentType
	{
		/// <summary>
		/// PDF/X
		/// </summary>
		PdfX,
		/// <summary>
		/// PDF/A
		/// </summary>
		PdfA1,
		/// <summary>
		/// Unknown file type.
		/// </summary>
		Unknown
	}
}
