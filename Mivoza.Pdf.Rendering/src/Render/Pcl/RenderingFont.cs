/*
 * Holds the metrics, CMaps and width tables of one font used in rendering, and resolves per-code
 * widths and glyph indices from them. Widths are kept as flat ushort triples (first code, last
 * code, width) searched by binary search, with a default triple used whenever no table is set or
 * no range matches. Glyph lookup sends a code through the optional unicode CMap and the font
 * program, then through the optional glyph map. All other state is set through plain properties,
 * so Font must be assigned before GetGlyphIndex is called, while WidthRanges may stay null.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class RenderingFont
    {
        private int         index;
        private double      italicAngle;
        private double      ascent;
        private double      descent;
        private double      capHeight;
        private double      xHeight;
        private double      missingWidth;
        private FontHolder font;
        private bool          isEmbedded;
        private bool          isHorizontal;
        private CMap  encodingCMap;
        private CMap   secondMapper;
        private CMap   unicodeCMap;
        private ushort[] glyphMap;
        private ushort[] extraValues;
        private ushort[] defaultWidthRange;
        private ushort[] widthRanges;
        internal RenderingFont()
        {
            // The default triple covers codes 0 through 65535 with width 1000, so every ushort
            // code gets a width even when no table is set.
            ushort[] range = new ushort[3];
            range[1]       = ushort.MaxValue;
            range[2]       = 1000;
            this.defaultWidthRange = range;
            // Starts as an empty array rather than null.
            this.extraValues     = new ushort[0];
            // isHorizontal starts true while isEmbedded starts false; a fresh instance begins
            // with that pairing.
            this.isHorizontal      = true;
        }
        /// <summary>
        /// Exposes the field named index; the getter and setter pass the value through unchanged.
        /// </summary>
        internal int Flags
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }
        internal double ItalicAngle
        {
            get
            {
                return this.italicAngle;
            }
            set
            {
                this.italicAngle = value;
            }
        }
        internal double Ascent
        {
            get
            {
                return this.ascent;
            }
            set
            {
                this.ascent = value;
            }
        }
        internal double Descent
        {
            get
            {
                return this.descent;
            }
            set
            {
                this.descent = value;
            }
        }
        internal double CapHeight
        {
            get
            {
                return this.capHeight;
            }
            set
            {
                this.capHeight = value;
            }
        }
        internal double XHeight
        {
            get
            {
                return this.xHeight;
            }
            set
            {
                this.xHeight = value;
            }
        }
        internal double MissingWidth
        {
            get
            {
                return this.missingWidth;
            }
            set
            {
                this.missingWidth = value;
            }
        }
        internal FontHolder Font
        {
            get
            {
                return this.font;
            }
            set
            {
                this.font = value;
            }
        }
        internal bool IsEmbedded
        {
            get
            {
                return this.isEmbedded;
            }
            set
            {
                this.isEmbedded = value;
            }
        }
        internal bool IsHorizontal
        {
            get
            {
                return this.isHorizontal;
            }
            set
            {
                this.isHorizontal = value;
            }
        }
        internal CMap EncodingCMap
        {
            get
            {
                return this.encodingCMap;
            }
            set
            {
                this.encodingCMap = value;
            }
        }
        internal CMap BuildStore
        {
            get
            {
                return this.secondMapper;
            }
            set
            {
                this.secondMapper = value;
            }
        }
        internal CMap UnicodeCMap
        {
            get
            {
                return this.unicodeCMap;
            }
            set
            {
                this.unicodeCMap = value;
            }
        }
        internal ushort[] GlyphMap
        {
            get
            {
                return this.glyphMap;
            }
            set
            {
                this.glyphMap = value;
            }
        }
        internal ushort[] BatchBuildFile
        {
            get
            {
                return this.extraValues;
            }
            set
            {
                this.extraValues = value;
            }
        }
        internal ushort[] DefaultWidthRange
        {
            get
            {
                return this.defaultWidthRange;
            }
            set
            {
                this.defaultWidthRange = value;
            }
        }
        internal ushort[] WidthRanges
        {
            get
            {
                return this.widthRanges;
            }
            set
            {
                this.widthRanges = value;
            }
        }

        /// <summary>
        /// Copies the triple whose [first, last] range holds code into result[0..2], widening
        /// ushort to double; result needs at least three slots. The binary search assumes
        /// widthRanges is sorted by first code with non-overlapping ranges, and a length not
        /// divisible by three leaves the tail unread. Example: with {32,32,250, 65,90,600} and code
        /// 70, middle 0 has 70 &gt; 32 so low becomes 1, then middle 1 holds 70 within 65..90 and
        /// result gets 65, 90, 600.
        /// </summary>
        internal void GetWidthRange(int code, double[] result)
        {
            // With no table, every code falls back to the default triple.
            if (this.widthRanges == null)
            {
                System.Array.Copy(defaultWidthRange, result, 3);
                return;
            }
            bool found = false;
            int low = 0;
            // high is the index of the last complete triple, not an array offset.
            int high = widthRanges.Length / 3 - 1;
            while (low <= high)
            {
                // Triple number middle starts at offset 3*middle, with its first code there and
                // its last code at +1.
                int middle = (low + high) >> 1;
                if (code < widthRanges[3 * middle])
                {
                    high = middle - 1;
                    continue;
                }
                if (code > widthRanges[3 * middle + 1])
                {
                    low = middle + 1;
                    continue;
                }
                System.Array.Copy(widthRanges, 3 * middle, result, 0, 3);
                found = true;
                break;
            }

            // Codes in a gap between ranges or outside all of them, including negative codes, get
            // the default triple.
            if (!found)
            {
                System.Array.Copy(defaultWidthRange, result, 3);
                return;
            }
        }

        /// <summary>
        /// Same lookup as GetWidthRange: copies the matching (first, last, value) triple or the
        /// default triple into result.
        /// </summary>
        internal void FindWidthRange(int code, double[] result)
        {
            if (this.widthRanges == null)
            {
                System.Array.Copy(defaultWidthRange, result, 3);
                return;
            }
            bool found = false;
            int low = 0;
            int high = widthRanges.Length / 3 - 1;
            while (low <= high)
            {
                int middle = (low + high) >> 1;
                if (code < widthRanges[3 * middle])
                {
                    high = middle - 1;
                    continue;
                }
                if (code > widthRanges[3 * middle + 1])
                {
                    low = middle + 1;
                    continue;
                }
                System.Array.Copy(widthRanges, 3 * middle, result, 0, 3);
                found = true;
                break;
            }

            if (!found)
            {
                System.Array.Copy(defaultWidthRange, result, 3);
                return;
            }
        }

        /// <summary>
        /// Maps a character code to a glyph index. With a unicode CMap the code is first looked up
        /// there and then turned into a glyph index by the font program; the glyph map, if present,
        /// is then indexed by that value, and values outside its bounds pass through unchanged.
        /// Example: a glyph map of length 10 with glyphMap[3] = 7 turns 3 into 7 and leaves 12 as
        /// 12.
        /// </summary>
        internal int GetGlyphIndex(int code)
        {
            // font is read without a null check, so Font must be set first; with no program the
            // code comes back unchanged.
            if (this.font.Program == null)
            {
                return code;
            }
            if (this.unicodeCMap != null)
            {
                code = this.unicodeCMap.Lookup(code);
                code = this.font.Program.GetGlyphIndex(code);
            }
            if (this.glyphMap != null && code < this.glyphMap.Length && code >= 0)
            {
                return this.glyphMap[code];
            }
            return code;
        }
    }
}
