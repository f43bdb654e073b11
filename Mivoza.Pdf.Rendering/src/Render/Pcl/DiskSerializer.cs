namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Kind of font program held by a FontProgram: activeValues is TrueType (ContextInvoker), lastUri
	/// is Type 1 or CFF outlines (Type1FontProgram), activePath marks fonts whose glyphs are drawn
	/// by content streams (Type3FontProgram).
	/// </summary>
	internal enum DiskSerializer
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath
	}
}
