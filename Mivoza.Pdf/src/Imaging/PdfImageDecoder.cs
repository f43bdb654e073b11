/*
 * Turns a PDF image XObject stream into a PdfVisualImage. Decode reads size, bit depth, color
 * space, the /Decode array and any chroma-key /Mask. It then gets pixel data in one of two ways:
 * either a direct DCT-to-ARGB decode for rendering, or the filter chain run by DecodeStream. After
 * the filter chain, raw samples get mask inversion and decode-range mapping, applied in place. An
 * optional PdfImageDecoderContext lets the result reuse a shared byte buffer across calls. An
 * explicit /Mask or /SMask stream is decoded recursively without a context and becomes the image's
 * Mask.
 */
using System.ComponentModel;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Imaging
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfImageDecoder
    {
        public PdfImageDecoder()
        {
        }

        /// <summary>
        /// Convenience overload with no mask decoding and no context, so DCT rendering and buffer
        /// reuse are both off.
        /// </summary>
        internal static PdfVisualImage Decode(PdfCosStream imageObject, bool forceJpegDecoding)
        {
            return Decode(imageObject, forceJpegDecoding, false, null);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PdfVisualImage Decode(PdfCosStream imageObject, bool forceJpegDecoding,
            bool decodeMask, PdfImageDecoderContext context)
        {
            // Missing Width and Height default to 0 and a missing BitsPerComponent to 8; negative
            // values throw.
            int width = imageObject.GetIntValue(PdfNames.Width, 0);
            int height = imageObject.GetIntValue(PdfNames.Height, 0);
            int bitsPerComponent = imageObject.GetIntValue(PdfNames.BitsPerComponent, 8);
            int colorComponentCount = 1;

            if (width < 0 || height < 0 || bitsPerComponent < 0)
            {
                throw new System.ArgumentOutOfRangeException("Image width, height and bits per component cannot be negative.");
            }

            bool isImageMask = imageObject.GetKeyValueAsBool(PdfNames.ImageMask, false);

            // A stencil mask is always 1 bit per sample and keeps one color component, because the
            // color space below is ignored for masks.
            if (isImageMask)
            {
                bitsPerComponent = 1;
            }

            PdfColorSpace colorSpace = null;

            if (imageObject[PdfNames.ColorSpace] != null && !isImageMask)
            {
                colorSpace = PdfColorSpace.CreateFromCosColorSpace(imageObject[PdfNames.ColorSpace]);
                colorComponentCount = colorSpace.ColorComponentCount;
            }

            double[] decodingArray = GetDecodingArray(imageObject, colorSpace, colorComponentCount, bitsPerComponent);

            int[] chromaKeyMask = GetChromaKeyMask(imageObject, colorComponentCount);

            PdfVisualImageFormat imageFormat = PdfVisualImageFormat.Raw;

            PdfBlockStream decodedImageData = null;

            PdfArgbStream decodedImageData2 = null;

            // The direct DCT path is taken only when the caller asks for rendering through the
            // context and the stream meets CanDecodeDctForRendering's conditions.
            bool canUseDctDecodedData = context != null && context.DecodeForRendering && CanDecodeDctForRendering(imageObject);

            if (canUseDctDecodedData)
            {
                decodedImageData2 = DecodeDctImage(imageObject, width, height);
            }
            else
            {
                // Rows are padded to whole bytes, and the arithmetic is checked so that huge sizes
                // throw OverflowException; for example, width 10 with 3 components at 8 bits gives
                // (240+7)/8 = 30 bytes, and a 1-bit mask of width 10 gives (10+7)/8 = 2 bytes.
                int rowSize = checked((int)(((long)width * colorComponentCount * bitsPerComponent + 7) / 8)); // byte boundary
                int imageDataSize = checked(height * rowSize);

                // With forceJpegDecoding the stream's own DecodedStream is used and imageFormat
                // stays Raw; otherwise DecodeStream runs the filters and may switch imageFormat to
                // Jpeg or Jpeg2000.
                decodedImageData = forceJpegDecoding
                    ? imageObject.DecodedStream as PdfBlockStream
                    : DecodeStream(imageObject, ref imageFormat);

                // An empty result is treated as having no data, so no ImageStream is set later.
                if (decodedImageData != null && decodedImageData.Length == 0)
                {
                    decodedImageData = null;
                }

                // Check if image data is encoded as JPEG2000.
                if (imageObject.GetStringValue("/Filter", "").IndexOf("/JPX") != -1)
                {
                    // When JPEG2000 data has no usable color space, one is inferred from the
                    // decoded size: width*height*3 bytes means RGB and width*height*4 means CMYK.
                    // The decoding array is then rebuilt for that color space.
                    if (decodedImageData != null && (colorSpace == null || colorSpace.Type == PdfColorSpaceType.Indexed))
                    {
                        if (decodedImageData.Length == width * height * 3)
                        {
                            colorSpace = new PdfRgbColorSpace();
                        }

                        if (decodedImageData.Length == width * height * 4)
                        {
                            colorSpace = new PdfCmykColorSpace();
                        }

                        decodingArray = GetDecodingArray(imageObject, colorSpace, colorComponentCount, bitsPerComponent);
                    }
                }

                if (imageFormat == PdfVisualImageFormat.Raw && decodedImageData != null)
                {
                    // If decoding returned the object's own stream, which happens for example with
                    // no filters, its blocks are shared. The data is copied into a new stream so
                    // that the in-place inversion and decode mapping below leave the stored image
                    // unchanged.
                    if (decodedImageData.Blocks ==
                        (imageObject.InternalStream as PdfBlockStream).Blocks)
                    {
                        // hack to avoid overriding original image data
                        PdfBlockStream temp = new PdfBlockStream();
                        byte[] buffer = new byte[imageDataSize];
                        decodedImageData.Read(buffer, 0, buffer.Length);
                        temp.Write(buffer, 0, buffer.Length);
                        decodedImageData = temp;
                        decodedImageData.Position = 0;
                    }

                    // Short data is padded out to the full computed image size so that readers can
                    // rely on width, height and row size.
                    if (decodedImageData.Length < imageDataSize)
                    {
                        decodedImageData.SetLength(imageDataSize);
                    }


                    if (isImageMask)
                    {
                        // Stencil mask bits are inverted in every block, which flips each sample
                        // between 0 and 1.
                        for (int i = 0; i < decodedImageData.Blocks.Count; i++)
                        {
                            for (int j = 0; j < decodedImageData.Blocks[i].Length; j++)
                            {
                                decodedImageData.Blocks[i][j] = (byte)~decodedImageData.Blocks[i][j];
                            }
                        }
                    }

                    // Indexed images map palette indices using the maximum index value, 2^bpc-1;
                    // other images map each component against the 0..255 range.
                    if (colorSpace != null && colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        ApplyIndexedDecode(decodedImageData, decodingArray, (1 << bitsPerComponent) - 1);
                    }
                    else
                    {
                        ApplyDecode(decodedImageData, decodingArray, colorComponentCount);
                    }
                }
            }

            PdfVisualImage image = new PdfVisualImage();

            image.ImageXObject = imageObject;

            image.ImageFormat = imageFormat;

            if (decodedImageData != null)
            {
                // With UseBuffer, the context's shared array is reused when it is large enough and
                // the data is copied into it. Otherwise a new array is allocated and stored back
                // in the context, so that later calls can reuse it. Without a context, the array
                // comes straight from ToArray, so it is never too small.
                bool useBuffer = context != null && context.UseBuffer;
                byte[] buffer = useBuffer ? context.Buffer : decodedImageData.ToArray();
                if (buffer.Length < decodedImageData.Length)
                {
                    buffer = decodedImageData.ToArray();
                    context.Buffer = buffer;
                }
                else if (useBuffer)
                {
                    decodedImageData.CopyDataTo(buffer);
                }
                image.ImageStream = new PdfMemoryStream(buffer);
            }

            image.BitsPerComponent = bitsPerComponent;
            image.ColorSpace = colorSpace;
            image.Width = width;
            image.Height = height;
            image.IsImageMask = isImageMask;
            image.ChromaKeyMask = chromaKeyMask;

            // The direct DCT result replaces any stream set above and is always given an RGB color
            // space, including for DeviceCMYK sources.
            if (decodedImageData2 != null)
            {
                image.ImageStream = decodedImageData2;
                image.ColorSpace = new PdfRgbColorSpace();
            }

            if (decodeMask)
            {
                // A /Mask stream takes precedence over /SMask; a /Mask given as an array was
                // already read as a chroma key. The mask is decoded with forceJpegDecoding,
                // without nested masks and without the context, so it never shares the caller's
                // buffer.
                PdfCosStream maskOrSMask = imageObject[PdfNames.Mask] as PdfCosStream;
                if (maskOrSMask == null)
                {
                    maskOrSMask = imageObject[PdfNames.SMask] as PdfCosStream;
                }
                if (maskOrSMask != null)
                {
                    image.Mask = Decode(maskOrSMask, true, false, null);
                }
            }

            return image;
        }

        private static PdfBlockStream DecodeStream(PdfCosStream cosStream, ref PdfVisualImageFormat outputFormat)
        {
            // /Filter may be a single name or an array; it is normalized to an array, which is
            // empty when there is no filter.
            PdfCosArray filters = cosStream[PdfNames.Filter] as PdfCosArray;

            if (filters == null)
            {
                filters = new PdfCosArray();

                PdfCosName filterName = cosStream[PdfNames.Filter] as PdfCosName;

                if (filterName != null)
                {
                    filters.Add(filterName);
                }
            }

            PdfCosArray filterDecodeParms = cosStream[PdfNames.DecodeParms] as PdfCosArray;

            if (filterDecodeParms == null)
            {
                PdfCosDictionary filterDecodeParmsDictionary =
                    cosStream[PdfNames.DecodeParms] as PdfCosDictionary;

                if (filterDecodeParmsDictionary != null)
                {
                    filterDecodeParms = new PdfCosArray();

                    filterDecodeParms.Add(filterDecodeParmsDictionary);
                }
            }

            // Without /DecodeParms, one null entry per filter is added so that
            // filterDecodeParms[i] is valid for every filter index.
            if (filterDecodeParms == null)
            {
                filterDecodeParms = new PdfCosArray();

                for (int i = 0; i < filters.Length; i++)
                {
                    filterDecodeParms.Add(PdfCosNull.Instance);
                }
            }

            PdfStream inputOriginal = cosStream.InternalStream;

            inputOriginal.Position = 0;

            PdfBlockStream input = inputOriginal as PdfBlockStream;

            PdfBlockStream output = new PdfBlockStream();

            PdfBlockStream temp = null;

            bool outputFormatIsResolved = true;

            for (int i = 0; i < filters.Length; i++)
            {
                // Between filters, the input and output buffers swap roles so that each filter
                // reads the previous filter's output. The original stream is replaced by a new
                // buffer before it could become an output, so it is never written to. An
                // unrecognized filter skips the next swap, so the following filter reads that
                // filter's input again.
                if (i > 0)
                {
                    if (outputFormatIsResolved)
                    {
                        if (input == inputOriginal)
                        {
                            input = new PdfBlockStream();
                        }

                        temp = input;
                        input = output;
                        output = temp;
                        output.SetLength(0, false);
                    }
                }

                outputFormatIsResolved = true;

                string currentFilter = filters[i].ToString();

                switch (currentFilter)
                {
                    case "/ASCIIHexDecode":
                    case "/AHx":
                        {
                            StreamFilters.AsciiHexDecode(input, output);

                            break;
                        }

                    case "/ASCII85Decode":
                    case "/A85":
                        {
                            StreamFilters.Ascii85Decode(input, output);

                            break;
                        }

                    case "/RunLengthDecode":
                    case "/RL":
                        {
                            StreamFilters.RunLengthDecode(input, output);

                            break;
                        }

                    case "/FlateDecode":
                    case "/Fl":
                        {
                            // Flate output goes through one more swap when a parameter dictionary
                            // is present, so that RemovePredictor can read the inflated data and
                            // write the unpredicted rows.
                            StreamFilters.FlateDecode(input, output);
                            PdfCosDictionary decodeParms = filterDecodeParms[i] as PdfCosDictionary;

                            if (decodeParms != null)
                            {
                                if (input == inputOriginal)
                                {
                                    input = new PdfBlockStream();
                                }

                                temp = input;
                                input = output;
                                output = temp;
                                output.SetLength(0, false);

                                StreamFilters.RemovePredictor(input, decodeParms, output);
                            }

                            break;
                        }

                    case "/CCITTFaxDecode":
                    case "/CCF":
                        {
                            CcittFaxDecodeFilter decoder = new CcittFaxDecodeFilter(filterDecodeParms[i] as PdfCosDictionary);
                            decoder.Decode(input, output);

                            break;
                        }

                    case "/JBIG2Decode":
                    case "/JBIG2":
                        {
                            Jbig2Decoder decoder = new Jbig2Decoder(filterDecodeParms[i] as PdfCosDictionary);
                            decoder.Decode(input, output);

                            break;
                        }

                    case "/DCTDecode":
                    case "/DCT":
                        {
                            // DCT and JPX data are not decoded here: the bytes pass through
                            // unchanged and the output format records that they are compressed.
                            output = input;
                            outputFormat = PdfVisualImageFormat.Jpeg;
                            break;
                        }

                    case "/JPXDecode":
                    case "/JPX":
                        {
                            output = input;
                            outputFormat = PdfVisualImageFormat.Jpeg2000;
                            break;
                        }

                    case "/LZWDecode":
                    case "/LZW":
                        {
                            LzwDecoder decoder = new LzwDecoder(filterDecodeParms[i] as PdfCosDictionary);
                            decoder.Reset();
                            decoder.DecodeData(input, output);

                            break;
                        }

                    default:
                        {
                            outputFormatIsResolved = false;
                            break;
                        }
                }
            }

            // The last output is returned once a swap has happened or when there is exactly one
            // filter. With no filters, the object's own stream comes back, and Decode then copies
            // it before changing anything.
            if (input != inputOriginal || filters.Length == 1)
            {
                inputOriginal = output;
            }

            inputOriginal.Position = 0;

            // The result is null when the returned stream is not a PdfBlockStream.
            return inputOriginal as PdfBlockStream;
        }

        private static double[] GetDecodingArray(PdfCosStream imageObject, PdfColorSpace colorSpace, int colorComponentCount,
            int bitsPerComponent)
        {
            // The array always has 64 slots, and unused slots stay 0.
            double[] decodingArray = new double[64];

            PdfCosArray decodingArrayCosRepresentation = imageObject[PdfNames.Decode] as PdfCosArray;

            if (decodingArrayCosRepresentation != null)
            {
                double[] decodingArrayRaw = decodingArrayCosRepresentation.ToDoubleArray();
                // At most two values per component are taken from /Decode; extra values are
                // ignored and missing ones stay 0.
                int length = System.Math.Min(colorComponentCount * 2, decodingArrayRaw.Length);
                for (int i = 0; i < length; i++)
                {
                    decodingArray[i] = decodingArrayRaw[i];
                }
            }
            else
            {
                // Default ranges are [0, 1] for each component, except for indexed images, where
                // the range is [0, 2^bpc-1]; for example, a 4-bit indexed image gets [0, 15].
                double max = colorSpace != null && colorSpace.Type == PdfColorSpaceType.Indexed
                    ? ((1 << bitsPerComponent) - 1)
                    : 1;

                for (int i = 0; i < colorComponentCount * 2; i += 2)
                {
                    decodingArray[i] = 0;
                    decodingArray[i + 1] = max;
                }
            }

            return decodingArray;
        }

        private static int[] GetChromaKeyMask(PdfCosStream imageObject, int colorComponentCount)
        {
            int[] chromaKeyMask = null;

            // Only an array-valued /Mask is a color-key mask. The result always has exactly two
            // entries per component, with missing entries set to 0, and it is null when /Mask is
            // absent or is a stream.
            PdfCosArray chromaKeyMask2 = imageObject[PdfNames.Mask] as PdfCosArray;

            if (chromaKeyMask2 != null)
            {
                int[] chromaKeyMaskRaw = chromaKeyMask2.ToIntArray();
                int length = System.Math.Min(chromaKeyMaskRaw.Length, colorComponentCount * 2);
                chromaKeyMask = new int[colorComponentCount * 2];
                for (int i = 0; i < length; i++)
                {
                    chromaKeyMask[i] = chromaKeyMaskRaw[i];
                }
            }

            return chromaKeyMask;
        }

        private static void ApplyIndexedDecode(PdfBlockStream imageStream, double[] decodingArray, int max)
        {
            int offset = 0;
            int shift = 0;

            // Range ends are scaled to 8.8 fixed point. With the default indexed range [0, max],
            // min2 is 0 and max2 equals max*256, so nothing changes. For a range of [255, 0] at 8
            // bits, offset is 65280 and shift is -256, so each byte v becomes (65280 - 256v) >> 8
            // = 255 - v.
            int min2 = (int)decodingArray[0] * 256;
            int max2 = (int)decodingArray[1] * 256;
            offset = min2;
            shift = ((max2 - min2)) / max;

            if (min2 != 0 || max2 != max * 256)
            {
                for (int i = 0; i < imageStream.Blocks.Count; i++)
                {
                    for (int j = 0; j < imageStream.Blocks[i].Length; j++)
                    {
                        imageStream.Blocks[i][j] =
                            (byte)((offset + ((imageStream.Blocks[i][j] << 8) * shift >> 8)) >> 8);
                    }
                }
            }
        }

        private static void ApplyDecode(PdfBlockStream imageStream, double[] decodingArray, int colorComponentCount)
        {
            int[] min = new int[32];
            int[] lengths = new int[32];
            bool modifyNeeded = false;

            for (int i = 0; i < colorComponentCount; i++)
            {
                // Range ends are scaled to 0..255, so the default [0, 1] gives 0 and 255 and no
                // rewrite is needed. Each component keeps its own start and span in arrays limited
                // to 32 components.
                int min2 = (int)(decodingArray[i * 2] * 255);
                int max2 = (int)(decodingArray[i * 2 + 1] * 255);
                min[i] = min2;
                lengths[i] = max2 - min2;
                modifyNeeded = modifyNeeded || (min2 != 0 || max2 != 255);
            }

            if (modifyNeeded)
            {
                int temp = 0;
                long position = imageStream.Position;

                while (true)
                {
                    // Starting from the current position, each byte is read with Peek and
                    // overwritten in place with its component's start plus the scaled sample,
                    // clamped to 255 at the top. Components repeat in order for each pixel, and
                    // the position is restored at the end.
                    if (imageStream.Peek() == -1)
                    {
                        break;
                    }

                    for (int i = 0; i < colorComponentCount; i++)
                    {
                        temp = imageStream.Peek();
                        temp = min[i] + LinearMapping.ScaleSample(temp, lengths[i]);
                        if (temp > 255)
                        {
                            temp = 255;
                        }
                        imageStream.WriteByte((byte)temp);
                    }
                }

                imageStream.Position = position;
            }
        }

        private static PdfArgbStream DecodeDctImage(PdfCosStream imageObject, int width,
            int height)
        {
            // The ARGB buffer holds one entry per pixel, and checked arithmetic throws on
            // overflow. The object's raw stream is rewound so that the DCT decoder reads the
            // compressed data from the start.
            PdfArgbStream decodedImageData = new PdfArgbStream(checked(width * height));

            imageObject.InternalStream.Position = 0;

            DctDecodeFilter decoder = new DctDecodeFilter(imageObject);
            decoder.IsInlineImage = false;
            decoder.Decode(imageObject.InternalStream, decodedImageData, true);

            return decodedImageData;
        }

        private static bool CanDecodeDctForRendering(PdfCosStream imageObject)
        {
            // Direct decoding is allowed only for 8-bit data with a DeviceRGB or DeviceCMYK name
            // as the color space and no /Decode array. The filter must be exactly one /DCTDecode,
            // written in full; the abbreviation /DCT does not match here.
            int bitsPerComponent = imageObject.GetIntValue(PdfNames.BitsPerComponent, 0);
            string colorSpaceName = imageObject.GetKeyValueAsString(PdfNames.ColorSpace, "");

            PdfCosArray filters = imageObject[PdfNames.Filter] as PdfCosArray;
            PdfCosArray colorDecodeArray = imageObject[PdfNames.Decode] as PdfCosArray;

            bool isDctFilterPresent = false;

            if (filters == null)
            {
                PdfCosName filter = imageObject[PdfNames.Filter] as PdfCosName;

                if (filter != null)
                {
                    filters = new PdfCosArray();
                    filters.Add(filter);
                }
            }

            if (filters != null && filters.Length == 1)
            {
                PdfCosName filter = filters[0] as PdfCosName;

                isDctFilterPresent = (filter.Value == "/DCTDecode");
            }

            bool hasDefaultDecodeArray = (colorDecodeArray == null);

            return (bitsPerComponent == 8 &&
                    (colorSpaceName == "/DeviceRGB" || colorSpaceName == "/DeviceCMYK") &&
                    isDctFilterPresent && hasDefaultDecodeArray);
        }
    }
}
