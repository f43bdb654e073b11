/*
 * Enum of three values, 0 to 2; the trailing comma after activeGenerator adds no member.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum IconEventArgs
	{
		activeValues,
		lastUri,
		activeGenerator,
	}
}
