namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// TIFF tag numbers the image classes look up in a frame's tags.
    /// </summary>
    internal static class TiffTagId
    {
        internal const TiffTagNumber Compression = TiffTagNumber.Compression;
    }
}
