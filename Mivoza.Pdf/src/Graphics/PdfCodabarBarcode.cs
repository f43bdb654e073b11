/*
 * Sets up Codabar encoding on the shared 1D barcode base. Initialize sets 'A' as the start symbol
 * and 'B' as the stop symbol, limits data to digits and six punctuation characters, and fills the
 * symbol table with seven-element patterns. Every value is 0 and GetCheckSumSymbols is not
 * overridden, so no check characters are added. Because 'A' and 'B' are absent from the allowed
 * list, ValidateData rejects them inside the data.
 */
using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Graphics
{
    public class PdfCodabarBarcode : Pdf1DBarcode
    {
        public PdfCodabarBarcode()
        { }

        /// <summary>
        /// Implicitly runs the base parameterless constructor, and so Initialize, before Data is
        /// set.
        /// </summary>
        public PdfCodabarBarcode(string data)
        {
            Data = data;
        }

        protected override void Initialize()
        {
            startSymbol = 'A';
            stopSymbol = 'B';
            allowedSymbols = "0123456789-$:/.+";
            // Each pattern alternates bar and space widths in modules, starting with a bar, as
            // RenderSymbol reads it.
            previousUrl['0'] = new BarcodeSymbolInfo('0', 0, new byte[] { 1, 1, 1, 1, 1, 2, 2 });
            previousUrl['1'] = new BarcodeSymbolInfo('1', 0, new byte[] { 1, 1, 1, 1, 2, 2, 1 });
            previousUrl['2'] = new BarcodeSymbolInfo('2', 0, new byte[] { 1, 1, 1, 2, 1, 1, 2 });
            previousUrl['3'] = new BarcodeSymbolInfo('3', 0, new byte[] { 2, 2, 1, 1, 1, 1, 1 });
            previousUrl['4'] = new BarcodeSymbolInfo('4', 0, new byte[] { 1, 1, 2, 1, 1, 2, 1 });
            previousUrl['5'] = new BarcodeSymbolInfo('5', 0, new byte[] { 2, 1, 1, 1, 1, 2, 1 });
            previousUrl['6'] = new BarcodeSymbolInfo('6', 0, new byte[] { 1, 2, 1, 1, 1, 1, 2 });
            previousUrl['7'] = new BarcodeSymbolInfo('7', 0, new byte[] { 1, 2, 1, 1, 2, 1, 1 });
            previousUrl['8'] = new BarcodeSymbolInfo('8', 0, new byte[] { 1, 2, 2, 1, 1, 1, 1 });
            previousUrl['9'] = new BarcodeSymbolInfo('9', 0, new byte[] { 2, 1, 1, 2, 1, 1, 1 });
            previousUrl['-'] = new BarcodeSymbolInfo('-', 0, new byte[] { 1, 1, 1, 2, 2, 1, 1 });
            previousUrl['$'] = new BarcodeSymbolInfo('$', 0, new byte[] { 1, 1, 2, 2, 1, 1, 1 });
            previousUrl[':'] = new BarcodeSymbolInfo(':', 0, new byte[] { 2, 1, 1, 1, 2, 1, 2 });
            previousUrl['/'] = new BarcodeSymbolInfo('/', 0, new byte[] { 2, 1, 2, 1, 1, 1, 2 });
            previousUrl['.'] = new BarcodeSymbolInfo('.', 0, new byte[] { 2, 1, 2, 1, 2, 1, 1 });
            previousUrl['+'] = new BarcodeSymbolInfo('+', 0, new byte[] { 1, 1, 2, 1, 2, 1, 2 });
            previousUrl['A'] = new BarcodeSymbolInfo('A', 0, new byte[] { 1, 1, 2, 2, 1, 2, 1 });
            previousUrl['B'] = new BarcodeSymbolInfo('B', 0, new byte[] { 1, 2, 1, 2, 1, 1, 2 });
        }
    }
}
