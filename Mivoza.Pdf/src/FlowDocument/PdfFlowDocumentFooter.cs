namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a footer of a PdfFlowDocument.
    /// </summary>
    public class PdfFlowDocumentFooter
    {
        /// <summary>
        /// Content for footer.
        /// </summary>
        private PdfFlowContentCollection _content;

        /// <summary>
        /// Stores the distance from the footer to the bottom edge of the page when the footer is created.
        /// </summary>
        private double _footerBottomMargin;

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentFooter class.
		/// </summary>
		public PdfFlowDocumentFooter()
		{
			_content = new PdfFlowContentCollection();
		}

		/// <summary>
		/// Gets footer content.
		/// </summary>
		public PdfFlowContentCollection Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>
		/// Gets or sets BottomMargin that is the distance from the page footer to the bottom edge of the page.
		/// </summary>
		public double BottomMargin
		{
			get
			{
				// Measured from the bottom edge of the page up to the bottom of the footer
				// content.
				return _footerBottomMargin;
			}
			set
			{
				_footerBottomMargin = value;
			}
		}
    }
}
