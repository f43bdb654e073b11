namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies style of PdfHatchBrush.
	/// </summary>
	public enum PdfHatchBrushStyle
	{
		/// <summary>
		/// Backwards diagonal hatch.
		/// </summary>
		BackwardDiagonal,

		/// <summary>
		/// Forward diagonal hatch.
		/// </summary>
		ForwardDiagonal,

		/// <summary>
		/// Horizontal hatch.
		/// </summary>
		Horizontal,

		/// <summary>
		/// Vertical hatch.
		/// </summary>
		Vertical,

		/// <summary>
		/// Cross hatch.
		/// </summary>
		Cross,

		/// <summary>
		/// Diagonal cross hatch.
		/// </summary>
		DiagonalCross,

		/// <summary>
		/// Checker board hatch.
		/// </summary>
		CheckerBoard,

		/// <summary>
		/// Large diamond hatch.
		/// </summary>
		LargeDiamond,

		/// <summary>
		/// Small diamond hatch.
		/// </summary>
		SmallDiamond,

		/// <summary>
		/// Large disc hatch.
		/// </summary>
		LargeDisc,

		/// <summary>
		/// Small disc hatch.
		/// </summary>
		SmallDisc,

		/// <summary>
		/// Large circle hatch.
		/// </summary>
		LargeCircle,

		/// <summary>
		/// Small circle hatch.
		/// </summary>
		SmallCircle
	}
}
