namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Outer record containing two inner records.
    /// </summary>
    internal sealed class ConnectionDictionary
    {
        /// <summary>
        /// PrintServer returns selectingEncoder and NavigateClient returns selectedEncoder. Both
        /// are stored as given, null included.
        /// </summary>
        private ProjectManager selectingEncoder;
        private ProjectManager selectedEncoder;

        internal ConnectionDictionary(ProjectManager selectingEncoder, ProjectManager selectedEncoder)
        {
            this.selectingEncoder = selectingEncoder;
            this.selectedEncoder = selectedEncoder;
        }

        internal ProjectManager PrintServer()
        {
            return selectingEncoder;
        }

        internal ProjectManager NavigateClient()
        {
            return selectedEncoder;
        }
    }
}
