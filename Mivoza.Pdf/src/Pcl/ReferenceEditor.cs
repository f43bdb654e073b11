/*
 * Names seven sparse int values, so an unset field holds 0, which matches none of them.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal enum ReferenceEditor : int
    {
        activeValues = 9,
        lastUri = 12,
        activeGenerator = 4096,
        nameCollection = 256,
        activePath = 257,
        optionsDisposed = 258,
        nextMessage = 4097,
    }
}
