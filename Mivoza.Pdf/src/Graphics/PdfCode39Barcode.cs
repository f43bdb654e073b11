using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Code 39 barcode: digits, upper case letters, space and - . $ / + %, framed by '*'. Each
    /// symbol has five bars and four spaces, three of them wide. The optional check symbol is the
    /// sum of the symbol values modulo 43.
    /// </summary>
    public class PdfCode39Barcode : Pdf1DBarcode
    {
        /// <summary>
        /// Width of a wide element in multiples of a narrow one.
        /// </summary>
        protected double wideToNarrowRatio;

        /// <summary>
        /// The symbols in the order of their values (0 to 42).
        /// </summary>
        private const string Code39Symbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

        public PdfCode39Barcode() : base()
        {
        }

        public PdfCode39Barcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            startSymbol = '*';
            stopSymbol = '*';
            wideToNarrowRatio = 3d;
            allowedSymbols = Code39Symbols;

            // The symbols come in four rows of ten that differ in their wide space (second,
            // third, fourth, then first space). Within a row the two wide bars go through the same
            // ten pairs of the five bars, given here by bar index.
            int[][] widePairs = new int[][]
            {
                new int[] { 0, 4 }, new int[] { 1, 4 }, new int[] { 0, 1 }, new int[] { 2, 4 }, new int[] { 0, 2 },
                new int[] { 1, 2 }, new int[] { 3, 4 }, new int[] { 0, 3 }, new int[] { 1, 3 }, new int[] { 2, 3 }
            };
            string[] rows = new string[] { "1234567890", "ABCDEFGHIJ", "KLMNOPQRST", "UVWXYZ-. *" };
            int[] wideSpaces = new int[] { 1, 2, 3, 0 };

            for (int row = 0; row < rows.Length; row++)
            {
                for (int i = 0; i < 10; i++)
                {
                    byte[] pattern = NarrowPattern();
                    pattern[2 * widePairs[i][0]] = (byte)wideToNarrowRatio;
                    pattern[2 * widePairs[i][1]] = (byte)wideToNarrowRatio;
                    pattern[2 * wideSpaces[row] + 1] = (byte)wideToNarrowRatio;
                    AddSymbol(rows[row][i], pattern);
                }
            }

            // $ / + % have narrow bars and three wide spaces: every space but one.
            string spaced = "$/+%";
            int[] narrowSpaces = new int[] { 3, 2, 1, 0 };
            for (int i = 0; i < spaced.Length; i++)
            {
                byte[] pattern = NarrowPattern();
                for (int space = 0; space < 4; space++)
                {
                    if (space != narrowSpaces[i])
                    {
                        pattern[2 * space + 1] = (byte)wideToNarrowRatio;
                    }
                }
                AddSymbol(spaced[i], pattern);
            }
        }

        private static byte[] NarrowPattern()
        {
            return new byte[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 };
        }

        private void AddSymbol(char symbol, byte[] pattern)
        {
            int value = symbol == '*' ? 0 : Code39Symbols.IndexOf(symbol);
            previousUrl[symbol] = new BarcodeCharacter(symbol, value, pattern);
        }

        /// <summary>
        /// The modulo 43 check symbol over the encoded symbols, when the check sum is enabled.
        /// </summary>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (!enableCheckSum || data == null)
            {
                return null;
            }

            string symbols = GetDataToEncode(data);
            int sum = 0;
            for (int i = 0; i < symbols.Length; i++)
            {
                sum += previousUrl[symbols[i]].Value;
            }

            return new char[] { Code39Symbols[sum % 43] };
        }
    }
}
