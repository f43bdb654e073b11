namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Specifes the format in which to submit an interactive form to a URL using HTTP submit method.
	/// </summary>
	public enum PdfSubmitDataFormat
	{
		/// <summary>
		/// HTTP submit method (with the PDF 1.0 submission header)
		/// </summary>
		HTML,
		/// <summary>
		/// Forms Data Format (FDF)
		/// </summary>
		FDF,
		/// <summary>
		/// Extensible Forms Description Language as markup (XML) (XFDF)
		/// </summary>
		XFDF,
		/// <summary>
		/// PDF 
		/// </summary>
		Pdf
	}
}
