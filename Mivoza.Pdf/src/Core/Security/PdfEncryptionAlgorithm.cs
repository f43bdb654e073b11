namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Defines PDF encryption algorithm.
	/// </summary>
	public enum PdfEncryptionAlgorithm
	{
		/// <summary>
		/// PDF is not encrypted.
		/// </summary>
		None,

		/// <summary>
		/// PDF is encrypted with RC4 algorithm.
		/// </summary>
		RC4,

		/// <summary>
		/// PDF is encrypted with AES algorithm.
		/// </summary>
		AES,

		/// <summary>
		/// PDF encryption algorithm is unknown.
		/// </summary>
		Unknown
	}
}
