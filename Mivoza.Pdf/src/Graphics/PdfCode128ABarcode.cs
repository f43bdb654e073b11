/*
 * Builds the Code 128 set A table for the barcode classes. Initialize first lets PdfCode128Barcode
 * set its stop key and check-sum flags, then replaces the start key and the allowed characters. It
 * also fills a symbol map from each key to its Code 128 value and bar widths. Both constructors
 * end by clearing isMixedBarcode, so the inherited GetCheckSumSymbols looks the check symbol up by
 * value in this table instead of using the mixed-mode key offset. GetDataToEncode passes the data
 * through unchanged and never clears the map, so the check-sum reads the keys Initialize filled.
 * The mixed encoder in PdfCode128Barcode also creates a bare instance of this class just to borrow
 * its start and stop keys, allowed set, map and value lookup.
 */
using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    #region CODE-128A Barcode

    /// <summary>
    /// Provides support for the Code-128A Barcode type.
    /// </summary>
    public class PdfCode128ABarcode : PdfCode128Barcode
    {
        #region Internal const fields

        /// <summary>
        /// Internal key constants for the shift and code-switch symbols; their table values (98,
        /// 99, 100) are set in Initialize.
        /// </summary>
        internal const char SHIFT_A = 'ô';
        /// <summary>
        /// SHIFT_C is the key the mixed encoder in PdfCode128Barcode appends before a run of digits
        /// it packs into set C. Initialize gives it value 99 in this table.
        /// </summary>
        internal const char SHIFT_C = 'ü';
        /// <summary>
        /// SHIFT_B is appended when the mixed encoder moves to set B from set A or set C. Its value
        /// here is 100, one above SHIFT_C, even though it is declared after it.
        /// </summary>
        internal const char SHIFT_B = 'û';

        #endregion

        #region Object Initialization

        /// <summary>
        /// Initializes a new instance of the CODE-128A barcode.
        /// </summary>
        public PdfCode128ABarcode()
        {
            // Clears the mixed mode set by the base constructor, so the check symbol is found by
            // value in this table.
            isMixedBarcode = false;
        }

        /// <summary>
        /// The base data constructor sets isMixedBarcode, so it is cleared again here.
        /// </summary>
        public PdfCode128ABarcode(string data)
            : base(data)
        {
            // This runs after base(data) has chained through the parameterless base constructor
            // and assigned Data. The flag is therefore false before any later check-sum request,
            // which then takes the fixed-table path.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Initializes the specific barcode instance.
        /// </summary>
        protected override void Initialize()
        {
            // The base call must come first: it sets stopSymbol and the check-sum flags, and this
            // override then replaces the start symbol and allowed set.
            base.Initialize();
            // 'ù' is the set A start key, and it gets value 103 at the end of this method. The
            // mixed encoder reads code128A.StartSymbol whenever it opens in set A, including the
            // empty and single-character cases.
            startSymbol = 'ù';
            // Set A allows codes 0 to 95 plus the special codes 240 to 244; lower-case letters and
            // 96 to 127 are rejected.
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
                                (char)95 +
                                (char)240 + (char)241 + (char)242 + (char)243 + (char)244;

            // Initialize all available CODE-128A characters.
            previousUrl[(char)0] = new BarcodeSymbolInfo((char)0, 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            // Each entry gives the key, its Code 128 value and six bar and space widths; control
            // codes 0 to 31 take values 64 to 95.
            previousUrl[(char)1] = new BarcodeSymbolInfo((char)1, 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            previousUrl[(char)2] = new BarcodeSymbolInfo((char)2, 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            previousUrl[(char)3] = new BarcodeSymbolInfo((char)3, 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            previousUrl[(char)4] = new BarcodeSymbolInfo((char)4, 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            previousUrl[(char)5] = new BarcodeSymbolInfo((char)5, 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            previousUrl[(char)6] = new BarcodeSymbolInfo((char)6, 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            previousUrl[(char)7] = new BarcodeSymbolInfo((char)7, 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            previousUrl[(char)8] = new BarcodeSymbolInfo((char)8, 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            previousUrl[(char)9] = new BarcodeSymbolInfo((char)9, 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            previousUrl[(char)10] = new BarcodeSymbolInfo((char)10, 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            previousUrl[(char)11] = new BarcodeSymbolInfo((char)11, 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            previousUrl[(char)12] = new BarcodeSymbolInfo((char)12, 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            // Key 13 takes 13 + 64 = 77. In fixed-table mode, a check-sum of 77 is turned back
            // into this key through GetSymbolByValue.
            previousUrl[(char)13] = new BarcodeSymbolInfo((char)13, 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            previousUrl[(char)14] = new BarcodeSymbolInfo((char)14, 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            previousUrl[(char)15] = new BarcodeSymbolInfo((char)15, 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            previousUrl[(char)16] = new BarcodeSymbolInfo((char)16, 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            previousUrl[(char)17] = new BarcodeSymbolInfo((char)17, 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            previousUrl[(char)18] = new BarcodeSymbolInfo((char)18, 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            previousUrl[(char)19] = new BarcodeSymbolInfo((char)19, 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            previousUrl[(char)20] = new BarcodeSymbolInfo((char)20, 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            previousUrl[(char)21] = new BarcodeSymbolInfo((char)21, 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            previousUrl[(char)22] = new BarcodeSymbolInfo((char)22, 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            previousUrl[(char)23] = new BarcodeSymbolInfo((char)23, 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            previousUrl[(char)24] = new BarcodeSymbolInfo((char)24, 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            previousUrl[(char)25] = new BarcodeSymbolInfo((char)25, 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            previousUrl[(char)26] = new BarcodeSymbolInfo((char)26, 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            previousUrl[(char)27] = new BarcodeSymbolInfo((char)27, 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            previousUrl[(char)28] = new BarcodeSymbolInfo((char)28, 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            previousUrl[(char)29] = new BarcodeSymbolInfo((char)29, 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            previousUrl[(char)30] = new BarcodeSymbolInfo((char)30, 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            // Value 95 is the highest a data character reaches in set A. Values 96 to 102 are left
            // for the function and switch keys set further down, so no two keys here share a
            // value.
            previousUrl[(char)31] = new BarcodeSymbolInfo((char)31, 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // Printable characters 32 to 95 map to values 0 to 63, i.e. the character code minus
            // 32.
            previousUrl[(char)32] = new BarcodeSymbolInfo((char)32, 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            // Key 33 takes 33 - 32 = 1, and the values climb by one per key up to 63 for key 95.
            previousUrl[(char)33] = new BarcodeSymbolInfo((char)33, 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            previousUrl[(char)34] = new BarcodeSymbolInfo((char)34, 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            previousUrl[(char)35] = new BarcodeSymbolInfo((char)35, 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            previousUrl[(char)36] = new BarcodeSymbolInfo((char)36, 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            previousUrl[(char)37] = new BarcodeSymbolInfo((char)37, 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            previousUrl[(char)38] = new BarcodeSymbolInfo((char)38, 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            previousUrl[(char)39] = new BarcodeSymbolInfo((char)39, 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            previousUrl[(char)40] = new BarcodeSymbolInfo((char)40, 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            previousUrl[(char)41] = new BarcodeSymbolInfo((char)41, 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            previousUrl[(char)42] = new BarcodeSymbolInfo((char)42, 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            previousUrl[(char)43] = new BarcodeSymbolInfo((char)43, 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            previousUrl[(char)44] = new BarcodeSymbolInfo((char)44, 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            previousUrl[(char)45] = new BarcodeSymbolInfo((char)45, 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            previousUrl[(char)46] = new BarcodeSymbolInfo((char)46, 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            previousUrl[(char)47] = new BarcodeSymbolInfo((char)47, 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            // The digit keys 48 to 57 take values 16 to 25 here. The mixed encoder keeps digits in
            // set A only when fewer than four follow in a row; longer runs move to set C in pairs.
            previousUrl[(char)48] = new BarcodeSymbolInfo((char)48, 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            previousUrl[(char)49] = new BarcodeSymbolInfo((char)49, 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            previousUrl[(char)50] = new BarcodeSymbolInfo((char)50, 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            previousUrl[(char)51] = new BarcodeSymbolInfo((char)51, 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            previousUrl[(char)52] = new BarcodeSymbolInfo((char)52, 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            previousUrl[(char)53] = new BarcodeSymbolInfo((char)53, 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            previousUrl[(char)54] = new BarcodeSymbolInfo((char)54, 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            previousUrl[(char)55] = new BarcodeSymbolInfo((char)55, 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            previousUrl[(char)56] = new BarcodeSymbolInfo((char)56, 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            previousUrl[(char)57] = new BarcodeSymbolInfo((char)57, 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            previousUrl[(char)58] = new BarcodeSymbolInfo((char)58, 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            previousUrl[(char)59] = new BarcodeSymbolInfo((char)59, 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            previousUrl[(char)60] = new BarcodeSymbolInfo((char)60, 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            previousUrl[(char)61] = new BarcodeSymbolInfo((char)61, 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            previousUrl[(char)62] = new BarcodeSymbolInfo((char)62, 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            previousUrl[(char)63] = new BarcodeSymbolInfo((char)63, 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            previousUrl[(char)64] = new BarcodeSymbolInfo((char)64, 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            // Key 65 takes 65 - 32 = 33, and key 66 below takes 34. For the data "AB" under the
            // set A start, the check-sum is 103 + 33*1 + 34*2 = 204, and 204 % 103 = 101.
            previousUrl[(char)65] = new BarcodeSymbolInfo((char)65, 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            previousUrl[(char)66] = new BarcodeSymbolInfo((char)66, 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            previousUrl[(char)67] = new BarcodeSymbolInfo((char)67, 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            previousUrl[(char)68] = new BarcodeSymbolInfo((char)68, 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            previousUrl[(char)69] = new BarcodeSymbolInfo((char)69, 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            previousUrl[(char)70] = new BarcodeSymbolInfo((char)70, 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            previousUrl[(char)71] = new BarcodeSymbolInfo((char)71, 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            previousUrl[(char)72] = new BarcodeSymbolInfo((char)72, 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            previousUrl[(char)73] = new BarcodeSymbolInfo((char)73, 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            previousUrl[(char)74] = new BarcodeSymbolInfo((char)74, 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            previousUrl[(char)75] = new BarcodeSymbolInfo((char)75, 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            previousUrl[(char)76] = new BarcodeSymbolInfo((char)76, 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            previousUrl[(char)77] = new BarcodeSymbolInfo((char)77, 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            previousUrl[(char)78] = new BarcodeSymbolInfo((char)78, 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            previousUrl[(char)79] = new BarcodeSymbolInfo((char)79, 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            previousUrl[(char)80] = new BarcodeSymbolInfo((char)80, 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            previousUrl[(char)81] = new BarcodeSymbolInfo((char)81, 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            previousUrl[(char)82] = new BarcodeSymbolInfo((char)82, 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            previousUrl[(char)83] = new BarcodeSymbolInfo((char)83, 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            previousUrl[(char)84] = new BarcodeSymbolInfo((char)84, 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            previousUrl[(char)85] = new BarcodeSymbolInfo((char)85, 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            previousUrl[(char)86] = new BarcodeSymbolInfo((char)86, 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            previousUrl[(char)87] = new BarcodeSymbolInfo((char)87, 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            previousUrl[(char)88] = new BarcodeSymbolInfo((char)88, 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            previousUrl[(char)89] = new BarcodeSymbolInfo((char)89, 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            previousUrl[(char)90] = new BarcodeSymbolInfo((char)90, 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            previousUrl[(char)91] = new BarcodeSymbolInfo((char)91, 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            previousUrl[(char)92] = new BarcodeSymbolInfo((char)92, 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            previousUrl[(char)93] = new BarcodeSymbolInfo((char)93, 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            previousUrl[(char)94] = new BarcodeSymbolInfo((char)94, 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            // Keys 96 to 127 get no entry in this table, which matches allowedSymbols. When the
            // mixed encoder is in set A and meets such a character, it turns to the set B table
            // instead.
            previousUrl[(char)95] = new BarcodeSymbolInfo((char)95, 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            // Also initialize the function, shift and code-switch characters.
            previousUrl[(char)240] = new BarcodeSymbolInfo((char)240, 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            // The function codes take values 96, 97, 101 and 102, and their order here is not the
            // same as their key order.
            previousUrl[(char)241] = new BarcodeSymbolInfo((char)241, 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            // Key 242 takes value 96, the lowest of the function values. A check-sum of 96 in
            // fixed-table mode therefore maps back to this key, not to key 240.
            previousUrl[(char)242] = new BarcodeSymbolInfo((char)242, 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            // Key 243 holds value 101, so the "AB" example above ends with this key as its check
            // symbol when the table is used on its own.
            previousUrl[(char)243] = new BarcodeSymbolInfo((char)243, 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            // SHIFT_A takes value 98. The mixed encoder appends it before one lone character from
            // the other table and then stays in its current set, instead of paying for a full
            // switch.
            previousUrl[SHIFT_A] = new BarcodeSymbolInfo(SHIFT_A, 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            // The switch keys each have a single entry. When the mixed encoder switches more than
            // once, it writes the same map key again instead of asking for a unique one.
            previousUrl[SHIFT_C] = new BarcodeSymbolInfo(SHIFT_C, 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            // With 100 taken by SHIFT_B, each value from 0 to 102 now has a key in this table.
            // That lets the check-sum, which is reduced modulo 103, always find a symbol by value.
            previousUrl[SHIFT_B] = new BarcodeSymbolInfo(SHIFT_B, 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            // 103 is both the start code value and the first check-sum term for set A.
            previousUrl[startSymbol] = new BarcodeSymbolInfo(startSymbol, 103, new byte[] { 2, 1, 1, 4, 1, 2 });
            // The stop pattern has seven elements rather than six, and value -1 keeps it out of
            // any value lookup.
            previousUrl[stopSymbol] = new BarcodeSymbolInfo(stopSymbol, -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        #endregion

        #region Internal or protected methods

        /// <summary>
        /// No table switching in this class: the data is returned as given, so every character must
        /// be in the set A table.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            // Nothing is cleared or remapped here, so a set A check-sum runs on the raw input
            // characters as keys: "AB" sums 103 + 33*1 + 34*2. startSymbol and stopSymbol also
            // keep the values from Initialize, because only the base override resets them.
            return originalData;
        }

        #endregion
    }

    #endregion
}
