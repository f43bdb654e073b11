/*
 * Sets up Code 11 on the 1D barcode base. '*' serves as both start and stop symbol, data is
 * limited to digits and '-', and each symbol carries a numeric value from 0 to 10 for the check
 * calculation. Check characters are on by default. GetCheckSumSymbols computes one weighted
 * modulo-11 check character (C), or two (C and K) for longer data, and the base places them before
 * the stop symbol.
 */
using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Graphics
{
    public class PdfCode11Barcode : Pdf1DBarcode
    {
        public PdfCode11Barcode()
        { }

        public PdfCode11Barcode(string data)
            : base(data)
        { }

        protected override void Initialize()
        {
            startSymbol = '*';
            stopSymbol = '*';
            allowedSymbols = "0123456789-";
            // Overrides the false default the base constructor sets before it calls Initialize.
            enableCheckSum = true;
            previousUrl['0'] = new BarcodeSymbolInfo('0', 0, new byte[] { 1, 1, 1, 1, 2 });
            previousUrl['1'] = new BarcodeSymbolInfo('1', 1, new byte[] { 2, 1, 1, 1, 2 });
            previousUrl['2'] = new BarcodeSymbolInfo('2', 2, new byte[] { 1, 2, 1, 1, 2 });
            previousUrl['3'] = new BarcodeSymbolInfo('3', 3, new byte[] { 2, 2, 1, 1, 1 });
            previousUrl['4'] = new BarcodeSymbolInfo('4', 4, new byte[] { 1, 1, 2, 1, 2 });
            previousUrl['5'] = new BarcodeSymbolInfo('5', 5, new byte[] { 2, 1, 2, 1, 1 });
            previousUrl['6'] = new BarcodeSymbolInfo('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            previousUrl['7'] = new BarcodeSymbolInfo('7', 7, new byte[] { 1, 1, 1, 2, 2 });
            previousUrl['8'] = new BarcodeSymbolInfo('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            previousUrl['9'] = new BarcodeSymbolInfo('9', 9, new byte[] { 2, 1, 1, 1, 1 });
            // '-' carries value 10, so a check remainder of 10 maps to it.
            previousUrl['-'] = new BarcodeSymbolInfo('-', 10, new byte[] { 1, 1, 2, 1, 1 });
            previousUrl['*'] = new BarcodeSymbolInfo('*', 0, new byte[] { 1, 1, 2, 2, 1 });
        }

        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char C = '\0';
                char K = '\0';
                int checkValue = 0;

                // The check is computed from the data alone, without start or stop symbols.
                string valueToCheck = data;
                int valueLength = valueToCheck.Length;
                for (int i = 0; i < valueLength; i++)
                {
                    // Weights run 1 to 10 from the rightmost character and then repeat. Example:
                    // "123" gets weights 3, 2, 1, so 1*3 + 2*2 + 3*1 = 10, and 10 % 11 = 10 gives
                    // C = '-'.
                    int weighting = (valueLength - i) % 10;
                    if (weighting == 0)
                    {
                        weighting = 10;
                    }

                    BarcodeSymbolInfo p = previousUrl[valueToCheck[i]];
                    if (p != null)
                    {
                        checkValue = checkValue + p.Value * weighting;
                    }
                }

                checkValue = checkValue % 11;
                C = GetSymbolByValue(checkValue);

                if (C != '\0')
                {
                    valueToCheck = valueToCheck + C;
                }

                // K is computed only when the data plus C reaches 10 characters. It runs over that
                // extended string with weights cycling 1 to 9 from the right, so "123-" (4
                // characters) gets no K.
                if (valueToCheck.Length >= 10)
                {
                    checkValue = 0;
                    valueLength = valueToCheck.Length;
                    for (int i = 0; i < valueLength; i++)
                    {
                        int weighting = (valueLength - i) % 9;
                        if (weighting == 0)
                        {
                            weighting = 9;
                        }

                        BarcodeSymbolInfo p = previousUrl[valueToCheck[i]];
                        if (p != null)
                        {
                            checkValue = checkValue + p.Value * weighting;
                        }
                    }

                    checkValue = checkValue % 11;
                    K = GetSymbolByValue(checkValue);
                }

                // The array holds C alone, or C followed by K when a K symbol was found.
                int setElements = 1;
                if (K != '\0')
                {
                    setElements = setElements + 1;
                }

                char[] set = new char[setElements];
                set[0] = C;
                if (K != '\0')
                {
                    set[1] = K;
                }

                return set;
            }

            // Returns null when disabled, so the base adds no check characters.
            return null;
        }
    }
}
