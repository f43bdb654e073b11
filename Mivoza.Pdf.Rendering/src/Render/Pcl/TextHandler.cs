/*
 * Callback signature that receives only a rendering graphics state, with no path.
 */
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void TextHandler(PdfRenderingGraphicsState gs);
}
