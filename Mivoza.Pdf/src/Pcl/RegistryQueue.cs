/*
 * Flags enum with consecutive values, so lastUri | activeGenerator equals 3, which ToString
 * reports as nameCollection.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    [Flags]
    internal enum RegistryQueue : int
    {
        activeValues = 0,
        lastUri = 1,
        activeGenerator = 2,
        nameCollection = 3,
        activePath = 4,
        optionsDisposed = 5,
        nextMessage = 6,
    }
}
