using System.Text;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Password preparation for AES-256 (revision 5 and 6) passwords as RFC 4013 describes it:
    /// non-ASCII spaces become a space, characters mapped to nothing are removed, and the result
    /// is normalized to form KC.
    /// </summary>
    internal class SaslPrep
    {
        internal SaslPrep()
        {
        }

        internal static string Process(string text)
        {
            return Prepare(text);
        }

        internal static string Prepare(string text)
        {
            if (text == null)
            {
                return null;
            }

            StringBuilder mapped = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (IsNonAsciiSpace(c))
                {
                    mapped.Append(' ');
                }
                else if (!IsMappedToNothing(c))
                {
                    mapped.Append(c);
                }
            }
            return mapped.ToString().Normalize(NormalizationForm.FormKC);
        }

        private static bool IsNonAsciiSpace(char c)
        {
            return c == '\u00A0' || c == '\u1680' || (c >= '\u2000' && c <= '\u200B') || c == '\u202F' || c == '\u205F' || c == '\u3000';
        }

        private static bool IsMappedToNothing(char c)
        {
            return c == '\u00AD' || c == '\u034F' || c == '\u1806' || (c >= '\u180B' && c <= '\u180D') || (c >= '\u200C' && c <= '\u200D') || c == '\u2060' || (c >= '\uFE00' && c <= '\uFE0F') || c == '\uFEFF';
        }
    }
}
