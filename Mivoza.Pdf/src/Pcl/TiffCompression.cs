namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// TIFF compression schemes (tag 259) the library does not decode.
    /// </summary>
    internal enum TiffCompression
    {
        OldJpeg = 6,
        Next = 32766,
        ThunderScan = 32809
    }
}
