using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Barcode symbol table entry: the symbol, its value and its bar pattern.
    /// </summary>
    internal class BarcodeCharacter : BarcodeSymbolInfo
    {
        internal BarcodeCharacter()
        {
        }

        internal BarcodeCharacter(char symbol, int value, byte[] pattern) : base(symbol, value, pattern)
        {
        }
    }
}
