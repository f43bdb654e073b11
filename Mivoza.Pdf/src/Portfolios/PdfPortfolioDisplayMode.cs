namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Specifies portfolio display mode.
    /// </summary>
    public enum PdfPortfolioDisplayMode
    {
        /// <summary>
        /// Details. Displays details.
        /// </summary>
        Details = 0,

        /// <summary>
        /// Tile. Displays a tile view.
        /// </summary>
        Tile = 1,

        /// <summary>
        /// Hidden. Hides details and tile view. Displays portfolio's first item.
        /// </summary>
        Hidden = 2,
    }
}
