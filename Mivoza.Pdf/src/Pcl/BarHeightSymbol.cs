namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Barcode symbol table entry whose pattern lists bar heights.
    /// </summary>
    internal class BarHeightSymbol : BarcodeSymbolInfo
    {
        internal BarHeightSymbol()
        {
        }

        internal BarHeightSymbol(char symbol, int value, byte[] pattern) : base(symbol, value, pattern)
        {
        }
    }
}
