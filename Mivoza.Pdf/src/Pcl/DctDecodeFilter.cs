namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core;
    using System.IO;
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// DCT filter utility.
    /// </summary>
    internal class DctDecodeFilter
    {
        PdfCosDictionary activeValues;

        bool cmyk;

        bool activeGenerator;

        /// <summary>
        /// Initializes new instance of the filter.
        /// </summary>
        /// <param name="activeValues">Filter parameters.</param>
        internal DctDecodeFilter(PdfCosDictionary activeValues)
        {
            this.activeValues = activeValues;

            if (this.activeValues != null)
            {
                this.activeValues.GetStringValue("/ColorSpace", string.Empty);
                cmyk = IsCmyk(this.activeValues);
            }
        }

        internal bool NavigateClient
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

        bool IsCmyk(PdfCosDictionary activeValues)
        {
            bool value = false;

            PdfCosName colorSpaceName = activeValues[PdfNames.ColorSpace] as PdfCosName;
            if (colorSpaceName != null)
            {
                value = (colorSpaceName.Value == "/DeviceCMYK" || colorSpaceName.Value == "/CMYK");
            }
            else
            {
                PdfCosArray colorSpaceCosArray = activeValues[PdfNames.ColorSpace] as PdfCosArray;
                if (colorSpaceCosArray != null && colorSpaceCosArray.Length > 0)
                {
                    colorSpaceName = colorSpaceCosArray[0] as PdfCosName;
                    if (colorSpaceName != null && colorSpaceName.Value == "/ICCBased")
                    {
                        PdfCosStream iccStmObj = colorSpaceCosArray[1] as PdfCosStream;
                        if (iccStmObj != null)
                        {
                            value = (iccStmObj.GetIntValue(PdfNames.N, 0) == 4);
                        }
                    }
                }
            }

            return value;
        }

        internal void Decode(Stream activeValues, PdfStream lastUri, bool activeGenerator)
        {
            JpegDecoder metafunctionDecoder = new JpegDecoder(activeValues);
            metafunctionDecoder.Decode(this.cmyk);

            metafunctionDecoder.WritePixels(lastUri, activeGenerator);
        }
    }
}
