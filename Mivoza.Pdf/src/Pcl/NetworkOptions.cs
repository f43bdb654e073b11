/*
 * Flag values where nextMessage, 0x1F, combines activeValues through optionsDisposed:
 * 0+1+2+4+8+16.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
	[Flags]
	internal enum NetworkOptions
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection = 0x00004,
		activePath = 0x00008,
		optionsDisposed = 0x00010,
		nextMessage = 0x0001F
	}
}
