namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies the glyph to be used in drawing a checkbox.
	/// </summary>
	public enum PdfCheckStyle
	{
		/// <summary>
		/// Unknown check style.
		/// </summary>
		Unknown,

		/// <summary>
		/// The zapf dingbats glyph '4' in the ZapfDingbats font.
		/// </summary>
		Check,

		/// <summary>
		/// The zapf dingbats glyph 'l' in the ZapfDingbats font.
		/// </summary>
		Circle,

		/// <summary>
		/// The zapf dingbats glyph '6' in the ZapfDingbats font.
		/// </summary>
		Cross,

		/// <summary>
		/// The zapf dingbats glyph 'u' in the ZapfDingbats font.
		/// </summary>
		Diamond,

		/// <summary>
		/// The zapf dingbats glyph 'n' in the ZapfDingbats font. 
		/// </summary>
		Square,

		/// <summary>
		/// The zapf dingbats glyph 'H' in the ZapfDingbats font.
		/// </summary>
		Star
	}
}
