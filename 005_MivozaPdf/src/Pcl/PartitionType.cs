namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the character tables are not written yet (listed in the README).
    internal static class PartitionType
    {
        internal static int[] activeValues
        {
            get { throw new System.NotImplementedException("PartitionType is not written yet."); }
        }
    }
}
