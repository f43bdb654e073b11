namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Kind of source an image was made from.
    /// </summary>
    internal enum ImageSourceType
    {
        jpeg,

        jpeg2000,

        xljpeg,

        png,
    }
}
