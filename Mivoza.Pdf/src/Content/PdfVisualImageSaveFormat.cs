namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Indicates the format to use when exporting an image.
	/// </summary>
	public enum PdfVisualImageSaveFormat
	{
		/// <summary>
		/// Image is stored in its native format (Jpeg, Jpeg2000 or Raw).
		/// </summary>
		Native,

		/// <summary>
		/// Image is stored as a raw format.
		/// </summary>
		Raw,

		/// <summary>
		/// Image is stored in Tiff format.
		/// </summary>
		Tiff,

		/// <summary>
		/// Image is stored in Png format.
		/// </summary>
		Png
	}
}
