/*
 * Holds one shared static dictionary that maps string names to integer indices.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class NameIndexMap
	{
		internal static Dictionary<string, int> indices;
	}
}
