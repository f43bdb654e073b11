/*
 * Defines five named int values, activeValues 0 through activePath 4, by declaration order.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum BookmarkHelper
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath
	}
}
