/*
 * Defines one callback signature taking destination and source surfaces with coordinates, weights,
 * alpha, colour bytes and orientation.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void SampleWriter(PdfRenderingSurface dst, int dstX, int dstY, PdfRenderingSurface src, int u, int v, int fa, int fb, int w, int alpha, byte[] color, int colorOffset, bool isHorizontal);
}
