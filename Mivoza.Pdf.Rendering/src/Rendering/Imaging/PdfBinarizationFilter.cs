using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Base class for all binalarization filter classes used to convert image from PdfGrayscaleByteRenderingSurface to PdfBlackWhiteByteRenderingSurface.
	/// </summary>
	public abstract class PdfBinarizationFilter
	{
		/// <summary>
		/// Initializes a new instance of the PdfBinarizationFilter class. It is base class for all binalarization filter classes.
		/// </summary>
		protected PdfBinarizationFilter()
		{}

		/// <summary>
		/// Converts image from PdfGrayscaleByteRenderingSurface to PdfBlackWhiteByteRenderingSurface.
		/// </summary>
		/// <param name="grayscaleImage">Input image.</param>
		/// <param name="blackWhiteImage">Output image.</param>
		internal virtual void Apply(PdfGrayscaleByteRenderingSurface grayscaleImage, PdfBlackWhiteByteRenderingSurface blackWhiteImage)
		{}
	}
}
