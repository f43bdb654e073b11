namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents print page scaling.
	/// </summary>
	public enum PdfPrintScaling
	{
		/// <summary>
		/// No scaling.
		/// </summary>
		None,
		/// <summary>
		/// Application's default scaling method.
		/// </summary>
		AppDefault
	}
}
