namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Barcode symbol table entry whose pattern lists bar heights.
    /// </summary>
    internal class FontInfoArray : BarcodeSymbolInfo
    {
        internal FontInfoArray()
        {
        }

        internal FontInfoArray(char symbol, int value, byte[] pattern) : base(symbol, value, pattern)
        {
        }
    }
}
