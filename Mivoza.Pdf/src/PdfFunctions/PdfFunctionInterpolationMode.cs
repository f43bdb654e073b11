namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Specifies function interpolation mode.
    /// </summary>
    public enum PdfFunctionInterpolationMode
    {
        /// <summary>
        /// Linear interpolation.
        /// </summary>
        Linear = 1,
        /// <summary>
        /// Cubic spline interpolation.
        /// </summary>
        CubicSpline = 3,
    }
}
