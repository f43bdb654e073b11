namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents headers and footers.
	/// </summary>
	public class PdfFlowDocumentHeadersFooters
	{
		/// <summary>
		/// Common header.
		/// </summary>
		private PdfFlowDocumentHeader _mainHeader;

		/// <summary>
		/// Header for even pages.
		/// </summary>
		private PdfFlowDocumentHeader _evenPagesHeader;

		/// <summary>
		/// Header for first page.
		/// </summary>
		private PdfFlowDocumentHeader _firstPageHeader;


		/// <summary>
		/// Common footer.
		/// </summary>
		private PdfFlowDocumentFooter _mainFooter;

		/// <summary>
		/// Footer for even pages.
		/// </summary>
		private PdfFlowDocumentFooter _evenPagesFooter;

		/// <summary>
		/// Footer for first page.
		/// </summary>
		private PdfFlowDocumentFooter _firstPageFooter;

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentHeadersFooters class.
		/// </summary>
		public PdfFlowDocumentHeadersFooters()
		{

		}

		/// <summary>
		/// Gets or sets common header
		/// </summary>
		public PdfFlowDocumentHeader MainHeader
		{
			get
			{
				return _mainHeader;
			}
			set
			{
				// Setting the main header also replaces the even and first page headers; set those
				// after the main header to differ from it.
				_mainHeader = value;

				//set default behavior
				_evenPagesHeader = value;
				_firstPageHeader = value;
			}
		}

		/// <summary>
		/// Gets or sets header for even pages.
		/// </summary>
		public PdfFlowDocumentHeader EvenPagesHeader
		{
			get
			{
				return _evenPagesHeader;
			}
			set
			{
				_evenPagesHeader = value;
			}
		}

		/// <summary>
		/// Gets or sets header for first page.
		/// </summary>
		public PdfFlowDocumentHeader FirstPageHeader
		{
			get
			{
				return _firstPageHeader;
			}
			set
			{
				_firstPageHeader = value;
			}
		}

		/// <summary>
		/// Gets or sets common footer.
		/// </summary>
		public PdfFlowDocumentFooter MainFooter
		{
			get
			{
				return _mainFooter;
			}
			set
			{
				// Setting the main footer also replaces the even and first page footers; set those
				// after the main footer to differ from it.
				_mainFooter = value;

				//set default behavior
				_evenPagesFooter = value;
				_firstPageFooter = value;
			}
		}

		/// <summary>
		/// Gets or sets footer for even pages.
		/// </summary>
		public PdfFlowDocumentFooter EvenPagesFooter
		{
			get
			{
				return _evenPagesFooter;
			}
			set
			{
				_evenPagesFooter = value;
			}
		}

		/// <summary>
		/// Gets or sets footer for first page.
		/// </summary>
		public PdfFlowDocumentFooter FirstPageFooter
		{
			get
			{
				return _firstPageFooter;
			}
			set
			{
				_firstPageFooter = value;
			}
		}

		/// <summary>
		/// First page wins over even pages; other pages use the main header. A null result means no
		/// header on that page.
		/// </summary>
		internal PdfFlowDocumentHeader GetHeader(bool isFirstPage, bool isEvenPage)
		{
			PdfFlowDocumentHeader result = _mainHeader;

			if (isFirstPage)
			{
				result = _firstPageHeader;
			}
			else if (isEvenPage)
			{
				result = _evenPagesHeader;
			}

			return result;
		}

		/// <summary>
		/// Same choice as for headers: first page, then even pages, then the main footer; null
		/// means no footer.
		/// </summary>
		internal PdfFlowDocumentFooter GetFooter(bool isFirstPage, bool isEvenPage)
		{
			PdfFlowDocumentFooter result = _mainFooter;

			if (isFirstPage)
			{
				result = _firstPageFooter;
			}
			else if (isEvenPage)
			{
				result = _evenPagesFooter;
			}

			return result;
		}
	}
}
