/*
 * Turns a PDF font dictionary into a RenderingFont that pairs a loaded font program with a glyph
 * map, an encoding CMap and width ranges stored as flat (first code, last code, width) triples.
 * Simple fonts have their program chosen from the font descriptor: an embedded stream, a cached
 * substitution mapping, a standard font or a generic substitute. BuildEncoding then maps the 256
 * single-byte codes to glyph indices, and BuildWidths fills the ranges. Composite fonts go through
 * their first descendant, where BuildCidFont picks the encoding CMap, reuses LoadFontProgram,
 * reads CIDToGIDMap and parses the W array. Type3 fonts start from an empty program and reuse
 * BuildEncoding and BuildWidths with FontMatrix-scaled widths. The program must be loaded before
 * BuildEncoding, and BuildEncoding must run before BuildWidths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Builds render-side font data from a PDF font dictionary: simple fonts via LoadSimpleFont, composite
    /// fonts via LoadCompositeFont, procedure-drawn fonts via LoadType3Font.
    /// </summary>
    internal class FontLoader
    {
        internal static RenderingFont LoadSimpleFont(PdfCosDictionary fontDictionary, PdfFontSubstitution fontSubstitution)
        {
            string baseFont = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");

            RenderingFont font = new RenderingFont();

            // With a descriptor, LoadFontProgram chooses among embedded, substituted and fallback
            // programs. Without one, the base font name is loaded directly as a standard font.
            var fontDescriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

            if (fontDescriptor != null)
            {
                LoadFontProgram(font, fontDescriptor, null, baseFont, "", false, fontSubstitution);
            }
            else
            {
                LoadStandardFont(font, baseFont, false);
            }

            // The load stops here with null before encoding and widths, because both of them read
            // font.Font.Program.
            if (font.Font.Program == null)
            {
                return null;
            }

            // Encoding must come first: when there is no Widths array, BuildWidths reads the
            // EncodingNames that BuildEncoding assigns to the program.
            BuildEncoding(font, fontDictionary);
            BuildWidths(font, fontDictionary);

            return font;
        }

        /// <summary>
        /// Only the first DescendantFonts entry is used, and only the CIDFontType0 and CIDFontType2
        /// subtypes are accepted. A missing array, an empty array, a non-dictionary entry or any
        /// other subtype gives null.
        /// </summary>
        internal static RenderingFont LoadCompositeFont(PdfCosDictionary fontDictionary, PdfFontSubstitution fontSubstitution)
        {
            var descendantFonts = fontDictionary[PdfNames.DescendantFonts] as PdfCosArray;

            if (descendantFonts == null || descendantFonts.Length == 0)
            {
                return null;
            }

            PdfCosDictionary descendantFont = descendantFonts[0] as PdfCosDictionary;
            if (descendantFont == null)
            {
                return null;
            }

            string subType = descendantFont.GetKeyValueAsString(PdfNames.Subtype, "");
            if (subType != PdfNames.CIDFontType0.Value && subType != PdfNames.CIDFontType2.Value)
            {
                return null;
            }


            // Encoding and ToUnicode are read from the outer composite dictionary, while the
            // descriptor, CIDSystemInfo, widths and CIDToGIDMap come from the descendant.
            var encodingObject = fontDictionary[PdfNames.Encoding];
            var toUnicodeStream = fontDictionary[PdfNames.ToUnicode] as PdfCosStream;

            var ret = BuildCidFont(descendantFont, encodingObject, toUnicodeStream, fontSubstitution);
            return ret;
        }

        /// <summary>
        /// Fills the metrics from the descriptor and then loads a program from the first source
        /// that applies. The order is an embedded FontFile/FontFile2/FontFile3 stream, then a
        /// substitution mapping for baseFont, then the "/Default" mapping, then a standard font
        /// (simple fonts only), and finally a generic substitute.
        /// </summary>
        private static void LoadFontProgram(RenderingFont font, PdfCosDictionary fontDescriptor, string reservedName, string baseFont, string fontType, bool isCidFont, PdfFontSubstitution fontSubstitution)
        {
            // The descriptor's FontName is used only as the program name passed to the loaders.
            // The substitution lookups below key on baseFont itself.
            string value = baseFont;
            if (value == "")
            {
                value = fontDescriptor.GetKeyValueAsString(PdfNames.FontName, "");
            }

            // Missing metric entries read as 0. Flags is truncated to an int, and BuildEncoding
            // later tests its value-4 bit as the symbolic marker.
            font.Flags = (int)fontDescriptor.GetKeyValueAsNumber(PdfNames.Flags, 0);
            font.ItalicAngle = fontDescriptor.GetKeyValueAsNumber(PdfNames.ItalicAngle, 0);
            font.Ascent = fontDescriptor.GetKeyValueAsNumber(PdfNames.Ascent, 0);
            font.Descent = fontDescriptor.GetKeyValueAsNumber(PdfNames.Descent, 0);
            font.CapHeight = fontDescriptor.GetKeyValueAsNumber(PdfNames.CapHeight, 0);
            font.XHeight = fontDescriptor.GetKeyValueAsNumber(PdfNames.XHeight, 0);
            font.MissingWidth = fontDescriptor.GetKeyValueAsNumber(PdfNames.MissingWidth, 0);

            var fontFile = fontDescriptor[PdfNames.FontFile] as PdfCosStream;
            var fontFile2 = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
            var fontFile3 = fontDescriptor[PdfNames.FontFile3] as PdfCosStream;

            // The first non-null stream in the order FontFile, FontFile2, FontFile3 is used.
            PdfCosStream fontStream = fontFile != null ? fontFile : fontFile2 != null ? fontFile2 : fontFile3;

            if (fontStream != null)
            {
                // An embedded program takes precedence over any substitution mapping, so mappings
                // only apply to fonts that carry no font file.
                LoadEmbeddedFont(font, value, fontType, fontStream, isCidFont);
                return;
            }

            // Fonts caches loaded substitutes per key. A cache hit shares the loaded program
            // and marks it non-embedded, so each substitute stream is parsed once.
            if (fontSubstitution != null && fontSubstitution.Mappings.ContainsKey(baseFont))
            {
                if (fontSubstitution.Fonts.ContainsKey(baseFont))
                {
                    font.Font = fontSubstitution.Fonts[baseFont].Font;
                    font.IsEmbedded = false;
                }
                else
                {
                    // On a cache miss, the mapped stream is loaded with isEmbedded false, so
                    // BuildEncoding treats the result like a non-embedded font.
                    bool rv = LoadEmbeddedFont(font, value, fontType, fontSubstitution.Mappings[baseFont], false, isCidFont);
                    // The whole RenderingFont is cached, but a later hit copies only its Font.
                    // Flags, metrics and widths of later fonts still come from their own
                    // dictionaries.
                    fontSubstitution.Fonts[baseFont] = font;
                }
                return;
            }

            // The "/Default" mapping catches every font with no mapping of its own. Because it is
            // cached under that single key, all such fonts share one loaded program.
            if (fontSubstitution != null && fontSubstitution.Mappings.ContainsKey("/Default"))
            {
                if (fontSubstitution.Fonts.ContainsKey("/Default"))
                {
                    font.Font = fontSubstitution.Fonts["/Default"].Font;
                    font.IsEmbedded = false;
                }
                else
                {
                    bool rv = LoadEmbeddedFont(font, value, fontType, fontSubstitution.Mappings["/Default"], false, isCidFont);
                    fontSubstitution.Fonts["/Default"] = font;
                }
                return;
            }

            // The standard-font check applies to simple fonts only. A CID font with no embedded
            // stream and no mapping always takes the substitute path.
            if (!isCidFont && StandardFontProgram.IsStandardFont(value))
            {
                LoadStandardFont(font, baseFont, true);
            }
            else
            {
                LoadSubstituteFont(font, baseFont, true, isCidFont);
            }
        }

        /// <summary>
        /// Loads the program by name with no stream. Flags is then overwritten with the program's
        /// own flags, which replaces any value read from a descriptor earlier in LoadFontProgram.
        /// </summary>
        private static void LoadStandardFont(RenderingFont font, string fontName, bool hasDescriptor)
        {
            font.IsEmbedded = false;
            font.Font = FontHolder.Load(null, "", fontName, 0, true, false);
            font.Flags = font.Font.Program.FontFlags;
        }

        /// <summary>
        /// Unlike LoadStandardFont, this keeps the Flags already read from the descriptor and
        /// passes the CID flag through to the loader.
        /// </summary>
        private static void LoadSubstituteFont(RenderingFont font, string fontName, bool hasDescriptor, bool isCidFont)
        {
            font.IsEmbedded = false;
            font.Font = FontHolder.Load(null, "", fontName, 0, true, isCidFont);
        }

        /// <summary>
        /// fontType is replaced by the stream dictionary's own Subtype when it has one. The
        /// caller's fontType is only the default.
        /// </summary>
        private static bool LoadEmbeddedFont(RenderingFont font, string fontName, string fontType, PdfCosStream fontStream, bool isCidFont)
        {
            fontType = ((PdfCosDictionary)fontStream).GetKeyValueAsString(PdfNames.Subtype, fontType);
            Stream stream = fontStream.DecodedStream;
            return LoadEmbeddedFont(font, fontName, fontType, stream, true, isCidFont);
        }

        /// <summary>
        /// The stream position is saved before the load and restored after it, so a substitution
        /// stream taken from Mappings can be parsed again later. The result reports whether a
        /// FontHolder was produced.
        /// </summary>
        private static bool LoadEmbeddedFont(RenderingFont font, string fontName, string fontType, Stream fontStream, bool isEmbedded, bool isCidFont)
        {
            long position = fontStream.Position;

            font.IsEmbedded = isEmbedded;
            font.Font = FontHolder.Load(fontStream, fontType, fontName, 0, true, isCidFont);
            fontStream.Position = position;
            return font.Font != null;
        }

        /// <summary>
        /// Добавляет кодировку. Стр. 258 PDF 32000-1:2008
        /// </summary>
        private static void BuildEncoding(RenderingFont font, PdfCosDictionary fontDictionary)
        {
            // Despite the variable name, this is the program of whatever format was loaded.
            // Encoding record selection, encoding names and glyph lookups all go through it.
            FontProgram type1Font = font.Font.Program;
            int i;

            // The symbolic flag decides whether a (3,0) cmap record qualifies and whether
            // StandardEncoding is assumed when no base encoding is given.
            bool isSymbolicFont = (font.Flags & 4) == 4;

            EncodingRecord symbolEncodingRecord = null;

            // This loop reads EncodingRecords.Length without a null check, so the program must
            // always supply the array, possibly empty. When no record matches, the first record
            // stays the default.
            if (type1Font.EncodingRecords != null)
                if (type1Font.EncodingRecords.Length > 0)
                    symbolEncodingRecord = type1Font.EncodingRecords[0];

            FontProgramFormat fontFormat = type1Font.FontFormat;

            // A later match overrides an earlier one, so the last qualifying record wins. For
            // example, a non-symbolic TrueType program with records (3,0), (1,0), (3,1) first
            // picks (1,0) and then (3,1), so (3,1) is selected.
            for (i = 0; i < type1Font.EncodingRecords.Length; i++)
            {
                var rcd = type1Font.EncodingRecords[i];

                if (fontFormat == FontProgramFormat.Type1)
                {
                    if (rcd.PlatformID == 7) symbolEncodingRecord = rcd;
                }
                else if (fontFormat == FontProgramFormat.TrueType)
                {
                    if (rcd.PlatformID == 1 && rcd.EncodingID == 0) symbolEncodingRecord = rcd;
                    else if (rcd.PlatformID == 3 && rcd.EncodingID == 1) symbolEncodingRecord = rcd;
                    else if (isSymbolicFont && rcd.PlatformID == 3 && rcd.EncodingID == 0) symbolEncodingRecord = rcd;
                }
            }

            // When the record array is empty, nothing is selected here, and the program keeps
            // whatever record it already had.
            if (symbolEncodingRecord != null)
                type1Font.SelectedEncodingRecord = symbolEncodingRecord;

            int j = 0;

            // codes[c] ends up holding the glyph index that single-byte code c draws.
            ushort[] codes = new ushort[256];
            string[] charNames = new string[256];

            // An Encoding given as a name selects a named table directly. A dictionary starts from
            // BaseEncoding, or from StandardEncoding for non-embedded non-symbolic fonts, and then
            // applies Differences. With no Encoding at all, the table depends on whether the font
            // is embedded, symbolic or Symbol/ZapfDingbats.
            var encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;

            if (encodingName != null)
            {
                charNames = EncodingGlyphNames.GetNames(encodingName.Value);
            }
            else
            {
                var encoding = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;
                if (encoding != null)
                {
                    PdfCosName baseEncoding = encoding[PdfNames.BaseEncoding] as PdfCosName;
                    if (baseEncoding != null)
                    {
                        charNames = EncodingGlyphNames.GetNames(baseEncoding.Value);
                    }
                    else if (!font.IsEmbedded && !isSymbolicFont)
                    {
                        charNames = EncodingGlyphNames.GetNames(@"/StandardEncoding");
                    }

                    PdfCosArray differences = encoding[PdfNames.Differences] as PdfCosArray;
                    if (differences != null)
                    {
                        // A number sets the current code, and each following name fills that code
                        // and advances it. For example, [32 /space /exclam 65 /A] gives 32 space,
                        // 33 exclam and 65 A. A name for a code outside 0..charNames.Length-1 is
                        // ignored, and a name of length 1 fills nothing and does not advance.
                        for (i = 0; i < differences.Length; i++)
                        {
                            PdfCosNumber diffNumber = differences[i] as PdfCosNumber;
                            if (diffNumber != null)
                            {
                                j = (int)diffNumber.Value;
                            }

                            PdfCosName diffName = differences[i] as PdfCosName;
                            if (diffName != null)
                            {
                                if (j >= 0 && j < charNames.Length)
                                {
                                    if (diffName.Value.Length > 1)
                                    {
                                        // Substring(1) drops the leading slash that name values
                                        // carry, so the stored names are bare glyph names.
                                        charNames[j] = diffName.Value.Substring(1);
                                        j++;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An embedded Type1 program keeps its built-in encoding. The Symbol and
                    // ZapfDingbats tables are reached only by embedded non-Type1 fonts or
                    // non-embedded symbolic fonts. If no branch matches, charNames stays the fresh
                    // all-null array.
                    if (font.IsEmbedded && font.Font.Program.FontFormat == FontProgramFormat.Type1)
                    {
                        charNames = ((Type1FontProgram)font.Font.Program).EncodingNames;
                    }
                    else if (!font.IsEmbedded && !isSymbolicFont)
                    {
                        charNames = EncodingGlyphNames.GetNames(@"/StandardEncoding");
                    }
                    else if (font.Font.Program.FontName == "Symbol")
                    {
                        charNames = EncodingGlyphNames.GetNames(@"/Symbol");
                    }
                    else if (font.Font.Program.FontName == "ZapfDingbats")
                    {
                        charNames = EncodingGlyphNames.GetNames(@"/ZapfDingbats");
                    }
                }
            }

            // Names are assigned before the code pass so that GetGlyphIndex sees the current
            // encoding.
            type1Font.EncodingNames = charNames;

            // The first pass maps each code through the program's selected encoding. The
            // format-specific passes below overwrite entries that have a name.
            for (i = 0; i < 256; i++)
            {
                codes[i] = (ushort)type1Font.GetGlyphIndex(i);
            }

            // The dictionary's Subtype, not the program format, picks the lookup strategy nm. For
            // example, a /TrueType dictionary backed by a standard or CFF program is resolved by
            // name as Type1. An unlisted subtype keeps the program's format.
            string subtype = fontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");

            FontProgramFormat nm = fontFormat;

            switch (subtype)
            {
                // For a substitute program, its own Type1SubtypeFormat overrides the plain Type1
                // choice.
                case "/Type1":
                    nm = FontProgramFormat.Type1;
                    if (type1Font is SubstituteFontProgram)
                    {
                        nm = ((SubstituteFontProgram)type1Font).Type1SubtypeFormat;
                    }
                    break;
                case "/MMType1":
                    nm = FontProgramFormat.Type1;
                    break;
                case "/TrueType":
                    if (type1Font is StandardFontProgram || type1Font is CffFontProgram)
                    {
                        nm = FontProgramFormat.Type1;
                    }
                    else
                    {
                        nm = FontProgramFormat.TrueType;
                    }
                    break;
                case "/CIDFontType0":
                    nm = FontProgramFormat.Type1;
                    break;
                case "/CIDFontType2":
                    nm = FontProgramFormat.TrueType;
                    break;
            }


            // In Type1-style lookup, each named code gets the glyph found by its name. Codes with
            // no name keep their first-pass index.
            if (nm == FontProgramFormat.Type1)
            {
                for (i = 0; i < 256; i++)
                {
                    if (charNames[i] != null)
                    {
                        codes[i] = (ushort)type1Font.GetGlyphIndexByName(charNames[i]);
                    }
                }
            }
            else if (nm == FontProgramFormat.TrueType)
            {
                // For non-symbolic fonts with a platform-3 record, the name is mapped to a Unicode
                // value through the Adobe glyph list, and that value is looked up in the cmap. For
                // example, "A" gives U+0041, which is then looked up. Unknown names give 0 and map
                // to glyph 0.
                if (!isSymbolicFont && type1Font.SelectedEncodingRecord != null && type1Font.SelectedEncodingRecord.PlatformID == 3)
                {
                    for (i = 0; i < 256; i++)
                    {
                        if (charNames[i] != null)
                        {
                            int nc = PdfAdobeGlyphList.LookupGlyphCode(charNames[i]);
                            if (nc == 0)
                                codes[i] = 0;
                            else codes[i] = (ushort)type1Font.GetGlyphIndex(nc);
                        }

                    }
                }
                else if (!isSymbolicFont && type1Font.SelectedEncodingRecord != null && type1Font.SelectedEncodingRecord.PlatformID == 1)
                {
                    // For a Mac record, a name's position in the MacRoman table is looked up in
                    // the cmap. A result of -1 (not found) or 0 falls back to lookup by name.
                    for (i = 0; i < 256; i++)
                    {
                        if (charNames[i] != null)
                        {
                            j = Array.IndexOf(EncodingGlyphNames.MacRoman, charNames[i]);
                            if (j <= 0)
                                codes[i] = (ushort)type1Font.GetGlyphIndexByName(charNames[i]);
                            else codes[i] = (ushort)type1Font.GetGlyphIndex(j);
                        }
                    }
                }
                else if (type1Font.SelectedEncodingRecord == null || type1Font.SelectedEncodingRecord.Encoding != PdfFontEncoding.lastUri)
                {
                    // Otherwise, unless the selected record's Encoding is PdfFontEncoding.lastUri,
                    // lookup is by name, and a zero result falls back to using the code itself in
                    // the cmap. In the lastUri case, the first-pass indices stay.
                    for (i = 0; i < 256; i++)
                    {
                        if (charNames[i] != null)
                        {
                            codes[i] = (ushort)type1Font.GetGlyphIndexByName(charNames[i]);
                            if (codes[i] == 0)
                                codes[i] = (ushort)type1Font.GetGlyphIndex(i); // use TrueType supplied encoding (some times is ASCII)
                        }
                    }
                }
            }

            // Codes that reach a glyph but have no name get the default name for their position,
            // so EncodingNames covers every code that draws something.
            for (i = 0; i < 256; i++)
            {
                if (codes[i] != 0 && charNames[i] == null)
                {
                    charNames[i] = EncodingGlyphNames.DefaultNames[i];
                }
            }

            // Stores the completed names. The no-Widths fallback in BuildWidths reads them from
            // here.
            type1Font.EncodingNames = charNames;

            font.GlyphMap = codes;

            // Simple fonts get a one-byte identity CMap, and GlyphMap does the actual
            // code-to-glyph translation. The CMap carries a name only when Encoding was given as a
            // name.
            font.EncodingCMap = CMap.CreateIdentity(true, 1);
            if (encodingName != null)
                font.EncodingCMap.Name = encodingName.Value;
        }

        /// <summary>
        /// A scale of 1 keeps Widths values as given, in thousandths of text space.
        /// </summary>
        private static void BuildWidths(RenderingFont font, PdfCosDictionary fontDictionary)
        {
            BuildWidths(font, fontDictionary, 1);
        }

        private static void BuildWidths(RenderingFont font, PdfCosDictionary fontDictionary, double scale)
        {
            // MissingWidth, truncated to ushort, becomes the width of the default range. This is
            // overwritten below when there is no Widths array.
            font.DefaultWidthRange[2] = (ushort)font.MissingWidth;

            PdfCosArray widthArray = fontDictionary[PdfNames.Widths] as PdfCosArray;

            if (widthArray != null)
            {
                int firstChar = (int)fontDictionary.GetKeyValueAsNumber(PdfNames.FirstChar, 0);
                int lastChar = (int)fontDictionary.GetKeyValueAsNumber(PdfNames.LastChar, 0);

                // An invalid FirstChar/LastChar pair collapses to the single code 0. For example,
                // FirstChar 32 with LastChar 300 produces one triple that gives code 0 the first
                // width.
                if (firstChar < 0 || lastChar > 255 || firstChar > lastChar)
                {
                    firstChar = lastChar = 0;
                }

                ushort diffWidth = 0;

                // Each code gets its own triple. If Widths is shorter than the range, the trailing
                // triples stay (0,0,0). For example, FirstChar 32, LastChar 34 and Widths [250
                // 333] give (32,32,250), (33,33,333), (0,0,0).
                font.WidthRanges = new ushort[3 * (lastChar - firstChar + 1)];

                int len = lastChar - firstChar + 1;
                if (len > widthArray.Length)
                {
                    len = widthArray.Length;
                }

                for (int i = 0; i < len; i++)
                {
                    // The width is scaled and then truncated to ushort. Type3 passes FontMatrix
                    // M11 times 1000, so with M11 0.01 a width of 50 becomes 500.
                    diffWidth = (ushort)(widthArray.GetElementAsNumber(i) * scale);
                    font.WidthRanges[3 * i] = (ushort)(i + firstChar);
                    font.WidthRanges[3 * i + 1] = (ushort)(i + firstChar);
                    font.WidthRanges[3 * i + 2] = diffWidth;
                }

                return;
            }

            // Without Widths, every code defaults to 1000, and per-code widths come from standard
            // font metrics for BaseFont, indexed by the encoding names that BuildEncoding set.
            font.DefaultWidthRange = new ushort[3] { 0, 0xFFFF, 1000 };
            string lastValue = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");
            font.WidthRanges = StandardFontProgram.BuildWidthRanges(lastValue, font.Font.Program.EncodingNames);
        }

        private static RenderingFont BuildCidFont(PdfCosDictionary cidFont, PdfCosObject encodingObject, PdfCosStream toUnicodeStream, PdfFontSubstitution fontSubstitution)
        {
            RenderingFont ret = new RenderingFont();

            // A CID font without a descriptor yields null, because program loading depends on the
            // descriptor.
            var fontDescriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;

            if (fontDescriptor == null)
            {
                return null;
            }

            // The ordering key joins Registry and Ordering with a hyphen, for example
            // "Adobe-Japan1". It is used only to pick a Unicode CMap for non-embedded fonts.
            string ordering = "";
            var CIDSystemInfo = cidFont[PdfNames.CIDSystemInfo] as PdfCosDictionary;

            if (CIDSystemInfo != null)
            {
                string registry = CIDSystemInfo.GetKeyValueAsString(PdfNames.Registry, "");
                string orrdering = CIDSystemInfo.GetKeyValueAsString(PdfNames.Ordering, "");
                ordering = registry + "-" + orrdering;
            }

            // Identity-H and Identity-V give two-byte identity CMaps, horizontal and vertical
            // respectively. Any other name is looked up as a predefined CMap.
            PdfCosName tempName = encodingObject as PdfCosName;
            if (tempName != null)
            {
                if (tempName.Value == "/Identity-H")
                {
                    ret.EncodingCMap = CMap.CreateIdentity(true, 2);
                }
                else if (tempName.Value == "/Identity-V")
                {
                    ret.EncodingCMap = CMap.CreateIdentity(false, 2);
                }
                else
                {
                    ret.EncodingCMap = CMap.GetPredefined(tempName.Value);
                }
            }
            else if (encodingObject is PdfCosStream)
            {
                // A stream encoding is recognised by its CMapName. GB-EUC-H is served by the
                // predefined GBK-EUC-H, DLIdent-H becomes a two-byte identity, and any other name
                // is parsed from the stream. A stream without CMapName leaves EncodingCMap unset.
                var cmapName = ((PdfCosDictionary)(encodingObject as PdfCosStream))[PdfNames.CMapName] as PdfCosName;
                if (cmapName != null)
                {
                    if (cmapName.Value == "/GB-EUC-H")
                    {
                        ret.EncodingCMap = CMap.GetPredefined("/GBK-EUC-H");
                    }
                    else if (cmapName.Value == "/DLIdent-H")
                    {
                        ret.EncodingCMap = CMap.CreateIdentity(true, 2);
                    }
                    else
                    {
                        ret.EncodingCMap = CMap.Parse(encodingObject as PdfCosStream);
                    }
                }
            }

            string subType = cidFont.GetKeyValueAsString(PdfNames.Subtype, "");
            // Program selection is the same as for simple fonts, with the descendant's Subtype as
            // the default font type, the CID flag set, and substitution keyed on the descendant's
            // BaseFont.
            LoadFontProgram(ret, fontDescriptor, "", cidFont.GetKeyValueAsString(PdfNames.BaseFont, ""), subType, true, fontSubstitution);

            FontProgram type1Font = ret.Font.Program;

            if (type1Font == null)
            {
                return null;
            }

            FontProgramFormat format = type1Font.FontFormat;

            var cIDToGIDMap = cidFont[PdfNames.CIDToGIDMap] as PdfCosStream;

            // CIDToGIDMap holds big-endian two-byte glyph IDs indexed by CID, capped at 65536
            // entries. For example, bytes 00 05 00 0A map CID 0 to glyph 5 and CID 1 to glyph 10,
            // and an odd trailing byte is dropped by the division by 2.
            if (cIDToGIDMap != null)
            {
                Stream decodedStream = cIDToGIDMap.DecodedStream;
                ret.GlyphMap = new ushort[Math.Min(decodedStream.Length / 2, 0x10000L)];
                for (int i = 0; i < ret.GlyphMap.Length; i++)
                {
                    ret.GlyphMap[i] = (ushort)((decodedStream.ReadByte() << 8) + decodedStream.ReadByte());
                }
            }
            else if (!ret.IsEmbedded)
            {
                // A non-embedded font without a map gets a symbolic encoding record and a Unicode
                // CMap chosen by ordering. An unlisted ordering leaves UnicodeCMap unset.
                type1Font.SelectSymbolicEncodingRecord();

                switch (ordering)
                {
                    case "Adobe-CNS1":
                        {
                            ret.UnicodeCMap = CMap.GetPredefined("/Adobe-CNS1-UCS2");
                            break;
                        }
                    case "Adobe-GB1":
                        {
                            ret.UnicodeCMap = CMap.GetPredefined("/Adobe-GB1-UCS2");
                            break;
                        }
                    case "Adobe-Japan1":
                        {
                            ret.UnicodeCMap = CMap.GetPredefined("/Adobe-Japan1-UCS2");
                            break;
                        }
                    case "Adobe-Japan2":
                        {
                            ret.UnicodeCMap = CMap.GetPredefined("/Adobe-Japan2-UCS2");
                            break;
                        }
                    case "Adobe-Korea1":
                        {
                            ret.UnicodeCMap = CMap.GetPredefined("/Adobe-Korea1-UCS2");
                            break;
                        }
                    default:
                        break;
                }
            }


            // This dereferences EncodingCMap, so an Encoding that is neither a name nor a stream
            // carrying CMapName reaches here with no map set.
            ret.IsHorizontal = ret.EncodingCMap.IsHorizontal;

            // For TrueType or CFF programs, GlyphMap is rebuilt from the CIDToGIDMap stream
            // through PdfNumberReader.ReadUShort, replacing the map built above.
            if (format == FontProgramFormat.TrueType || format == FontProgramFormat.Cff)
            {
                var cIDToGIDMapStream = cidFont[PdfNames.CIDToGIDMap] as PdfCosStream;
                if (cIDToGIDMapStream != null)
                {
                    byte[] tmp = new byte[64];
                    Stream decodedStream = cIDToGIDMapStream.DecodedStream;
                    ret.GlyphMap = new ushort[Math.Min(decodedStream.Length / 2, 0x10000L)];
                    for (int i = 0; i < ret.GlyphMap.Length; i++)
                    {
                        ret.GlyphMap[i] = PdfNumberReader.ReadUShort(decodedStream, tmp);
                    }
                }
            }

            // DW defaults to 1000 and covers the whole CID range 0..0xFFFF wherever W gives no
            // width.
            ushort DW = (ushort)cidFont.GetKeyValueAsNumber(PdfNames.DW, 1000);
            ret.DefaultWidthRange = new ushort[3] { 0, 0xFFFF, DW };

            // W entries are either "c [w1 w2 ...]" for consecutive CIDs or "cFirst cLast w". For
            // example, [1 [500 600] 10 20 700] gives (1,1,500), (2,2,600), (10,20,700).
            var wArray = cidFont[PdfNames.W] as PdfCosArray;

            if (wArray != null)
            {
                PdfCosObject pdfCosObject = null;

                List<ushort> widthRanges = new List<ushort>();

                int num0 = 0;

                int length = wArray.Length;
                for (int i = 0; i < length; i++)
                {
                    // A trailing start CID with nothing after it is dropped.
                    if (i + 1 >= length)
                    {
                        break;
                    }

                    ushort cidFirst = (ushort)wArray.GetElementAsNumber(i);
                    pdfCosObject = wArray[i + 1];
                    PdfCosArray pdfCosArray = pdfCosObject as PdfCosArray;

                    num0 = widthRanges.Count;
                    // Scans back over triples from the last one, leaving num0 before the first
                    // triple whose start exceeds cidFirst. For example, with (10,20,700) already
                    // stored and cidFirst 1, the new triples go in at 0.
                    for (int j = widthRanges.Count - 3; j >= 0; j -= 3)
                    {
                        if (cidFirst >= widthRanges[j]) break;
                        num0 = j;
                    }

                    if (pdfCosArray != null)
                    {
                        int cNum1 = pdfCosArray.Length;
                        for (ushort k = 0; k < cNum1; k++)
                        {
                            ushort wx = (ushort)pdfCosArray.GetElementAsNumber(k);
                            widthRanges.Insert(num0++, (ushort)(cidFirst + k));
                            widthRanges.Insert(num0++, (ushort)(cidFirst + k));
                            widthRanges.Insert(num0++, wx);
                        }

                        // Skips the width array, so the loop's own increment lands on the next
                        // start CID.
                        i++;
                    }
                    else
                    {
                        if (i + 2 >= length)
                        {
                            break;
                        }

                        ushort cidLast = (ushort)wArray.GetElementAsNumber(i + 1);
                        ushort wx = (ushort)wArray.GetElementAsNumber(i + 2);
                        widthRanges.Insert(num0++, cidFirst);
                        widthRanges.Insert(num0++, cidLast);
                        widthRanges.Insert(num0++, wx);
                        // Skips cidLast and the width, so the next iteration reads the next start
                        // CID.
                        i += 2;
                    }
                }

                // When the first range does not start at 0, a (0,0,0) triple is prepended, which
                // gives CID 0 a width of 0. For example, a first triple of (1,1,500) triggers the
                // prepend.
                if (widthRanges.Count > 0 && widthRanges[0] != 0)
                {
                    widthRanges.InsertRange(0, new[] { (ushort)0, (ushort)0, (ushort)0 });
                }

                ret.WidthRanges = widthRanges.ToArray();
            }

            return ret;
        }


        internal static RenderingFont LoadType3Font(PdfCosDictionary fontDictionary)
        {
            string baseFont = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");

            RenderingFont font = new RenderingFont();
            // Creates an empty Type3 program from the type name alone, with no stream or font
            // name. Glyphs come later from CharProcs.
            font.Font = FontHolder.Load(null, PdfNames.Type3.Value, "", 0, false, false);
            Type3FontProgram bitmapFont = font.Font.Program as Type3FontProgram;


            // FontMatrix is applied only when it has exactly six elements. Otherwise, whatever
            // Type3FontMatrix the program already holds stays.
            var fontMatrix = fontDictionary[PdfNames.FontMatrix] as PdfCosArray;

            double[] matrix;
            if (fontMatrix != null)
            {
                if (fontMatrix.Length == 6)
                {
                    matrix = CosArrayConverter.ToDoubleArray(fontMatrix);
                    bitmapFont.Type3FontMatrix = new Graphics.PdfMatrix(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]);
                }
            }
            var fontBBox = fontDictionary[PdfNames.FontBBox] as PdfCosArray;
            if (fontBBox != null)
            {
                // FontBBox only takes effect here with four elements. The transform below reads
                // only the first four.
                if (fontBBox.Length == 4)
                {
                    bitmapFont.FontBBox = CosArrayConverter.ToDoubleArray(fontBBox);
                }
            }
            // This runs even without a FontBBox entry, transforming whatever FontBBox the program
            // already holds through the matrix.
            bitmapFont.FontBBox = bitmapFont.Type3FontMatrix.TransformRectangle(bitmapFont.FontBBox[0], bitmapFont.FontBBox[1], bitmapFont.FontBBox[2], bitmapFont.FontBBox[3]);

            BuildEncoding(font, fontDictionary);
            // Type3 widths are in glyph space, so scaling by M11 times 1000 converts them to the
            // thousandths that the simple-font width ranges use.
            BuildWidths(font, fontDictionary, bitmapFont.Type3FontMatrix.M11 * 1000);

            // When CharProcs is absent, the program has no glyph procedures loaded.
            var charProcs = fontDictionary[PdfNames.CharProcs] as PdfCosDictionary;
            if (charProcs != null)
            {
                bitmapFont.LoadCharProcs(charProcs);
            }

            return font;
        }
    }
}
