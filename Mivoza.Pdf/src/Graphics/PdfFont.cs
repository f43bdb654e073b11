/*
 * Base class for fonts that measure, line-fit and encode text. It holds the font dictionary, size
 * and style flags, and draws per-character widths from GetCharWidth and encoded bytes from
 * GetEncodedStringData, which subclasses such as PdfEncodedFont override. GetStringWidth scales
 * those widths by Size and feeds both GetFittedTextLength and EncodeJustifiedString, so it decides
 * how text is both broken into lines and spread across them. CreateFromDictionary picks a subclass
 * for a parsed font dictionary from its /Subtype, its /BaseFont and, for /Type0, its first
 * descendant font.
 */
using System;
using Mivoza.Pdf.Pcl;


using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Core.Cos;
using System.Text;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core;
namespace Mivoza.Pdf.Graphics
{
    public abstract partial class PdfFont
    {
        private PdfTextRenderingMode textRenderingMode = PdfTextRenderingMode.Default;

        /// <summary>
        /// Gives each instance a label made of a slash, six random uppercase letters and a plus
        /// sign, e.g. "/QXMBTA+", the shape PDF uses to prefix subset font names.
        /// </summary>
        internal PdfFont()
        {
            // The seed weights the GUID's 16 bytes by powers of two from 2^15 down to 2^0 and is
            // added to the tick count, so fonts created within the same tick are still likely to
            // get different letters.
            var guid = Guid.NewGuid();
            var data = guid.ToByteArray();
            var seed = 0;
            for (var i = 0; i < data.Length; i++)
            {
                seed += data[i] * (1 << (15 - i));
            }

            var rnd = new Random(Environment.TickCount + seed);
            // rnd.Next(26) gives 0 to 25, and adding 65 maps that to the letters 'A' to 'Z'.
            var ltr1 = (char)(rnd.Next(26) + 65);
            var ltr2 = (char)(rnd.Next(26) + 65);
            var ltr3 = (char)(rnd.Next(26) + 65);
            var ltr4 = (char)(rnd.Next(26) + 65);
            var ltr5 = (char)(rnd.Next(26) + 65);
            var ltr6 = (char)(rnd.Next(26) + 65);
            this.label = String.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0}{1}{2}{3}{4}{5}+", ltr1, ltr2, ltr3, ltr4, ltr5, ltr6);
        }

        public PdfTextRenderingMode TextRenderingMode
        {
            get
            {
                return this.textRenderingMode;
            }
            set
            {
                this.textRenderingMode = value;
            }
        }

        /// <summary>
        /// Holds the random prefix built by the constructor.
        /// </summary>
        protected string label;

        internal PdfEncoding FontEncoding { get { return this.encoding; } set { this.encoding = value; } }
        protected PdfEncoding encoding;

        public PdfFontMetrics Metrics { get { return fontMetrics; } }
        protected PdfFontMetrics fontMetrics;

        /// <summary>
        /// Name and SubsetLabelName read this dictionary, so it must be set before either of them
        /// is used.
        /// </summary>
        internal PdfCosDictionary FontDictionary { get { return fontDictionary; } set { fontDictionary = value; } }

        private PdfCosDictionary fontDictionary;


        /// <summary>
        /// Returns the /BaseFont name with its leading slash as stored, or an empty string when the
        /// key is absent.
        /// </summary>
        internal string Name { get { return this.fontDictionary.GetStringValue("/BaseFont", ""); } }

        /// <summary>
        /// Drops everything up to and including the first '+' and puts the slash back, e.g.
        /// "/ABCDEF+Helvetica" becomes "/Helvetica"; a name with no '+' is returned unchanged.
        /// </summary>
        internal string SubsetLabelName
        {
            get
            {
                string subsetLabelName = this.Name;
                var labelSeparatorIndex = subsetLabelName.IndexOf("+");
                if (labelSeparatorIndex >= 0)
                {
                    subsetLabelName = "/" + subsetLabelName.Substring(labelSeparatorIndex + 1);
                }

                return subsetLabelName;
            }
        }

        /// <summary>
        /// Null text throws before any encoding is done. The result is always two bytes shorter
        /// than the output of GetEncodedStringData.
        /// </summary>
        public virtual byte[] EncodeString(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            var encodedStringData = GetEncodedStringData(text);
            var encodedStringValue = new byte[encodedStringData.Length - 2];
            // exclude '<' and '>'
            Array.Copy(encodedStringData, 1, encodedStringValue, 0, encodedStringValue.Length);
            return encodedStringValue;
        }

