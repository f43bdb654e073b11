/*
 * Base for two-dimensional barcodes. The constructor swaps the base defaults for a smaller module
 * width and a 9-point height. GetData gives derived classes the bytes to encode, preferring raw
 * BinaryData over the Data text.
 */
using System;
using static Mivoza.Pdf.Pcl.WinAnsiEncoding;

namespace Mivoza.Pdf.Graphics
{
    public abstract class Pdf2DBarcode : PdfBarcode
    {
        protected Byte[] binaryData;

        public Pdf2DBarcode()
        {
            this.data = null;
            this.xDimension = 0.8640000224113464;
            this.yDimension = 9; // 9 points.
        }

        public Byte[] BinaryData
        {
            get
            {
                return this.binaryData;
            }
            set
            {
                this.binaryData = value;
            }
        }

        /// <summary>
        /// Returns null when neither BinaryData nor Data is set; text is converted through
        /// WinAnsiEncoding's Instance.
        /// </summary>
        protected Byte[] GetData()
        {
            if (this.binaryData != null)
            {
                return this.binaryData;
            }
            else if (this.data != null)
            {
                return Instance.GetBytes(this.data);
            }
            return null;
        }

        protected internal override bool ValidateData(string rawData)
        {
            return true;
        }
    }

}
