/*
 * Callback that receives a GraphicImage together with the rendering graphics state.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void ImageHandler(GraphicImage img, PdfRenderingGraphicsState gs);
}
