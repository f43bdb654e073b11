/*
 * Holds the font data shared by all font parsers, chooses a concrete parser from font bytes or
 * names, and turns character codes into cached glyph outlines. Create returns a subclass whose
 * Load fills the protected metric and encoding fields. Code lookup goes GetGlyphIndex, then
 * GetGlyphIndexFromEncoding against selectedEncodingRecord. So a record must be chosen first, by
 * SelectSymbolicEncodingRecord or the SelectedEncodingRecord setter; until then every code maps to
 * glyph 0. GetGlyph then builds each index once through the overridable BuildGlyph and keeps the
 * result in glyphCache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class FontProgram
    {
        /// <summary>
        /// Overwritten by every GetGlyph call, so it holds the font of the latest caller rather
        /// than one fixed font.
        /// </summary>
        private RenderingFont currentFont;
        protected FontProgramFormat fontFormat;
        private int faceCount;
        private int faceIndex;
        private int fontFlags;
        private int optionsDisposed;
        private int glyphCount;
        private string fontName;
        private string parentUri;
        private int currentOutput;
        /// <summary>
        /// While null, GetGlyphIndexFromEncoding returns 0 for every code.
        /// GetGlyphIndexFromEncoding reads this field directly, so an override of the
        /// SelectedEncodingRecord property does not change the base lookup.
        /// </summary>
        protected EncodingRecord selectedEncodingRecord;
        protected string[] encodingNames;
        protected BoundingBox fontBoundingBox;
        protected ushort unitsPerEm;
        protected short ascender;
        protected short descender;
        protected short lineHeight;
        protected short maxAdvanceWidth;
        protected short pathAvailable;
        protected short underlinePosition;
        protected short underlineThickness;
        protected PdfMatrix fontProgramMatrix;
        /// <summary>
        /// Keyed by glyph index and never cleared here, so a rebuilt outline needs a new
        /// FontProgram. Null results are stored too.
        /// </summary>
        private Dictionary<int, GlyphDefinition> glyphCache;

        internal FontProgram()
        {
            // The glyph cache starts empty and is filled lazily by GetGlyph.
            this.glyphCache = new Dictionary<int, GlyphDefinition>();
        }

        internal RenderingFont CurrentFont
        {
            get { return this.currentFont; }
        }

        internal FontProgramFormat FontFormat
        {
            get { return this.fontFormat; }
        }

        internal int FaceCount
        {
            get { return faceCount; }
            set { faceCount = value; }
        }

        internal int FaceIndex
        {
            get { return faceIndex; }
            set { faceIndex = value; }
        }

        internal int FontFlags
        {
            get { return fontFlags; }
            set { fontFlags = value; }
        }

        internal int FreeDrive
        {
            get { return optionsDisposed; }
            set { optionsDisposed = value; }
        }

        internal int GlyphCount
        {
            get { return glyphCount; }
            set { glyphCount = value; }
        }

        internal string FontName
        {
            get { return fontName; }
            set { fontName = value; }
        }

        internal string ToggleDevice
        {
            get { return parentUri; }
            set { parentUri = value; }
        }

        internal int PublishAction
        {
            get { return currentOutput; }
            set { currentOutput = value; }
        }

        internal virtual EncodingRecord SelectedEncodingRecord
        {
            get { return this.selectedEncodingRecord; }
            set { this.selectedEncodingRecord = value; }
        }

        internal virtual string[] EncodingNames
        {
            get { return this.encodingNames; }
            set { this.encodingNames = value; }
        }

        internal BoundingBox FontBoundingBox
        {
            get { return this.fontBoundingBox; }
            set { this.fontBoundingBox = value; }
        }

        internal ushort UnitsPerEm
        {
            get { return this.unitsPerEm; }
            set { this.unitsPerEm = value; }
        }

        internal short Ascender
        {
            get { return this.ascender; }
            set { this.ascender = value; }
        }

        internal short Descender
        {
            get { return this.descender; }
            set { this.descender = value; }
        }

        internal short LineHeight
        {
            get { return this.lineHeight; }
            set { this.lineHeight = value; }
        }

        internal short MaxAdvanceWidth
        {
            get { return this.maxAdvanceWidth; }
            set { this.maxAdvanceWidth = value; }
        }

        internal short DisposeMenuItem
        {
            get { return this.pathAvailable; }
            set { this.pathAvailable = value; }
        }

        internal short UnderlinePosition
        {
            get { return this.underlinePosition; }
            set { this.underlinePosition = value; }
        }

        internal short UnderlineThickness
        {
            get { return this.underlineThickness; }
            set { this.underlineThickness = value; }
        }

        internal PdfMatrix FontMatrix
        {
            get { return this.fontProgramMatrix; }
            set { this.fontProgramMatrix = value; }
        }

        /// <summary>
        /// Picks a parser from the font bytes first and only then from the subtype name, so an
        /// embedded font whose data says otherwise is still read by its content. Returns null when
        /// a stream is given but no probe or subtype matches. A null stream means no embedded
        /// program: Type3 gets its own font, and everything else is resolved from the font name
        /// passed in fontName.
        /// </summary>
        internal static FontProgram Create(Stream stream, string subtype, string fontName, int faceIndex, bool isCidFont)
        {
            FontProgram result = null;
            if (stream != null)
            {
                // Each probe reads from the stream, so the starting offset is saved and restored
                // before every probe and Load. Parsing then starts where the caller left the
                // stream, not at offset zero.
                long position = stream.Position;
                if (TrueTypeFontProgram.IsTrueTypeFont(stream) == true)
                {
                    stream.Position = position;

                    TrueTypeFontProgram trueTypeFont = new TrueTypeFontProgram();
                    // When Load returns bytes, they are parsed again as CFF from a fresh memory
                    // stream and the TrueType object is dropped. When it returns null, the
                    // TrueType object itself is the result.
                    byte[] bytes = trueTypeFont.Load(stream, faceIndex);
                    if (bytes == null)
                        result = trueTypeFont;
                    else
                    {
                        MemoryStream cffStream = new MemoryStream(bytes);
                        CffFontProgram cffFont = new CffFontProgram();
                        cffFont.Load(cffStream, true);
                        result = cffFont;
                    }
                }
                else
                {
                    stream.Position = position;
                    if (Type1FontProgram.IsType1Font(stream) == true)
                    {
                        stream.Position = position;
                        Type1FontProgram type1Font = new Type1FontProgram();
                        type1Font.Load(stream);
                        result = type1Font;
                    }
                    else if (subtype == "/CIDFontType0C" || subtype == "/Type1C")
                    {
                        stream.Position = position;
                        CffFontProgram compactFont = new CffFontProgram();
                        compactFont.Load(stream, true);
                        result = compactFont;
                    }
                    else if (subtype == "/CIDFontType0")
                    {
                        stream.Position = position;
                        Type1FontProgram cidFont = new Type1FontProgram();
                        cidFont.Load(stream);
                        result = cidFont;
                    }
                }
            }
            else if (subtype == "/Type3")
                result = new Type3FontProgram();
            else if (StandardFontProgram.IsStandardFont(fontName) && isCidFont == false)
            {
                // CID fonts never take this branch, even with a standard name. They fall through
                // to SubstituteFontProgram.
                StandardFontProgram standardFont = new StandardFontProgram();
                standardFont.Load(fontName);
                result = standardFont;
            }
            else
            {
                // The fallback for any name that is not a standard font, and for CID fonts without
                // an embedded program.
                SubstituteFontProgram substituteFont = new SubstituteFontProgram();
                substituteFont.Load(fontName);
                result = substituteFont;
            }
            return result;
        }

        /// <summary>
        /// The base has no glyph names and returns 0 for every name. Callers treat 0 as not found.
        /// </summary>
        internal virtual int GetGlyphIndexByName(string stream)
        {
            return 0;
        }

        internal int GetGlyphIndex(int code)
        {
            // Three lookups are tried in order, each only if the one before gave 0. The first is
            // the code itself. The second is the code shifted into the 0xF000 block, where
            // symbolic character maps often place their glyphs. For example, code 0x41 with no
            // entry is retried as 0xF041.
            int glyphIndex = this.GetGlyphIndexFromEncoding(code);

            if (glyphIndex == 0)
                glyphIndex = this.GetGlyphIndexFromEncoding(0xF000 + code);

            if (glyphIndex == 0 && code == 0x22EF)//midline horizontal ellipsis 
                glyphIndex = this.GetGlyphIndexFromEncoding(0x2026);//horizontal ellipsis 

            return glyphIndex;
        }

        internal virtual int GetGlyphIndexFromEncoding(int code)
        {
            // The cast to char keeps only the low 16 bits of the code, so 0x1F600 is looked up as
            // 0xF600.
            if (this.selectedEncodingRecord != null)
            {
                if (this.selectedEncodingRecord.EncodingMap.ContainsKey((char)code) == true)
                    return this.selectedEncodingRecord.EncodingMap[(char)code];
            }
            return 0;
        }

        /// <summary>
        /// Glyphs are cached per glyph index for the life of this object, and the first result,
        /// including a null one, is reused. The layout passed in is stored on every call, even on a
        /// cache hit, so CurrentFont always reflects the most recent caller.
        /// </summary>
        internal GlyphDefinition GetGlyph(int glyphIndex, RenderingFont font)
        {
            this.currentFont = font;

            if (this.glyphCache.ContainsKey(glyphIndex) == true)
                return this.glyphCache[glyphIndex];

            // A null from BuildGlyph is cached as well, so a missing outline is not rebuilt on
            // later calls.
            GlyphDefinition glyph = this.BuildGlyph(glyphIndex);
            this.glyphCache[glyphIndex] = glyph;

            return glyph;
        }

        /// <summary>
        /// Selects the symbolic character map used by GetGlyphIndexFromEncoding. Leaves the current map unchanged
        /// when nothing qualifies.
        /// </summary>
        internal void SelectSymbolicEncodingRecord()
        {
            // The search runs in two passes, each from the last record back to the first, so among
            // equal candidates the later record wins. The first pass wants an MSSymbolic record
            // with the platform/encoding pair 3/10 or 0/4. The second pass takes any MSSymbolic
            // record. EncodingRecords is read on every step; in the base class it returns a new
            // empty array, so both loops do nothing.
            if (this.EncodingRecords != null)
            {
                for (int index = this.EncodingRecords.Length - 1; index >= 0; index--)
                {
                    if (this.EncodingRecords[index] != null)
                    {
                        if (this.EncodingRecords[index].Encoding == PdfFontEncoding.MSSymbolic)
                        {
                            if ((this.EncodingRecords[index].PlatformID == 3 && this.EncodingRecords[index].EncodingID == 10) || (this.EncodingRecords[index].PlatformID == 0 && this.EncodingRecords[index].EncodingID == 4))
                            {
                                // Records with an empty map are skipped, so a symbolic record with
                                // no entries cannot replace the current map.
                                if (this.EncodingRecords[index].EncodingMap.Count > 0)
                                {
                                    this.selectedEncodingRecord = this.EncodingRecords[index];
                                    return;
                                }
                            }
                        }
                    }
                }

                // Used only when no record passed the first pass. It drops the platform and
                // encoding check but still requires a non-empty map.
                for (int activeValues = this.EncodingRecords.Length - 1; activeValues >= 0; activeValues--)
                {
                    if (this.EncodingRecords[activeValues] != null)
                    {
                        if (this.EncodingRecords[activeValues].Encoding == PdfFontEncoding.MSSymbolic)
                        {
                            if (this.EncodingRecords[activeValues].EncodingMap.Count > 0)
                            {
                                this.selectedEncodingRecord = this.EncodingRecords[activeValues];
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
