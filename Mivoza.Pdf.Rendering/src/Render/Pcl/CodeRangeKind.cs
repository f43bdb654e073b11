namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Kind of a CodeRange code range, stored in the two low bits of the packed range tables:
	/// activeValues is a single code, lastUri a range mapped to consecutive values, activeGenerator
	/// a range mapped through a value list, nameCollection a range that is never merged.
	/// </summary>
	internal enum CodeRangeKind
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection
	}
}
