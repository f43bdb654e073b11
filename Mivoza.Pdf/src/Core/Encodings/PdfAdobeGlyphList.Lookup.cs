using System.Collections.Generic;
using System.Globalization;
namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// Provides conversion processed between glyph name and glyph code.
    /// </summary>
    public partial class PdfAdobeGlyphList
    {
        // Private fields
        static Dictionary<string, char> s_codemapping;
        // Constructors

        /// <summary>
        /// Initializes new instance of PdfAdobeGlyphList class.
        /// </summary>
        public PdfAdobeGlyphList()
        {
        }
        // Properties
        internal static Dictionary<string, char> GlyphsSorted
        {
            get
            {
                return s_codemapping;
            }
        }
        // Methods

        /// <summary>
        /// Converts glyph name to glyph code.
        /// </summary>
        /// <param name="charName">Glyph name to convert.</param>
        /// <returns>glyph code</returns>
        public static int LookupGlyphCode(string charName)
        {
            // Anything from the first '.' or '_' onward is dropped before lookup, so "A.sc" looks
            // up "A" and "f_i" looks up "f".
            var point = charName;
            var num = point.IndexOfAny(new [] {
                '.',
                '_'
            });
            if(-1 != num)
            {
                charName = charName.Substring(0, num);
            }

            var c2 = '\0';
            // A name found in the table takes precedence over the numeric forms below.
            if(activeValues.TryGetValue(charName, out c2))
            {
                return c2;
            }

            var result = 0;
            // "uni" must be tested before "u", since "uni0041" also starts with "u" and "ni0041"
            // is not valid hex. "uni0041" gives 0x41 = 65.
            if(charName.StartsWith("uni"))
            {
                int.TryParse(charName.Substring(3), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
            }
            else
            {
                if(charName.StartsWith("u"))
                {
                    int.TryParse(charName.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
                }
                else if(charName.StartsWith("a") && charName.Length >= 3)
                {
                    int.TryParse(charName.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
                }


            }
            // This is 0 when no form matched or parsing failed, because TryParse sets the result
            // to 0 on failure.
            return result;
        }
    }
}
