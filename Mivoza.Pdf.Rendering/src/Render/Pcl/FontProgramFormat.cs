namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Kind of font program held by a FontProgram: TrueType (TrueTypeFontProgram), Type1 for
	/// Type 1 or CFF outlines (Type1FontProgram), Type3 for fonts whose glyphs are drawn
	/// by content streams (Type3FontProgram).
	/// </summary>
	internal enum FontProgramFormat
	{
		TrueType,
		Type1,
		Cff,
		nameCollection,
		Type3
	}
}
