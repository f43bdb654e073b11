/*
 * Callback that receives a PdfRenderingGraphicsState and returns nothing.
 */
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void GraphicsStateHandler(PdfRenderingGraphicsState gs);
}
