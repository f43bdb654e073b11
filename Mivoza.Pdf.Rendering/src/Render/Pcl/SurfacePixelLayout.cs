namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Pixel layout group of a rendering surface: activeValues is one int per pixel, lastUri four
	/// bytes per pixel, activeGenerator byte layouts with fewer channels.
	/// </summary>
	internal enum SurfacePixelLayout
	{
		activeValues,
		lastUri,
		activeGenerator
	}
}
