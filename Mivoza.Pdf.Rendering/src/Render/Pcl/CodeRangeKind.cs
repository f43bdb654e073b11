namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Kind of a CodeRange, stored in the two low bits of the packed range tables:
	/// SingleCode is a single code, ConsecutiveRange a range mapped to consecutive values, ValueListRange
	/// a range mapped through a value list, UnmergedRange a range that is never merged.
	/// </summary>
	internal enum CodeRangeKind
	{
		SingleCode,
		ConsecutiveRange,
		ValueListRange,
		UnmergedRange
	}
}
