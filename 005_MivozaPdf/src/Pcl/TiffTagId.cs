namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// TIFF tag numbers.
    /// </summary>
    internal enum TiffTagId
    {
        Compression = 259,
    }
}
