namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class Helper
    {
        internal static string ConvertArabicNumeralToASCII(string p0)
        {
            throw new System.NotImplementedException("Helper is not written yet.");
        }

        internal static string ConvertFarsiNumberToEnglishNumber(string p0)
        {
            throw new System.NotImplementedException("Helper is not written yet.");
        }

        internal Helper()
        {
        }
    }
}
