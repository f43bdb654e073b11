/*
 * Groups named constants in a struct with no instance fields, so they are read through the type
 * name and take no room in any instance. The short members are mostly negative, from -177 up to
 * -39, while the int members hold small values such as 1, 2, 4, 8 and 0x10.
 */
namespace Mivoza.Pdf.Pcl
{
	internal struct ConnectionSite
	{
		/// <summary>
		/// Hex and decimal are mixed: -0x00AD is -173, lastUri -0xAE is -174 and nameCollection
		/// -0x9D is -157.
		/// </summary>
		internal const short activeValues = -0x00AD;
		internal const short lastUri = -0x00AE;
		internal const short activeGenerator = -156;
		internal const short nameCollection = -0x9D;
		internal const short activePath = -39;
		internal const short optionsDisposed = -110;
		internal const short nextMessage = 2;
		internal const int rootOutput = 2;
		internal const int parentUri = 0x00000001;
		internal const int currentOutput = 0x26;
		/// <summary>
		/// valuesCollection, variableCache and activeLine all hold 0xFFFF (65535), so a comparison
		/// cannot tell them apart.
		/// </summary>
		internal const int valuesCollection = 0X0000FFFF;
		internal const int variableCache = 0X0000FFFF;
		internal const short currentUrl = -169;
		internal const short outputPosition = -168;
		internal const short filterPosition = -161;
		internal const short messageHeader = -160;
		internal const short parentGenerator = -159;
		internal const int activeLine = 0X0000FFFF;
		internal const short pathAvailable = -163;
		internal const short reasonInitialized = -164;
		/// <summary>
		/// urlHeader is a short written as an eight-digit hex literal; its value is 1, the same as
		/// parentUri, rootSession, previousMessage and lineLength.
		/// </summary>
		internal const short urlHeader = 0x00000001;
		internal const short urlList = -162;
		internal const int previousKeywords = 0X00000000;
		internal const int rootSession = 0x00000001;
		internal const int filterInitialized = 0x00000002;
		internal const int sessionDisposed = 0X00000008;
		internal const int previousMessage = 0x00000001;
		internal const int outputDisposed = 0X00000004;
		internal const int namesID = 0x00000002;
		internal const int childReason = 0X00000010;
		internal const short urlCount = -175;
		internal const short sessionCollection = -177;
		internal const short managerToken = -109;
		internal const short childData = -111;
		internal const short firstContainer = 6;
		internal const short containerAvailable = -112;
		internal const int versionList = 0X0000001F;
		internal const int lockPosition = 0X00000003;
		internal const int messagePosition = 7;
		internal const int previousUrl = 0x00000005;
		internal const int lockCount = 0X00000000;
		internal const int lineLength = 0x00000001;
		internal const int variableCount = 0x00000002;
		internal const int childName = 0X00000000;
		internal const int colorInitialized = 7;
		internal const short uriCount = -171;
	}
}
