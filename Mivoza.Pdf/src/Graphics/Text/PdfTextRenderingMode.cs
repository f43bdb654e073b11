namespace Mivoza.Pdf.Graphics.Text
{
	/// <summary>
	/// Text rendering mode.
	/// </summary>
	public enum PdfTextRenderingMode
	{
		/// <summary>
		/// Use graphics state text rendering mode.
		/// </summary>
		Default = -1,

		/// <summary>
		/// Fill text.
		/// </summary>
		FillText,

		/// <summary>
		/// Stroke text.
		/// </summary>
		StrokeText,

		/// <summary>
		/// Fill and stroke text.
		/// </summary>
		FillStrokeText,

		/// <summary>
		/// No fill or stroke text.
		/// </summary>
		NoFillNoStrokeText,

		/// <summary>
		/// Fill and clip text.
		/// </summary>
		FillAndClipText,

		/// <summary>
		/// Stroke and clip text.
		/// </summary>
		StrokeAndClipText,

		/// <summary>
		/// Fill, stroke and clip text.
		/// </summary>
		FillStrokeAndClipText,

		/// <summary>
		/// Clip text.
		/// </summary>
		ClipText,

		// Other names the callers use.
		FillThanStrokeText = FillStrokeText,
		FillThanClipText = FillAndClipText,
		StrokeThanClipText = StrokeAndClipText,
		FillThanStrokeThanClipText = FillStrokeAndClipText,
	}
}
