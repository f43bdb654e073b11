/*
 * Four members, activeValues 0 to nameCollection 3; any other int cast to this type still compiles
 * but has no name.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum DeploymentProvider
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection
	}
}
