namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Contains document defaults for PdfFlowDocument.
    /// </summary>
	public class PdfFlowDocumentDefaults
	{
		private PdfFlowPageDefaults _pageDefaults;

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentDefaults class.
		/// </summary>
		public PdfFlowDocumentDefaults()
		{
			// Shared by all pages of a document that uses these defaults; each page receives its
			// own copy.
			_pageDefaults = new PdfFlowPageDefaults();
		}

		/// <summary>
		/// Gets default values for pages.
		/// </summary>
		public PdfFlowPageDefaults PageDefaults
		{
			get
			{
				return _pageDefaults;
			}
		}
	}
}
