/*
 * Picks a PdfEncoding for a font while it is being constructed, then uses it to split raw string
 * bytes into glyphs that each carry a character code, a code size and Unicode text. A name under
 * /Encoding selects a predefined encoding or one from the collection passed in. A dictionary under
 * /Encoding gives a fresh base encoding with its /Differences applied, and a missing /Encoding
 * gives WinAnsi. A /ToUnicode stream replaces the chosen encoding with a new CMapEncoding.
 * ParseToUnicodeCMap fills that encoding by rewriting each string token into a text buffer and
 * passing bfchar and bfrange entries to ProcessBfChar and ProcessBfRange.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Decodes text encoding of a font into Unicode text.
    /// </summary>
    internal class FontTextDecoder
    {
        /// <summary>
        /// Written by ProcessFontDictionary and its helpers during construction. It stays null when
        /// no branch recognizes the encoding; every type test in Decode is then false, and the
        /// final per-byte loop handles the text.
        /// </summary>
        PdfEncoding encoding;

        /// <summary>
        /// Create text encoding decoder.
        /// </summary>
        /// <param name="fontDictionary">Font dictionary.</param>
        /// <param name="encodings">Already collected font encodings.</param>
        internal FontTextDecoder(PdfCosDictionary fontDictionary, PdfEncodingCollection encodings)
        {
            // ProcessFontDictionary already sets the field and returns that same value, so this
            // assignment stores it again.
            this.encoding = ProcessFontDictionary(fontDictionary, encodings);
        }

        internal PdfEncoding FontEncoding
        {
            get { return encoding; }
        }

        /// <summary>
        /// Converts sequence of bytes to sequence of Unicode text characters.
        /// </summary>
        /// <param name="text">Sequence of bytes.</param>
        /// <returns>Sequence of Unicode text characters.</returns>
        internal List<PdfTextGlyph> Decode(byte[] text)
        {
            List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();

            // Each branch below tests the encoding's runtime type, and the first match returns.
            // Single-byte tables give one glyph per byte.
            if (this.encoding is SingleByteTableEncoding)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    glyph.CharCode = text[i];
                    glyph.Text = new string(this.encoding.GetChars(text[i]));
                    glyphs.Add(glyph);
                }
                return glyphs;
            }

            // Bytes below 128 are one-byte codes. A byte of 128 or more is joined with the next
            // byte into a big-endian code: 0x82 then 0xA0 gives 0x82 * 256 + 0xA0 = 33440. A high
            // byte in the last position stands alone.
            if (this.encoding is CharMapEncoding)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    if (text[i] < 128)
                    {
                        glyph.CharCode = text[i];
                        glyph.Text = new string(this.encoding.GetChars(text[i]));
                    }
                    else if (i + 1 < text.Length)
                    {
                        glyph.CharCode = text[i] * 256 + text[i + 1];
                        glyph.CharCodeSize = 2;
                        glyph.Text = new string(this.encoding.GetChars(glyph.CharCode));
                        i++;
                    }
                    else
                    {
                        glyph.CharCode = text[i];
                        glyph.Text = new string(this.encoding.GetChars(text[i]));
                    }
                    glyphs.Add(glyph);
                }
                return glyphs;
            }

            if (this.encoding is CMapEncoding)
            {
                CMapEncoding cmapEncoding = this.encoding as CMapEncoding;

                for (int i = 0; i < text.Length; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    // The two-byte test below runs after this one and wins. If 0x01 is a one-byte
                    // code and 0x0102 is a two-byte code, the bytes 0x01 0x02 become the single
                    // code 0x0102. A byte that passes neither test keeps the PdfTextGlyph default
                    // CharCode.
                    if (cmapEncoding.IsOneByteCode(text[i]))
                    {
                        glyph.CharCode = text[i];
                    }
                    if (i + 1 < text.Length)
                    {
                        int c = text[i] * 256 + text[i + 1];
                        if (cmapEncoding.IsTwoByteCode(c))
                        {
                            i++;
                            glyph.CharCode = c;
                            glyph.CharCodeSize = 2;
                        }
                    }

                    // An unmapped code can give null, and Text is then left unset.
                    char[] u = this.encoding.GetChars(glyph.CharCode);
                    if (u != null)
                    {
                        glyph.Text = new string(u);
                    }
                    glyphs.Add(glyph);
                }
                return glyphs;
            }

            // These encodings always read two bytes per code. The loop runs Length / 2 times, so a
            // 5-byte string yields 2 glyphs and its last byte is dropped.
            if (this.encoding is EmptyEncoding || this.encoding is IdentityHEncoding)
            {
                for (int i = 0; i < text.Length / 2; i++)
                {
                    PdfTextGlyph glyph = new PdfTextGlyph();
                    glyph.CharCodeSize = 2;
                    glyph.CharCode = text[2 * i] * 256 + text[2 * i + 1];
                    glyph.Text = new string(this.encoding.GetChars(glyph.CharCode));
                    glyphs.Add(glyph);
                }
                return glyphs;
            }

            // Fallback, also reached when the encoding is null. Each byte value becomes the char
            // with the same number.
            for (int i = 0; i < text.Length; i++)
            {
                PdfTextGlyph glyph = new PdfTextGlyph();
                glyph.CharCode = text[i];
                glyph.Text = Convert.ToChar(text[i]).ToString();
                glyphs.Add(glyph);
            }
            return glyphs;
        }

        /// <summary>
        /// Process font dictionary.
        /// </summary>
        /// <param name="dictionary">Font dictionary.</param>
        /// <param name="encodings">Already collected font encodings.</param>
        private PdfEncoding ProcessFontDictionary(PdfCosDictionary dictionary, PdfEncodingCollection encodings)
        {
            // Cleared so the null check below can tell whether CreateEncoding recognized the name.
            this.encoding = null;

            if (dictionary[PdfNames.Encoding] != null)
            {
                PdfCosName encodingName = dictionary[PdfNames.Encoding] as PdfCosName;

                if (encodingName != null)
                {
                    // createNew is false because nothing is added to a named encoding, so the
                    // shared instance is enough.
                    CreateEncoding(encodingName, false);
                    // A name that is not predefined is looked up among the encodings collected
                    // earlier, and the first one with an equal Name is used.
                    if (this.encoding == null && encodings != null)
                    {
                        for (int i = 0; i < encodings.Count; i++)
                        {
                            if (encodingName.Value == encodings[i].Name)
                            {
                                this.encoding = encodings[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    PdfCosDictionary encodingDictionary = dictionary[PdfNames.Encoding] as PdfCosDictionary;

                    if (encodingDictionary != null)
                    {
                        CreateEncoding(encodingDictionary);
                    }
                }
            }
            else
            {
                CreateEncoding(PdfNames.WinAnsiEncoding, false);
            }

            // A /ToUnicode stream replaces whatever encoding was picked above. The /Encoding
            // result is discarded and a new, empty CMapEncoding is filled by the parse.
            PdfCosStream stream = dictionary[PdfNames.ToUnicode] as PdfCosStream;
            if (stream != null)
            {
                this.encoding = new CMapEncoding();
                ParseToUnicodeCMap(stream);
            }

            return this.encoding;
        }

        /// <summary>
        /// Create encoding based on predefined encoding name.
        /// </summary>
        /// <param name="p">Encoding name.</param>
        /// <param name="createNew">True to create a new encoding instance, false to use the shared instance.</param>
        private void CreateEncoding(PdfCosName p, bool createNew)
        {
            // StandardEncoding and AdobeStandardEncoding are served by WinAnsiEncoding here as
            // well.
            if (p.Value == "/StandardEncoding" || p.Value == "/AdobeStandardEncoding" || p.Value == "/WinAnsiEncoding")
            {
                this.encoding = createNew ? new WinAnsiEncoding() : WinAnsiEncoding.Instance;
                return;
            }

            if (p.Value == "/PdfDocEncoding")
            {
                this.encoding = createNew ? new PdfDocFontEncoding() : PdfDocFontEncoding.Instance;
                return;
            }

            if (p.Value == "/MacRomanEncoding")
            {
                this.encoding = createNew ? new MacRomanEncoding() : MacRomanEncoding.Instance;
                return;
            }

            // All of these CMap names map to the shared IdentityHEncoding, even when createNew is
            // true. A name that matches no branch leaves the field unchanged.
            if (p.Value == "/UniGB-UCS2-H" || p.Value == "/UniGB-UCS2-V" ||
                p.Value == "/UniCNS-UCS2-H" || p.Value == "/UniCNS-UCS2-V" ||
                p.Value == "/UniJIS-UCS2-H" || p.Value == "/UniJIS-UCS2-V" ||
                p.Value == "/UniKS-UCS2-H" || p.Value == "/UniKS-UCS2-V" ||
                p.Value == "/Identity-H" || p.Value == "/Identity-V")
            {
                this.encoding = IdentityHEncoding.Instance;
            }
        }

        /// <summary>
        /// Create encoding based on font dictionary.
        /// </summary>
        /// <param name="d">Font dictionary.</param>
        private void CreateEncoding(PdfCosDictionary d)
        {
            // When /BaseEncoding is missing or is not a name, WinAnsi is used as the base.
            PdfCosName baseEncodingName = d[PdfNames.BaseEncoding] as PdfCosName;
            if (baseEncodingName == null)
            {
                baseEncodingName = PdfNames.WinAnsiEncoding;
            }
            // createNew is true so that the /Differences mappings added below change a private
            // instance and not a shared one.
            CreateEncoding(baseEncodingName, true);

            // In /Differences, a number sets the current code and each following name takes the
            // next code. [32 /space /exclam 65 /A] maps 32, 33 and 65.
            PdfCosArray differencesArray = d[PdfNames.Differences] as PdfCosArray;
            if (differencesArray != null)
            {
                int index = 0;

                for (int i = 0; i < differencesArray.Length; i++)
                {
                    PdfCosName glyphName = differencesArray[i] as PdfCosName;
                    if (glyphName != null)
                    {
                        char c;
                        // Drops the leading slash of the name value before the lookups.
                        string n = glyphName.Value.Substring(1);
                        if (PdfAdobeGlyphList.GlyphNameMap.TryGetValue(n, out c))
                        {
                            this.encoding.AddMapping(index, c.ToString());
                        }
                        else
                        {
                            // A name outside the glyph list is still accepted in the form uni plus
                            // exactly four hex digits, so uni20AC maps to code point 0x20AC. Any
                            // other name maps nothing but still takes up a code.
                            if (n.StartsWith("uni"))
                            {
                                n = n.Substring(3);
                                if (n.Length == 4)
                                {
                                    int code = 0;
                                    if (int.TryParse(n, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out code))
                                    {
                                        this.encoding.AddMapping(index, Convert.ToChar(code).ToString());
                                    }
                                }
                            }
                        }
                        index++;
                    }
                    else
                    {
                        PdfCosNumber n = differencesArray[i] as PdfCosNumber;
                        if (n != null)
                        {
                            index = (int)n.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Process Unicode cmap stream to create encoding information for the font.
        /// </summary>
        /// <param name="s">ToUnicode cmap stream.</param>
        private void ParseToUnicodeCMap(PdfCosStream s)
        {
            // entry collects one bfchar or bfrange entry. Each string token is rewritten as 0x3c,
            // then two characters from hexDigits per byte, then 0x3e, so the Process methods can
            // read it back with PdfLexer.HexDigitValue. A 2-byte string takes 2 * 2 + 2 = 6 bytes.
            byte[] token = new byte[16384];
            byte[] entry = new byte[16384];
            int entryLength = 0;
            byte[] hexDigits = new byte[] { 0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46 };
            bool readRange = false;
            bool readChar = false;
            PdfBlockStream stream = s.DecodedStream as PdfBlockStream;
            bool done = false;
            int length = 0;
            int hexStringCount = 0;
            PdfTokenType tokenType;
            PdfObjectParser reader = new PdfObjectParser(stream);

            while (!done)
            {
                length = reader.Tokenizer.ReadToken(token, out tokenType);
                // A read failure ends parsing quietly, and the mappings added so far remain.
                if (length < 0)
                {
                    return;
                }

                switch (tokenType)
                {
                    case PdfTokenType.EndStream:
                    case PdfTokenType.EndOfFile:
                        done = true;
                        continue;
                    // The array-open token and each string token inside the array are appended to
                    // entry until ArrayEnd; other tokens inside are skipped. In bfrange this
                    // follows the two code strings that are still held in entry.
                    case PdfTokenType.ArrayStart:
                        do
                        {
                            if (tokenType == PdfTokenType.ArrayStart)
                            {
                                // If the entry would overflow its 16384-byte buffer, the whole
                                // CMap parse stops here.
                                if (entryLength + length > entry.Length)
                                {
                                    return;
                                }
                                Array.Copy(token, 0, entry, entryLength, length);
                                entryLength += length;
                            }
                            else if (tokenType == PdfTokenType.String)
                            {
                                if (entryLength + 2 * length + 2 > entry.Length)
                                {
                                    return;
                                }
                                entry[entryLength++] = 0x3c;
                                for (int i = 0; i < length; i++)
                                {
                                    entry[entryLength++] = hexDigits[token[i] / 16];
                                    entry[entryLength++] = hexDigits[token[i] % 16];
                                }
                                entry[entryLength++] = 0x3e;
                            }

                            length = reader.Tokenizer.ReadToken(token, out tokenType);
                            if (length < 0)
                            {
                                return;
                            }
                        }
                        while (tokenType != PdfTokenType.ArrayEnd && tokenType != PdfTokenType.EndStream && tokenType != PdfTokenType.EndOfFile);

                        // The array-close token is appended as well, and in a bfrange block the
                        // whole entry goes to ProcessBfRange. The accumulator is then reset in
                        // every case.
                        if (tokenType == PdfTokenType.ArrayEnd)
                        {
                            if (entryLength + length > entry.Length)
                            {
                                return;
                            }
                            Array.Copy(token, 0, entry, entryLength, length);
                            entryLength += length;

                            if (readRange)
                            {
                                ProcessBfRange(entry, entryLength);
                            }

                            hexStringCount = 0;
                            entryLength = 0;
                            continue;
                        }

                        // The stream ended inside an array, so parsing stops.
                        done = true;
                        continue;
                    // Strings outside arrays are counted in hexStringCount to find where an entry
                    // ends.
                    case PdfTokenType.String:
                        if (entryLength + 2 * length + 2 > entry.Length)
                        {
                            return;
                        }
                        entry[entryLength++] = 0x3c;
                        for (int i = 0; i < length; i++)
                        {
                            entry[entryLength++] = hexDigits[token[i] / 16];
                            entry[entryLength++] = hexDigits[token[i] % 16];
                        }
                        entry[entryLength++] = 0x3e;
                        hexStringCount++;

                        // Two strings complete a bfchar pair. Outside both blocks, pairs are
                        // discarded. In bfrange the entry is kept, because a third string or an
                        // array follows.
                        if (hexStringCount == 2)
                        {
                            if (readChar)
                            {
                                ProcessBfChar(entry, entryLength);
                                hexStringCount = 0;
                                entryLength = 0;
                            }
                            else if (!readRange)
                            {
                                hexStringCount = 0;
                                entryLength = 0;
                            }
                        }

                        // For example, in bfrange the strings <0020> <007E> <0020> reach a count
                        // of 3 and are processed as one range.
                        if (hexStringCount != 3)
                        {
                            continue;
                        }

                        if (readRange)
                        {
                            ProcessBfRange(entry, entryLength);
                        }
                        hexStringCount = 0;
                        entryLength = 0;
                        continue;
                    case PdfTokenType.OtherKeyword:
                        // The begin keywords reset the accumulator. The end keywords only clear
                        // their flag, so strings that come later are counted again from the state
                        // left behind.
                        string keyword = WinAnsiEncoding.Instance.GetString(token, 0, length);
                        if (keyword == "beginbfchar")
                        {
                            readChar = true;
                            hexStringCount = 0;
                            entryLength = 0;
                        }
                        if (keyword == "beginbfrange")
                        {
                            readRange = true;
                            hexStringCount = 0;
                            entryLength = 0;
                        }
                        if (keyword == "endbfchar")
                        {
                            readChar = false;
                        }
                        if (keyword == "endbfrange")
                        {
                            readRange = false;
                        }
                        continue;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Reads the text entry built by ParseToUnicodeCMap. The first two hex strings give the
        /// start and end codes, with size = digits / 2, so &lt;0020&gt; has size 2. After them,
        /// each string becomes a destination, one char per four hex digits, collected in
        /// cTableStrings.
        /// </summary>
        private void ProcessBfRange(byte[] chars, int count)
        {
            int[] charCode = new int[2];
            int[] charCodeSize = new int[2];
            int nState = 0;
            List<List<char>> cTableStrings = new List<List<char>>();
            List<char> strCode = new List<char>();

            int nChar = 0;
            int digitCount = 0;
            bool isHexa = false;
            bool isTable = false;

            for (int i = 0; i < count; i++)
            {
                if (chars[i] == 0x3c)
                {
                    isHexa = true;
                    continue;
                }
                if (chars[i] == 0x3e)
                {
                    isHexa = false;

                    if (isTable)
                    {
                        cTableStrings.Add(strCode);
                        strCode = new List<char>();
                    }
                    else if (nState < 2)
                    {
                        charCodeSize[nState] = digitCount / 2;
                        charCode[nState++] = nChar;
                        if (nState >= 2)
                        {
                            isTable = true;
                        }
                    }

                    nChar = 0;
                    digitCount = 0;
                    continue;
                }
                // The array's delimiter bytes (0x5b and 0x5d) only switch table mode on and off.
                if (chars[i] == 0x5b)
                {
                    isTable = true;
                    continue;
                }
                if (chars[i] == 0x5d)
                {
                    isTable = false;
                    continue;
                }

                if (isHexa)
                {
                    nChar = (nChar << 4) + PdfLexer.HexDigitValue(chars[i]);
                    digitCount++;
                    if (digitCount == 4)
                    {
                        // Source codes keep adding digits past four. Destination strings flush a
                        // char every four digits, so <00410042> gives two chars.
                        if (isTable)
                        {
                            strCode.Add(Convert.ToChar(nChar));
                            nChar = 0;
                            digitCount = 0;
                        }
                        continue;
                    }
                    continue;
                }
            }

            // A single destination string is used for every code in the range, with its last char
            // raised by one per code. <0041> <0043> <0061> maps 0x41, 0x42 and 0x43 to 0x61, 0x62
            // and 0x63. An empty destination maps nothing.
            if (cTableStrings.Count == 1)
            {
                List<char> cStr = cTableStrings[0];
                if (cStr.Count == 0)
                {
                    return;
                }
                int n = cStr[cStr.Count - 1];
                // The loop uses a long variable and runs end - start + 1 times, so it does not run
                // when end is below start. Every code takes the start code's size.
                for (long code = charCode[0]; code <= charCode[1]; code++)
                {
                    int i = (int)code;

                    string s = new string(cStr.ToArray());
                    this.encoding.AddMapping(i, s);
                    (this.encoding as CMapEncoding).SetCodeSize(i, charCodeSize[0]);
                    n++;
                    cStr[cStr.Count - 1] = (char)n;
                }
            }
            else
            {
                // In the array form, the i-th string goes to code start + i. Mapping stops at the
                // end code or when the strings run out, so <0010> <0012> [<0041> <0042>] maps only
                // 0x10 and 0x11.
                List<char> cStr = null;
                for (long code = charCode[0]; code <= charCode[1] && code - charCode[0] < cTableStrings.Count; code++)
                {
                    int i = (int)code;
                    cStr = cTableStrings[(int)(code - charCode[0])];

                    string s = new string(cStr.ToArray());
                    this.encoding.AddMapping(i, s);
                    (this.encoding as CMapEncoding).SetCodeSize(i, charCodeSize[0]);
                }
            }
        }

        /// <summary>
        /// The first hex string is the source code and sets table mode. Every later string is
        /// collected as a destination.
        /// </summary>
        private void ProcessBfChar(byte[] chars, int count)
        {
            int[] charCode = new int[1];
            int[] charCodeSize = new int[1];
            int nState = 0;

            List<List<char>> cTableStrings = new List<List<char>>();
            List<char> strCode = new List<char>();

            int nChar = 0;
            int digitCount = 0;
            bool isHexa = false;
            bool isTable = false;

            for (int i = 0; i < count; i++)
            {
                if (chars[i] == 0x3c)
                {
                    isHexa = true;
                    continue;
                }
                if (chars[i] == 0x3e)
                {
                    isHexa = false;

                    if (isTable)
                    {
                        cTableStrings.Add(strCode);
                        strCode = new List<char>();
                    }
                    else
                    {
                        charCodeSize[nState] = digitCount / 2;
                        charCode[nState++] = nChar;
                        if (nState >= 1)
                        {
                            isTable = true;
                        }
                    }

                    nChar = 0;
                    digitCount = 0;
                    continue;
                }

                if (isHexa)
                {
                    nChar = (nChar << 4) + PdfLexer.HexDigitValue(chars[i]);
                    digitCount++;
                    if (digitCount == 4)
                    {
                        if (isTable)
                        {
                            strCode.Add(Convert.ToChar(nChar));
                            nChar = 0;
                            digitCount = 0;
                        }
                        continue;
                    }
                    continue;
                }
            }

            // A mapping is added only when exactly one destination string was read. The cast to
            // CMapEncoding holds because parsing runs only after the encoding was set to a new
            // CMapEncoding.
            if (cTableStrings.Count == 1)
            {
                string s = new string(cTableStrings[0].ToArray());
                this.encoding.AddMapping(charCode[0], s);
                (this.encoding as CMapEncoding).SetCodeSize(charCode[0], charCodeSize[0]);
            }
        }
    }
}
