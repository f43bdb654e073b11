namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Defines path item type.
	/// </summary>
	public enum PdfPathItemType
	{
		/// <summary>
		/// Begin a new subpath by moving the current point to the specified coordinates.
		/// </summary>
		MoveTo,

		/// <summary>
		/// Append a straight line from the current point to the specified coordinates.
		/// </summary>
		LineTo,

		/// <summary>
		/// Append a rectangle to the current path as a complete subpath.
		/// </summary>
		Rectangle,

		/// <summary>
		/// Append a cubic Bezier curve to the current path.
		/// </summary>
		CCurveTo,

		/// <summary>
		/// Append a cubic Bezier curve to the current path.
		/// </summary>
		VCurveTo,

		/// <summary>
		/// Append a cubic Bezier curve to the current path.
		/// </summary>
		YCurveTo,

		/// <summary>
		/// Close the current subpath by appending a line segment that connect the current point to
		/// the starting point of the subpath.
		/// </summary>
		CloseSubpath
	}
}
