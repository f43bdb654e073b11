/*
 * Extends the page event data with the page defaults passed in when the page is created, exposed
 * read-only.
 */
namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowPageCreatedEventArgs : PdfFlowPageEventArgs
	{
		private PdfFlowPageDefaults _PageDefaults;

		internal PdfFlowPageCreatedEventArgs(PdfPage page, PdfFlowPageDefaults pageDefaults)
			: base(page)
		{
			_PageDefaults = pageDefaults;
		}

		public PdfFlowPageDefaults PageDefaults
		{
			get { return _PageDefaults; }
		}
	}
}
