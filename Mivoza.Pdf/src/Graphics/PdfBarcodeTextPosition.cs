namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the position and format of the text display.
	/// </summary>
	public enum PdfBarcodeTextPosition
	{
		/// <summary>
		/// No text display.
		/// </summary>
		None,

		/// <summary>
		/// Text display above the symbol.
		/// </summary>
		Top,

		/// <summary>
		/// Text display above the symbol and each line adjusted to it's barcode width.
		/// </summary>
		TopEmbedded,

		/// <summary>
		/// Text display below the symbol.
		/// </summary>
		Bottom,

		/// <summary>
		/// Text display below the symbol and each line adjusted to it's barcode width.
		/// </summary>
		BottomEmbedded
	}
}
