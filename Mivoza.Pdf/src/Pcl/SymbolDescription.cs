using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Barcode symbol table entry: the symbol, its value and its bar pattern.
    /// </summary>
    internal class SymbolDescription : BarcodeSymbolInfo
    {
        internal SymbolDescription()
        {
        }

        internal SymbolDescription(char symbol, int value, byte[] pattern) : base(symbol, value, pattern)
        {
        }
    }
}
