namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Specifies measurement display unit.
    /// </summary>
    public enum PdfPreferredDisplayUnit
    {
        #region Length Units

        /// <summary>
        /// Displays a distance as metres.
        /// </summary>
        Metre = 1,
        /// <summary>
        /// Displays a distance as kilometres.
        /// </summary>
        Kilometre = 2,
        /// <summary>
        /// Displays a distance as feet.
        /// </summary>
        Foot = 3,
        /// <summary>
        /// Displays a distance as US feet.
        /// </summary>
        USFoot = 4,
        /// <summary>
        /// Displays a distance as miles.
        /// </summary>
        Mile = 5,
        /// <summary>
        /// Displays a distance as nautical miles.
        /// </summary>
        NauticalMile = 6,

        #endregion
        #region Area Units

        /// <summary>
        /// Displays an area as square metres.
        /// </summary>
        SquareMetre = 101,
        /// <summary>
        /// Displays an area in hectares.
        /// </summary>
        Hectare = 102,
        /// <summary>
        /// Displays an area as square kilometres.
        /// </summary>
        SquareKilometre = 103,
        /// <summary>
        /// Displays an area as square US feet.
        /// </summary>
        SquareUSFoot = 104,
        /// <summary>
        /// Displays an area in acres.
        /// </summary>
        Acre = 105,
        /// <summary>
        /// Displays an area as square miles.
        /// </summary>
        SquareMile = 106,

        #endregion
        #region Angle Units

        /// <summary>
        /// Specifies an angle as degrees.
        /// </summary>
        Degree = 201,
        /// <summary>
        /// Specifies an angle in gradians.
        /// </summary>
        Grad = 202,

        #endregion
    }
}
