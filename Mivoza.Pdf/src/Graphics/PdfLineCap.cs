namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies how the ends of the dashes are rendered in a line. 
	/// </summary>
	public enum PdfLineCap
	{
		/// <summary>
		/// The stroke is squared off at the endpoint of the path. 
		/// </summary>
		Flat,

		/// <summary>
		/// A semicircular arc with a diameter equal to the current line width is
		/// drawn around the endpoint and filled in.
		/// </summary>
		Round,

		/// <summary>
		/// Square cap is drawn around the endpoint of the path, extending for a distance equal to half of the current line width.
		/// </summary>
		Square
	}
}
