using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Holds static string-to-int lookup tables, each created empty when the type initializes and
	/// shared by every caller of the class.
	/// </summary>
	internal class StringSwitchTables
	{
		/// <summary>
		/// Keys use the default string comparer, so lookups are ordinal and case-sensitive. The
		/// indexer throws KeyNotFoundException on a missing key, while TryGetValue returns false,
		/// and a null key throws ArgumentNullException.
		/// </summary>
		internal static Dictionary<string, int> encodingNameIndex = new Dictionary<string, int>();
		internal static Dictionary<string, int> currentCategory = new Dictionary<string, int>();
		internal static Dictionary<string, int> colorDisposed = new Dictionary<string, int>();
		internal static Dictionary<string, int> pathInstanceAndactiveGenerator = new Dictionary<string, int>();
		internal static Dictionary<string, int> activeCategoryAndactiveGenerator = new Dictionary<string, int>();
		internal static Dictionary<string, int> dataCacheAndactiveGenerator = new Dictionary<string, int>();
		internal static Dictionary<string, int> userDataHandleAndactiveGenerator = new Dictionary<string, int>();
		internal static Dictionary<string, int> nodeCountAndactiveGenerator = new Dictionary<string, int>();
		internal static Dictionary<string, int> logHandleAndactiveGenerator = new Dictionary<string, int>();
		internal static Dictionary<string, int> timerSetAndactiveGenerator = new Dictionary<string, int>();
	}
}
