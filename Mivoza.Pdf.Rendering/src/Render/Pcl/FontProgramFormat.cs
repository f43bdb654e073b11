namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Kind of font program held by a FormSite: activeValues is TrueType (TrueTypeFontProgram), lastUri
	/// is Type 1 or CFF outlines (ControlSerializer), activePath marks fonts whose glyphs are drawn
	/// by content streams (PaneAttribute).
	/// </summary>
	internal enum FontProgramFormat
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath
	}
}
