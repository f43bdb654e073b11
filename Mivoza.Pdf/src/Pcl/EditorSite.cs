/*
 * Three members, activeValues 0, lastUri 1 and activeGenerator 2, in declaration order.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum EditorSite
	{
		activeValues,
		lastUri,
		activeGenerator
	}
}
