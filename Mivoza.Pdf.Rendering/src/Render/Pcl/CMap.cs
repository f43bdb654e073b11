/*
 * Decodes character codes from PDF string bytes into values by way of a CMap. Codespace ranges
 * tell ReadCode how many bytes make up each code, and the sorted code ranges tell Lookup and
 * LookupValues which value that code maps to. Maps are built by Parse, which tokenizes a CMap
 * stream and feeds cidchar and cidrange entries into AddRange, by CreateIdentity, or by the
 * factories that GetPredefined dispatches to. Parse and CreateIdentity both finish with
 * SortAndMerge, because the lookups binary-search the range list and need it ordered. Values too
 * irregular for a single offset live in the shared mappedValues list, and a code no range covers
 * falls back to BaseCMap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class CMap
    {
        /// <summary>
        /// Map name; Parse leaves it unset, while CreateIdentity sets it to Identity-H or
        /// Identity-V.
        /// </summary>
        private string name;

        /// <summary>
        /// Fallback map; Lookup and LookupValues recurse into it when no range here covers the
        /// code, so a chain of base maps is searched in order.
        /// </summary>
        private CMap baseCMap;

        /// <summary>
        /// Writing direction flag; Parse always sets it true, and CreateIdentity takes it from its
        /// argument.
        /// </summary>
        private bool isHorizontal;

        /// <summary>
        /// Each entry holds a byte count and a low..high code bound; ReadCode uses them to decide
        /// how many bytes form one code.
        /// </summary>
        private List<CodespaceRange> codespaceRanges;

        /// <summary>
        /// Must be sorted by Start and compacted by SortAndMerge before Lookup or LookupValues
        /// binary-search it.
        /// </summary>
        private List<CodeRange> codeRanges;

        /// <summary>
        /// Backing store for ValueListRange entries, whose Index is a position in this list, and
        /// for UnmergedRange entries, whose Index points at a count followed by that many values.
        /// </summary>
        private List<ushort> mappedValues;

        /// <summary>
        /// The three lists are created here so parsers and factories can add to them at once and
        /// the list properties never return null.
        /// </summary>
        internal CMap()
        {
            this.codespaceRanges = new List<CodespaceRange>();
            this.codeRanges = new List<CodeRange>();
            this.mappedValues = new List<ushort>();
        }

        internal string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        internal CMap BaseCMap
        {
            get
            {
                return this.baseCMap;
            }
            set
            {
                this.baseCMap = value;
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

        /// <summary>
        /// Returns the live list rather than a copy, so adding to it changes the map directly;
        /// Parse and CreateIdentity add codespace ranges this way.
        /// </summary>
        internal List<CodespaceRange> CodespaceRanges
        {
            get
            {
                return this.codespaceRanges;
            }
        }

        /// <summary>
        /// Also the live list; ranges added through it skip AddRange's splitting and need a
        /// SortAndMerge call before any lookup.
        /// </summary>
        internal List<CodeRange> CodeRanges
        {
            get
            {
                return this.codeRanges;
            }
        }

        internal List<ushort> MappedValues
        {
            get
            {
                return this.mappedValues;
            }
        }

        /// <summary>
        /// Appends one value to the shared store and reports success. The cap of 65536 entries
        /// keeps every position representable in a ushort Index, and a false return makes
        /// SortAndMerge keep the ranges separate instead of merging them.
        /// </summary>
        private bool AddMappedValue(ushort value)
        {
            if (this.mappedValues.Count >= 65536)
            {
                return false;
            }
            this.mappedValues.Add(value);
            return true;
        }

        /// <summary>
        /// Records that codes first..last map to index, index + 1 and so on for a ConsecutiveRange;
        /// an inverted pair is ignored.
        /// </summary>
        internal void AddRange(ushort first, ushort last, CodeRangeKind kind, ushort index)
        {
            if (first > last)
            {
                return;
            }
            // A span wider than 16383 is split recursively, with the second part's start and index
            // advanced by the same 16383, so value = code - Start + Index still holds in each
            // piece and each stored Length stays within the limit SortAndMerge also keeps.
            if (last - first > 16383)
            {
                this.AddRange(first, (ushort)((int)first + 16383), kind, index);
                this.AddRange((ushort)((int)first + 16383), last, kind, (ushort)((int)index + 16383));
                return;
            }
            CodeRange codeRange = new CodeRange();
            codeRange.Start = first;
            // Length is last minus first, so a single code has Length 0.
            codeRange.Length = (ushort)((int)last - (int)first);
            codeRange.Kind = kind;
            codeRange.Index = index;
            this.codeRanges.Add(codeRange);
        }

        /// <summary>
        /// Picks the kind from the span: first == last gives SingleCode, anything else
        /// ConsecutiveRange. An inverted pair yields a negative difference, is tagged
        /// ConsecutiveRange, and is then dropped by AddRange.
        /// </summary>
        internal void AddMapping(ushort first, ushort last, ushort value)
        {
            CodeRangeKind kind;
            if (last - first == 0)
            {
                kind = CodeRangeKind.SingleCode;
            }
            else
            {
                kind = CodeRangeKind.ConsecutiveRange;
            }
            this.AddRange(first, last, kind, value);
        }

        /// <summary>
        /// Sorts the ranges by start and compacts them in place: i marks the last kept range and j
        /// scans forward, and each scanned range is either folded into range i or copied to slot i
        /// + 1. With zero or one range there is nothing to do.
        /// </summary>
        internal void SortAndMerge()
        {
            if (this.codeRanges.Count <= 1)
            {
                return;
            }
            this.codeRanges.Sort(new Comparison<CodeRange>(CodeRange.CompareByStart));
            int i = 0;
            int j = 1;
            CodeRange candidate = this.codeRanges[j];
            while (j < this.codeRanges.Count)
            {
                // UnmergedRange entries carry their own value lists and are never fused with
                // neighbours.
                if (this.codeRanges[j].Kind == CodeRangeKind.UnmergedRange)
                {
                    this.codeRanges[++i] = this.codeRanges[j];
                }
                else if ((int)(this.codeRanges[i].End + 1) == (int)this.codeRanges[j].Start)
                {
                    // Reached only when range j starts right after range i ends; this tests
                    // whether j's value continues i's sequence. For i = 0x20 with Index 1 and j =
                    // 0x21 with Index 2, 0 + 1 + 1 equals 2, so both become one ConsecutiveRange
                    // 0x20..0x21 with Length 1.
                    if ((int)(this.codeRanges[i].End - this.codeRanges[i].Start + this.codeRanges[i].Index + 1) == (int)this.codeRanges[j].Index)
                    {
                        if ((this.codeRanges[i].Kind == CodeRangeKind.SingleCode || this.codeRanges[i].Kind == CodeRangeKind.ConsecutiveRange)
                            && this.codeRanges[j].End - this.codeRanges[i].Start <= 16383)
                        {
                            // Widening i to reach j's end is allowed only while the whole span
                            // stays within 16383, the same limit AddRange keeps.
                            this.codeRanges[i].Kind = CodeRangeKind.ConsecutiveRange;
                            this.codeRanges[i].Length = (ushort)(this.codeRanges[j].End - this.codeRanges[i].Start);
                        }
                        else if (this.codeRanges[i].Kind == CodeRangeKind.ValueListRange
                            && this.codeRanges[j].Kind == CodeRangeKind.SingleCode
                            && this.codeRanges[j].End - this.codeRanges[i].Start <= 16383)
                        {
                            // A single code after a value list appends its value to mappedValues
                            // and extends the list range by one; if the store is full, j is kept
                            // as its own range.
                            if (this.AddMappedValue(this.codeRanges[j].Index))
                            {
                                this.codeRanges[i].Length = (ushort)(this.codeRanges[j].End - this.codeRanges[i].Start);
                            }
                            else
                            {
                                this.codeRanges[++i] = this.codeRanges[j];
                            }
                        }
                        else
                        {
                            this.codeRanges[++i] = this.codeRanges[j];
                        }
                    }
                    else
                    {
                        // Adjacent codes whose values do not continue: two singles such as 0x20 ->
                        // 5 and 0x21 -> 9 become a ValueListRange. Both values are appended and
                        // Index points at the first, so Lookup(0x21) reads mappedValues[Index +
                        // 1], which is 9.
                        if (this.codeRanges[i].Kind == CodeRangeKind.SingleCode
                            && this.codeRanges[j].Kind == CodeRangeKind.SingleCode)
                        {
                            bool flag = this.AddMappedValue(this.codeRanges[i].Index);
                            flag &= this.AddMappedValue(this.codeRanges[j].Index);
                            if (flag)
                            {
                                this.codeRanges[i].Kind = CodeRangeKind.ValueListRange;
                                this.codeRanges[i].Length = (ushort)(this.codeRanges[j].End - this.codeRanges[i].Start);
                                // Count - 2 is the position of i's value, the first of the two
                                // just appended.
                                this.codeRanges[i].Index = (ushort)(this.mappedValues.Count - 2);
                            }
                            else
                            {
                                this.codeRanges[++i] = this.codeRanges[j];
                            }
                        }
                        else if (this.codeRanges[i].Kind == CodeRangeKind.ValueListRange
                            && this.codeRanges[j].Kind == CodeRangeKind.SingleCode
                            && this.codeRanges[j].End - this.codeRanges[i].Start <= 16383)
                        {
                            // Same append as above: further singles with unrelated values keep
                            // growing the value list, bounded by the 16383 span and the store cap.
                            if (this.AddMappedValue(this.codeRanges[j].Index))
                            {
                                this.codeRanges[i].Length = (ushort)(this.codeRanges[j].End - this.codeRanges[i].Start);
                            }
                            else
                            {
                                this.codeRanges[++i] = this.codeRanges[j];
                            }
                        }
                        else
                        {
                            this.codeRanges[++i] = this.codeRanges[j];
                        }
                    }
                }
                else
                {
                    // Ranges that are not adjacent are kept unchanged.
                    this.codeRanges[++i] = this.codeRanges[j];
                }
                j++;
            }
            // Drops the leftover tail slots after compaction, so Count becomes i + 1.
            this.codeRanges.RemoveRange(i + 1, this.codeRanges.Count - i - 1);
        }

        /// <summary>
        /// Reads one code from bytes at offset, up to four bytes, big-endian. After each byte the
        /// code so far is checked against codespace ranges of exactly that byte count, and the
        /// first match ends the read. With a one-byte range 0x00..0x80 and a two-byte range
        /// 0x8140..0x9FFC, the bytes 0x81 0x40 miss after one byte and then give 0x8140 with length
        /// 2.
        /// </summary>
        internal int ReadCode(byte[] bytes, int offset, out int length)
        {
            int code = 0;
            int maxLength = Math.Min(bytes.Length - offset, 4);
            for (int i = 0; i < maxLength; i++)
            {
                code = (code << 8 | (int)bytes[i + offset]);
                for (int j = 0; j < this.codespaceRanges.Count; j++)
                {
                    CodespaceRange codespaceRange = this.codespaceRanges[j];
                    if ((int)codespaceRange.ByteCount == i + 1)
                    {
                        if (code >= (int)codespaceRange.Low)
                        {
                            if (code <= (int)codespaceRange.High)
                            {
                                length = i + 1;
                                return code;
                            }
                        }
                    }
                }
            }
            // When no range matches, code 0 with length 1 is returned so the caller still advances
            // by one byte; the same happens when offset is at or past the end.
            length = 1;
            return 0;
        }

        /// <summary>
        /// Maps a code to its value by binary search over the sorted ranges. Inside a range, code -
        /// Start + Index is the value itself for single and consecutive ranges and a position in
        /// mappedValues for a value list. Returns -1 for UnmergedRange hits and for codes that no
        /// map in the base chain covers.
        /// </summary>
        internal int Lookup(int code)
        {
            int low = 0;
            int high = this.codeRanges.Count - 1;
            while (low <= high)
            {
                // The + binds tighter than >>, so this is (low + high) / 2.
                int mid = low + high >> 1;
                if (code < (int)this.codeRanges[mid].Start)
                {
                    high = mid - 1;
                }
                else
                {
                    // The code is at or past Start here, so a code past End means any match lies
                    // in the upper half.
                    if (code <= (int)this.codeRanges[mid].End)
                    {
                        int index = code - (int)this.codeRanges[mid].Start + (int)this.codeRanges[mid].Index;
                        if (this.codeRanges[mid].Kind == CodeRangeKind.ValueListRange)
                        {
                            return (int)this.mappedValues[index];
                        }
                        if (this.codeRanges[mid].Kind == CodeRangeKind.UnmergedRange)
                        {
                            return -1;
                        }
                        return index;
                    }
                    low = mid + 1;
                }
            }
            // Codes not covered here are delegated to the base map, which may itself delegate
            // further.
            if (this.baseCMap != null)
            {
                return this.baseCMap.Lookup(code);
            }
            return -1;
        }

        /// <summary>
        /// Like Lookup, but writes results into values and returns how many it wrote, or 0 when no
        /// map covers the code. Only an UnmergedRange can yield more than one value, so values must
        /// be large enough for the longest stored list.
        /// </summary>
        internal int LookupValues(int code, int[] values)
        {
            int low = 0;
            int high = this.codeRanges.Count - 1;
            while (low <= high)
            {
                int mid = low + high >> 1;
                if (code < (int)this.codeRanges[mid].Start)
                {
                    high = mid - 1;
                }
                else
                {
                    if (code <= (int)this.codeRanges[mid].End)
                    {
                        int index = code - (int)this.codeRanges[mid].Start + (int)this.codeRanges[mid].Index;
                        if (this.codeRanges[mid].Kind == CodeRangeKind.ValueListRange)
                        {
                            values[0] = (int)this.mappedValues[index];
                            return 1;
                        }
                        if (this.codeRanges[mid].Kind == CodeRangeKind.UnmergedRange)
                        {
                            // For an UnmergedRange, Index points at a count in mappedValues and
                            // the values follow it: with the entries 2, 40, 41 starting at Index,
                            // values receives 40 and 41 and 2 is returned.
                            int start = (int)this.codeRanges[mid].Index;
                            for (int j = 0; j < (int)this.mappedValues[start]; j++)
                            {
                                values[j] = (int)this.mappedValues[start + j + 1];
                            }
                            return (int)this.mappedValues[start];
                        }
                        values[0] = index;
                        return 1;
                    }
                    low = mid + 1;
                }
            }
            if (this.baseCMap != null)
            {
                return this.baseCMap.LookupValues(code, values);
            }
            return 0;
        }

        /// <summary>
        /// Builds a map that sends every code to itself, with one codespace range of byteCount
        /// bytes covering 0..65535 and a ConsecutiveRange whose values start at 0. AddRange splits
        /// that span into pieces, so Lookup(0x1234) returns 0x1234.
        /// </summary>
        internal static CMap CreateIdentity(bool isHorizontal, int byteCount)
        {
            CMap cmap = new CMap();
            string suffix;
            if (isHorizontal)
            {
                suffix = "H";
            }
            else
            {
                suffix = "V";
            }
            cmap.Name = "Identity-" + suffix;
            cmap.IsHorizontal = isHorizontal;
            cmap.CodespaceRanges.Add(new CodespaceRange((ushort)byteCount, 0, 65535));
            cmap.AddMapping(0, 65535, 0);
            cmap.SortAndMerge();
            return cmap;
        }

        /// <summary>
        /// Builds a map from a CMap stream by scanning tokens. The begin and end keywords switch
        /// between codespace, cidchar and cidrange modes and reset count, and tokens outside those
        /// modes are ignored. In a mode each token fills two slots of values, its numeric value and
        /// its byte length, so an entry is complete at count 4 for two tokens or 6 for three.
        /// </summary>
        internal static CMap Parse(PdfCosStream stream)
        {
            CMap cmap = new CMap();
            cmap.IsHorizontal = true;
            // Token buffer handed to the lexer; its size bounds the token length the lexer can
            // return.
            byte[] token = new byte[16384];
            bool inCidChar = false;
            bool inCidRange = false;
            bool inCodeSpace = false;
            PdfBlockStream pdfBlockStream = stream.DecodedStream as PdfBlockStream;
            bool done = false;
            int length = 0;
            int count = 0;
            // Slot buffer for one entry; count stays within 6 because each entry resets it when
            // complete.
            ushort[] values = new ushort[128];
            RenderStreamLexer lexer = new RenderStreamLexer(pdfBlockStream);
            RenderStreamTokenType tokenType = RenderStreamTokenType.EndOfStream;
            while (!done)
            {
                length = lexer.NextToken(token, out tokenType);
                if (length < 0 || tokenType == RenderStreamTokenType.EndOfStream)
                {
                    done = true;
                    break;
                }
                // Keywords are matched on trimmed UTF-8 text, so whitespace around the token does
                // not matter.
                string text = Encoding.UTF8.GetString(token, 0, length).Trim();
                if (text == "begincodespacerange")
                {
                    inCodeSpace = true;
                    count = 0;
                }
                else if (text == "endcodespacerange")
                {
                    inCodeSpace = false;
                }
                else if (text == "begincidchar")
                {
                    inCidChar = true;
                    count = 0;
                }
                else if (text == "begincidrange")
                {
                    inCidRange = true;
                    count = 0;
                }
                else if (text == "endcidchar")
                {
                    inCidChar = false;
                }
                else if (text == "endcidrange")
                {
                    inCidRange = false;
                }
                else if (inCodeSpace)
                {
                    // A codespace entry is two string tokens: values[0] is low, values[1] is low's
                    // byte count and values[2] is high, so <8140> <9FFC> gives a two-byte range
                    // 0x8140..0x9FFC.
                    values[count++] = CMap.ReadBigEndianCode(token, length);
                    values[count++] = (ushort)length;
                    if (count == 4)
                    {
                        cmap.CodespaceRanges.Add(new CodespaceRange(values[1], values[0], values[2]));
                        count = 0;
                    }
                }
                else if (inCidChar || inCidRange)
                {
                    // String tokens are codes read big-endian; other tokens are taken as decimal
                    // CIDs.
                    if (tokenType == RenderStreamTokenType.String)
                    {
                        values[count++] = CMap.ReadBigEndianCode(token, length);
                    }
                    else
                    {
                        values[count++] = (ushort)CMap.ParseDecimal(token, length);
                    }
                    values[count++] = (ushort)length;
                    if (count == 4)
                    {
                        if (inCidChar)
                        {
                            // A cidchar entry is a code then a CID, with values[0] the code and
                            // values[2] the CID, so <20> 1 maps 0x20 to 1.
                            cmap.AddRange(values[0], values[0], CodeRangeKind.SingleCode, values[2]);
                            count = 0;
                        }
                        else if (!inCidRange)
                        {
                            count = 0;
                        }
                    }
                    // A cidrange entry is low, high, CID: codes values[0]..values[2] map from
                    // values[4] upward, so <20> <7E> 1 maps 0x20 to 1 and 0x7E to 95.
                    if (count == 6)
                    {
                        if (inCidRange)
                        {
                            cmap.AddRange(values[0], values[2], CodeRangeKind.ConsecutiveRange, values[4]);
                        }
                        count = 0;
                    }
                }
            }
            cmap.SortAndMerge();
            return cmap;
        }

        /// <summary>
        /// Reads one whitespace-delimited word, skipping leading spaces, LF, CR and tabs; the first
        /// whitespace after a non-whitespace byte ends the word. It also stops at end of stream or
        /// when buffer is full, and returns the byte count, which is 0 when only whitespace or
        /// nothing remained.
        /// </summary>
        private static int ReadWord(Stream stream, byte[] buffer)
        {
            int count = 0;
            bool started = false;
            while (count < buffer.Length)
            {
                int value = stream.ReadByte();
                if (value == -1)
                {
                    break;
                }
                if (value == 32 || value == 10 || value == 13 || value == 9)
                {
                    if (started)
                    {
                        break;
                    }
                }
                else
                {
                    buffer[count++] = (byte)value;
                    started = true;
                }
            }
            return count;
        }

        /// <summary>
        /// Combines one or two bytes into a big-endian value, so 0x81 0x40 gives 0x8140 (33088);
        /// any other length yields 0.
        /// </summary>
        private static ushort ReadBigEndianCode(byte[] bytes, int length)
        {
            ushort result = 0;
            if (length == 1)
            {
                result = (ushort)bytes[0];
            }
            else if (length == 2)
            {
                result = (ushort)(256 * (int)bytes[0] + (int)bytes[1]);
            }
            return result;
        }

        /// <summary>
        /// Converts ASCII digits to an int, walking from the last digit backward with a factor that
        /// grows tenfold: "123" gives 3*1 + 2*10 + 1*100 = 123. It expects only digit bytes in the
        /// first length bytes.
        /// </summary>
        private static int ParseDecimal(byte[] bytes, int length)
        {
            int value = 0;
            int factor = 1;
            for (int i = length - 1; i >= 0; i--)
            {
                value += ((int)bytes[i] - 48) * factor;
                factor *= 10;
            }
            return value;
        }

        /// <summary>
        /// Returns a built-in map for a name given with its leading slash. The name-to-index table
        /// is built once, on first use, in the shared PredefinedCMapNames.Indexes. The index then
        /// selects a factory, and some names share one, such as indexes 2 and 3 or 11 and 12.
        /// </summary>
        internal static CMap GetPredefined(string name)
        {
            if (name != null)
            {
                if (PredefinedCMapNames.Indexes == null)
                {
                    PredefinedCMapNames.Indexes = new Dictionary<string, int>(16)
                    {
                        { "/Adobe-CNS1-UCS2", 0 },
                        { "/Adobe-GB1-UCS2", 1 },
                        { "/Adobe-Japan1-UCS2", 2 },
                        { "/Adobe-Japan2-UCS2", 3 },
                        { "/Adobe-Korea1-UCS2", 4 },
                        { "/83pv-RKSJ-H", 5 },
                        { "/90ms-RKSJ-H", 6 },
                        { "/90ms-RKSJ-V", 7 },
                        { "/UniGB-UCS2-H", 8 },
                        { "/UniGB-UTF16-H", 9 },
                        { "/GBK-EUC-H", 10 },
                        { "/UniJIS-UCS2-H", 11 },
                        { "/UniJIS-UTF16-H", 12 },
                        { "/KSCpc-EUC-H", 13 },
                        { "/KSCms-UHC-H", 14 },
                        { "/UniKS-UTF16-H", 15 }
                    };
                }
                int index;
                if (PredefinedCMapNames.Indexes.TryGetValue(name, out index))
                {
                    switch (index)
                    {
                        case 0:
                            return CMap.CreateAdobeCns1Ucs2();
                        case 1:
                            return CMap.CreateAdobeGb1Ucs2();
                        case 2:
                        case 3:
                            return CMap.CreateAdobeJapan1Ucs2();
                        case 4:
                            return CMap.CreateAdobeKorea1Ucs2();
                        case 5:
                            return CMap.Create83pvRksjH();
                        case 6:
                        case 7:
                            return CMap.Create90msRksjH();
                        case 8:
                            return CMap.CreateUniGbUcs2H();
                        case 9:
                            return CMap.CreateUniGbUtf16H();
                        case 10:
                            return CMap.CreateGbkEucH();
                        case 11:
                        case 12:
                            return CMap.CreateUniJisUcs2H();
                        case 13:
                            return CMap.CreateKscpcEucH();
                        case 14:
                            return CMap.CreateKscmsUhcH();
                        case 15:
                            return CMap.CreateUniKsUtf16H();
                    }
                }
            }
            // Reached for a null name or a name not in the table.
            throw new NotSupportedException();
        }
    }
}
