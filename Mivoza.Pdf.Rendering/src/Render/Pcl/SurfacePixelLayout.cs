namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Pixel layout group of a rendering surface: IntPerPixel is one int per pixel, FourBytesPerPixel four
	/// bytes per pixel, FewChannelBytes byte layouts with fewer channels.
	/// </summary>
	internal enum SurfacePixelLayout
	{
		IntPerPixel,
		FourBytesPerPixel,
		FewChannelBytes
	}
}
