/*
 * Public choice among the Raw, Png and Tiff page image formats, numbered 0 to 2.
 */
namespace Mivoza.Pdf.Rendering
{
	public enum PdfPageImageFormat
	{
		Raw,
		Png,
		Tiff
	}
}
