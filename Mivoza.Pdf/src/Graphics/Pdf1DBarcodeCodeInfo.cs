using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Barcode symbol table entry: the symbol, its value and its bar pattern.
    /// </summary>
    internal class Pdf1DBarcodeCodeInfo : BarcodeSymbolInfo
    {
        internal Pdf1DBarcodeCodeInfo()
        {
        }

        internal Pdf1DBarcodeCodeInfo(char symbol, int value, byte[] pattern) : base(symbol, value, pattern)
        {
        }
    }
}
