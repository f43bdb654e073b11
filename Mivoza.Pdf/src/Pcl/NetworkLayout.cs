/*
 * Six members valued 0 to 5 by position, with activeValues as the default.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum NetworkLayout
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath,
		optionsDisposed
	}
}
