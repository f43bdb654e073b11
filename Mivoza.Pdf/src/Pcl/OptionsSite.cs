/*
 * Flag set in which every member is a single bit, including the low bits 1, 2 and 4 and higher
 * bits from 0x1000 to 0x04000000.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
	[Flags]
	internal enum OptionsSite
	{
		activeValues = 0x00000001,
		lastUri = 0x00000002,
		activeGenerator = 0x00000004,
		nameCollection = 16384, //0x00004000
		activePath = 32768,//0x00008000
		optionsDisposed = 65536, //0x00010000
		/// <summary>
		/// nextMessage and outputPosition hold the same bit, 0x02000000, so testing either flag
		/// also matches the other.
		/// </summary>
		nextMessage = 33554432, //0x02000000
		rootOutput = 4096, //0x00001000
		parentUri = 8192, //0x00002000
		currentOutput = 1048576, //0x00100000
		valuesCollection = 0x00400000,
		variableCache = 0x00800000,
		currentUrl = 0x01000000,
		outputPosition = 0x02000000,
		filterPosition = 131072, //0x00020000
		messageHeader = 262144, //0X00040000
		parentGenerator = 524288, //0X00080000
		activeLine = 2097152, //0x00200000
		pathAvailable = 0x04000000
	}
}
