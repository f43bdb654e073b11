using System;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents visual style of bookmark visual item.
	/// </summary>
	[Flags]
	public enum PdfOutlineItemVisualStyle
	{
		/// <summary>
		/// Regular style.
		/// </summary>
		Regular = 0,
		/// <summary>
		/// Italic style
		/// </summary>
		Italic = 1,
		/// <summary>
		/// Bold style.
		/// </summary>
		Bold = 2
	}
}
