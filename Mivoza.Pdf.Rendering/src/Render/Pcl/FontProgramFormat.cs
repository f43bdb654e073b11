namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Kind of font program held by a FormSite: TrueType (TrueTypeFontProgram), Type1 for
	/// Type 1 or CFF outlines (ControlSerializer), Type3 for fonts whose glyphs are drawn
	/// by content streams (PaneAttribute).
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