        /// <summary>
        /// Builds a literal string in PDF TJ-array form in which each space is preceded by a
        /// negative adjustment, so that the text fills wordSpacing points. Text without spaces is
        /// only escaped and wrapped in parentheses.
        /// </summary>
        internal virtual byte[] EncodeJustifiedString(string str, double wordSpacing)
        {
            var numSpaces = 0;

            for (var index = 0; index < str.Length; index++)
            {
                if (str[index] == ' ')
                    ++numSpaces;
            }

            var textWidth = GetStringWidth(str);
            // Escaping is done before the spaces are replaced, so the parentheses inserted by the
            // justification pieces stay unescaped and split the string into separate segments.
            str = EscapeString(str);
            var stringWidth = 0.0;
            if (numSpaces > 0)
            {
                // Example: wordSpacing 100, width 80, 4 spaces, Size 10 gives 1000*20/4/10 = 500.
                // Each space then becomes ")-500( ", which widens the gap by 5 points. The width
                // is measured before escaping, so the added backslashes do not count toward it.
                stringWidth = ((1000.0 * (wordSpacing - textWidth)) / (double)numSpaces) / Size;
                var justifyString = String.Format(System.Globalization.CultureInfo.InvariantCulture, ")-{0:0.######}( ", stringWidth);
                str = str.Replace(" ", justifyString);

            }
            str = '(' + str + ')';
            return PdfStringHelper.GetBytes(str);
        }

        /// <summary>
        /// Backslashes are doubled first; if this came later, the backslashes added by the other
        /// replacements would be doubled too. Control characters become their PDF escape sequences,
        /// and parentheses get a backslash so they cannot end the literal string early.
        /// </summary>
        internal virtual string EscapeString(string str)
        {
            var sb = new StringBuilder(str);
            sb.Replace("\\", "\\\\");
            sb.Replace("\n", "\\n");
            sb.Replace("\r", "\\r");
            sb.Replace("\t", "\\t");
            sb.Replace("\b", "\\b");
            sb.Replace("\f", "\\f");
            sb.Replace("(", "\\(");
            sb.Replace(")", "\\)");
            return sb.ToString();
        }

        /// <summary>
        /// The base class keeps no record of which characters were used.
        /// </summary>
        internal virtual void AddUsedCharacters(string text)
        {
            // do nothing
        }

        /// <summary>
        /// Returns how many characters of text fit in width. A line break ends the line and is
        /// included in the count. A result of zero or less means the first word alone is wider than
        /// the line. The negated value is its length with any leading spaces, so callers can tell
        /// overflow apart from a plain fit.
        /// </summary>
        protected internal virtual int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
        {
            var fittedLength = 0;
            var tokenLength = 0;
            var trimmedLength = 0;
            var totalWidth = 0.0;
            var trimChars = new char[] { ' ' };
            var breakChars = new char[] { ' ', '\r', '\n' };
            var isWord = false;
            var isFirstWord = true;
            string remainingText;
            string token;

            // Only justified text drops its leading spaces. trimmedLength remembers how many were
            // dropped, so the returned count still indexes into the original text.
            if (slo.HorizontalAlign != PdfStringHorizontalAlign.Justified)
            {
                remainingText = text;
            }
            else
            {
                remainingText = text.TrimStart(trimChars);
                trimmedLength = text.Length - remainingText.Length;
            }

            do
            {
                // Splits the text into tokens. A run of non-break characters is a word, and a
                // single space, CR or LF is a separator, except that CR LF together counts as one
                // two-character token.
                var breakIndex = remainingText.IndexOfAny(breakChars);
                if (breakIndex >= 0)
                {
                    if (breakIndex == 0)
                    {
                        tokenLength = 1;
                        if (remainingText[0] == '\r' && remainingText.Length > 1 && remainingText[1] == '\n')
                            tokenLength = 2;
                        isWord = false;
                    }
                    else
                    {
                        tokenLength = breakIndex;
                        isWord = true;
                    }
                    token = remainingText.Substring(0, tokenLength);
                    remainingText = remainingText.Substring(tokenLength);
                }
                else
                {
                    token = remainingText;
                    tokenLength = token.Length;
                    remainingText = "";
                    isWord = true;
                }

                var tokenWidth = GetStringWidth(token);
                // Only words can end the line, so spaces after a fitted word are always counted.
                // The first word is always taken, so every call makes progress. Example: with
                // 5-point characters and width 27, "ab cd ef" takes "ab", " ", "cd" and " " (30
                // points in all) and then stops at "ef", returning 6.
                if (isWord && totalWidth + tokenWidth > width && !isFirstWord)
                    break;

                totalWidth += tokenWidth;
                fittedLength += tokenLength;

                // A first word that is wider than the line is cut to the characters that fit when
                // ForceLongWordsWrap is set; otherwise it makes the result negative.
                if (isWord && isFirstWord)
                {
                    isFirstWord = false;
                    if (tokenWidth > width)
                    {
                        if (slo.ForceLongWordsWrap)
                        {
                            var partWidth = 0.0;
                            // Counts from zero over the long word's characters until the next one
                            // would exceed width, e.g. width 12 with 5-point characters gives 2.
                            for (fittedLength = 0; fittedLength < token.Length; fittedLength++)
                            {
                                var charWidth = GetStringWidth(token.Substring(fittedLength, 1));
                                if (partWidth + charWidth > width)
                                    break;
                                partWidth += charWidth;
                            }
                            break;
                        }
                        // The negated length covers the separators already counted before this
                        // word plus the word itself.
                        fittedLength = -fittedLength;
                        break;
                    }
                }

                // A CR or LF token has just been counted, so the line ends right after it. The
                // empty check handles empty remaining text, whose only token is empty and whose
                // count is then 0 plus any trimmed spaces.
                if (token != "" && (token[0] == '\r' || token[0] == '\n'))
                    break;
            }
            while (remainingText != "");

            // A negative result keeps its sign: the skipped leading spaces are added to its
            // magnitude, for example -7 with 2 spaces gives -9.
            if (fittedLength < 0)
                return fittedLength - trimmedLength;
            return fittedLength + trimmedLength;
        }

