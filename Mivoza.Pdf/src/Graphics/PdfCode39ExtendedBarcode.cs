/*
 * Expands text into the symbol sequence for an extended Code 39 barcode, in which each ASCII
 * character from 0 to 127 becomes one or two basic Code 39 symbols. Initialize fills a lookup
 * table keyed by character and widens the allowed alphabet to all 128 ASCII codes. GetDataToEncode
 * then reads that table to turn the caller's data into the symbols the base class draws.
 * Initialize must therefore run before GetDataToEncode, because the table is null until it does.
 */
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Code39E (Extended) barcode.
    /// </summary>
    public class PdfCode39ExtendedBarcode : PdfCode39Barcode
    {
        /// <summary>
        /// Lookup table from each ASCII character (0 to 127) to the one or two basic Code 39
        /// symbols that stand for it. It has exactly 128 entries and every value is a non-null
        /// array of length 1 or 2.
        /// </summary>
        Dictionary<char, char[]> variableCount;

        /// <summary>
        /// Initializes new instance of the PdfCode39ExtendedBarcode class.
        /// </summary>
        public PdfCode39ExtendedBarcode() : base() { }

        /// <summary>
        /// Initializes new instance of the PdfCode39ExtendedBarcode class.
        /// </summary>
        /// <param name="data">Barcode original data to encode.</param>
        public PdfCode39ExtendedBarcode(string data) : base(data) { }

        /// <summary>
        /// Called by base class to initialize overriden fields of the class.
        /// </summary>
        protected override void Initialize()
        {
            // The base setup runs first, so any value it gives allowedSymbols is replaced by the
            // wider alphabet below rather than the other way round.
            base.Initialize();

            // Lists all 128 ASCII codes in order: the control characters 0x00 to 0x1F, then
            // printable characters from space to '~', then 0x7F. This set matches the keys of
            // variableCount exactly.
            allowedSymbols =
                  "\x00\x01\x02\x03\x04\x05\x06\x07\x08\x09\x0A\x0B\x0C\x0D\x0E\x0F"
                + "\x10\x11\x12\x13\x14\x15\x16\x17\x18\x19\x1A\x1B\x1C\x1D\x1E\x1F"
                + " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x7F";

            // A fresh dictionary is created on each call, so a repeated Initialize rebuilds the
            // table instead of adding to an old one. The assignments below follow the Code 39 full
            // ASCII scheme, where four shift symbols ('$', '%', '/', '+') combine with a letter.
            variableCount = new Dictionary<char, char[]>();
            // NUL has no '$' letter of its own, so it uses the '%' shift with 'U'.
            variableCount[(char)0] = new char[] { '%', 'U' };
            // Control codes 1 to 26 map to '$' followed by the letter at the same position in the
            // alphabet. For example, tab (9) becomes "$I" and line feed (10) becomes "$J".
            variableCount[(char)1] = new char[] { '$', 'A' };
            variableCount[(char)2] = new char[] { '$', 'B' };
            variableCount[(char)3] = new char[] { '$', 'C' };
            variableCount[(char)4] = new char[] { '$', 'D' };
            variableCount[(char)5] = new char[] { '$', 'E' };
            variableCount[(char)6] = new char[] { '$', 'F' };
            variableCount[(char)7] = new char[] { '$', 'G' };
            variableCount[(char)8] = new char[] { '$', 'H' };
            variableCount[(char)9] = new char[] { '$', 'I' };
            variableCount[(char)10] = new char[] { '$', 'J' };
            variableCount[(char)11] = new char[] { '$', 'K' };
            variableCount[(char)12] = new char[] { '$', 'L' };
            variableCount[(char)13] = new char[] { '$', 'M' };
            variableCount[(char)14] = new char[] { '$', 'N' };
            variableCount[(char)15] = new char[] { '$', 'O' };
            variableCount[(char)16] = new char[] { '$', 'P' };
            variableCount[(char)17] = new char[] { '$', 'Q' };
            variableCount[(char)18] = new char[] { '$', 'R' };
            variableCount[(char)19] = new char[] { '$', 'S' };
            variableCount[(char)20] = new char[] { '$', 'T' };
            variableCount[(char)21] = new char[] { '$', 'U' };
            variableCount[(char)22] = new char[] { '$', 'V' };
            variableCount[(char)23] = new char[] { '$', 'W' };
            variableCount[(char)24] = new char[] { '$', 'X' };
            variableCount[(char)25] = new char[] { '$', 'Y' };
            variableCount[(char)26] = new char[] { '$', 'Z' };
            // Control codes 27 to 31 map to '%' with A to E, which continues the '%' group used
            // for other punctuation below.
            variableCount[(char)27] = new char[] { '%', 'A' };
            variableCount[(char)28] = new char[] { '%', 'B' };
            variableCount[(char)29] = new char[] { '%', 'C' };
            variableCount[(char)30] = new char[] { '%', 'D' };
            variableCount[(char)31] = new char[] { '%', 'E' };
            // Space is a basic Code 39 symbol, so it maps to itself in a single element.
            variableCount[(char)32] = new char[] { ' ' };
            // Punctuation from '!' (33) to '/' (47) maps to '/' with A to O, in order. ':' (58)
            // later takes "/Z".
            variableCount[(char)33] = new char[] { '/', 'A' };
            variableCount[(char)34] = new char[] { '/', 'B' };
            variableCount[(char)35] = new char[] { '/', 'C' };
            variableCount[(char)36] = new char[] { '/', 'D' };
            variableCount[(char)37] = new char[] { '/', 'E' };
            variableCount[(char)38] = new char[] { '/', 'F' };
            variableCount[(char)39] = new char[] { '/', 'G' };
            variableCount[(char)40] = new char[] { '/', 'H' };
            variableCount[(char)41] = new char[] { '/', 'I' };
            variableCount[(char)42] = new char[] { '/', 'J' };
            variableCount[(char)43] = new char[] { '/', 'K' };
            variableCount[(char)44] = new char[] { '/', 'L' };
            variableCount[(char)45] = new char[] { '/', 'M' };
            variableCount[(char)46] = new char[] { '/', 'N' };
            variableCount[(char)47] = new char[] { '/', 'O' };
            // Digits are basic symbols and pass through unchanged as single elements.
            variableCount[(char)48] = new char[] { '0' };
            variableCount[(char)49] = new char[] { '1' };
            variableCount[(char)50] = new char[] { '2' };
            variableCount[(char)51] = new char[] { '3' };
            variableCount[(char)52] = new char[] { '4' };
            variableCount[(char)53] = new char[] { '5' };
            variableCount[(char)54] = new char[] { '6' };
            variableCount[(char)55] = new char[] { '7' };
            variableCount[(char)56] = new char[] { '8' };
            variableCount[(char)57] = new char[] { '9' };
            variableCount[(char)58] = new char[] { '/', 'Z' };
            // 'F' (70) ends the '%' punctuation group, '@' (64) takes "%V", and uppercase letters
            // 65 to 90 map to themselves.
            variableCount[(char)59] = new char[] { '%', 'F' };
            variableCount[(char)60] = new char[] { '%', 'G' };
            variableCount[(char)61] = new char[] { '%', 'H' };
            variableCount[(char)62] = new char[] { '%', 'I' };
            variableCount[(char)63] = new char[] { '%', 'J' };
            variableCount[(char)64] = new char[] { '%', 'V' };
            variableCount[(char)65] = new char[] { 'A' };
            variableCount[(char)66] = new char[] { 'B' };
            variableCount[(char)67] = new char[] { 'C' };
            variableCount[(char)68] = new char[] { 'D' };
            variableCount[(char)69] = new char[] { 'E' };
            variableCount[(char)70] = new char[] { 'F' };
            variableCount[(char)71] = new char[] { 'G' };
            variableCount[(char)72] = new char[] { 'H' };
            variableCount[(char)73] = new char[] { 'I' };
            variableCount[(char)74] = new char[] { 'J' };
            variableCount[(char)75] = new char[] { 'K' };
            variableCount[(char)76] = new char[] { 'L' };
            variableCount[(char)77] = new char[] { 'M' };
            variableCount[(char)78] = new char[] { 'N' };
            variableCount[(char)79] = new char[] { 'O' };
            variableCount[(char)80] = new char[] { 'P' };
            variableCount[(char)81] = new char[] { 'Q' };
            variableCount[(char)82] = new char[] { 'R' };
            variableCount[(char)83] = new char[] { 'S' };
            variableCount[(char)84] = new char[] { 'T' };
            variableCount[(char)85] = new char[] { 'U' };
            variableCount[(char)86] = new char[] { 'V' };
            variableCount[(char)87] = new char[] { 'W' };
            variableCount[(char)88] = new char[] { 'X' };
            variableCount[(char)89] = new char[] { 'Y' };
            variableCount[(char)90] = new char[] { 'Z' };
            // '[' through '_' (91 to 95) take %K to %O, and '`' (96) takes "%W".
            variableCount[(char)91] = new char[] { '%', 'K' };
            variableCount[(char)92] = new char[] { '%', 'L' };
            variableCount[(char)93] = new char[] { '%', 'M' };
            variableCount[(char)94] = new char[] { '%', 'N' };
            variableCount[(char)95] = new char[] { '%', 'O' };
            variableCount[(char)96] = new char[] { '%', 'W' };
            // Lowercase letters map to '+' followed by the matching uppercase letter. For example,
            // 'a' (97) becomes "+A" and 'z' (122) becomes "+Z".
            variableCount[(char)97] = new char[] { '+', 'A' };
            variableCount[(char)98] = new char[] { '+', 'B' };
            variableCount[(char)99] = new char[] { '+', 'C' };
            variableCount[(char)100] = new char[] { '+', 'D' };
            variableCount[(char)101] = new char[] { '+', 'E' };
            variableCount[(char)102] = new char[] { '+', 'F' };
            variableCount[(char)103] = new char[] { '+', 'G' };
            variableCount[(char)104] = new char[] { '+', 'H' };
            variableCount[(char)105] = new char[] { '+', 'I' };
            variableCount[(char)106] = new char[] { '+', 'J' };
            variableCount[(char)107] = new char[] { '+', 'K' };
            variableCount[(char)108] = new char[] { '+', 'L' };
            variableCount[(char)109] = new char[] { '+', 'M' };
            variableCount[(char)110] = new char[] { '+', 'N' };
            variableCount[(char)111] = new char[] { '+', 'O' };
            variableCount[(char)112] = new char[] { '+', 'P' };
            variableCount[(char)113] = new char[] { '+', 'Q' };
            variableCount[(char)114] = new char[] { '+', 'R' };
            variableCount[(char)115] = new char[] { '+', 'S' };
            variableCount[(char)116] = new char[] { '+', 'T' };
            variableCount[(char)117] = new char[] { '+', 'U' };
            variableCount[(char)118] = new char[] { '+', 'V' };
            variableCount[(char)119] = new char[] { '+', 'W' };
            variableCount[(char)120] = new char[] { '+', 'X' };
            variableCount[(char)121] = new char[] { '+', 'Y' };
            variableCount[(char)122] = new char[] { '+', 'Z' };
            // The last five codes, '{' (123) through DEL (127), take %P to %T.
            variableCount[(char)123] = new char[] { '%', 'P' };
            variableCount[(char)124] = new char[] { '%', 'Q' };
            variableCount[(char)125] = new char[] { '%', 'R' };
            variableCount[(char)126] = new char[] { '%', 'S' };
            variableCount[(char)127] = new char[] { '%', 'T' };
        }

        /// <summary>
        /// Gets resulting symbols which will be encoded in barcode.
        /// </summary>
        /// <param name="originalData">Original input data.</param>
        /// <returns>String with resulting symbols which will be encoded in barcode.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // The output has between one and two symbols per input character. For example, "Ab1"
            // gives 'A', then '+','B', then '1', which is "A+B1" with four symbols from three
            // characters.
            StringBuilder result = new StringBuilder();
            // originalData must not be null, because reading Length on null throws. An empty
            // string skips the loop and returns an empty string.
            for (int i = 0; i < originalData.Length; i++)
            {
                // The Dictionary indexer throws KeyNotFoundException for any character above 127,
                // because only codes 0 to 127 are keys. Such input stops the whole conversion
                // instead of being skipped.
                char[] c = variableCount[originalData[i]];
                if (c != null)
                {
                    // Copies the one or two mapped symbols in order, so a shift symbol always
                    // comes before its letter.
                    for (int j = 0; j < c.Length; j++)
                    {

                        result.Append(c[j]);
                    }
                }
            }
            // The result contains only basic Code 39 symbols (digits, uppercase letters, space and
            // the four shift characters), so the base class can draw it without the extended
            // alphabet.
            return result.ToString();
        }
    }
}
