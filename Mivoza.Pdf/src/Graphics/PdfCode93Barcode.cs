/*
 * Configures a one-dimensional barcode of the Code93 kind and computes its two trailing check
 * symbols. Initialize fills the shared previousUrl lookup, keyed by character, with each symbol's
 * numeric value and its encoding widths, and sets the start, stop and allowed symbols inherited
 * from Pdf1DBarcode. GetCheckSumSymbols then reads that same lookup: it sums position-weighted
 * values of the string from GetDataToEncode, reduces the sum modulo 47, maps the result back to a
 * symbol, and feeds the first check symbol into the second sum. The lookup must therefore be
 * filled before check symbols are requested.
 */
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Code93 1 dimensional barcode.
    /// </summary>
    public class PdfCode93Barcode : Pdf1DBarcode
    {
        #region Constructors

        /// <summary>
        /// Initializes new instance of PdfCode93Barcode.
        /// </summary>
        public PdfCode93Barcode()
        { }

        /// <summary>
        /// Initializes new instance of PdfCode93Barcode.
        /// </summary>
        /// <param name="data">A barcode value string.</param>
        public PdfCode93Barcode(string data)
            : this()
        {
            // The chained parameterless constructor runs first, and only then is the value
            // assigned.
            this.Data = data;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes barcode-specific parameters.
        /// </summary>
        protected override void Initialize()
        {
            //
            // initialize Code93 barcode parameters
            //
            startSymbol = '*';
            // The stop symbol is not among allowedSymbols, and its entry below carries seven
            // widths where every other entry carries six.
            stopSymbol = 'ÿ';
            // Forty-three characters, whose values 0 to 42 in the table below follow the same
            // order as this string.
            allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

            // On by default, so GetCheckSumSymbols returns two symbols unless this flag is later
            // cleared.
            enableCheckSum = true;
            intercharacterGapSize = 0;

            // encoding widths for Code93 symbols
            this.previousUrl['0'] = new Pdf1DBarcodeCodeInfo('0', 0, new byte[] { 1, 3, 1, 1, 1, 2, });
            this.previousUrl['1'] = new Pdf1DBarcodeCodeInfo('1', 1, new byte[] { 1, 1, 1, 2, 1, 3, });
            this.previousUrl['2'] = new Pdf1DBarcodeCodeInfo('2', 2, new byte[] { 1, 1, 1, 3, 1, 2, });
            this.previousUrl['3'] = new Pdf1DBarcodeCodeInfo('3', 3, new byte[] { 1, 1, 1, 4, 1, 1, });
            this.previousUrl['4'] = new Pdf1DBarcodeCodeInfo('4', 4, new byte[] { 1, 2, 1, 1, 1, 3, });
            this.previousUrl['5'] = new Pdf1DBarcodeCodeInfo('5', 5, new byte[] { 1, 2, 1, 2, 1, 2, });
            this.previousUrl['6'] = new Pdf1DBarcodeCodeInfo('6', 6, new byte[] { 1, 2, 1, 3, 1, 1, });
            this.previousUrl['7'] = new Pdf1DBarcodeCodeInfo('7', 7, new byte[] { 1, 1, 1, 1, 1, 4, });
            this.previousUrl['8'] = new Pdf1DBarcodeCodeInfo('8', 8, new byte[] { 1, 3, 1, 2, 1, 1, });
            this.previousUrl['9'] = new Pdf1DBarcodeCodeInfo('9', 9, new byte[] { 1, 4, 1, 1, 1, 1, });
            this.previousUrl['A'] = new Pdf1DBarcodeCodeInfo('A', 10, new byte[] { 2, 1, 1, 1, 1, 3, });
            this.previousUrl['B'] = new Pdf1DBarcodeCodeInfo('B', 11, new byte[] { 2, 1, 1, 2, 1, 2, });
            this.previousUrl['C'] = new Pdf1DBarcodeCodeInfo('C', 12, new byte[] { 2, 1, 1, 3, 1, 1, });
            this.previousUrl['D'] = new Pdf1DBarcodeCodeInfo('D', 13, new byte[] { 2, 2, 1, 1, 1, 2, });
            this.previousUrl['E'] = new Pdf1DBarcodeCodeInfo('E', 14, new byte[] { 2, 2, 1, 2, 1, 1, });
            this.previousUrl['F'] = new Pdf1DBarcodeCodeInfo('F', 15, new byte[] { 2, 3, 1, 1, 1, 1, });
            this.previousUrl['G'] = new Pdf1DBarcodeCodeInfo('G', 16, new byte[] { 1, 1, 2, 1, 1, 3, });
            this.previousUrl['H'] = new Pdf1DBarcodeCodeInfo('H', 17, new byte[] { 1, 1, 2, 2, 1, 2, });
            this.previousUrl['I'] = new Pdf1DBarcodeCodeInfo('I', 18, new byte[] { 1, 1, 2, 3, 1, 1, });
            this.previousUrl['J'] = new Pdf1DBarcodeCodeInfo('J', 19, new byte[] { 1, 2, 2, 1, 1, 2, });
            this.previousUrl['K'] = new Pdf1DBarcodeCodeInfo('K', 20, new byte[] { 1, 3, 2, 1, 1, 1, });
            this.previousUrl['L'] = new Pdf1DBarcodeCodeInfo('L', 21, new byte[] { 1, 1, 1, 1, 2, 3, });
            this.previousUrl['M'] = new Pdf1DBarcodeCodeInfo('M', 22, new byte[] { 1, 1, 1, 2, 2, 2, });
            this.previousUrl['N'] = new Pdf1DBarcodeCodeInfo('N', 23, new byte[] { 1, 1, 1, 3, 2, 1, });
            this.previousUrl['O'] = new Pdf1DBarcodeCodeInfo('O', 24, new byte[] { 1, 2, 1, 1, 2, 2, });
            this.previousUrl['P'] = new Pdf1DBarcodeCodeInfo('P', 25, new byte[] { 1, 3, 1, 1, 2, 1, });
            this.previousUrl['Q'] = new Pdf1DBarcodeCodeInfo('Q', 26, new byte[] { 2, 1, 2, 1, 1, 2, });
            this.previousUrl['R'] = new Pdf1DBarcodeCodeInfo('R', 27, new byte[] { 2, 1, 2, 2, 1, 1, });
            this.previousUrl['S'] = new Pdf1DBarcodeCodeInfo('S', 28, new byte[] { 2, 1, 1, 1, 2, 2, });
            this.previousUrl['T'] = new Pdf1DBarcodeCodeInfo('T', 29, new byte[] { 2, 1, 1, 2, 2, 1, });
            this.previousUrl['U'] = new Pdf1DBarcodeCodeInfo('U', 30, new byte[] { 2, 2, 1, 1, 2, 1, });
            this.previousUrl['V'] = new Pdf1DBarcodeCodeInfo('V', 31, new byte[] { 2, 2, 2, 1, 1, 1, });
            this.previousUrl['W'] = new Pdf1DBarcodeCodeInfo('W', 32, new byte[] { 1, 1, 2, 1, 2, 2, });
            this.previousUrl['X'] = new Pdf1DBarcodeCodeInfo('X', 33, new byte[] { 1, 1, 2, 2, 2, 1, });
            this.previousUrl['Y'] = new Pdf1DBarcodeCodeInfo('Y', 34, new byte[] { 1, 2, 2, 1, 2, 1, });
            this.previousUrl['Z'] = new Pdf1DBarcodeCodeInfo('Z', 35, new byte[] { 1, 2, 3, 1, 1, 1, });
            this.previousUrl['-'] = new Pdf1DBarcodeCodeInfo('-', 36, new byte[] { 1, 2, 1, 1, 3, 1, });
            this.previousUrl['.'] = new Pdf1DBarcodeCodeInfo('.', 37, new byte[] { 3, 1, 1, 1, 1, 2, });
            this.previousUrl[' '] = new Pdf1DBarcodeCodeInfo(' ', 38, new byte[] { 3, 1, 1, 2, 1, 1, });
            this.previousUrl['$'] = new Pdf1DBarcodeCodeInfo('$', 39, new byte[] { 3, 2, 1, 1, 1, 1, });
            this.previousUrl['/'] = new Pdf1DBarcodeCodeInfo('/', 40, new byte[] { 1, 1, 2, 1, 3, 1, });
            this.previousUrl['+'] = new Pdf1DBarcodeCodeInfo('+', 41, new byte[] { 1, 1, 3, 1, 2, 1, });
            this.previousUrl['%'] = new Pdf1DBarcodeCodeInfo('%', 42, new byte[] { 2, 1, 1, 1, 3, 1, });
            // The start and stop entries both carry value 0, the same value as '0'.
            this.previousUrl['*'] = new Pdf1DBarcodeCodeInfo('*', 0, new byte[] { 1, 1, 1, 1, 4, 1, });
            this.previousUrl['ÿ'] = new Pdf1DBarcodeCodeInfo('ÿ', 0, new byte[] { 1, 1, 1, 1, 4, 1, 1, });
            // These four entries hold values 43 to 46, which no character of allowedSymbols has,
            // so a check sum from 43 to 46 can only be matched by one of them.
            this.previousUrl['û'] = new Pdf1DBarcodeCodeInfo('û', 43, new byte[] { 1, 2, 1, 2, 2, 1, });
            this.previousUrl['ü'] = new Pdf1DBarcodeCodeInfo('ü', 44, new byte[] { 3, 1, 2, 1, 1, 1, });
            this.previousUrl['ý'] = new Pdf1DBarcodeCodeInfo('ý', 45, new byte[] { 3, 1, 1, 1, 2, 1, });
            this.previousUrl['þ'] = new Pdf1DBarcodeCodeInfo('þ', 46, new byte[] { 1, 2, 2, 2, 1, 1, });
        }

        /// <summary>
        /// Gets check-sum symbols.
        /// </summary>
        /// <returns>Check-sum symbols</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // When the flag is off the method returns null rather than an empty array.
            if (this.enableCheckSum)
            {
                // Both slots start as '\0', and a slot stays '\0' if GetSymbolByValue returns '\0'
                // for its value.
                char[] checkSumChars = new char[2];
                int checkSumValue = 0;
                string dataToEncode = GetDataToEncode(this.data);

                int dataToEncodeLength = dataToEncode.Length;

                // calculate first check sum symbol first
                // calculate check sum value
                for (int i = 0; i < dataToEncodeLength; i++)
                {
                    // Weights count from the right: the last character gets 1, the one before it
                    // 2, and so on up to 20, after which the cycle restarts because a remainder of
                    // 0 is replaced by 20. For a 22-character string the first three characters
                    // get 2, 1 and 20.
                    int weight = (dataToEncodeLength - i) % 20;
                    if (weight == 0)
                    {
                        weight = 20;
                    }
                    // A character with no entry gives null here and adds nothing to the sum.
                    Pdf1DBarcodeCodeInfo codeInfo = (Pdf1DBarcodeCodeInfo)this.previousUrl[dataToEncode[i]];
                    if (codeInfo != null)
                    {
                        checkSumValue += codeInfo.Value * weight;
                    }
                }
                // modulo - 47, because values from 0 - 46
                checkSumValue = checkSumValue % 47;

                // Worked example: if the string to encode is AB (values 10 and 11), the sum is
                // 10*2 + 11*1 = 31, and 31 modulo 47 is 31, the value of V.
                char checkSum = this.GetSymbolByValue(checkSumValue);
                if (checkSum != '\0')
                {
                    checkSumChars[0] = checkSum;
                    // The first check symbol is appended so the second sum covers the data plus
                    // this symbol; if no symbol was found, the second sum runs over the data
                    // alone.
                    dataToEncode = dataToEncode + checkSum;
                }

                // calculate second check sum symbol
                checkSumValue = 0;
                dataToEncodeLength = dataToEncode.Length;

                // calculate check sum value
                for (int i = 0; i < dataToEncodeLength; i++)
                {
                    // Same weighting as the first pass but cycling at 15. Continuing the example,
                    // ABV gets weights 3, 2 and 1, giving 30 + 22 + 31 = 83, and 83 modulo 47 is
                    // 36, the value of '-'.
                    int weight = (dataToEncodeLength - i) % 15;
                    if (weight == 0)
                    {
                        weight = 15;
                    }
                    Pdf1DBarcodeCodeInfo codeInfo = (Pdf1DBarcodeCodeInfo)this.previousUrl[dataToEncode[i]];
                    if (codeInfo != null)
                    {
                        checkSumValue += codeInfo.Value * weight;
                    }
                }
                // modulo - 47, because values from 0 - 46
                checkSumValue = checkSumValue % 47;

                checkSum = this.GetSymbolByValue(checkSumValue);
                if (checkSum != '\0')
                {
                    checkSumChars[1] = checkSum;
                }

                // The first slot holds the check symbol computed over the data and the second the
                // one computed over the data plus the first symbol.
                return checkSumChars;
            }
            else
            {
                return null;
            }
        }

        #endregion
    }
}
