namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the PDF417 data compaction mode.
	/// </summary>
	public enum Pdf417DataCompactionMode
	{
		/// <summary>
		/// Text encoding with support for both uppercase and lowercase characters, punctuation, and numeric digits (digits 0-9).
		/// </summary>
		Text,

		/// <summary>
		/// Numeric encoding with support for numeric digits only (digits 0-9).
		/// </summary>
		Numeric,

		/// <summary>
		/// Byte encoding with support for the ISO/IEC 8859-1 character set.
		/// </summary>
		Byte
	}
}
