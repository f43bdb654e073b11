namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Specifies the state of content to export.
	/// </summary>
	public enum PdfOptionalContentGroupExportState
	{
		/// <summary>
		/// Export content when visible.
		/// </summary>
		ExportWhenVisible,

		/// <summary>
		/// Always export content.
		/// </summary>
		AlwaysExport,

		/// <summary>
		/// Never export content.
		/// </summary>
		NeverExport
	}
}
