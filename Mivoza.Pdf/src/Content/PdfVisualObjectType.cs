namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Describes the visual graphics object.
	/// </summary>
	public enum PdfVisualObjectType
	{
		/// <summary>
		/// Path object.
		/// </summary>
		Path,

		/// <summary>
		/// Text object.
		/// </summary>
		Text,

		/// <summary>
		/// Image object.
		/// </summary>
		Image,

		/// <summary>
		/// Form XObject.
		/// </summary>
		FormXObject,

		/// <summary>
		/// Shading.
		/// </summary>
		Shading
	}
}
