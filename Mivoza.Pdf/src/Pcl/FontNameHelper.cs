namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Font names as the metrics keep them: without a subset tag ("ABCDEF+") and without a
    /// style suffix (",Bold").
    /// </summary>
    internal class FontNameHelper
    {
        internal FontNameHelper()
        {
        }

        internal static string NormalizeName(string name)
        {
            if (name == null)
            {
                return null;
            }
            int plus = name.IndexOf('+');
            if (plus == 6)
            {
                name = name.Substring(plus + 1);
            }
            int comma = name.IndexOf(',');
            if (comma >= 0)
            {
                name = name.Substring(0, comma);
            }
            return name;
        }
    }
}
