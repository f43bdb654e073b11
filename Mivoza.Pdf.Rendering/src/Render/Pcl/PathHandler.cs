/*
 * Callback that receives a path, the graphics state, a fill mode, and whether the path comes from
 * text.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void PathHandler(GraphicPath path, PdfRenderingGraphicsState gs, PdfFillMode fillMode, bool isTextPath);
}
