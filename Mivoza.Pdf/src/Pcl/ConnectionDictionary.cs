/*
 * Pairs two ByteArray references given at construction. Each is handed back unchanged through its
 * own accessor, with PrintServer returning the first and NavigateClient the second.
 */
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Outer record containing two inner records.
    /// </summary>
    internal sealed class ConnectionDictionary
    {
        private ByteArray selectingEncoder;
        private ByteArray selectedEncoder;

        internal ConnectionDictionary(ByteArray selectingEncoder, ByteArray selectedEncoder)
        {
            this.selectingEncoder = selectingEncoder;
            this.selectedEncoder = selectedEncoder;
        }

        internal ByteArray PrintServer()
        {
            return selectingEncoder;
        }

        internal ByteArray NavigateClient()
        {
            return selectedEncoder;
        }
    }
}
