namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the amount and level (severity) of error correction in the PDF417 barcodes.
	/// </summary>
	public enum Pdf417ErrorCorrectionLevel
	{
		/// <summary>
		/// Level 0. Module based error correction that uses two modules per error correction codeword.
		/// </summary>
		Level0,

		/// <summary>
		/// Level 1. Module based error correction that uses four modules per error correction codeword.
		/// </summary>
		Level1,

		/// <summary>
		/// Level 2. Module based error correction that uses eight modules per error correction codeword.
		/// </summary>
		Level2,

		/// <summary>
		/// Level 3. Module based error correction that uses 16 modules per error correction codeword.
		/// </summary>
		Level3,

		/// <summary>
		/// Level 4. Module based error correction that uses 32 modules per error correction codeword.
		/// </summary>
		Level4,

		/// <summary>
		/// Level 5. Module based error correction that uses 64 modules per error correction codeword.
		/// </summary>
		Level5,

		/// <summary>
		/// Level 6. Module based error correction that uses 128 modules per error correction codeword.
		/// </summary>
		Level6,

		/// <summary>
		/// Level 7. Module based error correction that uses 256 modules per error correction codeword.
		/// </summary>
		Level7,

		/// <summary>
		/// Level 8. Module based error correction that uses 512 modules per error correction codeword.
		/// </summary>
		Level8
	}
}
