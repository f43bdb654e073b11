/*
 * Six members numbered by position, activeValues 0 to optionsDisposed 5, so inserting one shifts
 * all later values.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum ConditionCollection
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath,
		optionsDisposed
	}
}
