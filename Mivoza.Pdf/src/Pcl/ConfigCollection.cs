/*
 * Flags enum whose only member sets bit 1; zero, its default, has no name.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
	[Flags]
	internal enum ConfigCollection
	{
		activeValues = 0x00001
	}
}
