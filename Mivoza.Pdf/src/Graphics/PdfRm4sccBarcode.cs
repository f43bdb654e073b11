/*
 * Builds the RM4SCC symbol set and its check character. Initialize runs the base setup, then
 * registers every digit, every capital letter and the '(' and ')' start and stop symbols in
 * previousUrl, each with a four-entry bar pattern or a one-entry pattern for start and stop. Each
 * symbol's Value packs a row number above the low byte and a column number in the low byte.
 * GetCheckSumSymbols reads those values back for each data character and uses the summed row and
 * column to pick one symbol from checkSymbols, so Initialize must have run first.
 */
namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Displays RM4SCC barcode.
    /// </summary>
    public class PdfRm4sccBarcode : PdfPostalBarcode
    {
        /// <summary>
        /// Check symbol table indexed by the row and column sums.
        /// </summary>
        private char[][] checkSymbols;

        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfRm4sccBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfRm4sccBarcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            // The base setup runs first so that the assignments below come after it and replace
            // any values it sets for the same fields.
            base.Initialize();

            this.startSymbol = '(';
            this.stopSymbol = ')';
            this.enableCheckSum = true;
            this.allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // The table is the inverse of the Value encoding: the entry at [r][c] is the symbol
            // whose Value is r * 256 + c. For example, [1][0] is '5' with Value 256, and [0][0] is
            // 'Z' with Value 0.
            this.checkSymbols = new char[6][];
            this.checkSymbols[0] = new char[] { 'Z', 'U', 'V', 'W', 'X', 'Y' };
            this.checkSymbols[1] = new char[] { '5', '0', '1', '2', '3', '4' };
            this.checkSymbols[2] = new char[] { 'B', '6', '7', '8', '9', 'A' };
            this.checkSymbols[3] = new char[] { 'H', 'C', 'D', 'E', 'F', 'G' };
            this.checkSymbols[4] = new char[] { 'N', 'I', 'J', 'K', 'L', 'M' };
            this.checkSymbols[5] = new char[] { 'T', 'O', 'P', 'Q', 'R', 'S' };
            // Value 257 is 1 * 256 + 1, so '0' adds 1 to the row sum and 1 to the column sum. Rows
            // and columns run from 0 to 5, so every Value here stays below 6 * 256.
            this.previousUrl['0'] = new FixedWidthBarSymbol('0', 257, new byte[] { 0, 0, 2, 2 });
            this.previousUrl['1'] = new FixedWidthBarSymbol('1', 258, new byte[] { 0, 6, 3, 2 });
            this.previousUrl['2'] = new FixedWidthBarSymbol('2', 259, new byte[] { 0, 6, 2, 3 });
            this.previousUrl['3'] = new FixedWidthBarSymbol('3', 260, new byte[] { 6, 0, 3, 2 });
            this.previousUrl['4'] = new FixedWidthBarSymbol('4', 261, new byte[] { 6, 0, 2, 3 });
            this.previousUrl['5'] = new FixedWidthBarSymbol('5', 256, new byte[] { 6, 6, 3, 3 });
            this.previousUrl['6'] = new FixedWidthBarSymbol('6', 513, new byte[] { 0, 3, 6, 2 });
            this.previousUrl['7'] = new FixedWidthBarSymbol('7', 514, new byte[] { 0, 2, 0, 2 });
            this.previousUrl['8'] = new FixedWidthBarSymbol('8', 515, new byte[] { 0, 2, 6, 3 });
            this.previousUrl['9'] = new FixedWidthBarSymbol('9', 516, new byte[] { 6, 3, 0, 2 });
            this.previousUrl['A'] = new FixedWidthBarSymbol('A', 517, new byte[] { 6, 3, 6, 3 });
            this.previousUrl['B'] = new FixedWidthBarSymbol('B', 512, new byte[] { 6, 2, 0, 3 });
            this.previousUrl['C'] = new FixedWidthBarSymbol('C', 769, new byte[] { 0, 3, 2, 6 });
            this.previousUrl['D'] = new FixedWidthBarSymbol('D', 770, new byte[] { 0, 2, 3, 6 });
            this.previousUrl['E'] = new FixedWidthBarSymbol('E', 771, new byte[] { 0, 2, 2, 0 });
            this.previousUrl['F'] = new FixedWidthBarSymbol('F', 772, new byte[] { 6, 3, 3, 6 });
            this.previousUrl['G'] = new FixedWidthBarSymbol('G', 773, new byte[] { 6, 3, 2, 0 });
            this.previousUrl['H'] = new FixedWidthBarSymbol('H', 768, new byte[] { 6, 2, 3, 0 });
            this.previousUrl['I'] = new FixedWidthBarSymbol('I', 1025, new byte[] { 3, 0, 6, 2 });
            this.previousUrl['J'] = new FixedWidthBarSymbol('J', 1026, new byte[] { 3, 6, 0, 2 });
            this.previousUrl['K'] = new FixedWidthBarSymbol('K', 1027, new byte[] { 3, 6, 6, 3 });
            this.previousUrl['L'] = new FixedWidthBarSymbol('L', 1028, new byte[] { 2, 0, 0, 2 });
            this.previousUrl['M'] = new FixedWidthBarSymbol('M', 1029, new byte[] { 2, 0, 6, 3 });
            this.previousUrl['N'] = new FixedWidthBarSymbol('N', 1024, new byte[] { 2, 6, 0, 3 });
            this.previousUrl['O'] = new FixedWidthBarSymbol('O', 1281, new byte[] { 3, 0, 2, 6 });
            this.previousUrl['P'] = new FixedWidthBarSymbol('P', 1282, new byte[] { 3, 6, 3, 6 });
            this.previousUrl['Q'] = new FixedWidthBarSymbol('Q', 1283, new byte[] { 3, 6, 2, 0 });
            this.previousUrl['R'] = new FixedWidthBarSymbol('R', 1284, new byte[] { 2, 0, 3, 6 });
            this.previousUrl['S'] = new FixedWidthBarSymbol('S', 1285, new byte[] { 2, 0, 2, 0 });
            this.previousUrl['T'] = new FixedWidthBarSymbol('T', 1280, new byte[] { 2, 6, 3, 0 });
            this.previousUrl['U'] = new FixedWidthBarSymbol('U', 1, new byte[] { 3, 3, 6, 6 });
            this.previousUrl['V'] = new FixedWidthBarSymbol('V', 2, new byte[] { 3, 2, 0, 6 });
            this.previousUrl['W'] = new FixedWidthBarSymbol('W', 3, new byte[] { 3, 2, 6, 0 });
            this.previousUrl['X'] = new FixedWidthBarSymbol('X', 4, new byte[] { 2, 3, 0, 6 });
            this.previousUrl['Y'] = new FixedWidthBarSymbol('Y', 5, new byte[] { 2, 3, 6, 0 });
            this.previousUrl['Z'] = new FixedWidthBarSymbol('Z', 0, new byte[] { 2, 2, 0, 0 });
            // Start and stop have Value 0 and are not in allowedSymbols. The check loop reads only
            // the data, so these two entries never change the check character.
            this.previousUrl['('] = new FixedWidthBarSymbol('(', 0, new byte[] { 3 });
            this.previousUrl[')'] = new FixedWidthBarSymbol(')', 0, new byte[] { 2 });
        }

        /// <summary>
        /// Returns check sum symbols for a data to encode.
        /// </summary>
        /// <returns>The check sum symbol(s).</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // With the checksum turned off, no check character is produced and null is returned.
            if (this.enableCheckSum)
            {
                char[] result;

                result = new char[1];

                var row = 0;
                var column = 0;

                // Example: for "1A", '1' (258) gives row 1 and column 2, and 'A' (517) gives row 2
                // and column 5. That makes row 3 and column 7. For empty data the loop never runs,
                // and the result is checkSymbols[0][0], which is 'Z'.
                for (var i = 0; i < this.data.Length; i++)
                {
                    // The cast assumes every data character was registered as a FixedWidthBarSymbol above;
                    // an unregistered character throws KeyNotFoundException.
                    var code = (FixedWidthBarSymbol)this.previousUrl[this.data[i]];
                    row += code.Value >> 8;
                    column += code.Value & 255;
                }

                // The sums are never negative, so mod 6 brings both into 0 to 5, the bounds of the
                // table. In the "1A" example, column 7 becomes 1 and row stays 3.
                row %= 6;
                column %= 6;

                // Continuing the example, [3][1] is 'C', whose own Value 769 is 3 * 256 + 1,
                // matching the reduced row and column.
                result[0] = this.checkSymbols[row][column];

                return result;
            }

            return null;
        }
    }
}
