namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// TIFF compression schemes the image classes refuse.
    /// </summary>
    internal enum TiffCompression
    {
        OldJpeg = 6,
        Next = 32766,
        ThunderScan = 32809,
    }
}
