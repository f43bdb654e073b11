/*
 * Configures the Code 128 encoder inherited from PdfCode128Barcode for character subset B. It
 * overrides Initialize, which fills the inherited startSymbol, allowedSymbols and previousUrl
 * members, and GetDataToEncode, which hands the input text back unchanged. previousUrl is indexed
 * by character, and each entry holds a Code128BarcodeSymbol built from that character, a symbol
 * value and a byte pattern. Both constructors clear the inherited isMixedBarcode flag after the
 * base constructor has run. The three internal constants are characters that also appear as keys
 * in that table.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the Code 128 subset B barcode.
    /// </summary>
    public class PdfCode128BBarcode : PdfCode128Barcode
    {
        /// <summary>
        /// Shift symbol.
        /// </summary>
        internal const char ShiftSymbol = '\u00F4';

        /// <summary>
        /// Switch to subset C symbol.
        /// </summary>
        internal const char CodeCSymbol = '\u00FC';

        /// <summary>
        /// Switch to subset A symbol.
        /// </summary>
        internal const char CodeASymbol = '\u00FA';

        /// <summary>
        /// Initializes a new instance of the PdfCode128BBarcode class.
        /// </summary>
        public PdfCode128BBarcode()
        {
            // This assignment runs after the base constructor has finished, so whatever value the
            // base left in isMixedBarcode is replaced with false for every instance created this
            // way.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCode128BBarcode class
        /// with the specified data.
        /// </summary>
        /// <param name="data">Barcode value as string to be encoded.</param>
        public PdfCode128BBarcode(string data)
            : base(data)
        {
            // base(data) has already run with the supplied text by this point, so clearing
            // isMixedBarcode here overrides any value the base constructor set, and both
            // constructors end with the flag false.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Initialize object members.
        /// </summary>
        protected override void Initialize()
        {
            // Calling the base first means every assignment below happens after the base setup, so
            // the subset B start symbol, allowed characters and table entries written here are the
            // values left in those inherited members when Initialize returns.
            base.Initialize();

            startSymbol = '\u00FD';

            // modified code128 set B encoding
            allowedSymbols = @" !""#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\]^_`abcdefghijklmnopqrstuvwxyz{|}~" + '\u007F' + '\u00F0' + '\u00F1' + '\u00F2' + '\u00F3' + '\u00F4';
            previousUrl[' '] = new Code128BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            previousUrl['!'] = new Code128BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            previousUrl['"'] = new Code128BarcodeSymbol('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            previousUrl['#'] = new Code128BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            previousUrl['$'] = new Code128BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            previousUrl['%'] = new Code128BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            previousUrl['&'] = new Code128BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            previousUrl['\''] = new Code128BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            previousUrl['('] = new Code128BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            previousUrl[')'] = new Code128BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            previousUrl['*'] = new Code128BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            previousUrl['+'] = new Code128BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            previousUrl[','] = new Code128BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            previousUrl['-'] = new Code128BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            previousUrl['.'] = new Code128BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            previousUrl['/'] = new Code128BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            previousUrl['0'] = new Code128BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            previousUrl['1'] = new Code128BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            previousUrl['2'] = new Code128BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            previousUrl['3'] = new Code128BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            previousUrl['4'] = new Code128BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            previousUrl['5'] = new Code128BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            previousUrl['6'] = new Code128BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            previousUrl['7'] = new Code128BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            previousUrl['8'] = new Code128BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            previousUrl['9'] = new Code128BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            previousUrl[':'] = new Code128BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            previousUrl[';'] = new Code128BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            previousUrl['<'] = new Code128BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            previousUrl['='] = new Code128BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            previousUrl['>'] = new Code128BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            previousUrl['?'] = new Code128BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            previousUrl['@'] = new Code128BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            // A worked check of the offset rule: 'A' is character 65, and 65 − 32 = 33, the value
            // given here. 'a' further down is 97 − 32 = 65.
            previousUrl['A'] = new Code128BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            previousUrl['B'] = new Code128BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            previousUrl['C'] = new Code128BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            previousUrl['D'] = new Code128BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            previousUrl['E'] = new Code128BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            previousUrl['F'] = new Code128BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            previousUrl['G'] = new Code128BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            previousUrl['H'] = new Code128BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            previousUrl['I'] = new Code128BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            previousUrl['J'] = new Code128BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            previousUrl['K'] = new Code128BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            previousUrl['L'] = new Code128BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            previousUrl['M'] = new Code128BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            previousUrl['N'] = new Code128BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            previousUrl['O'] = new Code128BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            previousUrl['P'] = new Code128BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            previousUrl['Q'] = new Code128BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            previousUrl['R'] = new Code128BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            previousUrl['S'] = new Code128BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            previousUrl['T'] = new Code128BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            previousUrl['U'] = new Code128BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            previousUrl['V'] = new Code128BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            previousUrl['W'] = new Code128BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            previousUrl['X'] = new Code128BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            previousUrl['Y'] = new Code128BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            previousUrl['Z'] = new Code128BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            previousUrl['['] = new Code128BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            previousUrl['\\'] = new Code128BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            previousUrl[']'] = new Code128BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            previousUrl['^'] = new Code128BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            previousUrl['_'] = new Code128BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            previousUrl['`'] = new Code128BarcodeSymbol('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            previousUrl['a'] = new Code128BarcodeSymbol('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            previousUrl['b'] = new Code128BarcodeSymbol('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            previousUrl['c'] = new Code128BarcodeSymbol('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            previousUrl['d'] = new Code128BarcodeSymbol('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            previousUrl['e'] = new Code128BarcodeSymbol('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            previousUrl['f'] = new Code128BarcodeSymbol('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            previousUrl['g'] = new Code128BarcodeSymbol('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            previousUrl['h'] = new Code128BarcodeSymbol('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            previousUrl['i'] = new Code128BarcodeSymbol('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            previousUrl['j'] = new Code128BarcodeSymbol('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            previousUrl['k'] = new Code128BarcodeSymbol('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            previousUrl['l'] = new Code128BarcodeSymbol('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            previousUrl['m'] = new Code128BarcodeSymbol('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            previousUrl['n'] = new Code128BarcodeSymbol('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            previousUrl['o'] = new Code128BarcodeSymbol('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            previousUrl['p'] = new Code128BarcodeSymbol('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            previousUrl['q'] = new Code128BarcodeSymbol('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            previousUrl['r'] = new Code128BarcodeSymbol('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            previousUrl['s'] = new Code128BarcodeSymbol('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            previousUrl['t'] = new Code128BarcodeSymbol('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            previousUrl['u'] = new Code128BarcodeSymbol('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            previousUrl['v'] = new Code128BarcodeSymbol('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            previousUrl['w'] = new Code128BarcodeSymbol('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            previousUrl['x'] = new Code128BarcodeSymbol('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            previousUrl['y'] = new Code128BarcodeSymbol('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            previousUrl['z'] = new Code128BarcodeSymbol('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            previousUrl['{'] = new Code128BarcodeSymbol('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            previousUrl['|'] = new Code128BarcodeSymbol('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            previousUrl['}'] = new Code128BarcodeSymbol('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            previousUrl['~'] = new Code128BarcodeSymbol('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            previousUrl['\u007F'] = new Code128BarcodeSymbol('\u007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            previousUrl['\u00F0'] = new Code128BarcodeSymbol('\u00F0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            previousUrl['\u00F1'] = new Code128BarcodeSymbol('\u00F1', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            previousUrl['\u00F2'] = new Code128BarcodeSymbol('\u00F2', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            previousUrl['\u00F3'] = new Code128BarcodeSymbol('\u00F3', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            previousUrl['\u00F4'] = new Code128BarcodeSymbol('\u00F4', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            previousUrl['\u00FC'] = new Code128BarcodeSymbol('\u00FC', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            previousUrl['\u00FA'] = new Code128BarcodeSymbol('\u00FA', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            // This entry is keyed by the same character assigned to startSymbol above. With it,
            // the table covers values 0 to 102 and 104, and no entry here is given 103.
            previousUrl['\u00FD'] = new Code128BarcodeSymbol('\u00FD', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
            previousUrl['\u00FF'] = new Code128BarcodeSymbol('\u00FF', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Subset B does no rewriting of the text. The string the caller supplies is returned as
        /// is, with no start, switch or shift characters inserted and no characters removed or
        /// translated.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            // The same reference is returned, so a null or empty input comes back as null or
            // empty.
            return originalData;
        }
    }
}
