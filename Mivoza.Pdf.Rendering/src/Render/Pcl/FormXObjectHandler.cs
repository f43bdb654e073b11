/*
 * Callback that receives a form XObject stream together with the rendering graphics state.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void FormXObjectHandler(PdfCosStream formXObject, PdfRenderingGraphicsState gs);
}
