/*
 * Enumerates the red, green and blue channels, numbered 0 to 2.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal enum RgbChannel
	{
		Red,
		Green,
		Blue
	}
}
