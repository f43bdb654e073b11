namespace Mivoza.Pdf.Core.Encodings
{
	/// <summary>
	/// Defines the font encoding.
	/// </summary>
	public enum PdfFontEncoding
	{
		/// <summary>
		/// No encoding.
		/// </summary>
		None,

		/// <summary>
		/// Microsoft symbol encoding.
		/// </summary>
		MicrosoftSymbol,

		/// <summary>
		/// Unicode encoding.
		/// </summary>
		Unicode,

		/// <summary>
		/// Shift JIS encoding.
		/// </summary>
		ShiftJis,

		/// <summary>
		/// GB2312 encoding.
		/// </summary>
		GB2312,

		/// <summary>
		/// Big5 encoding.
		/// </summary>
		Big5,

		/// <summary>
		/// Wansung encoding.
		/// </summary>
		Wansung,

		/// <summary>
		/// Johab encoding.
		/// </summary>
		Johab,

		/// <summary>
		/// Adobe standard encoding.
		/// </summary>
		AdobeStandard,

		/// <summary>
		/// Adobe expert encoding.
		/// </summary>
		AdobeExpert,

		/// <summary>
		/// Adobe custom encoding.
		/// </summary>
		AdobeCustom,

		/// <summary>
		/// Adobe Latin 1 encoding.
		/// </summary>
		AdobeLatin1,

		/// <summary>
		/// Adobe Latin 2 encoding.
		/// </summary>
		AdobeLatin2,

		/// <summary>
		/// Mac Roman encoding.
		/// </summary>
		MacRoman,

		// Other names the callers use.
		lastUri = MicrosoftSymbol,
		MSSymbolic = MicrosoftSymbol,
		Symbol = MicrosoftSymbol,
		MicrosoftUnicode = Unicode,
		MacintoshRoman = MacRoman,
		ShiftJIS = ShiftJis,
		PRC = GB2312,
		Undefined = None,
	}
}
