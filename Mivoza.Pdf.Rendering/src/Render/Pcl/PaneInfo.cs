/*
 * Mutable data holder with no behavior; code in the same assembly reads and writes its fields
 * directly.
 */
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class PaneInfo
    {
        internal short activeValues;
        internal int lastUri;
        internal int activeGenerator;
        /// <summary>
        /// No constructor allocates either array, so both start null until assigned.
        /// </summary>
        internal ushort[] nameCollection;
        internal ushort[] activePath;
    }
}
