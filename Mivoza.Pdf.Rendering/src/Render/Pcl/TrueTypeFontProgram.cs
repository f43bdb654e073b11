/*
 * Parses a TrueType or OpenType font, or one face of a collection, from a seekable stream into the
 * metrics, character maps and glyph data that FontProgram uses. Load drives the whole process. It
 * reads the collection header, seeks to the chosen face's table directory and records where each
 * table lies. It then either returns the raw CFF table bytes, or reads the individual tables in a
 * fixed order and derives ascender, descender, line height and underline metrics from them. The
 * table readers share one scratch buffer and the stream, and each one seeks to its own table
 * first. Glyph outlines are built on demand through BuildGlyph.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Services;
using TrueType = Mivoza.Pdf.Graphics.Fonts.TrueType;
using PdfTrueTypeTags = Mivoza.Pdf.Graphics.Fonts.TrueType.PdfTrueTypeTags;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Nothing here is usable until Load has run. Before that, the tables, loca offsets and glyf
    /// data are all null.
    /// </summary>
    internal class TrueTypeFontProgram : FontProgram
    {
        /// <summary>
        /// Scratch buffer handed to every PdfNumberReader call in this class. It is allocated once
        /// and reused for every field read.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Face offsets filled by ReadCollectionHeader. It starts as an empty header, so its offset
        /// array is never null.
        /// </summary>
        private TrueTypeCollectionHeader collectionHeader;
        /// <summary>
        /// The sfnt header of the selected face. Its NumTables bounds the directory loop.
        /// </summary>
        private TrueType.OffsetTable offsetTable;
        private TrueType.HeadTable headTable;
        private TrueType.MaxpTable maxpTable;
        private TrueType.CmapTable cmapTable;
        private TrueType.PostTable postTable;
        private TrueType.HheaTable hheaTable;
        private TrueType.HmtxTable hmtxTable;
        private TrueType.OS2Table os2Table;
        /// <summary>
        /// Maps each tag to its directory entry, built by ReadTableDirectory. It holds only entries
        /// whose data fits inside the stream, and a repeated tag keeps the last entry read.
        /// </summary>
        private Dictionary<PdfTrueTypeTags, TrueType.DirectoryEntry> tableDirectory;
        /// <summary>
        /// Holds one more entry than the glyph count, so the data of glyph i lies between offsets i
        /// and i+1 within glyfData. Stays null when the font has no loca table.
        /// </summary>
        private int[] locaOffsets;
        /// <summary>
        /// A copy of the whole glyf table, so later glyph reads work from memory rather than from
        /// the source stream.
        /// </summary>
        private MemoryStream glyfData;

        internal TrueTypeFontProgram()
        {
            buffer = new byte[1024];
            collectionHeader = new TrueTypeCollectionHeader();
            // The format is fixed to TrueType here. Load does not change it, even when it takes
            // the CFF path.
            this.fontFormat = FontProgramFormat.TrueType;
        }

        internal TrueType.HmtxTable HmtxTable
        {
            get { return this.hmtxTable; }
        }

        internal int[] LocaOffsets
        {
            get { return this.locaOffsets; }
        }

        internal MemoryStream GlyfData
        {
            get { return this.glyfData; }
        }

        /// <summary>
        /// Null before a cmap table has been read. That covers the time before Load, a Load that
        /// took the CFF path, and a font with no cmap.
        /// </summary>
        internal override TrueType.EncodingRecord[] EncodingRecords
        {
            get
            {
                if (this.cmapTable == null)
                {
                    return null;
                }

                return this.cmapTable.EncodingRecords;
            }
        }

        /// <summary>
        /// Checks only the first four bytes, against the four tags and two numeric values accepted
        /// here. The value is read without seeking back, so the caller has to reposition the stream
        /// before calling Load.
        /// </summary>
        internal static bool IsTrueTypeFont(Stream stream)
        {
            long signature = PdfNumberReader.ReadUInt(stream, new byte[8]);
            if (signature == 0x74746366 /*ttcf*/ || signature == 0x74727565 /*true*/ || signature == 0x74797031  /*typ1*/ || signature == 0x4F54544F /*OTTO*/)
            {
                return true;
            }
            if (signature == 0x10000 || signature == 0x20000) return true;
            return false;
        }

        /// <summary>
        /// Returns the CFF table bytes when the face has a CFF table; otherwise it fills the
        /// metrics and returns null. A negative faceIndex is treated as 0, and an index at or
        /// beyond the face count throws ArgumentOutOfRangeException.
        /// </summary>
        internal byte[] Load(Stream stream, int faceIndex)
        {
            // font signature
            this.ReadCollectionHeader(stream);

            if (faceIndex < 0) faceIndex = 0;

            if (faceIndex >= collectionHeader.TableDirectoryOffsets.Length)
                throw new ArgumentOutOfRangeException("faceIndex");

            // Offsets in the collection header are already absolute stream positions, so seeking
            // from the beginning lands on the face's table directory.
            stream.Seek(collectionHeader.TableDirectoryOffsets[faceIndex], SeekOrigin.Begin);

            // table directory
            this.ReadOffsetTable(stream);

            // directory entries
            this.ReadTableDirectory(stream);

            // The CFF path returns before FaceCount, FaceIndex and every metric are set, so they
            // keep whatever values they had before.
            if (tableDirectory.ContainsKey(PdfTrueTypeTags.CffTable))
            {
                byte[] cffData = this.ReadCffTable(stream);
                return cffData;
            }

            this.FaceCount = collectionHeader.TableDirectoryOffsets.Length;
            this.FaceIndex = faceIndex;

            // font tables
            this.ReadTables(stream);

            // head, maxp and hhea are present at this point, because their readers throw when
            // these tables are missing. hmtx, OS/2, post, loca and glyf may still be absent.
            this.GlyphCount = (int)maxpTable.NumGlyphs;
            this.fontBoundingBox = new BoundingBox(headTable.Bounds[0], headTable.Bounds[1], headTable.Bounds[2], headTable.Bounds[3]);
            this.unitsPerEm = headTable.UnitsPerEm;

            this.ascender = (short)hheaTable.Ascender;
            this.descender = (short)hheaTable.Descender;
            // Line height adds the hhea line gap to the ascender-to-descender span. Ascender 1900,
            // descender -500 and gap 0 give 2400 font units.
            this.LineHeight = (short)(this.ascender - this.descender + hheaTable.LineGap);

            // Used only when hhea gives both ascender and descender as zero and an OS/2 table was
            // read. The typo values win if either of them is non-zero. Otherwise the Windows
            // values are used with the descent negated: WinAscent 1000 and WinDescent 300 give
            // ascender 1000, descender -300 and line height 1300.
            if (ascender == 0 && descender == 0 && os2Table != null)
            {
                if (os2Table.TypoAscender != 0 || os2Table.TypoDescender != 0)
                {
                    this.ascender = os2Table.TypoAscender;
                    this.descender = os2Table.TypoDescender;
                    this.lineHeight = (short)(this.ascender - this.descender + os2Table.TypoLineGap);
                }
                else
                {
                    this.ascender = (short)os2Table.WinAscent;
                    this.descender = (short)(-os2Table.WinDescent);
                    this.lineHeight = (short)(this.ascender - this.descender);
                }
            }

            this.maxAdvanceWidth = (short)hheaTable.AdvanceWidthMax;

            this.pathAvailable = this.lineHeight;

            if (postTable != null)
            {
                // The position is lowered by half the thickness, using integer division. Position
                // -100 with thickness 50 gives -125, and thickness 51 also subtracts only 25.
                this.underlinePosition = (short)(postTable.UnderlinePosition - postTable.UnderlineThickness / 2);

                this.underlineThickness = (short)(this.postTable.UnderlineThickness);
            }

            this.fontProgramMatrix = new PdfMatrix();
            // Called last, after every table reader has run and the font matrix has been reset.
            this.SelectSymbolicEncodingRecord();

            return null;
        }

        private void ReadCollectionHeader(Stream stream)
        {
            // The tag is set to the collection tag whether or not the stream is actually a
            // collection.
            this.collectionHeader.Tag = 0x74746366; //ttcf

            // Start of the font data. Collection offsets are stored relative to this position, and
            // a single font's directory begins right here.
            long offset = stream.Position;
            long signature = PdfNumberReader.ReadUInt(stream, this.buffer);

            if (signature == 0x74746366)
            {
                PdfNumberReader.ReadUInt(stream, this.buffer);
                uint numFonts = PdfNumberReader.ReadUInt(stream, this.buffer);
                this.collectionHeader.TableDirectoryOffsets = new long[numFonts];
                for (uint k = 0; k < numFonts; k++)
                {
                    // Each face offset becomes a stream position by adding the start. At start 0,
                    // offsets 12 and 500 put the faces at 12 and 500; at start 100 they sit at 112
                    // and 600.
                    this.collectionHeader.TableDirectoryOffsets[k] = offset + PdfNumberReader.ReadUInt(stream, this.buffer);
                }
                return;
            }

            // A plain font is handled as a collection of one whose directory starts where the
            // signature was read. Load's seek therefore goes back and re-reads that signature as
            // the sfnt version.
            this.collectionHeader.Version = 0x10000;
            this.collectionHeader.TableDirectoryOffsets = new long[1];
            this.collectionHeader.TableDirectoryOffsets[0] = offset;
        }

        private void ReadOffsetTable(Stream stream)
        {
            this.offsetTable = new TrueType.OffsetTable();

            // The fields are read back to back in table order. NumTables is the only one the rest
            // of the class relies on.
            this.offsetTable.SfntVersion = PdfNumberReader.ReadUInt(stream, this.buffer);
            this.offsetTable.NumTables = PdfNumberReader.ReadUShort(stream, this.buffer);
            this.offsetTable.SearchRange = PdfNumberReader.ReadUShort(stream, this.buffer);
            this.offsetTable.EntryRange = PdfNumberReader.ReadUShort(stream, this.buffer);
            this.offsetTable.RangeShift = PdfNumberReader.ReadUShort(stream, this.buffer);
        }

        private void ReadTableDirectory(Stream stream)
        {
            this.tableDirectory = new Dictionary<PdfTrueTypeTags, TrueType.DirectoryEntry>();

            for (int i = 0; i < this.offsetTable.NumTables; i++)
            {
                TrueType.DirectoryEntry de = new TrueType.DirectoryEntry();
                de.Tag = PdfNumberReader.ReadUInt(stream, this.buffer);
                de.CheckSum = PdfNumberReader.ReadUInt(stream, this.buffer);
                de.Offset = PdfNumberReader.ReadUInt(stream, this.buffer);
                de.Length = PdfNumberReader.ReadUInt(stream, this.buffer);

                // The sum is taken in long so two large uint values cannot wrap around. For
                // example, offset 4,000,000,000 plus length 500,000,000 overflows 32 bits but
                // compares correctly here. Entries that run past the end of the stream are
                // dropped, so the later readers treat that table as absent.
                if ((long)de.Offset + (long)de.Length <= stream.Length)
                {
                    this.tableDirectory[(PdfTrueTypeTags)de.Tag] = de;
                }
            }
        }

        private void ReadTables(Stream stream)
        {
            // The order matters. head supplies UnitsPerEm and IndexToLocFormat, maxp supplies the
            // glyph count used by post and loca, and hhea supplies the metric count used by hmtx.
            this.ReadHeadTable(stream);
            this.ReadMaxpTable(stream);
            this.ReadCmapTable(stream);
            this.ReadPostTable(stream);
            this.ReadHheaTable(stream);
            this.ReadHmtxTable(stream);
            this.ReadOS2Table(stream);
            this.ReadLocaTable(stream);
            this.ReadGlyfTable(stream);
        }

        private void ReadHeadTable(Stream stream)
        {
            this.headTable = new TrueType.HeadTable();
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.HeadTable))
            {
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.HeadTable];
                // Each table reader seeks to its own directory offset first, so none depends on
                // where the previous reader left the stream.
                stream.Seek(de.Offset, SeekOrigin.Begin);

                headTable.Version = PdfNumberReader.ReadUInt(stream, this.buffer);
                headTable.FontRevision = PdfNumberReader.ReadUInt(stream, this.buffer);

                // Every field is read in table order, even those kept only in locals, because each
                // read moves the stream on to the next field.
                uint checkSumAdjustment = PdfNumberReader.ReadUInt(stream, this.buffer);
                uint magicNumber = PdfNumberReader.ReadUInt(stream, this.buffer);
                headTable.Flags = PdfNumberReader.ReadUShort(stream, this.buffer);
                headTable.UnitsPerEm = PdfNumberReader.ReadUShort(stream, this.buffer);

                // Later width scaling divides by this value, so a zero here rejects the font.
                if (headTable.UnitsPerEm == 0)
                {
                    throw new InvalidOperationException("Invalid UnitsPerEm entry in head table in TrueType font.");
                }

                headTable.Created1 = PdfNumberReader.ReadInt(stream, this.buffer);
                headTable.Created2 = PdfNumberReader.ReadInt(stream, this.buffer);

                headTable.Modified1 = PdfNumberReader.ReadInt(stream, this.buffer);
                headTable.Modified2 = PdfNumberReader.ReadInt(stream, this.buffer);

                // Kept as xMin, yMin, xMax, yMax in read order; Load turns them into
                // fontBoundingBox.
                headTable.Bounds = new double[4];
                headTable.Bounds[0] = PdfNumberReader.ReadShort(stream, this.buffer);
                headTable.Bounds[1] = PdfNumberReader.ReadShort(stream, this.buffer);
                headTable.Bounds[2] = PdfNumberReader.ReadShort(stream, this.buffer);
                headTable.Bounds[3] = PdfNumberReader.ReadShort(stream, this.buffer);

                headTable.MacStyle = PdfNumberReader.ReadUShort(stream, this.buffer);
                ushort lowestRecPPEM = PdfNumberReader.ReadUShort(stream, this.buffer);

                headTable.FontDirection = PdfNumberReader.ReadShort(stream, this.buffer);
                // IndexToLocFormat decides how ReadLocaTable decodes its offsets.
                headTable.IndexToLocFormat = PdfNumberReader.ReadShort(stream, this.buffer);
                headTable.GlyphDataFormat = PdfNumberReader.ReadShort(stream, this.buffer);
            }
            else
            {
                throw new InvalidOperationException("Invalid TrueType font. head table is missing.");
            }
        }

        private void ReadMaxpTable(Stream stream)
        {
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.MaxpTable))
            {
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.MaxpTable];

                this.maxpTable = new TrueType.MaxpTable();
                stream.Seek(de.Offset, SeekOrigin.Begin);

                // Only the version and the glyph count are read. The glyph count sizes the post
                // name array and the loca offsets.
                maxpTable.Version = PdfNumberReader.ReadInt(stream, this.buffer);
                maxpTable.NumGlyphs = PdfNumberReader.ReadUShort(stream, this.buffer);
            }
            else
            {
                throw new InvalidOperationException("Missing maxp table in TrueType font.");
            }
        }

        private void ReadCmapTable(Stream stream)
        {
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.CmapTable))
            {
                this.cmapTable = new TrueType.CmapTable();
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.CmapTable];
                stream.Seek(de.Offset, SeekOrigin.Begin);

                cmapTable.Version = PdfNumberReader.ReadUShort(stream, this.buffer);
                cmapTable.NumTables = PdfNumberReader.ReadUShort(stream, this.buffer);
                // The records are read first as one block, and each subtable is then visited by
                // seeking, because subtable offsets are relative to the start of the cmap table.
                cmapTable.EncodingRecords = new TrueType.EncodingRecord[cmapTable.NumTables];

                for (int i = 0; i < cmapTable.NumTables; i++)
                {
                    cmapTable.EncodingRecords[i] = new TrueType.EncodingRecord();
                    cmapTable.EncodingRecords[i].PlatformID = PdfNumberReader.ReadUShort(stream, this.buffer);
                    cmapTable.EncodingRecords[i].EncodingID = PdfNumberReader.ReadUShort(stream, this.buffer);
                    cmapTable.EncodingRecords[i].Offset = PdfNumberReader.ReadInt(stream, this.buffer);
                    // The encoding is decided from the platform and encoding ids alone, before the
                    // subtable itself is read.
                    cmapTable.EncodingRecords[i].Encoding = TrueTypeFontProgram.GetPlatformEncoding(cmapTable.EncodingRecords[i].PlatformID, cmapTable.EncodingRecords[i].EncodingID);
                }

                for (int i = 0; i < cmapTable.NumTables; i++)
                {
                    // Subtables that would start before the stream or at or past its end are
                    // skipped, leaving their Format and map untouched.
                    if (de.Offset + cmapTable.EncodingRecords[i].Offset < 0) continue;
                    if (de.Offset + cmapTable.EncodingRecords[i].Offset >= stream.Length) continue;

                    stream.Seek(de.Offset + cmapTable.EncodingRecords[i].Offset, SeekOrigin.Begin);

                    cmapTable.EncodingRecords[i].Format = PdfNumberReader.ReadUShort(stream, this.buffer);

                    // For the formats handled below this is the subtable length in bytes. Format 4
                    // uses it to size its glyph id array.
                    int remainingLength = PdfNumberReader.ReadUShort(stream, this.buffer);
                    cmapTable.EncodingRecords[i].Language = PdfNumberReader.ReadUShort(stream, this.buffer);

                    switch (cmapTable.EncodingRecords[i].Format)
                    {
                        // Formats 7 to 12, and any format not listed here, add no map entries.
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                            // These cmap table formats are skipped.
                            break;

                        case 0:
                            // Format 0: Byte encoding table

                            for (ushort glyphIndexArrayIndex = 0; glyphIndexArrayIndex < 256; glyphIndexArrayIndex++)
                            {
                                // Format 0 is a direct table: for all 256 codes, code c maps to
                                // the c-th byte.
                                cmapTable.EncodingRecords[i].EncodingMap[(char)glyphIndexArrayIndex] = PdfNumberReader.ReadByte(stream);
                            }

                            break;

                        case 2:
                            // Format 2: High-byte mapping through table
                            ushort[] subHeaderKeys = new ushort[256];
                            // Each key is a subheader byte offset, so dividing by 8 gives the
                            // subheader index. The largest index sets how many subheaders follow:
                            // a largest key of 16 means three subheaders, 0 to 2.
                            int maxSubHeaderIndex = 0;

                            for (int j = 0; j < subHeaderKeys.Length; j++)
                            {
                                subHeaderKeys[j] = PdfNumberReader.ReadUShort(stream, this.buffer);
                                maxSubHeaderIndex = Math.Max(maxSubHeaderIndex, subHeaderKeys[j] / 8);
                            }

                            ushort[] firstCodes = new ushort[maxSubHeaderIndex + 1];
                            ushort[] entryCounts = new ushort[maxSubHeaderIndex + 1];
                            short[] idDeltas = new short[maxSubHeaderIndex + 1];
                            ushort[] idRangeOffsets = new ushort[maxSubHeaderIndex + 1];
                            long[] idRangeOffsetAddresses = new long[maxSubHeaderIndex + 1];

                            for (int k = 0; k <= maxSubHeaderIndex; k++)
                            {
                                firstCodes[k] = PdfNumberReader.ReadUShort(stream, this.buffer);
                                entryCounts[k] = PdfNumberReader.ReadUShort(stream, this.buffer);
                                idDeltas[k] = PdfNumberReader.ReadShort(stream, this.buffer);
                                // The range offset counts from the position of its own field, so
                                // that position is saved before the field is read.
                                idRangeOffsetAddresses[k] = stream.Position;
                                idRangeOffsets[k] = PdfNumberReader.ReadUShort(stream, this.buffer);
                            }

                            for (int k = 0; k <= maxSubHeaderIndex; k++)
                            {
                                int firstCode = firstCodes[k];
                                // Seeks to the glyph run of subheader k: the saved field position
                                // plus the range offset.
                                stream.Seek(idRangeOffsetAddresses[k] + idRangeOffsets[k], SeekOrigin.Begin);

                                for (int j = 0; j < entryCounts[k]; j++)
                                {
                                    int glyphIndex = PdfNumberReader.ReadUShort(stream, this.buffer);
                                    // The subheader delta is added to every raw glyph value read
                                    // from the run.
                                    glyphIndex += idDeltas[k] % 65536;
                                    for (int h = 0; h < subHeaderKeys.Length; h++)
                                    {
                                        // Subheader 0 maps single bytes, so only the byte equal to
                                        // the code is taken. Any other subheader serves every high
                                        // byte h whose key selects it.
                                        if (subHeaderKeys[h] / 8 != k || (k == 0 && h != firstCode + j)) continue;
                                        // A two-byte code joins high byte h with the low code: h
                                        // 0x81, firstCode 0x40 and j 1 give 0x8141. Single-byte
                                        // codes use firstCode + j alone.
                                        int index = (k == 0 ? 0 : (h << 8)) + (firstCode + j);
                                        cmapTable.EncodingRecords[i].EncodingMap[(char)index] = glyphIndex;
                                    }
                                }
                            }

                            break;

                        case 4:
                            // Segment mapping to delta values
                            ushort segCount = (ushort)(PdfNumberReader.ReadUShort(stream, this.buffer) / 2);
                            ushort searchRange = PdfNumberReader.ReadUShort(stream, this.buffer);
                            ushort entrySelector = PdfNumberReader.ReadUShort(stream, this.buffer);
                            ushort rangeShift = PdfNumberReader.ReadUShort(stream, this.buffer);

                            ushort[] startCodes = new ushort[segCount];
                            ushort[] endCodes = new ushort[segCount];
                            int[] idDelta = new int[segCount];
                            ushort[] idRangeOffset = new ushort[segCount];

                            for (int j = 0; j < segCount; j++)
                            {
                                // The four segment arrays are read one after another, each one
                                // complete before the next, with the pad between end codes and
                                // start codes.
                                endCodes[j] = PdfNumberReader.ReadUShort(stream, this.buffer);
                            }

                            ushort reservedPad = PdfNumberReader.ReadUShort(stream, this.buffer);

                            int glypsCount = 0;
                            for (int j = 0; j < segCount; j++)
                            {
                                startCodes[j] = PdfNumberReader.ReadUShort(stream, this.buffer);
                                if (endCodes[j] != 0xFFFF)
                                {
                                    glypsCount += endCodes[j] - startCodes[j] + 1;
                                }
                            }

                            for (int j = 0; j < segCount; j++)
                            {
                                idDelta[j] = PdfNumberReader.ReadShort(stream, this.buffer);
                            }

                            for (int j = 0; j < segCount; j++)
                            {
                                idRangeOffset[j] = PdfNumberReader.ReadUShort(stream, this.buffer);
                            }

                            // What remains of the subtable after the 16 fixed header bytes and the
                            // four per-segment arrays of 2 bytes each is the glyph id array.
                            // Length 64 with 4 segments leaves 64 - 32 - 16 = 16 bytes, or 8
                            // entries. A negative remainder is clamped, which gives an empty
                            // array.
                            remainingLength -= segCount * 8 + 16;
                            if (remainingLength <= 0) remainingLength = 0;

                            ushort[] glypIdArray = new ushort[remainingLength / 2];
                            for (int j = 0; j < glypIdArray.Length; j++)
                            {
                                glypIdArray[j] = PdfNumberReader.ReadUShort(stream, this.buffer);
                            }

                            int index2 = 0;
                            for (int j = 0; j < segCount; j++)
                            {
                                // Segments that end at 0xFFFF are skipped whole. This also keeps
                                // the ushort loop below from wrapping past its end code.
                                if (endCodes[j] != 0xFFFF)
                                {
                                    for (ushort charCode = startCodes[j]; charCode <= endCodes[j]; charCode++)
                                    {
                                        ushort glypId = 0;
                                        if (idRangeOffset[j] > 0)
                                        {
                                            // Turns the range offset, counted in bytes from the
                                            // segment's own idRangeOffset slot, into an index into
                                            // glypIdArray. For 4 segments, segment 1, range offset
                                            // 8 and code start+2: (8 + 4) / 2 - 5 + 2 = 3.
                                            int l = ((idRangeOffset[j] + (j + 1) * 2) / 2 - (segCount + 1) + (charCode - startCodes[j])) % 65536;
                                            // An index outside the array leaves glyph 0 for that
                                            // code.
                                            if (l >= 0 && l < glypIdArray.Length)
                                            {
                                                glypId = glypIdArray[l];
                                                // A zero taken from the array stays zero; any other
                                                // value gets the segment delta added.
                                                if (glypId != 0)
                                                {
                                                    glypId = (ushort)((glypId + idDelta[j]) % 65536);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without a range offset, the glyph is the code plus
                                            // the delta, reduced to 16 bits: code 65 with delta
                                            // -29 gives glyph 36.
                                            glypId = (ushort)((charCode + idDelta[j]) % 65536);
                                        }

                                        cmapTable.EncodingRecords[i].EncodingMap[(char)charCode] = glypId;

                                        // Codes from 0xF001 up to 0xF8FF are also entered under
                                        // their low byte when that byte has no entry yet. For
                                        // example, 0xF041 also fills 0x41 if 0x41 is still
                                        // unmapped.
                                        if (charCode >= 0xF001 && charCode < 0xF900)
                                        {
                                            ushort charCode2 = (ushort)(charCode & 0xFF);
                                            if (!cmapTable.EncodingRecords[i].EncodingMap.ContainsKey((char)charCode2))
                                            {
                                                cmapTable.EncodingRecords[i].EncodingMap[(char)charCode2] = glypId;
                                            }
                                        }

                                        index2++;
                                    }
                                }
                            }

                            break;

                        case 6:
                            // Trimmed table mapping

                            ushort firstCode2 = PdfNumberReader.ReadUShort(stream, this.buffer);
                            ushort entryCount = PdfNumberReader.ReadUShort(stream, this.buffer);
                            for (ushort j = 0; j < entryCount; j++)
                            {
                                // Format 6 maps a run of consecutive codes starting at firstCode,
                                // one glyph per entry: firstCode 32 with 3 entries covers codes
                                // 32, 33 and 34.
                                cmapTable.EncodingRecords[i].EncodingMap[(char)(ushort)(j + firstCode2)] = PdfNumberReader.ReadUShort(stream, this.buffer);
                            }

                            break;
                    }
                }
            }
        }

        private void ReadPostTable(Stream stream)
        {
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.PostTable))
            {
                this.postTable = new TrueType.PostTable();
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.PostTable];
                // The name array is sized from maxp, which ReadTables has already read at this
                // point.
                this.postTable.GlyphNames = new string[this.maxpTable.NumGlyphs];

                stream.Seek(de.Offset, SeekOrigin.Begin);
                this.postTable.Version = PdfNumberReader.ReadUInt(stream, this.buffer);
                this.postTable.ItalicAngle = PdfNumberReader.ReadUInt(stream, this.buffer);

                // Load uses these two values to compute the underline position and thickness.
                this.postTable.UnderlinePosition = PdfNumberReader.ReadShort(stream, this.buffer);
                this.postTable.UnderlineThickness = PdfNumberReader.ReadShort(stream, this.buffer);

                this.postTable.IsFixedPitch = PdfNumberReader.ReadUInt(stream, this.buffer);

                uint minMemType42 = PdfNumberReader.ReadUInt(stream, this.buffer);
                uint maxMemType42 = PdfNumberReader.ReadUInt(stream, this.buffer);
                uint minMemType1 = PdfNumberReader.ReadUInt(stream, this.buffer);
                uint maxMemType1 = PdfNumberReader.ReadUInt(stream, this.buffer);
            }
        }

        private void ReadHheaTable(Stream stream)
        {
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.HheaTable))
            {
                this.hheaTable = new TrueType.HheaTable();
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.HheaTable];

                stream.Seek(de.Offset, SeekOrigin.Begin);
                
                this.hheaTable.Version = PdfNumberReader.ReadUInt(stream, this.buffer);
                hheaTable.Ascender = PdfNumberReader.ReadShort(stream, this.buffer);
                hheaTable.Descender = PdfNumberReader.ReadShort(stream, this.buffer);
                hheaTable.LineGap = PdfNumberReader.ReadShort(stream, this.buffer);

                hheaTable.AdvanceWidthMax = PdfNumberReader.ReadUShort(stream, this.buffer);
                hheaTable.MinLeftSideBearing = PdfNumberReader.ReadShort(stream, this.buffer);
                hheaTable.MinRightSideBearing = PdfNumberReader.ReadShort(stream, this.buffer);
                hheaTable.XMaxExtent = PdfNumberReader.ReadShort(stream, this.buffer);
                hheaTable.CaretSlopRise = PdfNumberReader.ReadShort(stream, this.buffer);
                hheaTable.CaretSlopRun = PdfNumberReader.ReadShort(stream, this.buffer);
                hheaTable.CaretOffset = PdfNumberReader.ReadShort(stream, this.buffer);
                short reserved1 = PdfNumberReader.ReadShort(stream, this.buffer);
                short reserved2 = PdfNumberReader.ReadShort(stream, this.buffer);
                short reserved3 = PdfNumberReader.ReadShort(stream, this.buffer);
                short reserved4 = PdfNumberReader.ReadShort(stream, this.buffer);
                hheaTable.MetricDataFormat = PdfNumberReader.ReadShort(stream, this.buffer);
                
                this.hheaTable.NumberOfHMetrics = PdfNumberReader.ReadUShort(stream, this.buffer);
            }
            else
            {
                // hhea is required, because Load and the hmtx reader both read from it.
                throw new InvalidOperationException("Missing hhea table in TrueType font.");
            }
        }

        private void ReadHmtxTable(Stream stream)
        {

            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.HmtxTable))
            {
                this.hmtxTable = new TrueType.HmtxTable();
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.HmtxTable];

                stream.Seek(de.Offset, SeekOrigin.Begin);
                // Only NumberOfHMetrics width and bearing pairs are read. The three arrays run
                // parallel by glyph index.
                this.hmtxTable.Widths = new ushort[hheaTable.NumberOfHMetrics];
                this.hmtxTable.AdvanceWidth = new ushort[hheaTable.NumberOfHMetrics];
                this.hmtxTable.LeftSideBearing = new short[hheaTable.NumberOfHMetrics];
                for (int i = 0; i < this.hmtxTable.Widths.Length; i++)
                {
                    ushort glypWidth = PdfNumberReader.ReadUShort(stream, this.buffer);
                    // Widths are rescaled to 1000 units per em with rounding. Advance 1229 at 2048
                    // units per em gives 1229 * 1000 / 2048 = 600.09, plus 0.5, truncated to 600.
                    hmtxTable.Widths[i] = (ushort)((double)glypWidth * 1000 / headTable.UnitsPerEm + 0.5);
                    this.hmtxTable.AdvanceWidth[i] = glypWidth;
                    this.hmtxTable.LeftSideBearing[i] = PdfNumberReader.ReadShort(stream, this.buffer);
                }
            }
        }

        private void ReadOS2Table(Stream stream)
        {
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.OS2Table))
            {
                this.os2Table = new TrueType.OS2Table();

                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.OS2Table];
                stream.Seek(de.Offset, SeekOrigin.Begin);

                // The version decides which of the trailing fields below are read.
                int version = PdfNumberReader.ReadUShort(stream, this.buffer);
                this.os2Table.AvgCharWidth = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.WeightClass = PdfNumberReader.ReadUShort(stream, this.buffer);
                this.os2Table.WidthClass = PdfNumberReader.ReadUShort(stream, this.buffer);
                this.os2Table.Type = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.SubscriptXSize = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.SubscriptYSize = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.SubscriptXOffset = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.SubscriptYOffset = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.SuperscriptXSize = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.SuperscriptYSize = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.SuperscriptXOffset = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.SuperscriptYOffset = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.StrikeoutSize = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.StrikeoutPosition = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.FamilyClass = PdfNumberReader.ReadShort(stream, this.buffer);

                this.os2Table.Panose = new byte[10];
                stream.Read(os2Table.Panose, 0, 10);

                // Skips the 16 bytes between the PANOSE bytes and the vendor id.
                long tmp = stream.Seek(16, SeekOrigin.Current);

                this.os2Table.VendorID = new byte[4];
                int vl = stream.Read(os2Table.VendorID, 0, 4);

                this.os2Table.Selection = PdfNumberReader.ReadUShort(stream, this.buffer);
                this.os2Table.FirstCharIndex = PdfNumberReader.ReadUShort(stream, this.buffer);
                this.os2Table.LastCharIndex = PdfNumberReader.ReadUShort(stream, this.buffer);
                this.os2Table.TypoAscender = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.TypoDescender = PdfNumberReader.ReadShort(stream, this.buffer);
                this.os2Table.TypoLineGap = PdfNumberReader.ReadShort(stream, this.buffer);
                // TypoLeading is derived, not read: ascender 800, descender -200 and gap 90 give
                // 1090.
                this.os2Table.TypoLeading = (short)(this.os2Table.TypoAscender - this.os2Table.TypoDescender + this.os2Table.TypoLineGap);
                this.os2Table.WinAscent = PdfNumberReader.ReadUShort(stream, this.buffer);
                this.os2Table.WinDescent = PdfNumberReader.ReadUShort(stream, this.buffer);

                // The code page ranges default to zero and are overwritten only for versions above
                // 0.
                this.os2Table.CodePageRange1 = 0;
                this.os2Table.CodePageRange2 = 0;

                if (version > 0x00)
                {
                    this.os2Table.CodePageRange1 = (int)PdfNumberReader.ReadUInt(stream, this.buffer);
                    this.os2Table.CodePageRange2 = (int)PdfNumberReader.ReadUInt(stream, this.buffer);
                }

                if (version > 0x01)
                {
                    this.os2Table.XHeight = PdfNumberReader.ReadShort(stream, this.buffer);
                    this.os2Table.CapHeight = PdfNumberReader.ReadShort(stream, this.buffer);
                }
                else
                {
                    // Versions 0 and 1 have no cap height field, so 70% of the em is used,
                    // truncated: 2048 units per em gives 1433. XHeight is left unset in this
                    // branch.
                    this.os2Table.CapHeight = (int)(0.7 * headTable.UnitsPerEm);
                }
            }
        }

        private void ReadLocaTable(Stream stream)
        {
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.LocaTable))
            {
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.LocaTable];

                // The extra slot holds the end offset of the last glyph.
                this.locaOffsets = new int[maxpTable.NumGlyphs + 1];

                stream.Seek(de.Offset, SeekOrigin.Begin);

                // Format 0 stores halved 16-bit offsets, which are doubled here, so a stored 256
                // becomes byte offset 512. The other accepted values read 32-bit offsets, and any
                // other value leaves every slot at 0.
                if (headTable.IndexToLocFormat == 0x00)
                {
                    for (int i = 0; i < locaOffsets.Length; i++)
                    {
                        locaOffsets[i] = (PdfNumberReader.ReadUShort(stream, this.buffer) * 2);
                    }
                }
                else if (headTable.IndexToLocFormat == 0x01 || headTable.IndexToLocFormat == 0x0100)
                {
                    for (int i = 0; i < locaOffsets.Length; i++)
                    {
                        locaOffsets[i] = (int)PdfNumberReader.ReadUInt(stream, this.buffer);
                    }
                }
            }
        }

        private void ReadGlyfTable(Stream stream)
        {
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.GlyfTable))
            {
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.GlyfTable];
                // The buffer is sized from the directory length, which ReadTableDirectory has
                // already checked against the stream length.
                byte[] data = new byte[de.Length];
                stream.Seek(de.Offset, SeekOrigin.Begin);
                stream.Read(data, 0, data.Length);
                this.glyfData = new MemoryStream(data);
            }
        }

        /// <summary>
        /// Returns the whole CFF table as raw bytes, or null when there is none. Load calls it only
        /// after finding the tag.
        /// </summary>
        private byte[] ReadCffTable(Stream stream)
        {
            byte[] charSet = null;
            if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.CffTable))
            {
                TrueType.DirectoryEntry de = this.tableDirectory[PdfTrueTypeTags.CffTable];
                charSet = new byte[de.Length];
                stream.Seek(de.Offset, SeekOrigin.Begin);
                int charSetLength = stream.Read(charSet, 0, charSet.Length);
            }

            return charSet;
        }

        /// <summary>
        /// Maps a platform and encoding id pair to a PdfFontEncoding. Only the pairs listed below
        /// are recognised, and every other pair yields Undefined.
        /// </summary>
        internal static PdfFontEncoding GetPlatformEncoding(int platformID, int encodingId)
        {
            // platform 2: ISO
            if (platformID == 2)
            {
                // On platforms 2 and 0, only an encoding id of -1 is matched.
                if (encodingId == -1) return PdfFontEncoding.Unicode;
            }

            // platform 0: Unicode
            if (platformID == 0
                && encodingId == -1)
            {
                return PdfFontEncoding.Unicode;
            }

            // platform 1: Macintosh, encoding 0: Roman
            if (platformID == 1
                && encodingId == 0)
            {
                return PdfFontEncoding.MacintoshRoman;
            }

            // platform 3: Microsoft
            if (platformID == 3
                && encodingId == 0)
            {
                // On platform 3, encoding 0 is treated as Symbol, while encodings 1 and 10 both
                // map to Unicode.
                return PdfFontEncoding.Symbol;
            }

            if (platformID == 3
                && encodingId == 10)
            {
                return PdfFontEncoding.Unicode;
            }

            if (platformID == 3
                && encodingId == 1)
            {
                return PdfFontEncoding.Unicode;
            }

            if (platformID == 3
                && encodingId == 2)
            {
                return PdfFontEncoding.ShiftJIS;
            }

            if (platformID == 3
                && encodingId == 3)
            {
                return PdfFontEncoding.PRC;
            }

            if (platformID == 3
                && encodingId == 4)
            {
                return PdfFontEncoding.Big5;
            }

            if (platformID == 3
                && encodingId == 5)
            {
                return PdfFontEncoding.Wansung;
            }

            if (platformID == 3
                && encodingId == 6)
            {
                return PdfFontEncoding.Johab;
            }

            return PdfFontEncoding.Undefined;
        }

        protected override GlyphDefinition BuildGlyph(int glyphIndex)
        {
            // A new TrueTypeGlyphReader is created for every glyph request and given this program
            // as its source.
            TrueTypeGlyphReader glyphTable = new TrueTypeGlyphReader(this);
            GlyphDefinition gd = glyphTable.ReadGlyph(glyphIndex);

            return gd;
        }
    }
}
