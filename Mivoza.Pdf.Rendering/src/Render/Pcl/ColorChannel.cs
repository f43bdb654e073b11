/*
 * Enumerates the red, green, blue, gray and alpha channels, numbered 0 to 4.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal enum ColorChannel
	{
		Red,
		Green,
		Blue,
		Gray,
		Alpha
	}
}
