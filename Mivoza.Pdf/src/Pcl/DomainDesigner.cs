/*
 * Values run from activeValues 0 to activePath 4 by declaration order, and activeValues is the
 * default.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum DomainDesigner
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath
	}
}
