namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Defines the destination zoom mode.
	/// </summary>
	public enum PdfDestinationZoomMode
	{
		/// <summary>
		/// Position at left and top coordinates with the specified zoom.
		/// </summary>
		XYZ,

		/// <summary>
		/// Fit the entire page in the window.
		/// </summary>
		Fit,

		/// <summary>
		/// Fit the width of the page in the window.
		/// </summary>
		FitH,

		/// <summary>
		/// Fit the height of the page in the window.
		/// </summary>
		FitV,

		/// <summary>
		/// Fit the specified rectangle in the window.
		/// </summary>
		FitR,

		/// <summary>
		/// Fit the page bounding box in the window.
		/// </summary>
		FitB,

		/// <summary>
		/// Fit the width of the page bounding box in the window.
		/// </summary>
		FitBH,

		/// <summary>
		/// Fit the height of the page bounding box in the window.
		/// </summary>
		FitBV
	}
}
