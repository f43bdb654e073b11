/*
 * Numbers eight names from -1 to 6, so default(RegistryEditor) is lastUri rather than
 * activeValues.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal enum RegistryEditor : int
    {
        activeValues = -1,
        lastUri = 0,
        activeGenerator = 1,
        nameCollection = 2,
        activePath = 3,
        optionsDisposed = 4,
        nextMessage = 5,
        rootOutput = 6,
    }
}
