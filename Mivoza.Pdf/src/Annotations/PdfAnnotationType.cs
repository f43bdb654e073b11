namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The valid annotation types
	/// </summary>
	public enum PdfAnnotationType
	{
		/// <summary>
		/// Unknown annotation type.
		/// </summary>
		Unknown,

		/// <summary>
		/// Text annotation type.
		/// </summary>
		Text,

		/// <summary>
		/// Free Text annotation type.
		/// </summary>
		FreeText,

		/// <summary>
		/// Rubber stamp annotation type.
		/// </summary>
		RubberStamp,

		/// <summary>
		/// File attachment annotation type.
		/// </summary>
		FileAttachment,

		/// <summary>
		/// Square annotation type.
		/// </summary>
		Square,

		/// <summary>
		/// Circle annotation type.
		/// </summary>
		Circle,

		/// <summary>
		/// Line annotation type.
		/// </summary>
		Line,

		/// <summary>
		/// Link annotation type.
		/// </summary>
		Link,

		/// <summary>
		/// Ink annotation type.
		/// </summary>
		Ink,

		/// <summary>
		/// Text Markup annotation type.
		/// </summary>
		TextMarkup,

		/// <summary>
		/// Widget annotation type.
		/// </summary>
		Widget,

		/// <summary>
		/// 3D annotation type.
		/// </summary>
		_3D,

		/// <summary>
		/// Screen annotation type.
		/// </summary>
		Screen,

		/// <summary>
		/// Rich media annotation type.
		/// </summary>
		RichMedia,

		/// <summary>
		/// Polyline annotation type.
		/// </summary>
		Polyline,

		/// <summary>
		/// Polygon annotation type.
		/// </summary>
		Polygon,

		/// <summary>
		/// Sound annotation type
		/// </summary>
		Sound,

		/// <summary>
		/// Redaction annotation type.
		/// </summary>
		Redaction,
	}
}
