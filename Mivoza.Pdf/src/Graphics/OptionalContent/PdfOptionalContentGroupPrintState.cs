namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Specifies the state of content to print.
	/// </summary>
	public enum PdfOptionalContentGroupPrintState
	{
		/// <summary>
		/// Print content when visible.
		/// </summary>
		PrintWhenVisible,

		/// <summary>
		/// Always print content.
		/// </summary>
		AlwaysPrint,

		/// <summary>
		/// Never print content.
		/// </summary>
		NeverPrint
	}
}
