namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Kind of font program held by a FontProgram: TrueType (TrueTypeFontProgram), Type1
	/// is Type 1 or CFF outlines (Type1FontProgram), Type3 marks fonts whose glyphs are drawn
	/// by content streams (Type3FontProgram).
	/// </summary>
	internal enum FontProgramKind
	{
		TrueType,
		Type1,
		activeGenerator,
		nameCollection,
		Type3
	}
}
