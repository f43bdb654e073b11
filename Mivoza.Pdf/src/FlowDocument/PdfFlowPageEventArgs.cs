/*
 * Carries the page a flow page event refers to, set once by the internal constructor and exposed
 * read-only.
 */
using System;

namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowPageEventArgs: EventArgs
	{
		private PdfPage _Page;

		internal PdfFlowPageEventArgs(PdfPage page)
		{
			_Page = page;
		}

		/// <summary>
		/// Gets page instance.
		/// </summary>
		public PdfPage Page
		{
			get { return _Page; }
		}
	}
}
