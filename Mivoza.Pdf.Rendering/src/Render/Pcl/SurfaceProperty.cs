/*
 * Enumerates 24 surface property names; the last ten repeat the first ten names with a 1 suffix.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal enum SurfaceProperty
	{
		Red,
		Green,
		Blue,
		Gray,
		Alpha,
		Width,
		Height,
		Stride,
		Length,
		Position,
		Bitmap,
		PlaneCount,
		PixelCount,
		Data,
		Red1,
		Green1,
		Blue1,
		Gray1,
		Alpha1,
		Width1,
		Height1,
		Stride1,
		Length1,
		Position1
	}
}
