namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Displays MSI/Plessey barcode.
    /// </summary>
    public class PdfMsiPlesseyBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfMsiPlesseyBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfMsiPlesseyBarcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            this.startSymbol = 'þ';
            this.stopSymbol = 'ÿ';
            this.enableCheckSum = true;
            this.allowedSymbols = "0123456789";
            // No extra gap between characters, so each digit's bar/space pattern joins the next
            // one directly.
            this.intercharacterGapSize = 0;
            // Each digit is four bits, most significant first, and each bit is a bar/space pair:
            // 1,2 stands for a 0 bit and 2,1 for a 1 bit. Example: '5' = 0101.
            this.previousUrl['0'] = new BarcodeSymbolInfo('0', 0, new byte[] { 1, 2, 1, 2, 1, 2, 1, 2 });
            this.previousUrl['1'] = new BarcodeSymbolInfo('1', 1, new byte[] { 1, 2, 1, 2, 1, 2, 2, 1 });
            this.previousUrl['2'] = new BarcodeSymbolInfo('2', 2, new byte[] { 1, 2, 1, 2, 2, 1, 1, 2 });
            this.previousUrl['3'] = new BarcodeSymbolInfo('3', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1 });
            this.previousUrl['4'] = new BarcodeSymbolInfo('4', 4, new byte[] { 1, 2, 2, 1, 1, 2, 1, 2 });
            this.previousUrl['5'] = new BarcodeSymbolInfo('5', 5, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1 });
            this.previousUrl['6'] = new BarcodeSymbolInfo('6', 6, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2 });
            this.previousUrl['7'] = new BarcodeSymbolInfo('7', 7, new byte[] { 1, 2, 2, 1, 2, 1, 2, 1 });
            this.previousUrl['8'] = new BarcodeSymbolInfo('8', 8, new byte[] { 2, 1, 1, 2, 1, 2, 1, 2 });
            this.previousUrl['9'] = new BarcodeSymbolInfo('9', 9, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1 });
            this.previousUrl['þ'] = new BarcodeSymbolInfo('þ', 0, new byte[] { 2, 1 });
            this.previousUrl['ÿ'] = new BarcodeSymbolInfo('ÿ', 0, new byte[] { 1, 2, 1 });
        }

        /// <summary>
        /// Returns check sum symbols for a data to encode.
        /// </summary>
        /// <returns>The check sum symbol(s).</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (this.enableCheckSum)
            {
                char[] result;

                result = new char[1];

                var checksum = 0;

                // Weights run 2 through 7 from the rightmost digit and then wrap back to 2 (modulo
                // 11 scheme).
                var multi = 2;
                for (var i = this.data.Length - 1; i >= 0; i--)
                {
                    var num = this.data[i] - 48;

                    checksum += num * multi;
                    multi++;

                    if (multi > 7)
                    {
                        multi = 2;
                    }
                }

                // Example: "12" gives 2*2 + 1*3 = 7 and 11 - 7 = 4, so the check digit is '4'. A
                // remainder of 1 gives 10, which is written as the two digits "10".
                if ((checksum % 11) == 0)
                {
                    result[0] = '0';
                }
                else if ((checksum % 11) == 1)
                {
                    result = new char[] { '1', '0' };
                }
                else
                {
                    result[0] = (char)(48 + (11 - (checksum % 11)));
                }

                return result;
            }

            return null;
        }
    }
}
