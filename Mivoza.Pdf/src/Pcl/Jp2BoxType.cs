/*
 * Holds only integer constants, which are compiled into any code that reads them, so changing one
 * means rebuilding that code.
 */
namespace Mivoza.Pdf.Pcl
{
	internal struct Jp2BoxType
	{
		internal const int activeValues = 0x62706363;
		internal const int lastUri = 0x72657363;
		internal const int activeGenerator = 0x63646566;
		internal const int nameCollection = 0x636F6C72;
		internal const int activePath = 0x636D6170;
		internal const int optionsDisposed = 0X6A703263;
		/// <summary>
		/// nextMessage, valuesCollection and parentGenerator all share the value 0, and
		/// currentOutput and activeLine both hold 1. A switch cannot use two of these names as
		/// separate case labels, and a value read back cannot tell them apart.
		/// </summary>
		internal const int nextMessage = 0X0000000;
		internal const int rootOutput = 0X0000011;
		internal const int parentUri = 0X0000010;
		internal const int currentOutput = 0X0000001;
		internal const int valuesCollection = 0X0000000;
		internal const int variableCache = 0x72657364;
		internal const int currentUrl = 0X66747970;
		internal const int outputPosition = 0X6A703220;
		internal const int filterPosition = 0X69686472;
		internal const int messageHeader = 0X0000007;
		internal const int parentGenerator = 0X0000000;
		internal const int activeLine = 0X0000001;
		internal const int pathAvailable = 0X0000100;
		internal const int reasonInitialized = 0x64703269;
		internal const int urlHeader = 0x6A703268;
		internal const int urlList = 0x6A502020;
		internal const int previousKeywords = 0x70636C72;
		internal const int rootSession = 0X72726571;
		internal const int filterInitialized = 0X72657320;
		internal const int sessionDisposed = 0X75726C20;
		internal const int previousMessage = 0X75756964;
		internal const int outputDisposed = 0X75696E66;
		internal const int namesID = 0x75637374;
		internal const int childReason = 0X786D6C20;
	}
}
