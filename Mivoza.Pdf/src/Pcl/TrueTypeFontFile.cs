/*
 * Parses a TrueType font program from a stream into metrics, glyph locations and a
 * character-to-glyph map, and uses them to build a PDF font dictionary and, at save time, the font
 * file to embed. Subclasses supply Open, which fills the table directory and calls ReadTables, and
 * GetTableEntry, through which every table is found. Parse must run first; it runs Open once and
 * checks that metrics were read. During layout, callers mark the glyphs they use and record their
 * text, and CreateFontDictionary puts a holder of this object under /XFPDF:P. BuildFontProgram,
 * CreateToUnicodeMap and CidSet later work from those collected glyphs. A static lookup scans font
 * folders once to find installed fonts by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// TrueType font program: reads the table directory and the tables a PDF font needs (head,
    /// hhea, maxp, hmtx, loca, cmap, name, post, OS/2), maps characters to glyphs, gives glyph
    /// widths, builds the PDF font dictionary and, at save time, the embedded font program
    /// (subset to the glyphs used), its /ToUnicode map and /CIDSet.
    /// Subclasses open the file (Open) and find tables (GetTableEntry).
    /// </summary>
    internal abstract class TrueTypeFontFile
    {
        /// <summary>The font file.</summary>
        protected Stream fontStream;

        /// <summary>Big-endian reads go through this reader while the file is parsed.</summary>
        protected BinaryReader fileReader;

        /// <summary>The offset table.</summary>
        protected OffsetTable offsetTable;

        /// <summary>Table directory by tag.</summary>
        protected Dictionary<string, DirectoryEntry> tableDirectory;

        /// <summary>
        /// Set by Parse before Open runs, so Open runs at most once, even when it throws.
        /// </summary>
        private bool parsed;
        private string postScriptName;
        /// <summary>
        /// Replaced by the head value; a zero there is turned back into 1000, so Scale and
        /// GetGlyphWidth never divide by zero.
        /// </summary>
        private int unitsPerEm = 1000;
        /// <summary>
        /// xMin, yMin, xMax and yMax from head, in font units.
        /// </summary>
        private short[] bounds = new short[4];
        /// <summary>
        /// 0 means loca holds 16-bit offsets stored halved; any other value means 32-bit offsets.
        /// </summary>
        private int indexToLocFormat;
        private int numGlyphs;
        private int numberOfHMetrics;
        /// <summary>
        /// One advance per glyph, with at least one entry, so GetAdvanceWidth can clamp into it.
        /// </summary>
        private ushort[] advances;
        /// <summary>
        /// Holds numGlyphs + 1 entries: glyph g spans glyphOffsets[g] up to glyphOffsets[g + 1]
        /// inside glyf.
        /// </summary>
        private uint[] glyphOffsets;
        private short ascender;
        private short descender;
        private short lineGap;
        private short capHeight;
        private short xHeight;
        private short avgCharWidth;
        private ushort weightClass;
        private double italicAngle;
        private bool fixedPitch;
        /// <summary>
        /// Code point to glyph index, limited to the Basic Multilingual Plane; glyph 0 is not
        /// stored for format 4 and format 0 tables.
        /// </summary>
        private Dictionary<int, int> characterMap = new Dictionary<int, int>();
        /// <summary>
        /// True when the chosen cmap sub-table is platform 3, encoding 0; GetGlyphIndex then also
        /// tries the 0xF000 range.
        /// </summary>
        private bool symbolCharacterMap;
        /// <summary>
        /// Sorted set of glyph indexes shown; the value is always true.
        /// </summary>
        private SortedDictionary<int, bool> usedGlyphs = new SortedDictionary<int, bool>();
        /// <summary>
        /// First text recorded for each glyph, kept sorted by glyph so the /ToUnicode entries come
        /// out in ascending order.
        /// </summary>
        private SortedDictionary<int, string> glyphText = new SortedDictionary<int, string>();
        private bool subset = true;
        /// <summary>
        /// Remembered from the last CreateFontDictionary call; WriteFont builds /CIDSet only when
        /// it is true.
        /// </summary>
        private bool unicode;
        private PdfBlockStream cidSet;

        protected Dictionary<string, DirectoryEntry> Tables
        {
            get { return this.tableDirectory; }
        }

        /// <summary>
        /// Opens the font file and reads its table directory, then calls ReadTables.
        /// </summary>
        protected virtual void Open()
        {
        }

        /// <summary>
        /// The base returns null, so without an override Table finds nothing and ReadTables throws
        /// for the missing head table.
        /// </summary>
        protected virtual DirectoryEntry GetTableEntry(string tag)
        {
            return null;
        }

        /// <summary>
        /// Unsigned 32-bit big-endian value.
        /// </summary>
        protected static uint ReadUInt32(BinaryReader reader)
        {
            // ReadBytes returns fewer bytes at the end of the stream, so the length is checked
            // before the bytes are combined, most significant first: 00 01 00 00 gives 65536.
            byte[] b = reader.ReadBytes(4);
            if (b.Length < 4)
            {
                throw new EndOfStreamException();
            }
            return (uint)((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
        }

        /// <summary>
        /// Unsigned 16-bit big-endian value.
        /// </summary>
        protected static ushort ReadUInt16(BinaryReader reader)
        {
            // Same end-of-stream check as ReadUInt32; 01 F4 gives 500.
            byte[] b = reader.ReadBytes(2);
            if (b.Length < 2)
            {
                throw new EndOfStreamException();
            }
            return (ushort)((b[0] << 8) | b[1]);
        }

        /// <summary>
        /// Reads the data of every table in the directory and parses the ones the PDF font uses.
        /// </summary>
        protected void ReadTables()
        {
            // Every table is loaded whole into its entry, offsets counting from the start of the
            // stream that fileReader reads; Table later returns these bytes.
            foreach (DirectoryEntry entry in this.tableDirectory.Values)
            {
                this.fileReader.BaseStream.Seek(entry.Offset, SeekOrigin.Begin);
                entry.TableData = this.fileReader.ReadBytes((int)entry.Length);
            }

            byte[] head = this.Table("head");
            byte[] hhea = this.Table("hhea");
            byte[] maxp = this.Table("maxp");
            // These three tables give unitsPerEm, bounds, vertical metrics and the glyph count, so
            // parsing cannot go on without them.
            if (head == null || hhea == null || maxp == null)
            {
                throw new Core.Exceptions.PdfInvalidDataException("The TrueType font has no head, hhea or maxp table.");
            }

            // head offsets: unitsPerEm at 18, the four bounds as signed shorts at 36 to 42,
            // indexToLocFormat at 50.
            this.unitsPerEm = U16(head, 18);
            if (this.unitsPerEm == 0)
            {
                this.unitsPerEm = 1000;
            }
            for (int i = 0; i < 4; i++)
            {
                this.bounds[i] = (short)U16(head, 36 + 2 * i);
            }
            this.indexToLocFormat = (short)U16(head, 50);

            // hhea offsets: ascender 4, descender 6, lineGap 8, numberOfHMetrics 34; the casts
            // keep the sign of the first three.
            this.ascender = (short)U16(hhea, 4);
            this.descender = (short)U16(hhea, 6);
            this.lineGap = (short)U16(hhea, 8);
            this.numberOfHMetrics = U16(hhea, 34);

            // numGlyphs sits at offset 4 of maxp in both of its versions.
            this.numGlyphs = U16(maxp, 4);

            // Order matters: metrics and locations need numGlyphs, numberOfHMetrics and
            // indexToLocFormat read above, and ReadOS2 falls back on ascender.
            this.ReadHorizontalMetrics();
            this.ReadLocations();
            this.ReadCharacterMap();
            this.ReadName();
            this.ReadPostScript();
            this.ReadOS2();
        }

        private byte[] Table(string tag)
        {
            DirectoryEntry entry = this.GetTableEntry(tag);
            return entry == null ? null : entry.TableData;
        }

        /// <summary>
        /// A read past the end gives 0 instead of throwing, so a truncated table yields zero fields
        /// rather than failing the parse.
        /// </summary>
        private static int U16(byte[] data, int offset)
        {
            if (offset + 2 > data.Length)
            {
                return 0;
            }
            return (data[offset] << 8) | data[offset + 1];
        }

        /// <summary>
        /// Same bounds rule as U16, for a 32-bit big-endian value.
        /// </summary>
        private static uint U32(byte[] data, int offset)
        {
            if (offset + 4 > data.Length)
            {
                return 0;
            }
            return (uint)((data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]);
        }

        private void ReadHorizontalMetrics()
        {
            byte[] hmtx = this.Table("hmtx");
            // hmtx holds numberOfHMetrics pairs of (advance, left side bearing), 4 bytes each;
            // glyphs past the last pair reuse its advance.
            this.advances = new ushort[Math.Max(this.numGlyphs, 1)];
            ushort last = 0;
            for (int i = 0; i < this.advances.Length; i++)
            {
                // Example: numberOfHMetrics 2 with advances 500 and 600, numGlyphs 4, gives 500,
                // 600, 600, 600. With no hmtx every advance is 0.
                if (hmtx != null && i < this.numberOfHMetrics && 4 * i + 2 <= hmtx.Length)
                {
                    last = (ushort)U16(hmtx, 4 * i);
                }
                this.advances[i] = last;
            }
        }

        private void ReadLocations()
        {
            byte[] loca = this.Table("loca");
            // Without a loca table every offset stays 0, so every glyph reads as empty and
            // WriteFont copies no outlines.
            this.glyphOffsets = new uint[this.numGlyphs + 1];
            if (loca == null)
            {
                return;
            }
            for (int i = 0; i <= this.numGlyphs; i++)
            {
                // Short format stores offset / 2: a stored 0x0010 means byte 32 of glyf.
                this.glyphOffsets[i] = this.indexToLocFormat == 0 ? (uint)(U16(loca, 2 * i) * 2) : U32(loca, 4 * i);
            }
        }

        /// <summary>
        /// Reads the Unicode sub-table (3,10 format 12, or 3,1/0,x format 4), else the symbol one
        /// (3,0), else the Macintosh Roman one (1,0 format 0).
        /// </summary>
        private void ReadCharacterMap()
        {
            byte[] cmap = this.Table("cmap");
            if (cmap == null)
            {
                return;
            }

            // numTables is at offset 2; each encoding record is 8 bytes from offset 4: platform,
            // encoding, then a 32-bit offset to the sub-table.
            int count = U16(cmap, 2);
            int best = -1;
            int bestRank = 0;
            for (int i = 0; i < count; i++)
            {
                int platform = U16(cmap, 4 + 8 * i);
                int encoding = U16(cmap, 6 + 8 * i);
                int offset = (int)U32(cmap, 8 + 8 * i);
                int format = U16(cmap, offset);
                // Ranks: 5 for format 12 Unicode, 4 for format 4 Unicode, 3 for the symbol map, 2
                // for Macintosh Roman, 0 otherwise. A 3,10 record ranks only when it is format 12.
                // Only a strictly higher rank replaces the choice, so the first record of a rank
                // wins.
                int rank = 0;
                if (platform == 3 && encoding == 10 && format == 12)
                {
                    rank = 5;
                }
                else if ((platform == 3 && encoding == 1) || platform == 0)
                {
                    rank = format == 12 ? 5 : (format == 4 ? 4 : 0);
                }
                else if (platform == 3 && encoding == 0)
                {
                    rank = 3;
                }
                else if (platform == 1 && encoding == 0)
                {
                    rank = 2;
                }
                if (rank > bestRank)
                {
                    bestRank = rank;
                    best = offset;
                    this.symbolCharacterMap = platform == 3 && encoding == 0;
                }
            }
            // No usable sub-table leaves characterMap empty, so every GetGlyphIndex call returns
            // -1.
            if (best < 0)
            {
                return;
            }

            int tableFormat = U16(cmap, best);
            if (tableFormat == 4)
            {
                // Format 4 layout: segCountX2 at 6, endCode from 14, a 2-byte pad, then startCode,
                // idDelta and idRangeOffset arrays. With 2 segments: ends at best+14, starts at
                // best+20, deltas at best+24, range offsets at best+28.
                int segments = U16(cmap, best + 6) / 2;
                int ends = best + 14;
                int starts = ends + 2 * segments + 2;
                int deltas = starts + 2 * segments;
                int rangeOffsets = deltas + 2 * segments;
                for (int s = 0; s < segments; s++)
                {
                    int end = U16(cmap, ends + 2 * s);
                    int start = U16(cmap, starts + 2 * s);
                    int delta = U16(cmap, deltas + 2 * s);
                    int rangeOffset = U16(cmap, rangeOffsets + 2 * s);
                    // Code 0xFFFF is skipped; it closes the last segment and maps no character.
                    for (int c = start; c <= end && c != 0xFFFF; c++)
                    {
                        int glyph;
                        if (rangeOffset == 0)
                        {
                            // idDelta is added modulo 65536: code 0x41 with delta 0xFFE3 gives (65
                            // + 65507) & 0xFFFF = 36.
                            glyph = (c + delta) & 0xFFFF;
                        }
                        else
                        {
                            // idRangeOffset counts from its own slot, so the glyph ID for c sits
                            // rangeOffset + 2 * (c - start) bytes past that slot; delta is added
                            // only to a non-zero ID.
                            int address = rangeOffsets + 2 * s + rangeOffset + 2 * (c - start);
                            glyph = U16(cmap, address);
                            if (glyph != 0)
                            {
                                glyph = (glyph + delta) & 0xFFFF;
                            }
                        }
                        // Glyph 0 means no glyph, so the code is left unmapped.
                        if (glyph != 0)
                        {
                            this.characterMap[c] = glyph;
                        }
                    }
                }
            }
            else if (tableFormat == 12)
            {
                // Format 12: nGroups at 12, then 12-byte groups of start code, end code and start
                // glyph from offset 16.
                uint groups = U32(cmap, best + 12);
                for (uint g = 0; g < groups; g++)
                {
                    int at = best + 16 + (int)(12 * g);
                    uint start = U32(cmap, at);
                    uint end = U32(cmap, at + 4);
                    uint glyph = U32(cmap, at + 8);
                    // Codes above 0xFFFF are dropped because lookups take a char. Example: a group
                    // 0x20 to 0x22 starting at glyph 3 maps them to 3, 4 and 5.
                    for (uint c = start; c <= end && c <= 0xFFFF; c++)
                    {
                        this.characterMap[(int)c] = (int)(glyph + c - start);
                    }
                }
            }
            else if (tableFormat == 0)
            {
                // Format 0 is a 256-byte glyph array starting at offset 6 of the sub-table.
                for (int c = 0; c < 256; c++)
                {
                    int glyph = cmap[best + 6 + c];
                    if (glyph != 0)
                    {
                        this.characterMap[c] = glyph;
                    }
                }
            }
        }

        /// <summary>
        /// The PostScript name (name id 6), else the full name (4), without spaces.
        /// </summary>
        private void ReadName()
        {
            byte[] name = this.Table("name");
            string postScript = null;
            string full = null;
            if (name != null)
            {
                // name table: count at 2, string storage offset at 4, then 12-byte records of
                // platform, encoding, language, name id, length and offset.
                int count = U16(name, 2);
                int storage = U16(name, 4);
                for (int i = 0; i < count; i++)
                {
                    int at = 6 + 12 * i;
                    int platform = U16(name, at);
                    int nameId = U16(name, at + 6);
                    int length = U16(name, at + 8);
                    int offset = storage + U16(name, at + 10);
                    if ((nameId != 6 && nameId != 4) || offset + length > name.Length)
                    {
                        continue;
                    }
                    string value = null;
                    if (platform == 3 || platform == 0)
                    {
                        // Platforms 3 and 0 hold UTF-16 big-endian text; platform 1 is read as
                        // ASCII, and other platforms are skipped.
                        value = Encoding.BigEndianUnicode.GetString(name, offset, length);
                    }
                    else if (platform == 1)
                    {
                        value = Encoding.ASCII.GetString(name, offset, length);
                    }
                    if (value == null)
                    {
                        continue;
                    }
                    // The first record of each id wins, whatever its language.
                    if (nameId == 6 && postScript == null)
                    {
                        postScript = value;
                    }
                    if (nameId == 4 && full == null)
                    {
                        full = value;
                    }
                }
            }
            // The PostScript name wins over the full name; spaces are removed, so "My Font Bold"
            // becomes "MyFontBold".
            string result = postScript ?? full ?? "TrueTypeFont";
            this.postScriptName = result.Replace(" ", "");
        }

        private void ReadPostScript()
        {
            byte[] post = this.Table("post");
            if (post != null)
            {
                // italicAngle is 16.16 fixed point at offset 4; the int cast keeps the sign, so
                // 0xFFF40000 gives -12.0. isFixedPitch is the 32-bit value at 12.
                this.italicAngle = (int)U32(post, 4) / 65536.0;
                this.fixedPitch = U32(post, 12) != 0;
            }
        }

        private void ReadOS2()
        {
            byte[] os2 = this.Table("OS/2");
            // Defaults used when OS/2 is missing or older than version 2: cap height equals the
            // ascender, x-height half of it.
            this.capHeight = this.ascender;
            this.xHeight = (short)(this.ascender / 2);
            if (os2 != null)
            {
                this.avgCharWidth = (short)U16(os2, 2);
                this.weightClass = (ushort)U16(os2, 4);
                // sxHeight at 86 and sCapHeight at 88 exist from version 2 on, so the table must
                // be at least 90 bytes.
                if (U16(os2, 0) >= 2 && os2.Length >= 90)
                {
                    this.xHeight = (short)U16(os2, 86);
                    this.capHeight = (short)U16(os2, 88);
                }
            }
        }

        /// <summary>
        /// Parses the font once.
        /// </summary>
        internal void Parse()
        {
            if (this.parsed)
            {
                return;
            }
            this.parsed = true;
            // Rewinds the stream so Open reads the font from its start.
            this.fontStream.Position = 0;
            this.Open();
            // Only ReadTables sets advances, so null means Open never got as far as parsing the
            // tables.
            if (this.advances == null)
            {
                throw new Core.Exceptions.PdfInvalidDataException("The stream does not hold a TrueType font.");
            }
        }

        /// <summary>
        /// The font's PostScript name.
        /// </summary>
        internal string PostScriptName
        {
            get { return this.postScriptName; }
            set { this.postScriptName = value; }
        }

        /// <summary>
        /// True when the embedded font program is subset to the glyphs used.
        /// </summary>
        internal bool IsSubset
        {
            get { return this.subset; }
            set { this.subset = value; }
        }

        /// <summary>
        /// The /CIDSet data of the last font program built (composite fonts that are subset), or
        /// null.
        /// </summary>
        internal PdfBlockStream CidSet
        {
            get { return this.cidSet; }
            set { this.cidSet = value; }
        }

        /// <summary>
        /// Glyph index of the character, or -1 when the font has none. A symbol font's cmap is
        /// also searched at 0xF000 plus the code.
        /// </summary>
        internal int GetGlyphIndex(char c)
        {
            int glyph;
            if (this.characterMap.TryGetValue(c, out glyph))
            {
                return glyph;
            }
            // Symbol fonts place their codes in U+F000 to U+F0FF: 'A' (0x41) is looked up again at
            // 0xF041.
            if (this.symbolCharacterMap && c < 0x100 && this.characterMap.TryGetValue(0xF000 + c, out glyph))
            {
                return glyph;
            }
            return -1;
        }

        /// <summary>
        /// Advance width of the glyph in font units.
        /// </summary>
        internal ushort GetAdvanceWidth(int glyph)
        {
            if (glyph < 0 || this.advances == null || this.advances.Length == 0)
            {
                return 0;
            }
            // A negative glyph gives 0; an index past the array is clamped to the last advance.
            return this.advances[Math.Min(glyph, this.advances.Length - 1)];
        }

        /// <summary>
        /// Advance width of the glyph in thousandths of the text size.
        /// </summary>
        internal double GetGlyphWidth(int glyph)
        {
            // Example: advance 1229 with unitsPerEm 2048 gives 1229 * 1000 / 2048 = about 600.1.
            return this.GetAdvanceWidth(glyph) * 1000.0 / this.unitsPerEm;
        }

        /// <summary>
        /// Marks the glyphs as used, for the subset.
        /// </summary>
        internal void MarkGlyphsUsed(int[] glyphs)
        {
            for (int i = 0; i < glyphs.Length; i++)
            {
                // Negative entries are the -1 of missing characters and are skipped; repeats only
                // set the same key again.
                if (glyphs[i] >= 0)
                {
                    this.usedGlyphs[glyphs[i]] = true;
                }
            }
        }

        /// <summary>
        /// Records which text each glyph of the string shows, for the /ToUnicode map.
        /// </summary>
        internal void RecordGlyphText(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                int glyph = this.GetGlyphIndex(text[i]);
                // Only the first character found for a glyph is kept; later characters that map to
                // the same glyph are ignored.
                if (glyph >= 0 && !this.glyphText.ContainsKey(glyph))
                {
                    this.glyphText[glyph] = text[i].ToString();
                }
            }
        }

        /// <summary>
        /// Builds the font dictionary. unicode makes a Type 0 font with Identity-H encoding (two
        /// bytes per glyph index); otherwise a simple TrueType font with WinAnsiEncoding. An
        /// embedded font carries its program in /XFPDF:P until the document is saved, where
        /// the program is built from the glyphs used.
        /// </summary>
        internal PdfCosDictionary CreateFontDictionary(bool embed, bool unicode)
        {
            // Kept so the later WriteFont knows whether to build /CIDSet.
            this.unicode = unicode;
            // The name keeps its leading slash; an embedded subset gets a fresh tag on each call,
            // such as /ABCDEF+Name.
            string baseFont = "/" + (embed && this.subset ? SubsetTag() + "+" : "") + this.postScriptName;

            PdfCosDictionary descriptor = new PdfCosDictionary();
            descriptor[PdfNames.Type] = PdfNames.FontDescriptor;
            descriptor[PdfNames.FontName] = new PdfCosName(baseFont);
            // PDF font flags: 4 is Symbolic, 32 Nonsymbolic, 1 FixedPitch, 64 Italic.
            int flags = unicode ? 4 : 32;
            if (this.fixedPitch)
            {
                flags |= 1;
            }
            if (this.italicAngle != 0)
            {
                flags |= 64;
            }
            descriptor[PdfNames.Flags] = new PdfCosNumber(flags);
            // Bounds and vertical metrics are scaled into 1000 units per em, the text space of PDF
            // glyph widths.
            descriptor[PdfNames.FontBBox] = new PdfCosArray(new double[] { this.Scale(this.bounds[0]), this.Scale(this.bounds[1]), this.Scale(this.bounds[2]), this.Scale(this.bounds[3]) });
            descriptor[PdfNames.ItalicAngle] = new PdfCosNumber(this.italicAngle);
            descriptor[PdfNames.Ascent] = new PdfCosNumber(this.Scale(this.ascender));
            descriptor[PdfNames.Descent] = new PdfCosNumber(this.Scale(this.descender));
            descriptor[PdfNames.Leading] = new PdfCosNumber(this.Scale(this.lineGap));
            descriptor[PdfNames.CapHeight] = new PdfCosNumber(this.Scale(this.capHeight));
            descriptor[PdfNames.XHeight] = new PdfCosNumber(this.Scale(this.xHeight));
            // StemV is not read from the font: it is 120 for weight class 600 and up, else 80.
            descriptor[PdfNames.StemV] = new PdfCosNumber(this.weightClass >= 600 ? 120 : 80);
            descriptor[PdfNames.AvgWidth] = new PdfCosNumber(this.Scale(this.avgCharWidth));
            descriptor[PdfNames.MaxWidth] = new PdfCosNumber(this.Scale(this.MaxAdvance()));

            PdfCosDictionary font = new PdfCosDictionary();
            font[PdfNames.Type] = PdfNames.Font;
            font[PdfNames.BaseFont] = new PdfCosName(baseFont);

            if (unicode)
            {
                font[PdfNames.Subtype] = PdfNames.Type0;
                font[PdfNames.Encoding] = new PdfCosName("/Identity-H");

                PdfCosDictionary systemInfo = new PdfCosDictionary();
                systemInfo[PdfNames.Registry] = new PdfCosString("Adobe");
                systemInfo[PdfNames.Ordering] = new PdfCosString("Identity");
                systemInfo[PdfNames.Supplement] = new PdfCosNumber(0);

                PdfCosDictionary cidFont = new PdfCosDictionary();
                cidFont[PdfNames.Type] = PdfNames.Font;
                cidFont[PdfNames.Subtype] = PdfNames.CIDFontType2;
                cidFont[PdfNames.BaseFont] = new PdfCosName(baseFont);
                cidFont[PdfNames.CIDSystemInfo] = systemInfo;
                cidFont[PdfNames.FontDescriptor] = descriptor;
                // /DW takes the width of glyph 0 and /W is created empty here.
                cidFont[PdfNames.DW] = new PdfCosNumber(this.GetGlyphWidth(0));
                cidFont[PdfNames.W] = new PdfCosArray();
                // Identity mapping: the two-byte codes written in content are the glyph indexes
                // themselves, which is why a subset keeps every glyph index in place.
                cidFont[PdfNames.CIDToGIDMap] = new PdfCosName("/Identity");

                PdfCosArray descendants = new PdfCosArray();
                descendants.Add(cidFont);
                font[PdfNames.DescendantFonts] = descendants;
            }
            else
            {
                font[PdfNames.Subtype] = PdfNames.TrueType;
                font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                font[PdfNames.FirstChar] = new PdfCosNumber(32);
                font[PdfNames.LastChar] = new PdfCosNumber(255);
                // One width for each code 32 to 255: the WinAnsi code is turned into a Unicode
                // character, then a glyph; codes with no glyph get width 0.
                double[] widths = new double[224];
                for (int code = 32; code < 256; code++)
                {
                    char[] chars = WinAnsiEncoding.Instance.GetChars(code);
                    int glyph = chars != null && chars.Length > 0 ? this.GetGlyphIndex(chars[0]) : -1;
                    widths[code - 32] = glyph >= 0 ? this.GetGlyphWidth(glyph) : 0;
                }
                font[PdfNames.Widths] = new PdfCosArray(widths);
                font[PdfNames.FontDescriptor] = descriptor;
            }

            if (embed)
            {
                // The holder of this object lets the save step call BuildFontProgram once all
                // glyphs of the document are marked.
                font["/XFPDF:P"] = new PdfCosObjectHolder(this);
            }

            return font;
        }

        private double Scale(int value)
        {
            // Rounds to whole units: -434 with unitsPerEm 2048 gives -211.9, rounded to -212.
            return Math.Round(value * 1000.0 / this.unitsPerEm);
        }

        private int MaxAdvance()
        {
            int max = 0;
            for (int i = 0; i < this.advances.Length; i++)
            {
                max = Math.Max(max, this.advances[i]);
            }
            return max;
        }

        private string SubsetTag()
        {
            // Six capital letters made from the font name and the time, so two subsets of one
            // font in a document do not share a name.
            int seed = (this.postScriptName.GetHashCode() ^ Environment.TickCount ^ this.GetHashCode()) & 0x7FFFFFFF;
            // The mask keeps the seed non-negative; letters are base-26 digits, least significant
            // first, so seed 27 gives "BBAAAA".
            char[] tag = new char[6];
            for (int i = 0; i < 6; i++)
            {
                tag[i] = (char)('A' + seed % 26);
                seed /= 26;
            }
            return new string(tag);
        }

        /// <summary>
        /// The /ToUnicode CMap of the glyphs shown (composite fonts).
        /// </summary>
        internal PdfCosObject CreateToUnicodeMap()
        {
            StringBuilder cmap = new StringBuilder();
            cmap.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
            cmap.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
            cmap.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
            cmap.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");

            // glyphText is sorted by glyph, so the copy lists glyphs in ascending order.
            List<KeyValuePair<int, string>> entries = new List<KeyValuePair<int, string>>(this.glyphText);
            // Entries are written in bfchar blocks of at most 100, the limit a CMap block allows.
            for (int start = 0; start < entries.Count; start += 100)
            {
                int count = Math.Min(100, entries.Count - start);
                cmap.Append(count.ToString(CultureInfo.InvariantCulture)).Append(" beginbfchar\n");
                for (int i = start; i < start + count; i++)
                {
                    // Each line maps a 4-digit hex glyph code to the UTF-16 units of its text:
                    // glyph 36 showing "A" gives <0024> <0041>.
                    cmap.AppendFormat(CultureInfo.InvariantCulture, "<{0:X4}> <", entries[i].Key);
                    foreach (char c in entries[i].Value)
                    {
                        cmap.AppendFormat(CultureInfo.InvariantCulture, "{0:X4}", (int)c);
                    }
                    cmap.Append(">\n");
                }
                cmap.Append("endbfchar\n");
            }
            cmap.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");

            // The CMap is all ASCII, so the encoding loses nothing; the stream is stored
            // Flate-compressed.
            byte[] data = Encoding.ASCII.GetBytes(cmap.ToString());
            PdfCosStream stream = new PdfCosStream();
            stream.InternalStream = StreamFilters.FlateEncode(new PdfBlockStream(data));
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            return stream;
        }

        /// <summary>
        /// The font program to embed. A subset keeps every glyph index (the PDF refers to glyphs
        /// by index) but empties the outlines of glyphs not used; glyph 0 and the parts of used
        /// composite glyphs are kept. Only the tables a PDF reader needs are written.
        /// </summary>
        internal PdfBlockStream BuildFontProgram()
        {
            // Without subsetting the file is copied as is, and /CIDSet is cleared because every
            // glyph is present.
            if (!this.subset)
            {
                this.cidSet = null;
                PdfBlockStream whole = new PdfBlockStream();
                this.fontStream.Position = 0;
                this.fontStream.CopyTo(whole);
                whole.Position = 0;
                // A font taken from a collection is written out on its own.
                if (!IsTrueTypeCollection(whole))
                {
                    // A collection file starts with the tag ttcf; then the font is rebuilt alone
                    // with all its glyphs instead of copying the whole collection.
                    return whole;
                }
                return this.WriteFont(false);
            }
            return this.WriteFont(true);
        }

        /// <summary>
        /// Reads the first 4 bytes and rewinds; a shorter stream leaves zeros in the tag and gives
        /// false.
        /// </summary>
        private static bool IsTrueTypeCollection(PdfBlockStream data)
        {
            byte[] tag = new byte[4];
            data.Read(tag, 0, 4);
            data.Position = 0;
            return tag[0] == 't' && tag[1] == 't' && tag[2] == 'c' && tag[3] == 'f';
        }

        private PdfBlockStream WriteFont(bool subsetGlyphs)
        {
            // glyf can be missing, for example in an .otf with other outlines; then the new glyf
            // is empty and every loca offset is 0.
            byte[] glyf = this.Table("glyf");
            SortedDictionary<int, bool> keep = new SortedDictionary<int, bool>();
            // Glyph 0 is always kept; KeepGlyph adds each used glyph and the parts of composite
            // glyphs.
            keep[0] = true;
            foreach (int g in this.usedGlyphs.Keys)
            {
                this.KeepGlyph(g, glyf, keep, 0);
            }

            // New glyf and loca with the same glyph indexes.
            MemoryStream newGlyf = new MemoryStream();
            uint[] newOffsets = new uint[this.numGlyphs + 1];
            // Every index keeps its slot; a dropped glyph gets zero length because its offset
            // equals the next one.
            for (int g = 0; g < this.numGlyphs; g++)
            {
                newOffsets[g] = (uint)newGlyf.Length;
                if (glyf != null && (!subsetGlyphs || keep.ContainsKey(g)))
                {
                    uint start = this.glyphOffsets[g];
                    uint end = this.glyphOffsets[g + 1];
                    // Offsets are checked against glyf so a bad loca entry leaves the glyph empty
                    // instead of reading past the table.
                    if (end > start && end <= glyf.Length)
                    {
                        newGlyf.Write(glyf, (int)start, (int)(end - start));
                        // Each glyph is padded to 4 bytes so the offsets stay aligned.
                        while (newGlyf.Length % 4 != 0)
                        {
                            newGlyf.WriteByte(0);
                        }
                    }
                }
            }
            newOffsets[this.numGlyphs] = (uint)newGlyf.Length;

            // loca is always written with 32-bit offsets, which is why head's indexToLocFormat is
            // set to 1 below.
            byte[] loca = new byte[4 * (this.numGlyphs + 1)];
            for (int g = 0; g <= this.numGlyphs; g++)
            {
                PutU32(loca, 4 * g, newOffsets[g]);
            }

            // A clone, so the parsed head bytes stay unchanged; offset 8 is checkSumAdjustment,
            // zeroed before any checksum is taken and filled in at the end.
            byte[] head = (byte[])this.Table("head").Clone();
            PutU16(head, 50, 1);
            PutU32(head, 8, 0);

            // Ordinal order sorts the directory by tag bytes as TrueType requires, so upper-case
            // tags such as OS/2 come before lower-case ones.
            SortedDictionary<string, byte[]> tables = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
            tables["head"] = head;
            tables["loca"] = loca;
            tables["glyf"] = newGlyf.ToArray();
            // Only these tables are carried over, each when present; any other table of the font
            // is left out.
            string[] copied = new string[] { "hhea", "maxp", "hmtx", "cmap", "cvt ", "fpgm", "prep", "OS/2", "name", "post" };
            for (int i = 0; i < copied.Length; i++)
            {
                byte[] data = this.Table(copied[i]);
                if (data != null)
                {
                    tables[copied[i]] = data;
                }
            }

            MemoryStream output = new MemoryStream();
            int numTables = tables.Count;
            // entrySelector is floor(log2 numTables): 13 tables give 3, searchRange 8 * 16 = 128
            // and rangeShift 13 * 16 - 128 = 80.
            int entrySelector = 0;
            while ((1 << (entrySelector + 1)) <= numTables)
            {
                entrySelector++;
            }
            int searchRange = (1 << entrySelector) * 16;
            byte[] header = new byte[12 + 16 * numTables];
            // sfnt version 1.0, marking TrueType outlines.
            PutU32(header, 0, 0x00010000);
            PutU16(header, 4, numTables);
            PutU16(header, 6, searchRange);
            PutU16(header, 8, entrySelector);
            PutU16(header, 10, numTables * 16 - searchRange);
            // The header is written first to reserve its space; its entries are filled while
            // tables are written and copied over the start of the output afterwards.
            output.Write(header, 0, header.Length);

            int index = 0;
            int headOffset = 0;
            foreach (KeyValuePair<string, byte[]> table in tables)
            {
                int offset = (int)output.Length;
                if (table.Key == "head")
                {
                    headOffset = offset;
                }
                int at = 12 + 16 * index;
                for (int i = 0; i < 4; i++)
                {
                    // Tags are four ASCII characters, so each char fits one byte; "cvt " keeps its
                    // trailing space.
                    header[at + i] = (byte)table.Key[i];
                }
                PutU32(header, at + 4, CheckSum(table.Value));
                PutU32(header, at + 8, (uint)offset);
                PutU32(header, at + 12, (uint)table.Value.Length);
                output.Write(table.Value, 0, table.Value.Length);
                // Each table starts on a 4-byte boundary, as the offsets require.
                while (output.Length % 4 != 0)
                {
                    output.WriteByte(0);
                }
                index++;
            }

            byte[] font = output.ToArray();
            Buffer.BlockCopy(header, 0, font, 0, header.Length);
            // checkSumAdjustment is 0xB1B0AFBA minus the checksum of the whole font, computed
            // while the field is still 0; uint arithmetic wraps.
            PutU32(font, headOffset + 8, 0xB1B0AFBA - CheckSum(font));

            this.cidSet = null;
            // /CIDSet only applies to a subset composite font; in every other case it stays null.
            if (subsetGlyphs && this.unicode)
            {
                // One bit per glyph, most significant bit first: glyph 9 sets 0x40 in byte 1.
                byte[] bits = new byte[(this.numGlyphs + 7) / 8];
                foreach (int g in keep.Keys)
                {
                    bits[g / 8] |= (byte)(0x80 >> (g % 8));
                }
                this.cidSet = new PdfBlockStream(bits);
            }

            PdfBlockStream result = new PdfBlockStream(font);
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// Keeps the glyph and, for a composite glyph, the glyphs it is built from.
        /// </summary>
        private void KeepGlyph(int glyph, byte[] glyf, SortedDictionary<int, bool> keep, int depth)
        {
            // && binds before ||: a glyph already kept stops the walk, except glyph 0, which
            // WriteFont marks in advance and which must still be walked. The depth limit stops
            // cycles among composite glyphs.
            if (glyph < 0 || glyph >= this.numGlyphs || keep.ContainsKey(glyph) && glyph != 0 || depth > 16)
            {
                return;
            }
            keep[glyph] = true;
            if (glyf == null)
            {
                return;
            }
            int start = (int)this.glyphOffsets[glyph];
            int end = (int)this.glyphOffsets[glyph + 1];
            // A glyph header is 10 bytes; a negative numberOfContours marks a composite glyph, and
            // only those list components.
            if (end - start < 10 || end > glyf.Length || (short)U16(glyf, start) >= 0)
            {
                return;
            }
            int at = start + 10;
            while (at + 4 <= end)
            {
                // Each component record starts with its flags and the component glyph index.
                int flags = U16(glyf, at);
                int component = U16(glyf, at + 2);
                this.KeepGlyph(component, glyf, keep, depth + 1);
                // With flag 0x0001 the two arguments take 2 bytes each, otherwise 1 byte each.
                at += 4 + ((flags & 0x0001) != 0 ? 4 : 2);
                // The transform that follows is 2 bytes for one scale (0x0008), 4 for separate x
                // and y scales (0x0040), or 8 for a 2x2 matrix (0x0080).
                if ((flags & 0x0008) != 0)
                {
                    at += 2;
                }
                else if ((flags & 0x0040) != 0)
                {
                    at += 4;
                }
                else if ((flags & 0x0080) != 0)
                {
                    at += 8;
                }
                // 0x0020 means more components follow; without it the walk ends.
                if ((flags & 0x0020) == 0)
                {
                    break;
                }
            }
        }

        private static uint CheckSum(byte[] data)
        {
            uint sum = 0;
            // Sums big-endian 32-bit words, the last one zero-padded, so bytes 01 02 03 count as
            // 0x01020300; overflow wraps.
            for (int i = 0; i < data.Length; i += 4)
            {
                uint word = 0;
                for (int j = 0; j < 4; j++)
                {
                    word = (word << 8) | (i + j < data.Length ? data[i + j] : (byte)0);
                }
                sum += word;
            }
            return sum;
        }

        /// <summary>
        /// Writes the low 16 bits, most significant byte first; higher bits are dropped.
        /// </summary>
        private static void PutU16(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        private static void PutU32(byte[] data, int offset, uint value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        /// <summary>
        /// Case-insensitive map from font name to file path, built on the first lookup and shared
        /// by all callers under the type lock.
        /// </summary>
        private static Dictionary<string, string> fontFiles;

        /// <summary>
        /// Finds an installed TrueType font by family, full or PostScript name (the system font
        /// folder, /usr/share/fonts, /system/fonts) and returns its file, or null.
        /// </summary>
        internal static Stream FindInstalledFont(string fontName, int index)
        {
            // The whole call runs under the lock, so concurrent callers wait for one folder scan
            // and then read the shared map.
            lock (typeof(TrueTypeFontFile))
            {
                if (fontFiles == null)
                {
                    fontFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    // Folders that are empty paths or do not exist on this system are skipped.
                    string[] folders = new string[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts", "/system/fonts" };
                    foreach (string folder in folders)
                    {
                        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                        {
                            continue;
                        }
                        // Subfolders are searched too; only .ttf and .otf files are opened.
                        foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories))
                        {
                            string extension = Path.GetExtension(file).ToLowerInvariant();
                            if (extension != ".ttf" && extension != ".otf")
                            {
                                continue;
                            }
                            try
                            {
                                using (FileStream stream = System.IO.File.OpenRead(file))
                                {
                                    foreach (string name in ReadFamilyNames(stream))
                                    {
                                        // The first file found for a name keeps it; the order
                                        // follows the folder list, then the order of GetFiles.
                                        if (!fontFiles.ContainsKey(name))
                                        {
                                            fontFiles[name] = file;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                string path;
                if (fontName != null && fontFiles.TryGetValue(fontName, out path))
                {
                    // The whole file is read into memory, so the returned stream does not hold the
                    // file open; an unknown or null name gives null.
                    return new MemoryStream(System.IO.File.ReadAllBytes(path));
                }
                return null;
            }
        }

        /// <summary>
        /// Family (1), full (4) and PostScript (6) names from the name table of a font file.
        /// </summary>
        private static List<string> ReadFamilyNames(Stream stream)
        {
            List<string> names = new List<string>();
            BinaryReader reader = new BinaryReader(stream);
            // Skips the sfnt version, then after numTables skips searchRange, entrySelector and
            // rangeShift.
            ReadUInt32(reader);
            int numTables = ReadUInt16(reader);
            reader.ReadBytes(6);
            for (int i = 0; i < numTables; i++)
            {
                // Each table record is 16 bytes: tag, checksum, offset, length.
                uint tag = ReadUInt32(reader);
                ReadUInt32(reader);
                uint offset = ReadUInt32(reader);
                uint length = ReadUInt32(reader);
                // Only the record whose tag equals this value is read; reading stops after it, and
                // a font without it gives no names.
                if (tag != 0x6E616D65)
                {
                    continue;
                }
                stream.Seek(offset, SeekOrigin.Begin);
                byte[] name = reader.ReadBytes((int)length);
                int count = U16(name, 2);
                int storage = U16(name, 4);
                for (int n = 0; n < count; n++)
                {
                    int at = 6 + 12 * n;
                    int platform = U16(name, at);
                    int nameId = U16(name, at + 6);
                    int textLength = U16(name, at + 8);
                    int textOffset = storage + U16(name, at + 10);
                    // Family names (id 1) on platform 3 are taken only for language 0x0409; full
                    // (4) and PostScript (6) names are taken in every language.
                    if ((nameId == 1 && U16(name, at + 4) != 0x0409 && platform == 3) || (nameId != 1 && nameId != 4 && nameId != 6) || textOffset + textLength > name.Length)
                    {
                        continue;
                    }
                    if (platform == 3 || platform == 0)
                    {
                        names.Add(Encoding.BigEndianUnicode.GetString(name, textOffset, textLength));
                    }
                    else if (platform == 1)
                    {
                        names.Add(Encoding.ASCII.GetString(name, textOffset, textLength));
                    }
                }
                break;
            }
            return names;
        }
    }
}
