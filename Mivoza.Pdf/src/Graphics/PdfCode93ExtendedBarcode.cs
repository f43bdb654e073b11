/*
 * Lets the Code 93 barcode carry any 7-bit ASCII text by turning each input character into one or
 * two characters before encoding. Initialize first runs the base setup, then widens the allowed
 * set to codes 0 through 127 and builds a lookup table from each of those codes to its replacement
 * sequence. GetDataToEncode walks the input, looks each character up in that table and joins the
 * results. The lookup only works once Initialize has filled the table, because the field is null
 * until then. Uppercase letters, digits and space keep their own character, and every other code
 * becomes a prefix character (code 251, 252, 253 or 254) followed by an uppercase letter.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF document Code 93 Extended barcode.
    /// </summary>
    public class PdfCode93ExtendedBarcode : PdfCode93Barcode
    {
        /// <summary>
        /// Maps each character code 0–127 to the characters that replace it: single-element arrays
        /// keep a character as is, and two-element arrays pair a prefix character with an uppercase
        /// letter. It is assigned only in Initialize and stays null before that.
        /// </summary>
        private Dictionary<char, char[]> variableCount;

        /// <summary>
        /// Initializes a new instance of the PdfCode93ExtendedBarcode class.
        /// </summary>
		public PdfCode93ExtendedBarcode()
			: base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfCode93ExtendedBarcode class using the specified data string.
        /// </summary>
        /// <param name="data">Specifies the barcode data string.</param>
		public PdfCode93ExtendedBarcode(string data)
			: base(data)
        {
        }

        /// <summary>
        /// Initialize to encode the string
        /// </summary>
        protected override void Initialize()
        {
            // The base setup runs first, so the allowedSymbols assignment below replaces whatever
            // the base class set there.
            base.Initialize();

            // Holds 128 characters in code order, 0 through 127: the 32 control characters, space
            // through tilde, then DEL. Any 7-bit ASCII input therefore passes this set.
            this.allowedSymbols = "\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008\t\n\u000B\u000C\r\u000E\u000F" +
                "\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001A\u001B\u001C\u001D\u001E\u001F" +
                " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007F";

            // A new dictionary on each call, so running Initialize again rebuilds the table
            // instead of adding to an old one.
            this.variableCount = new Dictionary<char, char[]>();

            // Code 0 pairs prefix 252 with 'U'. Code 21 further down pairs 'U' with prefix 251, so
            // only the prefix tells the two apart.
            this.variableCount[(char)0] = new char[] { (char)252, 'U' };
            // Codes 1–26 map in order to prefix 251 plus 'A'–'Z'. Code 1 gives 'A', tab (9) gives
            // 'I' and code 26 gives 'Z'.
            this.variableCount[(char)1] = new char[] { (char)251, 'A' };
            this.variableCount[(char)2] = new char[] { (char)251, 'B' };
            this.variableCount[(char)3] = new char[] { (char)251, 'C' };
            this.variableCount[(char)4] = new char[] { (char)251, 'D' };
            this.variableCount[(char)5] = new char[] { (char)251, 'E' };
            this.variableCount[(char)6] = new char[] { (char)251, 'F' };
            this.variableCount[(char)7] = new char[] { (char)251, 'G' };
            this.variableCount[(char)8] = new char[] { (char)251, 'H' };
            this.variableCount[(char)9] = new char[] { (char)251, 'I' };
            this.variableCount[(char)10] = new char[] { (char)251, 'J' };
            this.variableCount[(char)11] = new char[] { (char)251, 'K' };
            this.variableCount[(char)12] = new char[] { (char)251, 'L' };
            this.variableCount[(char)13] = new char[] { (char)251, 'M' };
            this.variableCount[(char)14] = new char[] { (char)251, 'N' };
            this.variableCount[(char)15] = new char[] { (char)251, 'O' };
            this.variableCount[(char)16] = new char[] { (char)251, 'P' };
            this.variableCount[(char)17] = new char[] { (char)251, 'Q' };
            this.variableCount[(char)18] = new char[] { (char)251, 'R' };
            this.variableCount[(char)19] = new char[] { (char)251, 'S' };
            this.variableCount[(char)20] = new char[] { (char)251, 'T' };
            this.variableCount[(char)21] = new char[] { (char)251, 'U' };
            this.variableCount[(char)22] = new char[] { (char)251, 'V' };
            this.variableCount[(char)23] = new char[] { (char)251, 'W' };
            this.variableCount[(char)24] = new char[] { (char)251, 'X' };
            this.variableCount[(char)25] = new char[] { (char)251, 'Y' };
            this.variableCount[(char)26] = new char[] { (char)251, 'Z' };
            // Codes 27–31 use prefix 252 with 'A'–'E'. The same prefix picks up again at 'F' for
            // code 59.
            this.variableCount[(char)27] = new char[] { (char)252, 'A' };
            this.variableCount[(char)28] = new char[] { (char)252, 'B' };
            this.variableCount[(char)29] = new char[] { (char)252, 'C' };
            this.variableCount[(char)30] = new char[] { (char)252, 'D' };
            this.variableCount[(char)31] = new char[] { (char)252, 'E' };
            // Space is the only character below '0' that stays a single character.
            this.variableCount[(char)32] = new char[] { ' ' };
            // Codes 33–47 ('!' through '/') map to prefix 253 plus 'A'–'O' in order. For example,
            // '%' is 37, which is 4 places after 33, so it gets the fifth letter, 'E'.
            this.variableCount[(char)33] = new char[] { (char)253, 'A' };
            this.variableCount[(char)34] = new char[] { (char)253, 'B' };
            this.variableCount[(char)35] = new char[] { (char)253, 'C' };
            this.variableCount[(char)36] = new char[] { (char)253, 'D' };
            this.variableCount[(char)37] = new char[] { (char)253, 'E' };
            this.variableCount[(char)38] = new char[] { (char)253, 'F' };
            this.variableCount[(char)39] = new char[] { (char)253, 'G' };
            this.variableCount[(char)40] = new char[] { (char)253, 'H' };
            this.variableCount[(char)41] = new char[] { (char)253, 'I' };
            this.variableCount[(char)42] = new char[] { (char)253, 'J' };
            this.variableCount[(char)43] = new char[] { (char)253, 'K' };
            this.variableCount[(char)44] = new char[] { (char)253, 'L' };
            this.variableCount[(char)45] = new char[] { (char)253, 'M' };
            this.variableCount[(char)46] = new char[] { (char)253, 'N' };
            this.variableCount[(char)47] = new char[] { (char)253, 'O' };
            // Digits 0–9 map to themselves, one character each.
            this.variableCount[(char)48] = new char[] { '0' };
            this.variableCount[(char)49] = new char[] { '1' };
            this.variableCount[(char)50] = new char[] { '2' };
            this.variableCount[(char)51] = new char[] { '3' };
            this.variableCount[(char)52] = new char[] { '4' };
            this.variableCount[(char)53] = new char[] { '5' };
            this.variableCount[(char)54] = new char[] { '6' };
            this.variableCount[(char)55] = new char[] { '7' };
            this.variableCount[(char)56] = new char[] { '8' };
            this.variableCount[(char)57] = new char[] { '9' };
            // ':' (58) takes prefix 253 with 'Z', so the letters 'P'–'Y' are never paired with
            // prefix 253.
            this.variableCount[(char)58] = new char[] { (char)253, 'Z' };
            // Codes 59–63 (';' through '?') continue prefix 252 with 'F'–'J', after the 'E' used
            // by code 31.
            this.variableCount[(char)59] = new char[] { (char)252, 'F' };
            this.variableCount[(char)60] = new char[] { (char)252, 'G' };
            this.variableCount[(char)61] = new char[] { (char)252, 'H' };
            this.variableCount[(char)62] = new char[] { (char)252, 'I' };
            this.variableCount[(char)63] = new char[] { (char)252, 'J' };
            // '@' takes prefix 252 with 'V', out of step with its neighbours, so its entry cannot
            // be derived from a range.
            this.variableCount[(char)64] = new char[] { (char)252, 'V' };
            // Codes 65–90 (uppercase letters) map to themselves, one character each.
            this.variableCount[(char)65] = new char[] { 'A' };
            this.variableCount[(char)66] = new char[] { 'B' };
            this.variableCount[(char)67] = new char[] { 'C' };
            this.variableCount[(char)68] = new char[] { 'D' };
            this.variableCount[(char)69] = new char[] { 'E' };
            this.variableCount[(char)70] = new char[] { 'F' };
            this.variableCount[(char)71] = new char[] { 'G' };
            this.variableCount[(char)72] = new char[] { 'H' };
            this.variableCount[(char)73] = new char[] { 'I' };
            this.variableCount[(char)74] = new char[] { 'J' };
            this.variableCount[(char)75] = new char[] { 'K' };
            this.variableCount[(char)76] = new char[] { 'L' };
            this.variableCount[(char)77] = new char[] { 'M' };
            this.variableCount[(char)78] = new char[] { 'N' };
            this.variableCount[(char)79] = new char[] { 'O' };
            this.variableCount[(char)80] = new char[] { 'P' };
            this.variableCount[(char)81] = new char[] { 'Q' };
            this.variableCount[(char)82] = new char[] { 'R' };
            this.variableCount[(char)83] = new char[] { 'S' };
            this.variableCount[(char)84] = new char[] { 'T' };
            this.variableCount[(char)85] = new char[] { 'U' };
            this.variableCount[(char)86] = new char[] { 'V' };
            this.variableCount[(char)87] = new char[] { 'W' };
            this.variableCount[(char)88] = new char[] { 'X' };
            this.variableCount[(char)89] = new char[] { 'Y' };
            this.variableCount[(char)90] = new char[] { 'Z' };
            // Codes 91–95 ('[' through '_') take prefix 252 with 'K'–'O', and the backtick (96)
            // takes prefix 252 with 'W'.
            this.variableCount[(char)91] = new char[] { (char)252, 'K' };
            this.variableCount[(char)92] = new char[] { (char)252, 'L' };
            this.variableCount[(char)93] = new char[] { (char)252, 'M' };
            this.variableCount[(char)94] = new char[] { (char)252, 'N' };
            this.variableCount[(char)95] = new char[] { (char)252, 'O' };
            this.variableCount[(char)96] = new char[] { (char)252, 'W' };
            // Lowercase letters 97–122 become prefix 254 plus the matching uppercase letter, so
            // 'a' becomes 254 then 'A'. The prefix is what tells a lowercase letter apart from an
            // uppercase one.
            this.variableCount[(char)97] = new char[] { (char)254, 'A' };
            this.variableCount[(char)98] = new char[] { (char)254, 'B' };
            this.variableCount[(char)99] = new char[] { (char)254, 'C' };
            this.variableCount[(char)100] = new char[] { (char)254, 'D' };
            this.variableCount[(char)101] = new char[] { (char)254, 'E' };
            this.variableCount[(char)102] = new char[] { (char)254, 'F' };
            this.variableCount[(char)103] = new char[] { (char)254, 'G' };
            this.variableCount[(char)104] = new char[] { (char)254, 'H' };
            this.variableCount[(char)105] = new char[] { (char)254, 'I' };
            this.variableCount[(char)106] = new char[] { (char)254, 'J' };
            this.variableCount[(char)107] = new char[] { (char)254, 'K' };
            this.variableCount[(char)108] = new char[] { (char)254, 'L' };
            this.variableCount[(char)109] = new char[] { (char)254, 'M' };
            this.variableCount[(char)110] = new char[] { (char)254, 'N' };
            this.variableCount[(char)111] = new char[] { (char)254, 'O' };
            this.variableCount[(char)112] = new char[] { (char)254, 'P' };
            this.variableCount[(char)113] = new char[] { (char)254, 'Q' };
            this.variableCount[(char)114] = new char[] { (char)254, 'R' };
            this.variableCount[(char)115] = new char[] { (char)254, 'S' };
            this.variableCount[(char)116] = new char[] { (char)254, 'T' };
            this.variableCount[(char)117] = new char[] { (char)254, 'U' };
            this.variableCount[(char)118] = new char[] { (char)254, 'V' };
            this.variableCount[(char)119] = new char[] { (char)254, 'W' };
            this.variableCount[(char)120] = new char[] { (char)254, 'X' };
            this.variableCount[(char)121] = new char[] { (char)254, 'Y' };
            this.variableCount[(char)122] = new char[] { (char)254, 'Z' };
            // Codes 123–126 ('{' through '~') take prefix 252 with 'P'–'S'.
            this.variableCount[(char)123] = new char[] { (char)252, 'P' };
            this.variableCount[(char)124] = new char[] { (char)252, 'Q' };
            this.variableCount[(char)125] = new char[] { (char)252, 'R' };
            this.variableCount[(char)126] = new char[] { (char)252, 'S' };
			// DEL is the last entry, so the table ends with 128 keys, exactly the codes listed in
			// allowedSymbols.
			this.variableCount[(char)127] = new char[] { (char)252, 'T' };
        }

        /// <summary>
        /// get the String to encode
        /// </summary>
        /// <param name="originalData">the data to encode</param>
        /// <returns>the transformed data</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // The result can be up to twice as long as the input, since each character adds one or
            // two characters.
            StringBuilder newData = new StringBuilder();

            // An empty input skips the loop and returns an empty string.
            for (int i = 0; i < originalData.Length; i++)
            {
                // The Dictionary indexer throws KeyNotFoundException for a character that is not a
                // key, such as any code above 127. The input must therefore stay within the table,
                // and this line needs Initialize to have run first.
                char[] newString = variableCount[originalData[i]];
                if (newString != null)
                {
                    // Copies the one or two characters in table order, so the prefix always comes
                    // before its letter.
                    for (int j = 0; j < newString.Length; j++)
                    {
                        newData.Append(newString[j]);
                    }
                }
            }

            // For example, "a1!" comes out as 254, 'A', '1', 253, 'A', which is five characters.
            // This string is returned as the transformed data in place of the original input.
            return newData.ToString();
        }
    }
}
