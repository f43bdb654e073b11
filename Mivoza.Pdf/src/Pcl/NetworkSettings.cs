/*
 * Holds int constants only, in a static class that cannot be instantiated. activeValues and
 * lastUri are both 15, and the three negative values run -2, -3, -5.
 */
namespace Mivoza.Pdf.Pcl
{
	internal static class NetworkSettings
	{
		internal const int activeValues = 15;
		internal const int lastUri = 15;
		internal const int activeGenerator = 0;
		internal const int nameCollection = 1;
		internal const int activePath = 2;
		internal const int optionsDisposed = -2;
		internal const int nextMessage = -3;
		internal const int rootOutput = -5;
		internal const int parentUri = 16384; //0x00004000
		internal const int currentOutput = 1024; //0x00000400
	}
}
