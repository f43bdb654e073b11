namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents type of number being applied to label.
	/// </summary>
	public enum PdfPageLabelNumberStyle
	{
		/// <summary>
		/// Represented as uppercase roman numeral.
		/// </summary>
		UppercaseRoman,
		/// <summary>
		/// Represented as lowercase roman numeral. 
		/// </summary>
		LowercaseRoman,
		/// <summary>
		/// Represented as uppercase letter.
		/// </summary>
		UppercaseLetter,
		/// <summary>
		/// Represented as lowercase letter.
		/// </summary>
		LowercaseLetter,
		/// <summary>
		/// Represented as Arabic number.
		/// </summary>
		Arabic,
		/// <summary>
		/// No number.
		/// </summary>
		None
	}
}
