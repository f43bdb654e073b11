namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies graphics line join style type.
	/// </summary>
	public enum PdfLineJoin
	{
		/// <summary>
		/// Outer corners of the line are defined by extending the outer edges of the lines until they meet.
		/// </summary>
		Miter,

		/// <summary>
		/// A circular arc with a diameter equal to the line width is drawn around the point where the lines meet.
		/// </summary>
		Round,

		/// <summary>
		///  Triangular notch is filled in as the area outside the corners of the lines is a triangle with the butt
		/// caps of the two lines as its base.
		/// </summary>
		Bevel
	}
}
