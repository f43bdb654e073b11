namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Standard font faces (Adobe Base 14 Fonts).
	/// </summary>
	public enum PdfStandardFontFace
	{
		/// <summary>
		/// The standard Helvetica font face.
		/// </summary>
		Helvetica,

		/// <summary>
		/// The standard Helvetica bold font face.
		/// </summary>
		HelveticaBold,

		/// <summary>
		/// The standard Helvetica italic font face.
		/// </summary>
		HelveticaItalic,

		/// <summary>
		/// The standard Helvetica bold italic font face.
		/// </summary>
		HelveticaBoldItalic,

		/// <summary>
		/// The standard Times Roman font face.
		/// </summary>
		TimesRoman,

		/// <summary>
		/// The standard Times Roman bold font face.
		/// </summary>
		TimesRomanBold,

		/// <summary>
		/// The standard Times Roman italic font face.
		/// </summary>
		TimesRomanItalic,

		/// <summary>
		/// The standard Times Roman bold italic font face.
		/// </summary>
		TimesRomanBoldItalic,

		/// <summary>
		/// The standard Courier font face.
		/// </summary>
		Courier,

		/// <summary>
		/// The standard Courier bold font face.
		/// </summary>
		CourierBold,

		/// <summary>
		/// The standard Courier italic font face.
		/// </summary>
		CourierItalic,

		/// <summary>
		/// The standard Courier bold italic font face.
		/// </summary>
		CourierBoldItalic,

		/// <summary>
		/// The standard Symbol font face.
		/// </summary>
		Symbol,

		/// <summary>
		/// The standard ZapfDingbats font face.
		/// </summary>
		ZapfDingbats,

		/// <summary>
		/// The standard Heisei Kaku Gothic W5 font face.
		/// </summary>
		HeiseiKakuGothicW5 = 100,

		/// <summary>
		/// The standard Heisei Kaku Gothic W5 bold font face.
		/// </summary>
		HeiseiKakuGothicW5Bold = 101,

		/// <summary>
		/// The standard Heisei Kaku Gothic W5 italic font face.
		/// </summary>
		HeiseiKakuGothicW5Italic = 102,

		/// <summary>
		/// The standard Heisei Kaku Gothic W5 bold italic font face.
		/// </summary>
		HeiseiKakuGothicW5BoldItalic = 103,

		/// <summary>
		/// The standard Heisei Mincho W3 font face.
		/// </summary>
		HeiseiMinchoW3 = 104,

		/// <summary>
		/// The standard Heisei Mincho W3 bold font face.
		/// </summary>
		HeiseiMinchoW3Bold = 105,

		/// <summary>
		/// The standard Heisei Mincho W3 italic font face.
		/// </summary>
		HeiseiMinchoW3Italic = 106,

		/// <summary>
		/// The standard Heisei Mincho W3 bold italic font face.
		/// </summary>
		HeiseiMinchoW3BoldItalic = 107,

		/// <summary>
		/// The standard Kozuka Mincho Pro VI Regular font face.
		/// </summary>
		KozMinProVIRegular = 108,

		/// <summary>
		/// The standard Kozuka Mincho Pro VI Regular bold font face.
		/// </summary>
		KozMinProVIRegularBold = 109,

		/// <summary>
		/// The standard Kozuka Mincho Pro VI Regular italic font face.
		/// </summary>
		KozMinProVIRegularItalic = 110,

		/// <summary>
		/// The standard Kozuka Mincho Pro VI Regular bold italic font face.
		/// </summary>
		KozMinProVIRegularBoldItalic = 111,

		/// <summary>
		/// The standard HYGoThic Medium font face.
		/// </summary>
		HanyangSystemsGothicMedium = 112,

		/// <summary>
		/// The standard HYGoThic Medium bold font face.
		/// </summary>
		HanyangSystemsGothicMediumBold = 113,

		/// <summary>
		/// The standard HYGoThic Medium italic font face.
		/// </summary>
		HanyangSystemsGothicMediumItalic = 114,

		/// <summary>
		/// The standard HYGoThic Medium Bold Italic font face.
		/// </summary>
		HanyangSystemsGothicMediumBoldItalic = 115,

		/// <summary>
		/// The standard HYSMyeongJo Medium font face.
		/// </summary>
		HanyangSystemsShinMyeongJoMedium = 116,

		/// <summary>
		/// The standard HYSMyeongJo Medium bold font face.
		/// </summary>
		HanyangSystemsShinMyeongJoMediumBold = 117,

		/// <summary>
		/// The standard HYSMyeongJo Medium italic font face.
		/// </summary>
		HanyangSystemsShinMyeongJoMediumItalic = 118,

		/// <summary>
		/// The standard HYSMyeongJo Medium bold italic font face.
		/// </summary>
		HanyangSystemsShinMyeongJoMediumBoldItalic = 119,

		/// <summary>
		/// The standard Hei Medium font face.
		/// </summary>
		MonotypeHeiMedium = 120,

		/// <summary>
		/// The standard Hei Medium bold font face.
		/// </summary>
		MonotypeHeiMediumBold = 121,

		/// <summary>
		/// The standard Hei Medium italic font face.
		/// </summary>
		MonotypeHeiMediumItalic = 122,

		/// <summary>
		/// The standard Hei Medium bold italic font face.
		/// </summary>
		MonotypeHeiMediumBoldItalic = 123,

		/// <summary>
		/// The standard Sung Light font face.
		/// </summary>
		MonotypeSungLight = 124,

		/// <summary>
		/// The standard Sung Light bold font face.
		/// </summary>
		MonotypeSungLightBold = 125,

		/// <summary>
		/// The standard Sung Light italic font face.
		/// </summary>
		MonotypeSungLightItalic = 126,

		/// <summary>
		/// The standard Sung Light bold italic font face.
		/// </summary>
		MonotypeSungLightBoldItalic = 127,

		/// <summary>
		/// The standard Song Light font face.
		/// </summary>
		SinoTypeSongLight = 128,

		/// <summary>
		/// The standard Song Light bold font face.
		/// </summary>
		SinoTypeSongLightBold = 129,

		/// <summary>
		/// The standard Song Light italic font face.
		/// </summary>
		SinoTypeSongLightItalic = 130,

		/// <summary>
		/// The standard Song Light bold italic font face.
		/// </summary>
		SinoTypeSongLightBoldItalic = 131
	}
}
