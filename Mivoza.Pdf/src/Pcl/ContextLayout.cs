/*
 * Members take values 0 through 5 in declaration order, so reordering them changes every stored
 * value.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum ContextLayout
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath,
		optionsDisposed
	}
}
