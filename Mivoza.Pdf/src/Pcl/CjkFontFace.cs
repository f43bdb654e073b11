/*
 * Lists CJK font faces with their style variants, four per face in the order plain, bold, italic,
 * bold italic, so a variant's value is its face's first value plus 0 to 3; for example
 * HeiseiMinchoW3Italic is 4 + 2 = 6.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum CjkFontFace
	{
		/// <summary>
		/// Values run 0 to 30 in order.
		/// </summary>
		HeiseiKakuGothicW5,
		HeiseiKakuGothicW5Bold,
		HeiseiKakuGothicW5Italic,
		HeiseiKakuGothicW5BoldItalic,
		HeiseiMinchoW3,
		HeiseiMinchoW3Bold,
		HeiseiMinchoW3Italic,
		HeiseiMinchoW3BoldItalic,
		KozMinProVIRegular,
		KozMinProVIRegularBold,
		KozMinProVIRegularItalic,
		KozMinProVIRegularBoldItalic,
		HanyangSystemsGothicMedium,
		HanyangSystemsGothicMediumBold,
		HanyangSystemsGothicMediumItalic,
		HanyangSystemsGothicMediumBoldItalic,
		HanyangSystemsShinMyeongJoMedium,
		HanyangSystemsShinMyeongJoMediumBold,
		HanyangSystemsShinMyeongJoMediumItalic,
		HanyangSystemsShinMyeongJoMediumBoldItalic,
		MonotypeHeiMedium,
		MonotypeHeiMediumBold,
		MonotypeHeiMediumItalic,
		MonotypeHeiMediumBoldItalic,
		MonotypeSungLight,
		MonotypeSungLightBold,
		MonotypeSungLightItalic,
		MonotypeSungLightBoldItalic,
		/// <summary>
		/// Value 28; this face has only plain, bold and italic members, ending at 30, where each
		/// other face has four.
		/// </summary>
		SinoTypeSongLight,
		SinoTypeSongLightBold,
		SinoTypeSongLightItalic,
		/// <summary>
		/// sessionCollection is pinned to 21, which duplicates MonotypeHeiMediumBold's implicit value.
		/// </summary>
		sessionCollection = 21
	}
}
