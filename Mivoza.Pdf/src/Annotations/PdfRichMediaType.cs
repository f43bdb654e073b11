namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Describes enclosed rich media type.
	/// </summary>
	public enum PdfRichMediaType
	{
		/// <summary>
		/// 3d rich media
		/// </summary>
		ThreeD = 0,

		/// <summary>
		/// Flash rich media
		/// </summary>
		Flash,

		/// <summary>
		/// Sound rich media
		/// </summary>
		Sound,

		/// <summary>
		/// Video rich media
		/// </summary>
		Video,

		/// <summary>
		/// Unknown (possibly custom) rich media type
		/// </summary>
		Unknown
	}
}
