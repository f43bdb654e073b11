using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Lookup of the predefined CMap names, filled on first use by CMap.
	/// </summary>
	internal static class PredefinedCMapNames
	{
		internal static Dictionary<string, int> Indexes;
	}
}
