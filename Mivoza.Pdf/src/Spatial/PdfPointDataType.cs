namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Specifies point data type.
    /// </summary>
    public enum PdfPointDataType
    {
        /// <summary>
        /// Point latitude.
        /// </summary>
        Latitude = 0,
        /// <summary>
        /// Point longitude.
        /// </summary>
        Longitude = 1,
        /// <summary>
        /// Point altitude.
        /// </summary>
        Altitude = 2,
    }
}
