/*
 * Builds a Code-128 barcode that mixes the A, B and C tables. GetDataToEncode looks at the first
 * two characters to pick a start table, then walks the rest of the data. It switches tables for
 * digit runs of four or more and for pairs of characters from another table, and it returns a
 * string of keys rather than text. Each key is registered in the shared previousUrl map with the
 * bar pattern of the table that encoded it, and GetUniqueSymbol keeps the key for each data
 * position distinct. GetDataToEncode also sets startSymbol, stopSymbol and lockCount.
 * GetCheckSumSymbols calls it, sums the weighted values found in previousUrl and, for mixed
 * barcodes, maps the result back to the checksum key through lockCount.
 */
using System;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    #region CODE-128 Barcode

    /// <summary>
    /// Provides support for the Code-128 Barcode type.
    /// </summary>
    public class PdfCode128Barcode : Pdf1DBarcode
    {
        #region Internal or protected fields

        /// <summary>
        /// Specifies whether this instance of CODE-128 barcode will automatically switch between the
        /// different CODE-128 encoding tables when encoding the 'Data' (i.e. so that the shortest 
        /// barcode is generated).        
        /// </summary>
        protected bool isMixedBarcode;

        /// <summary>
        /// The offset between the symbol used for the check-sum and the check-sum value.
        /// </summary>
        private int lockCount;

        #endregion

        #region Object Initialization

        /// <summary>
        /// Initializes a new instance of the CODE-128 barcode.
        /// </summary>
        public PdfCode128Barcode()
        {
            // By default, set quiet zones both left and right sides to 10 points.
            QuietZones.Left = QuietZones.Right = 10.0;
            // With this flag set, GetCheckSumSymbols finds the checksum key by adding lockCount,
            // which GetDataToEncode records, instead of calling GetSymbolByValue.
            isMixedBarcode = true;
        }

        /// <summary>
        /// Initializes a new instance of the CODE-128 barcode with the given data.
        /// </summary>
        public PdfCode128Barcode(string data)
            : this()
        {
            // The chained parameterless constructor has already set the quiet zones and the mixed
            // flag before the data is assigned.
            Data = data;
        }

        /// <summary>
        /// Initializes the specific barcode instance.
        /// </summary>
        protected override void Initialize()
        {      
            // GetDataToEncode overwrites this with a stop symbol from one of the table classes on
            // each of its return paths.
            stopSymbol = 'ÿ';
            // Accepts codes 0 to 127 plus 240 to 244, i.e. every character any of the three tables
            // can take; per-table membership is checked later against each table's AllowedSymbols.
            allowedSymbols =    "" +
                                (char)0 + (char)1 + (char)2 + (char)3 + (char)4 +
                                (char)5 + (char)6 + (char)7 + (char)8 + (char)9 +
                                (char)10 + (char)11 + (char)12 + (char)13 + (char)14 +
                                (char)15 + (char)16 + (char)17 + (char)18 + (char)19 +
                                (char)20 + (char)21 + (char)22 + (char)23 + (char)24 +
                                (char)25 + (char)26 + (char)27 + (char)28 + (char)29 +
                                (char)30 + (char)31 + (char)32 + (char)33 + (char)34 +
                                (char)35 + (char)36 + (char)37 + (char)38 + (char)39 +
                                (char)40 + (char)41 + (char)42 + (char)43 + (char)44 +
                                (char)45 + (char)46 + (char)47 + (char)48 + (char)49 +
                                (char)50 + (char)51 + (char)52 + (char)53 + (char)54 +
                                (char)55 + (char)56 + (char)57 + (char)58 + (char)59 +
                                (char)60 + (char)61 + (char)62 + (char)63 + (char)64 +
                                (char)65 + (char)66 + (char)67 + (char)68 + (char)69 +
                                (char)70 + (char)71 + (char)72 + (char)73 + (char)74 +
                                (char)75 + (char)76 + (char)77 + (char)78 + (char)79 +
                                (char)80 + (char)81 + (char)82 + (char)83 + (char)84 +
                                (char)85 + (char)86 + (char)87 + (char)88 + (char)89 +
                                (char)90 + (char)91 + (char)92 + (char)93 + (char)94 +
                                (char)95 + (char)96 + (char)97 + (char)98 + (char)99 +
                                (char)100 + (char)101 + (char)102 + (char)103 + (char)104 +
                                (char)105 + (char)106 + (char)107 + (char)108 + (char)109 +
                                (char)110 + (char)111 + (char)112 + (char)113 + (char)114 +
                                (char)115 + (char)116 + (char)117 + (char)118 + (char)119 +
                                (char)120 + (char)121 + (char)122 + (char)123 + (char)124 +
                                (char)125 + (char)126 + (char)127 +
                                (char)240 + (char)241 + (char)242 + (char)243 + (char)244;

            // No gap between the barcode characters for CODE-128.
            intercharacterGapSize = 0.0;

            // CODE-128 always includes the check-sum, but it is not shown in the text.
            enableCheckSum = true;
            showCheckSum = false;
        }

        #endregion

        #region Internal or protected methods

        /// <summary>
        /// Returns a one-element array holding the checksum key, or null when the checksum is
        /// disabled. The sum is rebuilt from previousUrl: the start symbol's value plus each
        /// encoded key's value times its 1-based position, modulo 103. For example, three keys with
        /// values 17, 33 and 2 after a start value of 104 give 104 + 17 + 66 + 6 = 193, and 193 %
        /// 103 = 90.
        /// </summary>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                // GetDataToEncode must run first: it clears and refills previousUrl, sets
                // startSymbol and, for non-empty data, updates lockCount, and every lookup below
                // depends on that state.
                string dataToEncode = GetDataToEncode(data);
                // The start symbol's value seeds the sum at weight one and is not counted as a
                // data position.
                BarcodeSymbolInfo charInfo = previousUrl[startSymbol];
                int checkSum = charInfo.Value;
                for (int i = 0; i < dataToEncode.Length; i++)
                {
                    charInfo = previousUrl[dataToEncode[i]];
                    // A null entry adds nothing to the sum.
                    if (charInfo != null)
                    {
                        // Weights start at 1 for the first encoded key, matching checkSumIndex in
                        // GetDataToEncode, so both sums agree when the map holds the values used
                        // there.
                        checkSum += (charInfo.Value * (i + 1));
                    }
                }
                checkSum %= 103;
                char c = '\0';
                // The mixed case recovers the key GetDataToEncode registered: a sum of 12 whose
                // plain key 12 was already taken is stored at 268, lockCount is 256, and 12 + 256
                // gives back 268.
                if (isMixedBarcode)
                {
                    // For mixed barcodes GetDataToEncode registers the check-sum symbol
                    // under a unique key, offset from the check-sum value by lockCount.
                    c = (char)(checkSum + lockCount);
                }
                else
                {
                    // Without mixing, the table's own symbol for the value is used directly.
                    c = GetSymbolByValue(checkSum);
                }
                // Only one checksum symbol is returned.
                char[] checkSumSymbols = { c };
                return checkSumSymbols;
            }
            // Null means no checksum symbol is added.
            return null;
        }

        /// <summary>
        /// Turns the data into a string of unique keys into previousUrl, choosing CODE-128A, B or C
        /// for each stretch and inserting switch keys between stretches. It also records
        /// startSymbol, stopSymbol and lockCount for the checksum. Empty data yields an empty
        /// string with a CODE-128A start, and a single character is returned unchanged with an A or
        /// B start.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            // Determine which CODE-128 encoding tables to use for the given 'Data'.
            // This is done by finding the shortest method of encoding the given data.
            //
            // Runs of at least 4 numeric characters use the CODE-128C barcode table.
            // Letters and other characters not available in CODE-128C, will be encoded
            // using the CODE-128B barcode encoding table. Other characters that are not
            // available in CODE-128C or CODE-128B tables will be encoded using the CODE-128A table.

            int checkSum = 0;
            // The running sum mirrors the one GetCheckSumSymbols recomputes, so lockCount can be
            // derived here.
            BarcodeSymbolInfo charInfo = null;
            // New instances of each table subclass are built only to borrow their Symbols
            // mappings and special symbols; their own data is never set.
            PdfCode128ABarcode code128A = new PdfCode128ABarcode();
            PdfCode128BBarcode code128B = new PdfCode128BBarcode();
            PdfCode128CBarcode code128C = new PdfCode128CBarcode();
            // The map is rebuilt on every call; keys left from earlier data would otherwise push
            // GetUniqueSymbol to higher keys and keep old bar patterns in the map.
            previousUrl.Clear();

            // If there is no data to encode, use CODE-128A as the encoding table.
            if (String.IsNullOrEmpty(originalData))
            {
                // Only the start key, the stop key and key 0 are registered, and lockCount is not
                // touched on this path.
                startSymbol = code128A.StartSymbol;
                previousUrl[code128A.StartSymbol] = code128A.Symbols[code128A.StartSymbol];
                stopSymbol = code128A.StopSymbol;
                previousUrl[code128A.StopSymbol] = code128A.Symbols[code128A.StopSymbol];
                previousUrl[(char)0] = code128A.Symbols[(char)0];
                return "";
            }

            // Special cases here, when the input is only a single character.
            if (originalData.Length == 1)
            {
                // A single character is kept as its own key, since the freshly cleared map holds
                // only the start and stop keys at this point; CODE-128A is chosen when it accepts
                // the character.
                if (code128A.AllowedSymbols.IndexOf(originalData[0]) != -1)
                {
                    // Start value 103 plus the character's value at weight 1, modulo 103, gives
                    // the checksum; its table symbol is registered under its own key.
                    checkSum = 103;
                    startSymbol = code128A.StartSymbol;
                    previousUrl[code128A.StartSymbol] = code128A.Symbols[code128A.StartSymbol];
                    stopSymbol = code128A.StopSymbol;
                    previousUrl[code128A.StopSymbol] = code128A.Symbols[code128A.StopSymbol];
                    previousUrl[originalData[0]] = code128A.Symbols[originalData[0]];
                    charInfo = code128A.Symbols[originalData[0]];
                    checkSum += charInfo.Value;
                    checkSum %= 103;
                    char checkSymbol = code128A.GetSymbolByValue(checkSum);
                    previousUrl[checkSymbol] = code128A.Symbols[checkSymbol];
                    // Stored so that the sum in GetCheckSumSymbols plus lockCount lands on
                    // checkSymbol.
                    lockCount = checkSymbol - checkSum;
                    return originalData;
                }
                else
                {
                    // Characters outside CODE-128A go to CODE-128B with start value 104, and the
                    // checksum is computed the same way.
                    checkSum = 104;
                    startSymbol = code128B.StartSymbol;
                    previousUrl[code128B.StartSymbol] = code128B.Symbols[code128B.StartSymbol];
                    stopSymbol = code128B.StopSymbol;
                    previousUrl[code128B.StopSymbol] = code128B.Symbols[code128B.StopSymbol];
                    previousUrl[originalData[0]] = code128B.Symbols[originalData[0]];
                    charInfo = code128B.Symbols[originalData[0]];
                    checkSum += charInfo.Value;
                    checkSum %= 103;
                    char checkSymbol = code128B.GetSymbolByValue(checkSum);
                    previousUrl[checkSymbol] = code128B.Symbols[checkSymbol];
                    lockCount = checkSymbol - checkSum;
                    return originalData;
                }
            }

            // currentCodingTable holds "A", "B" or "C" and drives the loop below. index points at
            // the next unread character, and checkSumIndex is the 1-based weight of the next key
            // appended to encodedBuffer.
            string currentCodingTable = "";
            int index = 0;
            StringBuilder encodedBuffer = new StringBuilder();
            int checkSumIndex = 1;

            // The first two characters pick the start table: two digits pick C, two B characters
            // pick B and two A characters pick A; otherwise the first character alone picks B or
            // A.
            if (Char.IsDigit(originalData[0]) && Char.IsDigit(originalData[1]))
            {
                currentCodingTable = "C";
                checkSum = 105; /* START */
                startSymbol = code128C.StartSymbol;
                previousUrl[code128C.StartSymbol] = code128C.Symbols[code128C.StartSymbol];
                // The digit pair becomes one value: for "47", (0x34 - 0x30) * 10 + (0x37 - 0x30) =
                // 47, so char 47 is the key looked up in the C table.
                char digit = (char)(((int)originalData[0] - 0x30) * 10 + ((int)originalData[1] - 0x30));
                char symbol = GetUniqueSymbol(digit);
                // The key maps to the C table's pattern for the pair, whatever that key's
                // character would mean in A or B.
                previousUrl[symbol] = code128C.Symbols[digit];
                encodedBuffer.Append(symbol);
                index += 2;
                charInfo = code128C.Symbols[digit];
                checkSum += (charInfo.Value * checkSumIndex);
                checkSumIndex++;
            }
            else if (code128B.AllowedSymbols.IndexOf(originalData[0]) != -1 && code128B.AllowedSymbols.IndexOf(
                originalData[1]) != -1)
            {
                // Both characters are consumed, at weights 1 and 2.
                currentCodingTable = "B";
                checkSum = 104; /* START */
                startSymbol = code128B.StartSymbol;
                previousUrl[code128B.StartSymbol] = code128B.Symbols[code128B.StartSymbol];
                char symbol = GetUniqueSymbol(originalData[0]);
                previousUrl[symbol] = code128B.Symbols[originalData[0]];
                encodedBuffer.Append(symbol);
                symbol = GetUniqueSymbol(originalData[1]);
                previousUrl[symbol] = code128B.Symbols[originalData[1]];
                encodedBuffer.Append(symbol);
                index += 2;
                charInfo = code128B.Symbols[originalData[0]];
                checkSum += (charInfo.Value * checkSumIndex);
                checkSumIndex++;
                charInfo = code128B.Symbols[originalData[1]];
                checkSum += (charInfo.Value * checkSumIndex);
                checkSumIndex++;
            }
            else if (code128A.AllowedSymbols.IndexOf(originalData[0]) != -1 && code128A.AllowedSymbols.IndexOf(
                originalData[1]) != -1)
            {
                // Same as the B start, using the A table and start value 103.
                currentCodingTable = "A";
                checkSum = 103; /* START */
                startSymbol = code128A.StartSymbol;
                previousUrl[code128A.StartSymbol] = code128A.Symbols[code128A.StartSymbol];

                char symbol = GetUniqueSymbol(originalData[0]);
                previousUrl[symbol] = code128A.Symbols[originalData[0]];
                encodedBuffer.Append(symbol);
                symbol = GetUniqueSymbol(originalData[1]);
                previousUrl[symbol] = code128A.Symbols[originalData[1]];
                encodedBuffer.Append(symbol);

                index += 2;
                charInfo = code128A.Symbols[originalData[0]];
                checkSum += (charInfo.Value * checkSumIndex);
                checkSumIndex++;
                charInfo = code128A.Symbols[originalData[1]];
                checkSum += (charInfo.Value * checkSumIndex);
                checkSumIndex++;
            }
            else if (code128B.AllowedSymbols.IndexOf(originalData[0]) != -1)
            {
                // Only the first character is consumed here; the loop decides how to encode the
                // second.
                currentCodingTable = "B";
                checkSum = 104;
                startSymbol = code128B.StartSymbol;
                previousUrl[code128B.StartSymbol] = code128B.Symbols[code128B.StartSymbol];
                char symbol = GetUniqueSymbol(originalData[0]);
                previousUrl[symbol] = code128B.Symbols[originalData[0]];
                encodedBuffer.Append(symbol);
                index++;
                charInfo = code128B.Symbols[originalData[0]];
                checkSum += (charInfo.Value * checkSumIndex);
                checkSumIndex++;
            }
            else
            {
                currentCodingTable = "A";
                checkSum = 103;
                startSymbol = code128A.StartSymbol;
                previousUrl[code128A.StartSymbol] = code128A.Symbols[code128A.StartSymbol];
                char symbol = GetUniqueSymbol(originalData[0]);
                previousUrl[symbol] = code128A.Symbols[originalData[0]];
                encodedBuffer.Append(symbol);
                index++;
                charInfo = code128A.Symbols[originalData[0]];
                checkSum += (charInfo.Value * checkSumIndex);
                checkSumIndex++;
            }

            // Each pass runs the A, B and C blocks in that order as separate ifs. A switch made by
            // one block lets a later block act on the same index in the same pass, while a switch
            // to A from B or C takes effect on the next pass.
            while (index < originalData.Length)
            {
                if (currentCodingTable == "A")
                {
                    // Encode numeric parts using the CODE128C table if 4 characters or more.
                    int digitsCount = 0;
                    // Counts consecutive digits from index, stopping at the end of the data or at
                    // the first non-digit; "12a" gives 2 and "123456" gives 6.
                    for (; index + digitsCount < originalData.Length; digitsCount++)
                    {
                        if (!Char.IsDigit(originalData[index + digitsCount]))
                        {
                            break;
                        }
                    }
                    // Four or more digits go to CODE-128C: the switch key is appended here and the
                    // C block below encodes the pairs in the same pass. With fewer, digits are
                    // encoded one by one in the current table.
                    if (digitsCount >= 4)
                    {
                        currentCodingTable = "C";
                        encodedBuffer.Append(PdfCode128ABarcode.SHIFT_C);
                        // Switch keys are stored under their fixed key, not a unique one, so all
                        // occurrences share one entry taken from the table active when the switch
                        // is written.
                        previousUrl[PdfCode128ABarcode.SHIFT_C] = code128A.Symbols[PdfCode128ABarcode.SHIFT_C];
                        charInfo = code128A.Symbols[PdfCode128ABarcode.SHIFT_C];
                        // Every appended key, switch keys included, takes the next weight.
                        checkSum += (charInfo.Value * checkSumIndex);
                        checkSumIndex++;
                    }
                    else
                    {
                        // A character the current table accepts is encoded directly at the next
                        // weight and consumed.
                        if (code128A.AllowedSymbols.IndexOf(originalData[index]) != -1)
                        {
                            char symbol = GetUniqueSymbol(originalData[index]);
                            encodedBuffer.Append(symbol);
                            previousUrl[symbol] = code128A.Symbols[originalData[index]];
                            charInfo = code128A.Symbols[originalData[index]];
                            checkSum += (charInfo.Value * checkSumIndex);
                            checkSumIndex++;
                            index++;
                        }
                        else if (code128B.AllowedSymbols.IndexOf(originalData[index]) != -1)
                        {
                            // Check whether to switch to the CODE-128B table if two letters or more.
                            if ((index + 1) < originalData.Length && code128B.AllowedSymbols.IndexOf(
                                originalData[index + 1]) != -1)
                            {
                                // Two CODE-128B characters in a row lead to a full switch; the B
                                // block below then encodes the first of them in this same pass.
                                currentCodingTable = "B";
                                encodedBuffer.Append(PdfCode128ABarcode.SHIFT_B);
                                previousUrl[PdfCode128ABarcode.SHIFT_B] = code128A.Symbols[PdfCode128ABarcode.SHIFT_B];
                                charInfo = code128A.Symbols[PdfCode128ABarcode.SHIFT_B];
                                checkSum += (charInfo.Value * checkSumIndex);
                                checkSumIndex++;
                            }
                            else
                            {
                                // Only one B-table character, use the SHIFT to CODE-128B table and back to CODE-128A.
                                encodedBuffer.Append(PdfCode128ABarcode.SHIFT_A);
                                // A lone B character is preceded by the SHIFT_A key and mapped to
                                // the B table's pattern. The table stays A, and two weights are
                                // used, one for each key.
                                previousUrl[PdfCode128ABarcode.SHIFT_A] = code128A.Symbols[PdfCode128ABarcode.SHIFT_A];
                                char symbol = GetUniqueSymbol(originalData[index]);
                                encodedBuffer.Append(symbol);
                                previousUrl[symbol] = code128B.Symbols[originalData[index]];
                                charInfo = code128A.Symbols[PdfCode128ABarcode.SHIFT_A];
                                checkSum += (charInfo.Value * checkSumIndex);
                                checkSumIndex++;
                                charInfo = code128B.Symbols[originalData[index]];
                                checkSum += (charInfo.Value * checkSumIndex);
                                checkSumIndex++;
                                index++;
                            }
                        }
                    }
                }
                // Same structure as the A block with the tables swapped: digit runs of four or
                // more go to C, B characters are encoded directly, and A characters either switch
                // the table or are shifted in one at a time.
                if (currentCodingTable == "B")
                {
                    // Encode numeric parts using the CODE128C table if 4 characters or more.
                    int digitsCount = 0;
                    for (; index + digitsCount < originalData.Length; digitsCount++)
                    {
                        if (!Char.IsDigit(originalData[index + digitsCount]))
                        {
                            break;
                        }
                    }
                    if (digitsCount >= 4)
                    {
                        currentCodingTable = "C";
                        encodedBuffer.Append(PdfCode128ABarcode.SHIFT_C);
                        // The switch key's pattern is taken from the B table here, replacing any
                        // entry an earlier switch wrote under the same key.
                        previousUrl[PdfCode128ABarcode.SHIFT_C] = code128B.Symbols[PdfCode128ABarcode.SHIFT_C];
                        charInfo = code128B.Symbols[PdfCode128ABarcode.SHIFT_C];
                        checkSum += (charInfo.Value * checkSumIndex);
                        checkSumIndex++;
                    }
                    else
                    {
                        if (code128B.AllowedSymbols.IndexOf(originalData[index]) != -1)
                        {
                            // Repeated characters still get distinct keys, so "AA" yields keys 65
                            // and 321.
                            char symbol = GetUniqueSymbol(originalData[index]);
                            encodedBuffer.Append(symbol);
                            previousUrl[symbol] = code128B.Symbols[originalData[index]];
                            charInfo = code128B.Symbols[originalData[index]];
                            checkSum += (charInfo.Value * checkSumIndex);
                            checkSumIndex++;
                            index++;
                        }
                        else if (code128A.AllowedSymbols.IndexOf(originalData[index]) != -1)
                        {
                            // Two A characters in a row switch the table with the 'ú' key; the A
                            // block runs on the next pass because it comes first in the loop.
                            if ((index + 1) < originalData.Length && code128A.AllowedSymbols.IndexOf(
                                originalData[index + 1]) != -1)
                            {
                                // Switch to CODE-128A table.
                                currentCodingTable = "A";
                                encodedBuffer.Append('ú');
                                previousUrl['ú'] = code128B.Symbols['ú'];
                                charInfo = code128B.Symbols['ú'];
                                checkSum += (charInfo.Value * checkSumIndex);
                                checkSumIndex++;
                            }
                            else
                            {
                                // Only one A-table character, use the SHIFT to CODE-128A table and back to CODE-128B.
                                encodedBuffer.Append(PdfCode128ABarcode.SHIFT_A);
                                // One A character is preceded by the SHIFT_A key, with its pattern
                                // from the B table, and is encoded with the A table's pattern,
                                // leaving the table at B.
                                previousUrl[PdfCode128ABarcode.SHIFT_A] = code128B.Symbols[PdfCode128ABarcode.SHIFT_A];
                                char symbol = GetUniqueSymbol(originalData[index]);
                                encodedBuffer.Append(symbol);
                                previousUrl[symbol] = code128A.Symbols[originalData[index]];
                                charInfo = code128B.Symbols[PdfCode128ABarcode.SHIFT_A];
                                checkSum += (charInfo.Value * checkSumIndex);
                                checkSumIndex++;
                                charInfo = code128A.Symbols[originalData[index]];
                                checkSum += (charInfo.Value * checkSumIndex);
                                checkSumIndex++;
                                index++;
                            }
                        }
                    }
                }
                // In C, a full digit pair is encoded as one key. Otherwise the table switches: to
                // B when the next two characters fit B, then to A or B by the checks that follow.
                // This block never consumes a non-digit itself.
                if (currentCodingTable == "C")
                {
                    // Encode the numeric character pair.
                    if (((index + 1) < originalData.Length) && Char.IsDigit(
                        originalData[index]) && Char.IsDigit(originalData[index + 1]))
                    {
                        // For "0912" the pair at index 0 is 9 and the pair at index 2 is 12, each
                        // one key at one weight.
                        char digit = (char)(((int)originalData[index] - 0x30) * 10 + ((int)originalData[index + 1] - 0x30));
                        char symbol = GetUniqueSymbol(digit);
                        previousUrl[symbol] = code128C.Symbols[digit];
                        encodedBuffer.Append(symbol);
                        index += 2;
                        charInfo = code128C.Symbols[digit];
                        checkSum += (charInfo.Value * checkSumIndex);
                        checkSumIndex++;
                    }
                    else if ((index + 1) < originalData.Length && code128B.AllowedSymbols.IndexOf(
                        originalData[index]) != -1 && code128B.AllowedSymbols.IndexOf(
                        originalData[index + 1]) != -1)
                    {
                        // Switch to CODE-128B table.
                        currentCodingTable = "B";
                        // After an odd-length digit run, the leftover digit is not a pair, so the
                        // block switches table and that digit is encoded in B or A on the next
                        // pass.
                        encodedBuffer.Append(PdfCode128ABarcode.SHIFT_B);
                        previousUrl[PdfCode128ABarcode.SHIFT_B] = code128C.Symbols[PdfCode128ABarcode.SHIFT_B];
                        // The switch key counts at the next weight like any data key.
                        charInfo = code128C.Symbols[PdfCode128ABarcode.SHIFT_B];
                        checkSum += (charInfo.Value * checkSumIndex);
                        checkSumIndex++;
                    }
                    else if ((index + 1) < originalData.Length && code128A.AllowedSymbols.IndexOf(
                        originalData[index]) != -1 && code128A.AllowedSymbols.IndexOf(originalData[index]) != -1)
                    {
                        // Switch to CODE-128A table.
                        currentCodingTable = "A";
                        // Reached when the next two characters do not both fit B but the current
                        // one fits A.
                        encodedBuffer.Append('ú');
                        previousUrl['ú'] = code128C.Symbols['ú'];
                        charInfo = code128C.Symbols['ú'];
                        checkSum += (charInfo.Value * checkSumIndex);
                        checkSumIndex++;
                    }
                    else if (code128B.AllowedSymbols.IndexOf(originalData[index]) != -1)
                    {
                        // Switch to CODE-128B table.
                        currentCodingTable = "B";
                        // Reached when only the current character, without a following one, is
                        // known to fit B.
                        encodedBuffer.Append(PdfCode128ABarcode.SHIFT_B);
                        previousUrl[PdfCode128ABarcode.SHIFT_B] = code128C.Symbols[PdfCode128ABarcode.SHIFT_B];
                        charInfo = code128C.Symbols[PdfCode128ABarcode.SHIFT_B];
                        checkSum += (charInfo.Value * checkSumIndex);
                        checkSumIndex++;
                    }
                    else
                    {
                        // Switch to CODE-128A table.
                        currentCodingTable = "A";
                        // Fallback when the current character fits none of the checks above.
                        encodedBuffer.Append('ú');
                        previousUrl['ú'] = code128C.Symbols['ú'];
                        charInfo = code128C.Symbols['ú'];
                        checkSum += (charInfo.Value * checkSumIndex);
                        checkSumIndex++;
                    }
                }
            }

            // The sum is reduced modulo 103; the checksum pattern comes from the CODE-128A table
            // whichever table the data ended in.
            checkSum %= 103;
            char checksumSymbol = code128A.GetSymbolByValue(checkSum);
            // The checksum gets its own unique key starting from the sum's code: a sum of 12 gives
            // key 12 if free, else 268, 524 and so on. lockCount stores the offset so
            // GetCheckSumSymbols can rebuild the key from its sum.
            char lockSymbol = GetUniqueSymbol((char)checkSum);
            lockCount = lockSymbol - checkSum;
            previousUrl[lockSymbol] = code128A.Symbols[checksumSymbol];

            // The stop symbol is taken from CODE-128A whichever table the data ended in.
            stopSymbol = code128A.StopSymbol;
            previousUrl[code128A.StopSymbol] = code128A.Symbols[code128A.StopSymbol];

            // The returned string holds keys into previousUrl, which can lie above 255, not
            // readable text.
            return encodedBuffer.ToString();
        }

        /// <summary>
        /// Returns a symbol that is not yet used as a key in the character-to-bars mapping,
        /// starting from the given symbol and adding 256 until a free one is found.
        /// </summary>
        /// <returns>The unused symbol.</returns>
        private char GetUniqueSymbol(char symbol)
        {
            // Each step adds 256 until a free key is found.
            while (previousUrl.ContainsKey(symbol))
            {
                // Adding 256 keeps the low byte, so the candidates for a symbol differ only in the
                // high byte; for 'A' (65) they are 65, 321, 577 and so on.
                symbol += (char)256;
            }
            // The key is free only until the caller stores it, and each caller writes it into
            // previousUrl before asking for another.
            return symbol;
        }


        #endregion
    }

    #endregion
}
