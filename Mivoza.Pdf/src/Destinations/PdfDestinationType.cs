namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Defines the destination type.
	/// </summary>
	public enum PdfDestinationType
	{
		/// <summary>
		/// Destination to a page object.
		/// </summary>
		PageDestination,

		/// <summary>
		/// Destination to a page number.
		/// </summary>
		PageNumberDestination,

		/// <summary>
		/// Named destination.
		/// </summary>
		NamedDestination
	}
}
