/*
 * Callback taking a source stream, a save context and an object number.
 */
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
	internal delegate void StreamDataWriter(Stream sourceStream, SaveContext saveContext, long objectNumber);
}
