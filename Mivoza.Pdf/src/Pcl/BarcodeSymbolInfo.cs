/*
 * Holds one barcode symbol: its character, a numeric value used by check-character code, and a
 * pattern of alternating bar and space widths. GetWidth turns the pattern into a width in modules,
 * and derived classes can replace that calculation.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class BarcodeSymbolInfo
    {
        protected char symbol;
        protected int numericValue;
        protected byte[] pattern;

        internal BarcodeSymbolInfo()
        {
        }

        internal BarcodeSymbolInfo(char symbol, int value, byte[] pattern)
        {
            this.symbol = symbol;
            this.numericValue = value;
            this.pattern = pattern;
        }

        internal char Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                symbol = value;
            }
        }

        internal int Value
        {
            get
            {
                return numericValue;
            }
            set
            {
                numericValue = value;
            }
        }

        internal byte[] Pattern
        {
            get
            {
                return pattern;
            }
            set
            {
                pattern = value;
            }
        }

        /// <summary>
        /// With ratio 1 the width is the sum of the pattern entries; otherwise each entry above 1
        /// counts as wideRatio and every other entry counts as 1. Example: pattern {1, 2, 1} gives
        /// 4 at ratio 1 and 1 + 3 + 1 = 5 at ratio 3. A null pattern gives 0.
        /// </summary>
        internal virtual double GetWidth(double wideRatio)
        {
            double pdfBarcode = 0;
            double flag = 1.0;

            if (pattern != null)
            {
                if (wideRatio == 1)
                {
                    for (int i = 0; i < pattern.Length; i++)
                    {
                        pdfBarcode += pattern[i];
                    }
                }
                else
                {
                    for (int i = 0; i < pattern.Length; i++)
                    {
                        if (pattern[i] > 1)
                        {
                            pdfBarcode += wideRatio * flag;
                        }
                        else
                        {
                            pdfBarcode += flag;
                        }
                    }
                }
            }

            return pdfBarcode;
        }
    }
}
