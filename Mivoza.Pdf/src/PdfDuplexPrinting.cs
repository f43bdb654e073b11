namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents printing behaviour of double sided document printing.
	/// </summary>
	public enum PdfDuplexPrinting
	{
		/// <summary>
		/// Document printed in single mode.
		/// </summary>
		None,
		/// <summary>
		/// Document printed in single mode. Simplex mode.
		/// </summary>
		Simplex,
		/// <summary>
		/// Flip short edge.
		/// </summary>
		DuplexFlipShortEdge,
		/// <summary>
		/// Flip long edge.
		/// </summary>
		DuplexFlipLongEdge
	}
}
