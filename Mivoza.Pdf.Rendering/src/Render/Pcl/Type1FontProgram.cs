/*
 * Loads a Type 1 font program from a stream and exposes its decrypted glyph data by code, glyph
 * name and subroutine index. Load reads the clear-text header up to the eexec keyword, then reads
 * the rest into a buffer, skips a segment header if one is present, and decrypts it with the eexec
 * key. The clear part supplies the font matrix, bounding box and encoding. The decrypted part
 * supplies lenIV, the subroutines and the per-glyph charstrings, and each of these is decrypted
 * again with the charstring key. All parsing goes through a small tokenizer that splits on space,
 * CR and LF and writes into one shared token buffer, so each token must be used before the next
 * read.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Rendering.Core.Fonts;




namespace Mivoza.Pdf.Render.Pcl
{
    internal class Type1FontProgram : FontProgram
    {
        /// <summary>
        /// Set by ParseFontDictionary when the /Encoding value is the token StandardEncoding;
        /// builtInEncodingNames then keeps the table the constructor built.
        /// </summary>
        private bool usesStandardEncoding;
        /// <summary>
        /// Replaced only when /FontMatrix yields at least six numbers; Load derives unitsPerEm from
        /// its M11 entry.
        /// </summary>
        private PdfMatrix fontMatrix;
        /// <summary>
        /// Scratch buffer shared by every tokenizer call; a token longer than 1024 bytes keeps only
        /// its first 1024 bytes, and each read overwrites the previous token, so callers decode or
        /// compare it before reading again.
        /// </summary>
        private byte[] token;
        /// <summary>
        /// Code-to-glyph-name table with 256 slots indexed by byte code; custom /Encoding entries
        /// overwrite single slots and leave the rest as initialized.
        /// </summary>
        private string[] builtInEncodingNames;
        /// <summary>
        /// Number of leading bytes dropped from each decrypted subroutine and charstring; stays 4
        /// unless the decrypted part contains /lenIV.
        /// </summary>
        private int lenIV;
        /// <summary>
        /// Shift table for FindString, rebuilt on every call, so two searches running at once on
        /// one instance would overwrite each other's table.
        /// </summary>
        private int[] skipTable;
        /// <summary>
        /// Decrypted subroutines keyed by their index in the Subrs array; a repeated index keeps
        /// the last one read.
        /// </summary>
        private Dictionary<int, byte[]> subroutines;
        /// <summary>
        /// Decrypted charstrings keyed by glyph name without its leading slash; a repeated name
        /// keeps the last one read.
        /// </summary>
        private Dictionary<string, byte[]> charStrings;
        /// <summary>
        /// Null until Load builds its single record.
        /// </summary>
        private EncodingRecord[] encodingRecords;

        /// <summary>
        /// The encoding table is filled before any parsing, so a font with no /Encoding, or with
        /// StandardEncoding, still maps codes to names.
        /// </summary>
        internal Type1FontProgram()
        {
            fontMatrix = new PdfMatrix();
            token = new byte[1024];
            skipTable = new int[256];
            lenIV = 4;
            subroutines = new Dictionary<int, byte[]>();
            charStrings = new Dictionary<string, byte[]>();
            fontFormat = FontProgramFormat.Type1;
            InitializeStandardEncoding();
        }

        internal bool UsesStandardEncoding
        {
            get
            {
                return usesStandardEncoding;
            }
        }


        /// <summary>
        /// Returns the internal array itself, so a caller that writes into it changes this font's
        /// encoding.
        /// </summary>
        internal string[] EncodingNames
        {
            get
            {
                return builtInEncodingNames;
            }
        }
        internal override EncodingRecord[] EncodingRecords
        {
            get
            {
                return encodingRecords;
            }
        }

        /// <summary>
        /// Reads up to 24 bytes from the current position and looks for either PostScript font
        /// header, leaving the stream that far along. Read may fill fewer bytes; the rest stay zero
        /// and cannot match. A PFB file still passes, since its 6-byte segment header plus the
        /// 14-character header fits within 24 bytes.
        /// </summary>
        internal static bool IsType1Font(Stream activeValues)
        {
            byte[] bytes = new byte[24];
            activeValues.Read(bytes, 0, bytes.Length);
            string text = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            if (text.IndexOf("%!FontType") != -1 || (text.IndexOf("%!PS-AdobeFont") != -1))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Starts every slot at .notdef, then names codes 32 to 126 and a sparse set of codes from
        /// 161 to 251; codes such as 0 to 31, 127 to 160 and 176 stay .notdef.
        /// </summary>
        private void InitializeStandardEncoding()
        {
            builtInEncodingNames = new string[256];
            for (int i = 0; i < builtInEncodingNames.Length; i++)
            {
                builtInEncodingNames[i] = ".notdef";
            }
            builtInEncodingNames[32] = "space";
            builtInEncodingNames[33] = "exclam";
            builtInEncodingNames[34] = "quotedbl";
            builtInEncodingNames[35] = "numbersign";
            builtInEncodingNames[36] = "dollar";
            builtInEncodingNames[37] = "percent";
            builtInEncodingNames[38] = "ampersand";
            builtInEncodingNames[39] = "quoteright";
            builtInEncodingNames[40] = "parenleft";
            builtInEncodingNames[41] = "parenright";
            builtInEncodingNames[42] = "asterisk";
            builtInEncodingNames[43] = "plus";
            builtInEncodingNames[44] = "comma";
            builtInEncodingNames[45] = "hyphen";
            builtInEncodingNames[46] = "period";
            builtInEncodingNames[47] = "slash";
            builtInEncodingNames[48] = "zero";
            builtInEncodingNames[49] = "one";
            builtInEncodingNames[50] = "two";
            builtInEncodingNames[51] = "three";
            builtInEncodingNames[52] = "four";
            builtInEncodingNames[53] = "five";
            builtInEncodingNames[54] = "six";
            builtInEncodingNames[55] = "seven";
            builtInEncodingNames[56] = "eight";
            builtInEncodingNames[57] = "nine";
            builtInEncodingNames[58] = "colon";
            builtInEncodingNames[59] = "semicolon";
            builtInEncodingNames[60] = "less";
            builtInEncodingNames[61] = "equal";
            builtInEncodingNames[62] = "greater";
            builtInEncodingNames[63] = "question";
            builtInEncodingNames[64] = "at";
            builtInEncodingNames[65] = "A";
            builtInEncodingNames[66] = "B";
            builtInEncodingNames[67] = "C";
            builtInEncodingNames[68] = "D";
            builtInEncodingNames[69] = "E";
            builtInEncodingNames[70] = "F";
            builtInEncodingNames[71] = "G";
            builtInEncodingNames[72] = "H";
            builtInEncodingNames[73] = "I";
            builtInEncodingNames[74] = "J";
            builtInEncodingNames[75] = "K";
            builtInEncodingNames[76] = "L";
            builtInEncodingNames[77] = "M";
            builtInEncodingNames[78] = "N";
            builtInEncodingNames[79] = "O";
            builtInEncodingNames[80] = "P";
            builtInEncodingNames[81] = "Q";
            builtInEncodingNames[82] = "R";
            builtInEncodingNames[83] = "S";
            builtInEncodingNames[84] = "T";
            builtInEncodingNames[85] = "U";
            builtInEncodingNames[86] = "V";
            builtInEncodingNames[87] = "W";
            builtInEncodingNames[88] = "X";
            builtInEncodingNames[89] = "Y";
            builtInEncodingNames[90] = "Z";
            builtInEncodingNames[91] = "bracketleft";
            builtInEncodingNames[92] = "backslash";
            builtInEncodingNames[93] = "bracketright";
            builtInEncodingNames[94] = "asciicircum";
            builtInEncodingNames[95] = "underscore";
            builtInEncodingNames[96] = "quoteleft";
            builtInEncodingNames[97] = "a";
            builtInEncodingNames[98] = "b";
            builtInEncodingNames[99] = "c";
            builtInEncodingNames[100] = "d";
            builtInEncodingNames[101] = "e";
            builtInEncodingNames[102] = "f";
            builtInEncodingNames[103] = "g";
            builtInEncodingNames[104] = "h";
            builtInEncodingNames[105] = "i";
            builtInEncodingNames[106] = "j";
            builtInEncodingNames[107] = "k";
            builtInEncodingNames[108] = "l";
            builtInEncodingNames[109] = "m";
            builtInEncodingNames[110] = "n";
            builtInEncodingNames[111] = "o";
            builtInEncodingNames[112] = "p";
            builtInEncodingNames[113] = "q";
            builtInEncodingNames[114] = "r";
            builtInEncodingNames[115] = "s";
            builtInEncodingNames[116] = "t";
            builtInEncodingNames[117] = "u";
            builtInEncodingNames[118] = "v";
            builtInEncodingNames[119] = "w";
            builtInEncodingNames[120] = "x";
            builtInEncodingNames[121] = "y";
            builtInEncodingNames[122] = "z";
            builtInEncodingNames[123] = "braceleft";
            builtInEncodingNames[124] = "bar";
            builtInEncodingNames[125] = "braceright";
            builtInEncodingNames[126] = "asciitilde";
            builtInEncodingNames[161] = "exclamdown";
            builtInEncodingNames[162] = "cent";
            builtInEncodingNames[163] = "sterling";
            builtInEncodingNames[164] = "fraction";
            builtInEncodingNames[165] = "yen";
            builtInEncodingNames[166] = "florin";
            builtInEncodingNames[167] = "section";
            builtInEncodingNames[168] = "currency1";
            builtInEncodingNames[169] = "quotesingle";
            builtInEncodingNames[170] = "quotedblleft";
            builtInEncodingNames[171] = "guillemotleft";
            builtInEncodingNames[172] = "guilsinglleft";
            builtInEncodingNames[173] = "guilsinglright";
            builtInEncodingNames[174] = "fi";
            builtInEncodingNames[175] = "fl";
            builtInEncodingNames[177] = "endash";
            builtInEncodingNames[178] = "dagger";
            builtInEncodingNames[179] = "daggerdbl";
            builtInEncodingNames[180] = "periodcentered";
            builtInEncodingNames[182] = "paragraph";
            builtInEncodingNames[183] = "bullet";
            builtInEncodingNames[184] = "quotesinglbase";
            builtInEncodingNames[185] = "quotedblbase";
            builtInEncodingNames[186] = "quotedblright";
            builtInEncodingNames[187] = "guillemotright";
            builtInEncodingNames[188] = "ellipsis";
            builtInEncodingNames[189] = "perthousand";
            builtInEncodingNames[191] = "questiondown";
            builtInEncodingNames[193] = "grave";
            builtInEncodingNames[194] = "acute";
            builtInEncodingNames[195] = "circumflex";
            builtInEncodingNames[196] = "tilde";
            builtInEncodingNames[197] = "macron";
            builtInEncodingNames[198] = "breve";
            builtInEncodingNames[199] = "dotaccent";
            builtInEncodingNames[200] = "dieresis";
            builtInEncodingNames[202] = "ring";
            builtInEncodingNames[203] = "cedilla";
            builtInEncodingNames[205] = "hungarumlaut";
            builtInEncodingNames[206] = "ogonek";
            builtInEncodingNames[207] = "caron";
            builtInEncodingNames[208] = "emdash";
            builtInEncodingNames[225] = "AE";
            builtInEncodingNames[227] = "ordfeminine";
            builtInEncodingNames[232] = "Lslash";
            builtInEncodingNames[233] = "Oslash";
            builtInEncodingNames[234] = "OE";
            builtInEncodingNames[235] = "ordmasculine";
            builtInEncodingNames[241] = "ae";
            builtInEncodingNames[245] = "dotlessi";
            builtInEncodingNames[248] = "lslash";
            builtInEncodingNames[249] = "oslash";
            builtInEncodingNames[250] = "oe";
            builtInEncodingNames[251] = "germandbls";
        }
        /// <summary>
        /// Codes are used directly as glyph indices, which matches GetCharString treating its
        /// argument as a code into encodingNames.
        /// </summary>
        internal override int GetGlyphIndexFromEncoding(int activeValues)
        {
            return activeValues;
        }
        /// <summary>
        /// A new Type1GlyphBuilder is created for every glyph request and handed this instance, so
        /// nothing is cached here between calls.
        /// </summary>
        protected override GlyphDefinition BuildGlyph(int activeValues)
        {
            Type1GlyphBuilder glyphDataGenerator = new Type1GlyphBuilder(this);
            GlyphDefinition glyph = glyphDataGenerator.GetGlyph(activeValues);
            return glyph;
        }
        /// <summary>
        /// Linear search for the first exact match in encodingNames; returns its code, or 0 when
        /// the name is absent, so an unknown name and a name at code 0 give the same result. If "A"
        /// sits at 65, "A" returns 65.
        /// </summary>
        internal override int GetGlyphIndexByName(string activeValues)
        {
            int retValue = 0;
            for (int i = 0; i < encodingNames.Length; i++)
            {
                if (encodingNames[i] == activeValues)
                {
                    retValue = i;
                    break;
                }
            }
            return retValue;
        }
        /// <summary>
        /// Maps a code in 0..255 to a glyph name through encodingNames and then to the decrypted
        /// charstring; returns null for an out-of-range code, a null name, or a name with no
        /// charstring.
        /// </summary>
        internal byte[] GetCharString(int activeValues)
        {
            byte[] bytes = null;
            if (activeValues >= 0 && activeValues < 256)
            {
                string s = encodingNames[activeValues];
                if (s != null)
                {
                    charStrings.TryGetValue(s, out bytes);
                }
            }
            return bytes;
        }
        /// <summary>
        /// Returns null when no subroutine was read for that index.
        /// </summary>
        internal byte[] GetSubroutine(int activeValues)
        {
            byte[] bytes = null;
            subroutines.TryGetValue(activeValues, out bytes);
            return bytes;
        }

        /// <summary>
        /// The order of steps matters. ReadClearPart must leave the stream just after eexec before
        /// ReadEncryptedPart continues. lenIV must be read before the subroutines and charstrings,
        /// because their decryption drops lenIV leading bytes. The buffers are fixed at 16384 bytes
        /// for the clear part and 256000 for the encrypted part, and bytes beyond these are not
        /// read.
        /// </summary>
        internal void Load(Stream activeValues)
        {
            byte[] buffer = new byte[16384];
            int count = ReadClearPart(activeValues, buffer);
            byte[] compressedBytes = new byte[256000];
            int countCompressed = ReadEncryptedPart(activeValues, compressedBytes);
            int position = 0;
            // A leading byte 128 followed by segment type 1 or 2 is treated as a PFB segment
            // header (marker, type, four-byte length), so decryption starts 6 bytes in.
            if (compressedBytes[0] == 128)
            {
                if (compressedBytes[1] == 2 || compressedBytes[1] == 1)
                {
                    position = 6;
                }
            }
            // eexec decryption with key 55665 drops the 4 leading random bytes, so the result
            // holds countCompressed - 4 bytes; reducing the count by the same 4 keeps later scans
            // inside the decrypted data.
            compressedBytes = Decrypt(compressedBytes, position, countCompressed, 55665, 4);
            countCompressed -= 4;
            // The font matrix, bounding box and encoding come from the clear-text part, and the
            // private values below come from the decrypted part.
            ParseFontDictionary(buffer, count);
            ReadLenIV(compressedBytes, countCompressed);
            ReadSubrs(compressedBytes, countCompressed);
            ReadCharStrings(compressedBytes, countCompressed);
            GlyphCount = charStrings.Count;
            if (fontMatrix == null)
            {
                unitsPerEm = 1000;
            }
            else
            {
                // Units per em is the rounded reciprocal of the horizontal scale: M11 = 0.001
                // gives 1000.5, which the ushort cast truncates to 1000. A font without
                // /FontMatrix uses the matrix made in the constructor.
                unitsPerEm = (ushort)(1.0 / fontMatrix.M11 + 0.5);
            }
            // A single record with platform 3 and encoding 1, the Windows Unicode pairing in
            // TrueType cmap numbering, is created and also made the selected record.
            encodingRecords = new EncodingRecord[1];
            EncodingRecord rec = new EncodingRecord();
            rec.PlatformID = 3;
            rec.EncodingID = 1;
            rec.Encoding = PdfFontEncoding.MicrosoftUnicode;
            encodingRecords[0] = rec;
            selectedEncodingRecord = rec;
        }
        /// <summary>
        /// Copies bytes one at a time so the stream stops right after eexec. On each 'c' it
        /// compares backwards against "eexec". The returned count is the index of that final 'c',
        /// so the clear part handed to ParseFontDictionary ends at "eexe". Without a match it stops
        /// at the end of the stream or a full buffer and returns the number of bytes read.
        /// </summary>
        int ReadClearPart(Stream activeValues, byte[] lastUri)
        {
            int counter = 0;
            while (counter < lastUri.Length)
            {
                int nextByte = activeValues.ReadByte();
                if (nextByte == -1)
                {
                    break;
                }
                lastUri[counter] = (byte)nextByte;
                if (lastUri[counter] == 'c')
                {
                    string exec = "eexec";
                    int execCounter = 4;
                    int checkPosition = counter;
                    bool found = true;
                    while (checkPosition >= 0 && execCounter >= 0)
                    {
                        if (lastUri[checkPosition] != exec[execCounter])
                        {
                            found = false;
                            break;
                        }
                        checkPosition -= 1;
                        execCounter -= 1;
                    }
                    if (execCounter > 0)
                    {
                        found = false;
                    }
                    if (found)
                    {
                        break;
                    }
                }
                counter++;
            }
            return counter;
        }
        /// <summary>
        /// Skips spaces, CR and LF after eexec, then steps back one byte so the first
        /// non-whitespace byte is included; it uses Position and Length, so the stream must be
        /// seekable. A single Read call may deliver fewer bytes than requested, and the count
        /// actually read is returned.
        /// </summary>
        int ReadEncryptedPart(Stream activeValues, byte[] lastUri)
        {
            //skip whitespace
            int bv = activeValues.ReadByte();
            while (bv == 32 || bv == 10 || bv == 13)
            {
                bv = activeValues.ReadByte();
            }
            //go back one
            activeValues.Position -= 1;
            int remaining = (int)(activeValues.Length - activeValues.Position);
            int countCompressed = activeValues.Read(lastUri, 0, Math.Min(remaining, lastUri.Length));
            return countCompressed;
        }
        /// <summary>
        /// Each output byte is the cipher byte XOR the high byte of the running key, and the key
        /// then advances from that cipher byte. The first activePath bytes only advance the key and
        /// are not emitted, so 10 cipher bytes with a skip of 4 yield 6 bytes. er is never cut to
        /// 16 bits, but the output uses only bits 8 to 15, and the low 16 bits of each step depend
        /// only on the low 16 bits of its inputs.
        /// </summary>
        byte[] Decrypt(byte[] activeValues, int lastUri, int activeGenerator, int nameCollection, int activePath)
        {
            byte[] assignment = new byte[Math.Max(activeGenerator - activePath, 0)];
            int c1 = 52845;
            int c2 = 22719;
            long er = nameCollection;
            int j = 0;
            // Reading stops at the end of the source array even when the count asks for more; any
            // unfilled tail of the result stays zero.
            int end = Math.Min(lastUri + activeGenerator, activeValues.Length);
            for (int i = lastUri; i < end; i++)
            {
                if (i - lastUri >= activePath && j < assignment.Length)
                {
                    assignment[j] = (byte)(activeValues[i] ^ (er >> 8));
                    j++;
                }
                er = ((activeValues[i] + er) * c1 + c2);
            }

            return (assignment);
        }
        /// <summary>
        /// Horspool-style search for an ASCII keyword through the byte array from its start;
        /// returns the zero-based index where the matched keyword begins, or -1. Callers add the
        /// keyword length to land just after it.
        /// </summary>
        int FindString(byte[] activeValues, int lastUri, int activeGenerator, string nameCollection)
        {
            int delay = 0;

            //this preprocessing is used for speedup searching in
            //the table. if there isn't character, then max flag is used
            //otherwise we have generated information how many characters
            //are from the end to the character until that character occurs.
            //So, we actually know how we progress in search process 
            for (delay = 0; delay < 256; delay++)
            {
                // Every byte value starts with the full keyword length as its shift.
                skipTable[delay] = nameCollection.Length;
            }
            delay = 1;
            while (delay <= nameCollection.Length)
            {
                // A keyword byte gets its distance from the keyword's last position, so for
                // "/Subrs" '/' gets 5, 'S' 4 and the final 's' 0; a repeated byte keeps the value
                // of its last occurrence.
                skipTable[nameCollection[delay - 1]] = nameCollection.Length - delay;
                delay += 1;
            }

            int i = nameCollection.Length;
            int maxLenght = activeValues.Length;
            int j = i;
            do
            {
                if (activeValues[i - 1] == nameCollection[j - 1])
                {
                    i -= 1;
                    j -= 1;
                }
                else
                {
                    // On a mismatch the window moves by the larger of the bad-byte shift and the
                    // number of bytes already matched plus one, and comparison restarts at the
                    // keyword's last byte.
                    if (nameCollection.Length - j + 1 > skipTable[activeValues[i - 1]])
                    {
                        i += (nameCollection.Length - j + 1);
                    }
                    else
                    {
                        i += skipTable[activeValues[i - 1]];
                    }
                    j = nameCollection.Length;
                }
            } while (j >= 1 && i <= maxLenght);
            // After a full match i has stepped back to the match start; otherwise the scan has run
            // past the array end.
            if (i >= maxLenght)
            {
                return -1;
            }
            return (i);
        }
        /// <summary>
        /// Skips spaces, CR and LF, then copies bytes up to the next such byte; tabs and PostScript
        /// delimiters such as '[' or '/' do not split tokens. Bytes beyond the destination's
        /// capacity are passed over but not stored. Returns the index of the byte after the token,
        /// and a length of 0 means the limit came first.
        /// </summary>
        int ReadToken(byte[] activeValues, int lastUri, int activeGenerator, byte[] nameCollection, out int activePath)
        {
            int i = 0;
            while (lastUri < activeGenerator && (activeValues[lastUri] == 32 || activeValues[lastUri] == 13 || activeValues[lastUri] == 10))
            {
                lastUri += 1;
            }
            while (lastUri < activeGenerator && (activeValues[lastUri] != 32 && (activeValues[lastUri] != 13 && activeValues[lastUri] != 10)))
            {
                if (i < nameCollection.Length)
                {
                    nameCollection[i] = activeValues[lastUri];
                    i += 1;
                }
                lastUri += 1;
            }
            activePath = i;
            return lastUri;
        }
        /// <summary>
        /// Same scan as ReadToken, then builds the value from the stored bytes right to left in
        /// base ten: "120" gives 0·1 + 2·10 + 1·100 = 120. There is no sign or digit check, so the
        /// token must be plain unsigned digits; an empty token gives 0.
        /// </summary>
        int ReadIntegerToken(byte[] activeValues, int lastUri, int activeGenerator, byte[] nameCollection, out int activePath)
        {
            int k = 0;
            while (lastUri < activeGenerator && (activeValues[lastUri] == 32 || activeValues[lastUri] == 13 || activeValues[lastUri] == 10))
            {
                lastUri += 1;
            }
            while (lastUri < activeGenerator && (activeValues[lastUri] != 32 && (activeValues[lastUri] != 13 && activeValues[lastUri] != 10)))
            {
                if (k < nameCollection.Length)
                {
                    nameCollection[k] = activeValues[lastUri];
                    k += 1;
                }
                lastUri += 1;
            }
            activePath = 0;
            k -= 1;
            int th = 1;
            while (k >= 0)
            {
                activePath += (nameCollection[k] - (byte)'0') * th;
                th *= 10;
                k -= 1;
            }
            return lastUri;
        }
        /// <summary>
        /// Reads numbers after an opening bracket until a token containing the closing character,
        /// which is cut off before parsing. For "[0.001 0 0 0.001 0 0]" the last token "0]" becomes
        /// "0", giving six values. A token that fails to parse adds 0, since TryParse sets its
        /// output to 0.
        /// </summary>
        double[] ReadNumberArray(byte[] activeValues, int lastUri, int activeGenerator, char nameCollection, char activePath)
        {
            List<double> values = new List<double>();
            int position = 0;
            double value = 0;
            bool end_found = false;

            while (lastUri < activeGenerator && (activeValues[lastUri] == 32 || activeValues[lastUri] == 13 || activeValues[lastUri] == 10))
            {
                lastUri += 1;
            }

            if (lastUri < activeGenerator)
            {
                // A '[' request also accepts braces, since /FontMatrix may be written as a
                // procedure.
                if (nameCollection == '[' && activeValues[lastUri] == '{')
                {
                    nameCollection = '{';
                    activePath = '}';
                }
                if (activeValues[lastUri] == nameCollection)
                {
                    lastUri += 1;
                }

                do
                {
                    lastUri = ReadToken(activeValues, lastUri, activeGenerator, token, out position);
                    // Ends without adding when no token remains or the token reaches the limit, so
                    // a final token touching the limit is dropped.
                    if (position == 0 || lastUri >= activeGenerator)
                    {
                        break;
                    }
                    int endIndex = Array.IndexOf(token, (byte)activePath, 0, position);
                    // A closer as the first byte, as in a lone "]", ends the array without adding
                    // a value; otherwise the token is trimmed at the closer and this is the last
                    // value.
                    if (endIndex >= 0)
                    {
                        position = endIndex;
                        if (position == 0)
                        {
                            break;
                        }
                        end_found = true;
                    }
                    bool ret = double.TryParse(System.Text.Encoding.UTF8.GetString(token, 0, position), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                    values.Add(value);
                } while (!end_found);
            }

            return values.ToArray();
        }
        /// <summary>
        /// The lengths must match exactly, and each token byte is compared with the character at
        /// the same position.
        /// </summary>
        bool TokenEquals(byte[] activeValues, int lastUri, string activeGenerator)
        {
            if (lastUri != activeGenerator.Length)
            {
                return false;
            }

            for (int i = 0; i < lastUri; i++)
            {
                if (activeValues[i] != activeGenerator[i])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Searches the clear-text part for /FontMatrix, /FontBBox and /Encoding independently; a
        /// key that is absent or yields too few numbers leaves the earlier value in place. A custom
        /// encoding is read as "dup &lt;code&gt; /&lt;name&gt; put" entries into
        /// builtInEncodingNames.
        /// </summary>
        void ParseFontDictionary(byte[] activeValues, int lastUri)
        {
            int position = 0;
            int position2 = 0;
            int res = FindString(activeValues, 0, lastUri, "/FontMatrix");
            if (res != -1)
            {
                double[] lValues = ReadNumberArray(activeValues, res + "/FontMatrix".Length, lastUri, '[', ']');

                if (lValues.Length >= 6)
                {
                    fontMatrix = new PdfMatrix(lValues[0], lValues[1], lValues[2], lValues[3], lValues[4], lValues[5]);
                }
            }
            res = FindString(activeValues, 0, lastUri, "/FontBBox");
            if (res != -1)
            {
                double[] lValues = ReadNumberArray(activeValues, res + "/FontBBox".Length, lastUri, '[', ']');
                if (lValues.Length >= 4)
                {
                    fontBoundingBox = new BoundingBox(lValues[0], lValues[1], lValues[2], lValues[3]);
                }
            }
            res = FindString(activeValues, 0, lastUri, "/Encoding");
            if (res != -1)
            {
                position2 = ReadToken(activeValues, res + "/Encoding".Length, lastUri, token, out position);
                bool foundDup = false;
                int status = -1;
                bool ret = false;
                int newPos = 0;
                usesStandardEncoding = TokenEquals(token, position, "StandardEncoding");
                if (!usesStandardEncoding)
                {

                    int nu = 0;
                    // The token after /Encoding is taken as its size, as in "256 array"; when it
                    // is not a positive integer, no entries are read.
                    bool temp = int.TryParse(Encoding.UTF8.GetString(token, 0, position), NumberStyles.Float, CultureInfo.InvariantCulture, out nu);

                    if (nu > 0)
                    {
                        // Status 1 follows "dup", status 2 follows a code, and the next token is
                        // then the slash-prefixed name. Tracing "dup 65 /A put": dup sets 1, 65
                        // sets code 65 and status 2, "/A" stores "A" at 65 and resets the status,
                        // and "put" falls through. A "readonly" seen outside an entry ends the
                        // loop.
                        while (true)
                        {
                            position2 = ReadToken(activeValues, position2, lastUri, token, out position);
                            if (position == 0)
                            {
                                break;
                            }
                            // Reaching the limit ends the whole method, and the entries read so
                            // far are kept.
                            if (position2 >= lastUri)
                            {
                                return;
                            }

                            foundDup = TokenEquals(token, position, "dup");
                            if (foundDup)
                            {
                                status = 1;
                            }
                            else if (status == 1)
                            {

                                // A non-numeric token after "dup" leaves status at 1, so the next
                                // token is tried as the code.
                                ret = int.TryParse(Encoding.UTF8.GetString(token, 0, position), NumberStyles.Float, CultureInfo.InvariantCulture, out newPos);
                                if (ret)
                                {
                                    status = 2;
                                }
                            }
                            else if (status == 2)
                            {
                                string ss = Encoding.UTF8.GetString(token, 0, position);
                                // Codes outside 0..255 are dropped, and Substring(1) removes the
                                // leading slash.
                                if (newPos >= 0 && newPos < builtInEncodingNames.Length)
                                {
                                    builtInEncodingNames[newPos] = ss.Substring(1);
                                }
                                status = -1;
                            }
                            else
                            {
                                if (TokenEquals(token, position, "readonly"))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        void ReadLenIV(byte[] activeValues, int lastUri)
        {
            int res = FindString(activeValues, 0, lastUri, "/lenIV");
            if (res == -1)
            {
                return;
            }

            // 6 is the length of "/lenIV", so res points just past the key.
            res += 6;
            int position = 0;
            ReadToken(activeValues, res, lastUri, token, out position);

            if (position > 0)
            {
                int.TryParse(Encoding.UTF8.GetString(token, 0, position), NumberStyles.Float, CultureInfo.InvariantCulture, out lenIV);
            }
        }
        /// <summary>
        /// Reads the count after /Subrs, as in "/Subrs 3 array", scans to the first "dup", and then
        /// reads up to that many entries, stopping early when the data runs out.
        /// </summary>
        void ReadSubrs(byte[] activeValues, int lastUri)
        {
            int res = FindString(activeValues, 0, lastUri, "/Subrs");
            if (res == -1)
            {
                return;
            }

            res += 6;
            int nextSubsCount = 0;
            res = ReadIntegerToken(activeValues, res, lastUri, token, out nextSubsCount);
            int position;
            bool foundToken = false;
            do
            {
                res = ReadToken(activeValues, res, lastUri, token, out position);
                if (position == 0 || res >= lastUri)
                {
                    break;
                }
                foundToken = TokenEquals(token, position, "dup");
            } while (!foundToken);

            if (foundToken)
            {
                // ReadToken left res just past "dup"; stepping back 3 lets ReadSubr read "dup"
                // again as the start of the first entry.
                res -= 3;
                for (int i = 0; i < nextSubsCount && res < lastUri; i++)
                {
                    ReadSubr(activeValues, lastUri, ref res);
                }
            }
        }
        /// <summary>
        /// Parses one entry of the form "dup &lt;index&gt; &lt;length&gt; &lt;binary-start
        /// token&gt; &lt;binary&gt; &lt;end token&gt;". A token other than "dup" is consumed and
        /// the method returns, which still uses up one of the caller's iterations.
        /// </summary>
        void ReadSubr(byte[] activeValues, int lastUri, ref int activeGenerator)
        {
            int position;
            activeGenerator = ReadToken(activeValues, activeGenerator, lastUri, token, out position);
            if (position == 0 || activeGenerator >= lastUri)
            {
                return;
            }

            bool isDup = TokenEquals(token, position, "dup");
            if (!isDup)
            {
                return;
            }

            int segmentNr = 0;
            activeGenerator = ReadIntegerToken(activeValues, activeGenerator, lastUri, token, out segmentNr);

            if (segmentNr >= 0)
            {
                int charstringLength = 0;
                activeGenerator = ReadIntegerToken(activeValues, activeGenerator, lastUri, token, out charstringLength);

                if (charstringLength > 0)
                {
                    // Skips the binary-start token, and the +1 passes the single space before the
                    // binary bytes, which cannot be tokenized because they may contain whitespace
                    // values. For "dup 0 15 RD " followed by 15 bytes, decryption with key 4330
                    // and lenIV 4 stores 11 bytes at index 0.
                    activeGenerator = ReadToken(activeValues, activeGenerator, lastUri, token, out position);

                    activeGenerator += 1;

                    // A length running past the data end moves the position to the limit, which
                    // ends the caller's loop.
                    if (charstringLength > lastUri - activeGenerator)
                    {
                        activeGenerator = lastUri;
                        return;
                    }

                    byte[] sData = Decrypt(activeValues, activeGenerator, charstringLength, 4330, lenIV);
                    subroutines[segmentNr] = sData;
                    activeGenerator += charstringLength;

                    // Skips the trailing tokens to the line end, leaving the position at the CR or
                    // LF before the next entry.
                    while (activeGenerator < lastUri && activeValues[activeGenerator] != 10 && activeValues[activeGenerator] != 13)
                    {
                        activeGenerator += 1;
                    }
                }
            }
        }
        /// <summary>
        /// Reads the count after /CharStrings, moves to the first '/', where the first glyph name
        /// begins, and reads up to that many entries.
        /// </summary>
        void ReadCharStrings(byte[] activeValues, int lastUri)
        {
            int res = FindString(activeValues, 0, lastUri, "/CharStrings");
            if (res == -1)
            {
                return;
            }

            // 12 is the length of "/CharStrings".
            res += 12;
            int noOfCharString = 0;
            res = ReadIntegerToken(activeValues, res, lastUri, token, out noOfCharString);

            while (res < lastUri && activeValues[res] != '/')
            {
                res++;
            }

            for (int i = 0; i < noOfCharString && res < lastUri; i++)
            {
                ReadCharString(activeValues, lastUri, ref res);
            }
        }

        /// <summary>
        /// Parses one entry "/&lt;name&gt; &lt;length&gt; &lt;binary-start token&gt; &lt;binary&gt;
        /// &lt;end token&gt;". If the position is not on a '/', such as at the dictionary's closing
        /// "end", it returns without moving, so the caller's remaining iterations do nothing.
        /// </summary>
        void ReadCharString(byte[] activeValues, int lastUri, ref int activeGenerator)
        {
            if (activeGenerator >= activeValues.Length || activeGenerator >= lastUri)
            {
                return;
            }

            if (activeValues[activeGenerator] != '/')
            {
                return;
            }


            int position;
            activeGenerator = ReadToken(activeValues, activeGenerator, lastUri, token, out position);
            if (position == 0)
            {
                return;
            }
            string tokenName = System.Text.Encoding.UTF8.GetString(token, 0, position);
            tokenName = tokenName.Substring(1);

            int nextCharstringLength = 0;
            activeGenerator = ReadIntegerToken(activeValues, activeGenerator, lastUri, token, out nextCharstringLength);
            activeGenerator = ReadToken(activeValues, activeGenerator, lastUri, token, out position);
            // Skips the single space between the binary-start token and the binary bytes.
            activeGenerator++;

            if (nextCharstringLength < 0 || nextCharstringLength > lastUri - activeGenerator)
            {
                activeGenerator = lastUri;
                return;
            }

            // Decrypts with key 4330 and drops lenIV leading bytes: "/A 120 RD" with lenIV 4
            // stores 116 bytes under "A".
            byte[] cData = Decrypt(activeValues, activeGenerator, nextCharstringLength, 4330, lenIV);
            charStrings[tokenName] = cData;

            activeGenerator += nextCharstringLength;
            // Reads the closing token after the binary data and skips whitespace, so the position
            // sits on the next entry's '/'.
            activeGenerator = ReadToken(activeValues, activeGenerator, lastUri, token, out position);
            while (activeGenerator < lastUri && ((activeValues[activeGenerator] == 32) || (activeValues[activeGenerator] == 13) || (activeValues[activeGenerator] == 10)))
            {
                activeGenerator++;
            }
        }
    }
}
