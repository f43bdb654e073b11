/*
 * Holds the library's version strings as compile-time constants.
 */
namespace Mivoza.Pdf.Pcl
{
	internal class VersionInfo
	{
		private const string Version = "8.4.0";
		internal const string FileVersion = "8.4.0.1";
        internal const string ProductVersion = "8.4.0";
	}
}
