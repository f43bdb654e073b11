namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Defines the data matrix encoding mode.
	/// </summary>
	public enum DataMatrixEncoding
	{
		/// <summary>
		/// Encoding is selected and set automatically.
		/// </summary>
		Auto,

		/// <summary>
		/// ASCII encoding with support for the ASCII character set.
		/// </summary>
		ASCII,

		/// <summary>
		/// Base 256 encoding with support for the full binary encoding set.
		/// </summary>
		Base256,

		/// <summary>
		/// Numeric encoding with support for numeric digits only (digits 0-9).
		/// </summary>
		Numeric
	}
}
