/*
 * Callback that receives a pattern dictionary, the graphics state, and whether it applies to
 * stroking.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void PatternHandler(PdfCosDictionary cosPattern, PdfRenderingGraphicsState gs, bool isStroke);
}
