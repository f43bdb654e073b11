/*
 * Public choice to throw on or ignore page content errors; throwing is the default 0 value.
 */
namespace Mivoza.Pdf.Rendering
{
	public enum PdfRenderingErrorHandling
	{
		ThrowOnPageContentErrors,
		IgnorePageContentErrors
	}
}
