/*
 * Delegate taking a destination int array and index, a source surface and index, and a Resampler.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal delegate void WeightedSampleWriter(int[] dst, int dstIndex, PdfRenderingSurface src, int srcIndex, Resampler weights);
}
