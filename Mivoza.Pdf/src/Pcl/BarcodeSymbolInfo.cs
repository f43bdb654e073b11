namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Describes one barcode symbol: its character, its numeric value for check digits, and its
    /// element widths in modules. The widths alternate bar, space, bar, and so on, starting with a
    /// bar.
    /// </summary>
    internal class BarcodeSymbolInfo
    {
        protected char activeValues;
        protected int lastUri;
        protected byte[] activeGenerator;

        internal BarcodeSymbolInfo()
        {
        }

        internal BarcodeSymbolInfo(char symbol, int value, byte[] pattern)
        {
            this.activeValues = symbol;
            this.lastUri = value;
            this.activeGenerator = pattern;
        }

        internal char Symbol
        {
            get
            {
                return activeValues;
            }
            set
            {
                activeValues = value;
            }
        }

        internal int Value
        {
            get
            {
                return lastUri;
            }
            set
            {
                lastUri = value;
            }
        }

        internal byte[] Pattern
        {
            get
            {
                return activeGenerator;
            }
            set
            {
                activeGenerator = value;
            }
        }

        /// <summary>
        /// Width of the pattern in modules. With ratio 1 the stored widths are summed as they are.
        /// Otherwise every element above 1 counts as wideRatio and every other element as 1; for
        /// example, {1,2,1} at ratio 3 gives 5.
        /// </summary>
        internal virtual double GetWidth(double wideRatio)
        {
            double pdfBarcode = 0;
            double flag = 1.0;

            if (activeGenerator != null)
            {
                if (wideRatio == 1)
                {
                    for (int i = 0; i < activeGenerator.Length; i++)
                    {
                        pdfBarcode += activeGenerator[i];
                    }
                }
                else
                {
                    for (int i = 0; i < activeGenerator.Length; i++)
                    {
                        if (activeGenerator[i] > 1)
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
