using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// No member has the value 0, so default(PluginTree) is not a named member.
    /// </summary>
    internal enum PluginTree : int
    {
        /// <summary>
        /// The values run from 1 to 8 with no gaps.
        /// </summary>
        activeValues = 1,
        lastUri = 2,
        activeGenerator = 3,
        nameCollection = 4,
        activePath = 5,
        optionsDisposed = 6,
        nextMessage = 7,
        rootOutput = 8,
    }
}
