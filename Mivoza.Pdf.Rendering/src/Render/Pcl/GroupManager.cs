using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Lookup of the predefined CMap names, filled on first use by AssistantInvoker.
	/// </summary>
	internal static class GroupManager
	{
		internal static Dictionary<string, int> activeValues;
	}
}
