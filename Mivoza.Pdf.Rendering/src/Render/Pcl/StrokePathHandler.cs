/*
 * Callback signature that receives a graphic path and a rendering graphics state.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void StrokePathHandler(GraphicPath path, PdfRenderingGraphicsState gs);
}
