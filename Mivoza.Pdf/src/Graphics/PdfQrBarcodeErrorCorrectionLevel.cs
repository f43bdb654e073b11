namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the amount of error correction in the QR barcodes.
	/// </summary>
	public enum PdfQrBarcodeErrorCorrectionLevel
	{
		/// <summary>
		/// Recovers about 7% damage.
		/// </summary>
		L,

		/// <summary>
		/// Recovers about 15% damage.
		/// </summary>
		M,

		/// <summary>
		/// Recovers about 25% damage.
		/// </summary>
		Q,

		/// <summary>
		/// Recovers about 30% damage.
		/// </summary>
		H
	}
}
