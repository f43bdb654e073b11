namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Asks the owner of a large JPEG stream to move the source stream to the given address.
    /// </summary>
    internal delegate void SeekNeededEventHandler(System.IO.Stream stream, StreamController controller, long address);
}
