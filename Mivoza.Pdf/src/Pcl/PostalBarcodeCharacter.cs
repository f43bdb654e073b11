using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Barcode symbol table entry: the symbol, its value and its bar pattern.
    /// </summary>
    internal class PostalBarcodeCharacter : FixedWidthBarSymbol
    {
        internal PostalBarcodeCharacter()
        {
        }

        internal PostalBarcodeCharacter(char symbol, int value, byte[] pattern) : base(symbol, value, pattern)
        {
        }
    }
}
