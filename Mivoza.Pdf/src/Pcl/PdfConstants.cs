namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Tables of the CJK standard fonts (fonts a reader supplies, written without font data).
    /// The 32 faces come in eight families of four styles (regular, bold, italic, bold italic);
    /// the per-family tables are indexed by face / 4. Metrics are in thousandths of the text
    /// size and only approximate the reader's fonts: full-width glyphs are 1000 wide, Latin
    /// glyphs 500.
    /// </summary>
    internal static class PdfConstants
    {
        private static readonly string[] families = new string[]
        {
            "HeiseiKakuGo-W5", "HeiseiMin-W3", "KozMinPro-Regular", "HYGoThic-Medium",
            "HYSMyeongJo-Medium", "MHei-Medium", "MSung-Light", "STSong-Light"
        };

        private static readonly string[] standardEncodingNames = BuildNames();

        private static string[] BuildNames()
        {
            string[] styles = new string[] { "", ",Bold", ",Italic", ",BoldItalic" };
            string[] names = new string[families.Length * styles.Length];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = "/" + families[i / 4] + styles[i % 4];
            }
            return names;
        }

        /// <summary>
        /// Base font name of each face (PdfStandardCidFontFace order), with its leading slash.
        /// </summary>
        internal static string[] StandardFontsStandardEncodingNames
        {
            get { return standardEncodingNames; }
        }

        /// <summary>
        /// The horizontal UCS-2 CMap of each family: the text is written as UTF-16 code units.
        /// </summary>
        internal static string[] StandardFontsCIDEncodingNames
        {
            get
            {
                return new string[]
                {
                    "/UniJIS-UCS2-H", "/UniJIS-UCS2-H", "/UniJIS-UCS2-H", "/UniKS-UCS2-H",
                    "/UniKS-UCS2-H", "/UniCNS-UCS2-H", "/UniCNS-UCS2-H", "/UniGB-UCS2-H"
                };
            }
        }

        /// <summary>
        /// Per family: registry, ordering, supplement and the 12-byte /Panose style string
        /// (family class, then the ten PANOSE digits; gothic faces are sans serif, the others
        /// serif).
        /// </summary>
        internal static string[][] FallbackFontsPanose
        {
            get
            {
                string sans = "\u0008\u0001\u0002\u000B\u0006\u0000\u0000\u0000\u0000\u0000\u0000\u0000";
                string serif = "\u0001\u0005\u0002\u0002\u0006\u0000\u0000\u0000\u0000\u0000\u0000\u0000";
                return new string[][]
                {
                    new string[] { "Adobe", "Japan1", "2", sans },
                    new string[] { "Adobe", "Japan1", "2", serif },
                    new string[] { "Adobe", "Japan1", "4", serif },
                    new string[] { "Adobe", "Korea1", "1", sans },
                    new string[] { "Adobe", "Korea1", "1", serif },
                    new string[] { "Adobe", "CNS1", "0", sans },
                    new string[] { "Adobe", "CNS1", "0", serif },
                    new string[] { "Adobe", "GB1", "2", serif }
                };
            }
        }

        /// <summary>
        /// Font descriptor flags per family: symbolic, plus serif for the serif families.
        /// </summary>
        internal static int[] FallbackFontsFlags
        {
            get { return new int[] { 4, 6, 6, 4, 6, 4, 6, 6 }; }
        }

        /// <summary>
        /// Font bounding box per family, as written in the font descriptor.
        /// </summary>
        internal static string[] FallbackFontsBBox
        {
            get
            {
                return new string[]
                {
                    "[-92 -250 1010 922]", "[-123 -257 1001 910]", "[-195 -272 1110 1075]", "[-6 -145 1003 880]",
                    "[0 -148 1001 880]", "[-45 -250 1015 887]", "[-160 -249 1015 1071]", "[-250 -143 600 857]"
                };
            }
        }

        /// <summary>
        /// Per family: italic angle, ascent, descent, leading, cap height, x height, StemV, StemH,
        /// average width, maximum width and missing width.
        /// </summary>
        internal static double[][] FallbackFontsMetrics
        {
            get
            {
                return new double[][]
                {
                    new double[] { 0, 752, -271, 0, 737, 553, 114, 114, 500, 1000, 500 },
                    new double[] { 0, 723, -241, 0, 709, 450, 69, 69, 500, 1000, 500 },
                    new double[] { 0, 880, -120, 0, 742, 450, 86, 86, 500, 1000, 500 },
                    new double[] { 0, 880, -120, 0, 880, 500, 93, 93, 500, 1000, 500 },
                    new double[] { 0, 880, -120, 0, 880, 500, 58, 58, 500, 1000, 500 },
                    new double[] { 0, 880, -120, 0, 880, 500, 93, 93, 500, 1000, 500 },
                    new double[] { 0, 880, -120, 0, 880, 500, 58, 58, 500, 1000, 500 },
                    new double[] { 0, 880, -120, 0, 857, 599, 58, 58, 500, 1000, 500 }
                };
            }
        }

        /// <summary>
        /// /W entry per family: the proportional Latin CIDs 1 to 95 are half width; every other
        /// glyph takes /DW 1000.
        /// </summary>
        internal static string[] FallbackFontsWidths
        {
            get
            {
                return new string[] { "[1 95 500]", "[1 95 500]", "[1 95 500]", "[1 95 500]", "[1 95 500]", "[1 95 500]", "[1 95 500]", "[1 95 500]" };
            }
        }
    }
}
