namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Encapsulates a type of compaction mode.
    /// </summary>
    internal sealed class CompactionMode
    {
        /// <summary>
        /// The private constructor limits instances to these two, which are compared by reference.
        /// </summary>
        internal static readonly CompactionMode activeValues = new CompactionMode();
        internal static readonly CompactionMode lastUri = new CompactionMode();

        private CompactionMode()
        {
        }
    }
}
