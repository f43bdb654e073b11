/*
 * Symbol whose width depends only on the pattern's length, not on the entry values or the wide
 * ratio.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class FixedWidthBarSymbol : BarcodeSymbolInfo
    {
        internal FixedWidthBarSymbol()
        {
        }

        internal FixedWidthBarSymbol(char symbol, int value, byte[] pattern)
            : base(symbol, value, pattern)
        {
        }

        internal override double GetWidth(double wideRatio)
        {
            double pdfBarcode = 0;

            if (pattern != null)
            {
                // Width is 2n - 1 for n entries, so a 4-entry pattern measures 7.
                pdfBarcode = 2.0 * pattern.Length - 1.0;
            }

            return pdfBarcode;
        }
    }
}
