/*
 * Two-member enum where activeValues is 0, which is also default(ConfigQueue), and lastUri is 1.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum ConfigQueue
	{
		activeValues,
		lastUri
	}
}
