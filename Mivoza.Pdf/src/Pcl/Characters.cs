namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Character codes written between PDF tokens.
    /// </summary>
    internal static class Characters
    {
        internal const char Space = ' ';
    }
}
