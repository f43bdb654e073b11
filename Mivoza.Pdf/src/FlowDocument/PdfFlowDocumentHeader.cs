namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents header of a PdfFlowDocument.
    /// </summary>
    public class PdfFlowDocumentHeader
    {
        /// <summary>
        /// Content for header.
        /// </summary>
        private PdfFlowContentCollection _content;

        /// <summary>
        /// Stores the distance from the header to the top edge of the page when the header is created.
        /// </summary>
        private double _headerTopMargin;

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentHeader class.
		/// </summary>
		public PdfFlowDocumentHeader()
		{
			_content = new PdfFlowContentCollection();
		}
		/// <summary>
		/// Gets header content.
		/// </summary>
		public PdfFlowContentCollection Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>
		/// Gets or sets TopMargin that is the distance from the page header to the top edge of the page.
		/// </summary>
		public double TopMargin
		{
			get
			{
				// Y position where header content starts, measured from the top edge of the page.
				return _headerTopMargin;
			}
			set
			{
				_headerTopMargin = value;
			}
		}
    }
}
