using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Digits in portfolio attribute keys: Arabic-Indic (U+0660-0669) and extended Arabic-Indic
    /// (Persian, U+06F0-06F9) digits become ASCII digits, so keys are stored as plain names.
    /// </summary>
    internal class ArabicDigitConverter
    {
        internal ArabicDigitConverter()
        {
        }

        internal static string ConvertArabicNumeralToASCII(string text)
        {
            return ToAsciiDigits(text);
        }

        internal static string ConvertFarsiNumberToEnglishNumber(string text)
        {
            return ToAsciiDigits(text);
        }

        private static string ToAsciiDigits(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c >= '\u0660' && c <= '\u0669')
                {
                    result.Append((char)('0' + (c - '\u0660')));
                }
                else if (c >= '\u06F0' && c <= '\u06F9')
                {
                    result.Append((char)('0' + (c - '\u06F0')));
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
