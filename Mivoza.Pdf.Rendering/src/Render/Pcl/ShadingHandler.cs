/*
 * Callback that receives a GraphicShading together with the rendering graphics state.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void ShadingHandler(GraphicShading sh, PdfRenderingGraphicsState gs);
}
