namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Parameter and result type of the interfaces QueueConverter and TextFileScope. Nothing in the library
    /// implements or calls those interfaces, so the type has no members.
    /// </summary>
    internal class PartitionProvider
    {
    }
}
