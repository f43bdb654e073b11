namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class FontNameHelper
    {
        internal static string NormalizeName(string p0)
        {
            throw new System.NotImplementedException("FontNameHelper is not written yet.");
        }

        internal FontNameHelper()
        {
        }
    }
}
