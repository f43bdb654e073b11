/*
 * Builds a Code 128 style barcode whose encoded data starts with a fixed marker character and an
 * application identifier. Its display text shows that identifier in parentheses before the data.
 * Initialize replaces the base class's start symbol, allowed character set and character table.
 * The three overrides then build the symbol string and the display text from the inherited data
 * field, the first character from GetCheckSumSymbols, and the identifier held in childName. Both
 * output methods read childName, so ApplicationIdentifier should be set before symbols or text are
 * produced.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{    
    /// <summary>
    /// Provides functionality to build  Code128 barcodes.
    /// </summary>
    public class PdfEan128Barcode : PdfCode128Barcode
    {
        #region Private Fields

        /// <summary>
        /// Backing store for ApplicationIdentifier. It is prepended to the encoded data and wrapped
        /// in parentheses in the display text. When it is left null, string concatenation treats it
        /// as empty, so the encoded data is just the marker plus the data and the text starts with
        /// "()".
        /// </summary>
        private string childName;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the PdfEan128Barcode class.
        /// </summary>
        public PdfEan128Barcode()
        {
            // A constructor body runs after the base constructor, so this assignment overrides any
            // value the base set for isMixedBarcode.
            this.isMixedBarcode = false;
        }

        /// <summary>
        /// Initializes a new instance of the PdfEan128Barcode class with the specified data to encode.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfEan128Barcode(string data)
            : base(data)
        {
            // The data is handed to the base constructor first; the flag is then cleared exactly
            // as in the parameterless constructor, so both constructors leave the same setting.
            this.isMixedBarcode = false;
        }

        #endregion Public Constructors

        /// <summary>
        /// Plain get/set over childName with no validation. Any string, including null or empty, is
        /// used verbatim in both the encoded data and the display text.
        /// </summary>
        public string ApplicationIdentifier
        {
            get { return this.childName; }
            set { this.childName = value; }
        }

        /// <summary>
        /// Calls the base first so that the start symbol, allowed set and table entries assigned
        /// below take precedence over anything the base set for the same fields and keys.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.startSymbol = 'ý';
            // Characters accepted for data: space through DEL in ASCII order, followed by ð, ñ, ò,
            // ó and ô. The table below also has entries for õ, ö, ý and ÿ, which are not in this
            // list.
            this.allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x7fðñòóô";

            // Each entry maps a character to a SymbolDescription holding that character, an
            // integer value and a six-element byte array. From space to DEL the value is the
            // character code minus 32; for example, 'A' (65) gets 33 and '~' (126) gets 94.
            this.previousUrl[' '] = new SymbolDescription(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            this.previousUrl['!'] = new SymbolDescription('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            this.previousUrl['"'] = new SymbolDescription('\"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            this.previousUrl['#'] = new SymbolDescription('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            this.previousUrl['$'] = new SymbolDescription('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            this.previousUrl['%'] = new SymbolDescription('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            this.previousUrl['&'] = new SymbolDescription('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            this.previousUrl['\''] = new SymbolDescription('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            this.previousUrl['('] = new SymbolDescription('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            this.previousUrl[')'] = new SymbolDescription(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            this.previousUrl['*'] = new SymbolDescription('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            this.previousUrl['+'] = new SymbolDescription('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            this.previousUrl[','] = new SymbolDescription(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            this.previousUrl['-'] = new SymbolDescription('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            this.previousUrl['.'] = new SymbolDescription('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            this.previousUrl['/'] = new SymbolDescription('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            this.previousUrl['0'] = new SymbolDescription('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            this.previousUrl['1'] = new SymbolDescription('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            this.previousUrl['2'] = new SymbolDescription('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            this.previousUrl['3'] = new SymbolDescription('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            this.previousUrl['4'] = new SymbolDescription('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            this.previousUrl['5'] = new SymbolDescription('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            this.previousUrl['6'] = new SymbolDescription('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            this.previousUrl['7'] = new SymbolDescription('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            this.previousUrl['8'] = new SymbolDescription('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            this.previousUrl['9'] = new SymbolDescription('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            this.previousUrl[':'] = new SymbolDescription(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            this.previousUrl[';'] = new SymbolDescription(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            this.previousUrl['<'] = new SymbolDescription('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            this.previousUrl['='] = new SymbolDescription('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            this.previousUrl['>'] = new SymbolDescription('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            this.previousUrl['?'] = new SymbolDescription('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            this.previousUrl['@'] = new SymbolDescription('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            this.previousUrl['A'] = new SymbolDescription('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            this.previousUrl['B'] = new SymbolDescription('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            this.previousUrl['C'] = new SymbolDescription('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            this.previousUrl['D'] = new SymbolDescription('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            this.previousUrl['E'] = new SymbolDescription('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            this.previousUrl['F'] = new SymbolDescription('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            this.previousUrl['G'] = new SymbolDescription('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            this.previousUrl['H'] = new SymbolDescription('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            this.previousUrl['I'] = new SymbolDescription('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            this.previousUrl['J'] = new SymbolDescription('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            this.previousUrl['K'] = new SymbolDescription('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            this.previousUrl['L'] = new SymbolDescription('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            this.previousUrl['M'] = new SymbolDescription('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            this.previousUrl['N'] = new SymbolDescription('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            this.previousUrl['O'] = new SymbolDescription('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            this.previousUrl['P'] = new SymbolDescription('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            this.previousUrl['Q'] = new SymbolDescription('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            this.previousUrl['R'] = new SymbolDescription('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            this.previousUrl['S'] = new SymbolDescription('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            this.previousUrl['T'] = new SymbolDescription('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            this.previousUrl['U'] = new SymbolDescription('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            this.previousUrl['V'] = new SymbolDescription('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            this.previousUrl['W'] = new SymbolDescription('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            this.previousUrl['X'] = new SymbolDescription('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            this.previousUrl['Y'] = new SymbolDescription('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            this.previousUrl['Z'] = new SymbolDescription('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            this.previousUrl['['] = new SymbolDescription('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            this.previousUrl['\\'] = new SymbolDescription('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            this.previousUrl[']'] = new SymbolDescription(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            this.previousUrl['^'] = new SymbolDescription('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            this.previousUrl['_'] = new SymbolDescription('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            this.previousUrl['`'] = new SymbolDescription('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            this.previousUrl['a'] = new SymbolDescription('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            this.previousUrl['b'] = new SymbolDescription('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            this.previousUrl['c'] = new SymbolDescription('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            this.previousUrl['d'] = new SymbolDescription('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            this.previousUrl['e'] = new SymbolDescription('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            this.previousUrl['f'] = new SymbolDescription('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            this.previousUrl['g'] = new SymbolDescription('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            this.previousUrl['h'] = new SymbolDescription('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            this.previousUrl['i'] = new SymbolDescription('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            this.previousUrl['j'] = new SymbolDescription('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            this.previousUrl['k'] = new SymbolDescription('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            this.previousUrl['l'] = new SymbolDescription('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            this.previousUrl['m'] = new SymbolDescription('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            this.previousUrl['n'] = new SymbolDescription('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            this.previousUrl['o'] = new SymbolDescription('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            this.previousUrl['p'] = new SymbolDescription('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            this.previousUrl['q'] = new SymbolDescription('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            this.previousUrl['r'] = new SymbolDescription('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            this.previousUrl['s'] = new SymbolDescription('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            this.previousUrl['t'] = new SymbolDescription('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            this.previousUrl['u'] = new SymbolDescription('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            this.previousUrl['v'] = new SymbolDescription('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            this.previousUrl['w'] = new SymbolDescription('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            this.previousUrl['x'] = new SymbolDescription('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            this.previousUrl['y'] = new SymbolDescription('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            this.previousUrl['z'] = new SymbolDescription('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            this.previousUrl['{'] = new SymbolDescription('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            this.previousUrl['|'] = new SymbolDescription('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            this.previousUrl['}'] = new SymbolDescription('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            this.previousUrl['~'] = new SymbolDescription('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            this.previousUrl['\x7f'] = new SymbolDescription('\x7f', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // The characters after DEL do not follow the minus-32 offset. Their values are
            // assigned one by one and are not in character order; for example, ð gets 102 while ñ
            // gets 97 and ò gets 96.
            this.previousUrl['ð'] = new SymbolDescription('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            this.previousUrl['ñ'] = new SymbolDescription('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            this.previousUrl['ò'] = new SymbolDescription('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            this.previousUrl['ó'] = new SymbolDescription('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            this.previousUrl['ô'] = new SymbolDescription('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            this.previousUrl['õ'] = new SymbolDescription('õ', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            this.previousUrl['ö'] = new SymbolDescription('ö', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            // ý matches the startSymbol assigned above, so the start character that
            // GetBarcodeSymbols can emit has an entry in this table.
            this.previousUrl['ý'] = new SymbolDescription('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
            // ÿ differs from every other entry: its value is -1 and its byte array has seven
            // elements rather than six.
            this.previousUrl['ÿ'] = new SymbolDescription('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });

        }

        /// <summary>
        /// Prefixes the marker ð and then the identifier to the given string. For identifier "01"
        /// and input "12345" the result is "ð0112345". GetBarcodeSymbols passes in the data with
        /// its checksum character already appended, so this prefix comes before the checksum.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            return "ð" + this.childName + originalData;
        }

        protected override string GetBarcodeText()
        {
            string checkSumText = "";
            // The checksum appears in the text only when showCheckSum is set and
            // GetCheckSumSymbols returns a non-null array. Only the first character of that array
            // is used.
            if (this.showCheckSum)
            {
                var checkSumSymbols = this.GetCheckSumSymbols();
                if (checkSumSymbols != null)
                {
                    checkSumText = new string(checkSumSymbols[0], 1);
                }
            }

            // For identifier "01", data "12345" and a shown checksum character 'X', the text is
            // "(01)12345X". The marker ð never appears here; it is only part of the encoded
            // symbols.
            return "(" + childName + ")" + data + checkSumText;
        }

        protected override string GetBarcodeSymbols()
        {
            // Start and stop characters are included only when showStartStopCharacters is set and
            // the character is not '\0'. Otherwise each contributes an empty string.
            string start = this.startSymbol != 0 && this.showStartStopCharacters ? new string(this.startSymbol, 1) : "";
            string stop = this.stopSymbol != 0 && this.showStartStopCharacters ? new string(this.stopSymbol, 1) : "";
            // Unlike GetBarcodeText, this method appends the checksum character regardless of
            // showCheckSum.
            var checkSumChar = GetCheckSumSymbols();
            var checkSumSymbol = new string(checkSumChar[0], 1);

            // The resulting order is start, ð, identifier, data, checksum, stop. For example, with
            // start ý, identifier "01", data "12345", checksum 'X' and the stop character left
            // out, the result is "ýð0112345X".
            string result = start + GetDataToEncode(this.data + checkSumSymbol) + stop;
            return result;
        }
    }
}
