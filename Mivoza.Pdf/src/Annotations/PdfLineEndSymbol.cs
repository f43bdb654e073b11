namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines slope of line left ending.
	/// </summary>
	public enum PdfLineEndSymbol
	{
		/// <summary>
		/// Line ends with circle.
		/// </summary>
		Circle,

		/// <summary>
		/// Line ends with open arrow.
		/// </summary>
		OpenArrow,

		/// <summary>
		/// Line ends with filled arrow
		/// </summary>
		ClosedArrow,

		/// <summary>
		/// No termination
		/// </summary>
		None
	}
}
