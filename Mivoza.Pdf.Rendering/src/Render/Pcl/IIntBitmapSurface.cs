/*
 * Exposes a surface's pixels as an int array through a read-only Bitmap property.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal interface IIntBitmapSurface
	{
		int[] Bitmap { get; }
	}
}
