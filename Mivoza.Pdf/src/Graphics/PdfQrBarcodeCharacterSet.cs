namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the character set to be used to encode the character sequence being encoded or decoded.
	/// </summary>
	public enum PdfQrBarcodeCharacterSet
	{
		/// <summary>
		/// Cp437.
		/// </summary>
		Cp437,

		/// <summary>
		/// ShiftJIS
		/// </summary>
		ShiftJIS,

		/// <summary>
		/// ISO-8859-1
		/// </summary>
		ISO88591,

		/// <summary>
		/// UTF-8
		/// </summary>
		UTF8
	}
}
