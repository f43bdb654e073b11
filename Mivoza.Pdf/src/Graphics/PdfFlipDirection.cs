using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies how to flip image.
	/// </summary>
	[Flags]
	public enum PdfFlipDirection
	{
		/// <summary>
		/// No flip.
		/// </summary>
		NoFlip = 0,

		/// <summary>
		/// Vertical flip.
		/// </summary>
		VerticalFlip = 1,

		/// <summary>
		/// Horizontal flip.
		/// </summary>
		HorizontalFlip = 1 << 1
	}
}
