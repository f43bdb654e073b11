/*
 * Flag set in which rootOutput, 0x3F, equals all six single bits combined: 1+2+4+8+16+32.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
	[Flags]
	internal enum FormInvoker
	{
		activeValues = 0x00000,
		lastUri = 0x00001,
		activeGenerator = 0x00002,
		nameCollection = 0x00004,
		activePath = 0x00008,
		optionsDisposed = 0x00010,
		nextMessage = 0x00020,
		rootOutput = 0x0003F
	}
}
