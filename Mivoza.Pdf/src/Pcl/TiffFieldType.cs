/*
 * Numbers TIFF field types, with Short as 3 and Long as 4.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum TiffFieldType
	{
		activeValues = 2,
		lastUri,
		activeGenerator,
		nameCollection,

		// TIFF field types.
		Short = lastUri,
		Long = activeGenerator,
	}
}
