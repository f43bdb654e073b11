namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Specifies decimal fraction display option.
    /// </summary>
    public enum PdfFractionDisplay
    {
        /// <summary>
        /// Specifies that decimal fractions are displayed in decimal format.
        /// </summary>
        Decimal = 0,
        /// <summary>
        /// Specifies that decimal fractions are displayed in degree, minute and second format.
        /// </summary>
        Fraction = 1,
        /// <summary>
        /// Specifies that decimal fractions are displayed in rounded decimal format with five digits after the decimal place.
        /// </summary>
        Round = 2,
        /// <summary>
        /// Specifies that decimal fractions are displayed in truncated decimal format with five digits after the decimal place.
        /// </summary>
        Truncate = 3,
    }
}
