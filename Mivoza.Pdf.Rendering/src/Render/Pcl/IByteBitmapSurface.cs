/*
 * Exposes a surface's pixels as a byte array through a read-only Bitmap property.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal interface IByteBitmapSurface
	{
		byte[] Bitmap { get; }
	}
}
