using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Barcode symbol table entry: the symbol, its value and its bar pattern.
    /// </summary>
    internal class Code128BarcodeSymbol : BarcodeSymbolInfo
    {
        internal Code128BarcodeSymbol()
        {
        }

        internal Code128BarcodeSymbol(char symbol, int value, byte[] pattern) : base(symbol, value, pattern)
        {
        }
    }
}
