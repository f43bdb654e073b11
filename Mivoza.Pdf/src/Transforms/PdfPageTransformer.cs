using System;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Represent PDF page transformer that can transform PDF page content.
	/// </summary>
	public class PdfPageTransformer
	{
		private PdfPage page;

		/// <summary>
		/// Initializes new instance of PdfPageTransformer class.
		/// </summary>
		/// <param name="page"></param>
		public PdfPageTransformer(PdfPage page)
		{
			if (page == null) throw new ArgumentNullException("page");

			this.page = page;
		}

		/// <summary>
		/// Apply transaform to the PDF page.
		/// </summary>
		/// <param name="pageTransform"></param>
		public void ApplyTransform(PdfPageTransform pageTransform)
		{
			// The transform reads its page through Context, so it must be set before TransformPage
			// runs.
			pageTransform.Context = this.page;
			pageTransform.TransformPage();
		}
	}
}