        private double size; public double Size { get { return size; } set { size = value; } }

        private bool bold; public virtual bool Bold { get { return bold; } set { bold = value; } }
        private bool italic; public virtual bool Italic { get { return italic; } set { italic = value; } }

        private bool underline; public bool Underline { get { return underline; } set { underline = value; } }
        private bool strikethrough; public bool Strikethrough { get { return strikethrough; } set { strikethrough = value; } }

        private double strikethroughOffset; public double StrikethroughOffset
        {
            get
            {
                return strikethroughOffset;
            }
            set
            {
                strikethroughOffset = value;
            }
        }

        /// <summary>
        /// Adds up GetCharWidth for every character, treating each value as thousandths of Size.
        /// Null text measures as zero, apart from the bold-italic extra. Example: three 500-wide
        /// characters at Size 12 give 1500 * 12 / 1000 = 18.
        /// </summary>
        internal virtual double GetStringWidth(string text)
        {
            double totalWidth = 0;
            if (text != null)
            {
                for (var index = 0; index < text.Length; index++)
                {
                    totalWidth += GetCharWidth(text[index]);
                }
            }
            double trimAddWidth = 0;
            // When both Bold and Italic are set, a fixed Size / 10 * 0.39 is added once per string
            // rather than once per character, e.g. 0.39 at Size 10.
            if (Bold && Italic) // real bold/italic
                trimAddWidth = Size / 10 * 0.39;
            return (totalWidth * Size / 1000 + trimAddWidth);
        }

        /// <summary>
        /// Returns null for any /Subtype other than /Type1, /TrueType or /Type0, and for a /Type0
        /// font that has no /DescendantFonts array.
        /// </summary>
        internal static PdfFont CreateFromDictionary(PdfCosDictionary fontCosDict)
        {
            PdfFont font = null;
            var fontType = fontCosDict.GetStringValue("/Subtype", "");
            var sBaseFont = fontCosDict.GetStringValue("/BaseFont", "");

            switch (fontType)
            {
                case "/Type1":

                    var fontDescriptorDict = fontCosDict[PdfNames.FontDescriptor] as PdfCosDictionary;

                    // A /Type1 font with no descriptor becomes a standard font. A missing
                    // /Encoding is written into the given dictionary as WinAnsiEncoding, so the
                    // caller's dictionary is changed.
                    if (fontDescriptorDict == null)
                    {
                        font = new PdfStandardFont(fontCosDict);
                        if (fontCosDict[PdfNames.Encoding] == null)
                            fontCosDict[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                    }
                    else
                    {
                        // A /Type1 font that has a descriptor is still treated as standard when
                        // its /BaseFont is listed in PdfStandardFontTable.FontNames and it has no
                        // /Widths; otherwise it becomes a PdfType1Font.
                        var standardFontIndex = Array.IndexOf(PdfStandardFontTable.FontNames, sBaseFont);
                        if (standardFontIndex != -1 && fontCosDict[PdfNames.Widths] == null)
                        {
                            font = new PdfStandardFont(fontCosDict);
                        }
                        else
                        {
                            font = new PdfType1Font(fontCosDict);
                        }
                    }
                    break;

                case "/TrueType":

                    font = new PdfTrueTypeFont(fontCosDict,false);
                    break;

                case "/Type0":

                    // A /Type0 font whose /BaseFont is one of the names that PdfEncodedFont writes
                    // for itself is wrapped as a PdfEncodedFont. Any other /Type0 font is chosen
                    // by the /Subtype of its first descendant: /CIDFontType2 goes to
                    // PdfTrueTypeFont, and anything else to PdfCIDFont.
                    if (Array.IndexOf(PdfConstants.StandardFontsStandardEncodingNames, sBaseFont) >= 0)
                    {
                        font = new PdfEncodedFont(fontCosDict);
                    }
                    else
                    {
                        var descendantFonts = fontCosDict.GetArrayValue("/DescendantFonts", null);
                        if (descendantFonts != null)
                        {
                            var descendantFontDictionary = descendantFonts[0] as PdfCosDictionary;
                            fontType = descendantFontDictionary.GetStringValue("/Subtype", "");
                            if(fontType == "/CIDFontType2")
                            {
                                font = new PdfTrueTypeFont(fontCosDict,false);
                            }
                            else
                            {
                                font = new PdfCIDFont(fontCosDict);
                            }
                        }

                      
                    }
                    break;
            }
            return font;
        }
    }
}
