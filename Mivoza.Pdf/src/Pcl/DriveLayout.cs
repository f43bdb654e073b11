namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Encapsulates a type of compaction mode.
    /// </summary>
    internal sealed class DriveLayout
    {
        /// <summary>
        /// The private constructor limits instances to these two, which are compared by reference.
        /// </summary>
        internal static readonly DriveLayout activeValues = new DriveLayout();
        internal static readonly DriveLayout lastUri = new DriveLayout();

        private DriveLayout()
        {
        }
    }
}
