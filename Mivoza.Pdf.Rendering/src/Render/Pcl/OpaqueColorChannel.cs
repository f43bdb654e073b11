/*
 * Enumerates the red, green, blue and gray channels, with no alpha, numbered 0 to 3.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal enum OpaqueColorChannel
	{
		Red,
		Green,
		Blue,
		Gray
	}
}
