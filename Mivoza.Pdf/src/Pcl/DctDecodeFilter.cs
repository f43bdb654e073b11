/*
 * Decodes DCT (JPEG) compressed image data into pixels. The constructor reads the filter
 * parameters once to decide whether the image is CMYK. It counts as CMYK when the colour space is
 * a /DeviceCMYK or /CMYK name, or an /ICCBased array whose profile stream has 4 components. Decode
 * passes the source stream and that flag to JpegDecoder, then writes the pixels to the target with
 * the argb flag passed through. With null parameters the image is treated as not CMYK.
 */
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
        PdfCosDictionary decodeParms;

        bool cmyk;

        bool isInlineImage;

        /// <summary>
        /// Initializes new instance of the filter.
        /// </summary>
        /// <param name="decodeParms">Filter parameters.</param>
        internal DctDecodeFilter(PdfCosDictionary decodeParms)
        {
            this.decodeParms = decodeParms;

            if (this.decodeParms != null)
            {
                this.decodeParms.GetStringValue("/ColorSpace", string.Empty);
                cmyk = IsCmyk(this.decodeParms);
            }
        }

        internal bool IsInlineImage
        {
            get
            {
                return isInlineImage;
            }
            set
            {
                isInlineImage = value;
            }
        }

        bool IsCmyk(PdfCosDictionary decodeParms)
        {
            bool value = false;

            PdfCosName colorSpaceName = decodeParms[PdfNames.ColorSpace] as PdfCosName;
            if (colorSpaceName != null)
            {
                // Either name counts as CMYK; any other name, such as /DeviceRGB, leaves the
                // result false.
                value = (colorSpaceName.Value == "/DeviceCMYK" || colorSpaceName.Value == "/CMYK");
            }
            else
            {
                PdfCosArray colorSpaceCosArray = decodeParms[PdfNames.ColorSpace] as PdfCosArray;
                if (colorSpaceCosArray != null && colorSpaceCosArray.Length > 0)
                {
                    colorSpaceName = colorSpaceCosArray[0] as PdfCosName;
                    if (colorSpaceName != null && colorSpaceName.Value == "/ICCBased")
                    {
                        // The profile stream is the array's second element; a missing /N reads as
                        // 0, so the image does not count as CMYK.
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

        internal void Decode(Stream source, PdfStream target, bool argb)
        {
            JpegDecoder metafunctionDecoder = new JpegDecoder(source);
            // Decoding runs first, and the pixels are then written from the same decoder.
            metafunctionDecoder.Decode(this.cmyk);

            metafunctionDecoder.WritePixels(target, argb);
        }
    }
}
