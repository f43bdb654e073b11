/*
 * Five members valued 0 to 4 by declaration order, with activeValues as the default.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum NetworkManager
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath
	}
}
