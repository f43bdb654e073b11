/*
 * Converts page content to grey. TransformOperator handles each content-stream operator:
 * colour-space and colour operators become DeviceGray equivalents, and inline and XObject images
 * become 8-bit grey images. Two parallel stacks track the current stroke and fill colour spaces
 * across save and restore, so later component values can still be read in their original space
 * before conversion. Resolved colour spaces are cached per content container. ConvertImageToGray
 * either rewrites an Indexed image's lookup table in place or decodes the image and lets
 * BuildGrayImageStream write a new DeviceGray stream.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content; using Mivoza.Pdf.Core; using Mivoza.Pdf.Core.Cos; using Mivoza.Pdf.Graphics; using Mivoza.Pdf.Graphics.Operators; using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Page transform that rewrites colour operators and images. It holds per-stream state in its
    /// fields, so each instance should process one content stream at a time.
    /// </summary>
    public class PdfConvertToGrayTransform : PdfPageTransform
    {
        /// <summary>
        /// Stack of the stroke colour spaces in effect, top entry last. It holds the space the
        /// content actually declared, not the DeviceGray written to the output, because later
        /// colour operators give their components in that declared space.
        /// </summary>
        List<PdfColorSpace> strokeColorSpaces;
        /// <summary>
        /// Fill counterpart of strokeColorSpaces. Both lists are pushed and popped together, so
        /// their counts stay equal.
        /// </summary>
        List<PdfColorSpace> fillColorSpaces;
        double[] colorBuffer;
        /// <summary>
        /// Resolved colour spaces keyed first by the current Context and then by resource name. A
        /// name is looked up in the resources only once per container, and another container
        /// resolves the same name against its own resources.
        /// </summary>
        Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> colorSpaceCache;

        /// <summary>
        /// Both stacks start with one DeviceGray entry, so a colour operator that comes before any
        /// colour-space operator still has a space to read its components in.
        /// </summary>
        public PdfConvertToGrayTransform()
        {
            strokeColorSpaces = new List<PdfColorSpace>();
            strokeColorSpaces.Add(new PdfGrayColorSpace());
            fillColorSpaces = new List<PdfColorSpace>();
            fillColorSpaces.Add(new PdfGrayColorSpace());
            colorSpaceCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();
            // Scratch output for ConvertToDeviceComponents. It is reused by every conversion, so its values are
            // only valid until the next call.
            colorBuffer = new double[8];
        }

        /// <summary>
        /// Maps one input operator to exactly one output operator, either the original or a grey
        /// replacement. Colour-space operators update the stacks, colour operators are converted
        /// through the space on top of the matching stack, and images are replaced in the data or
        /// in the resources.
        /// </summary>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            PdfCosDictionary cosResources;
            PdfCosDictionary cosColorSpaces;
            PdfCosObject cosColorSpace;
            PdfCosDictionary cosXObjects;
            PdfCosStream cosXObject;
            PdfColorSpace colorSpace;
            PdfCosStream newStream;
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // Save duplicates the current top of both stacks, so a colour-space change inside
                // the saved block only overwrites the copy.
                strokeColorSpaces.Add(strokeColorSpaces[strokeColorSpaces.Count - 1]);
                fillColorSpaces.Add(fillColorSpaces[fillColorSpaces.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // A restore without a matching save is ignored, so the bottom entry always stays
                // for the next colour operator.
                if (strokeColorSpaces.Count > 1)
                {
                    // Only the stroke count is checked, which relies on both stacks always being
                    // pushed and popped together.
                    strokeColorSpaces.RemoveAt(strokeColorSpaces.Count - 1);
                    fillColorSpaces.RemoveAt(fillColorSpaces.Count - 1);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                colorSpace = null;
                PdfCosName name = null;
                PdfSetStrokeColorSpaceOperator setStrokeCsOp = input as PdfSetStrokeColorSpaceOperator;
                // Any operator of the SetFillColorSpace type is expected to be a
                // PdfSetFillColorSpaceOperator, because its ColorSpaceID is read without a null
                // check.
                if (setStrokeCsOp != null) name = setStrokeCsOp.ColorSpaceID; else { PdfSetFillColorSpaceOperator setFillCsOp = input as PdfSetFillColorSpaceOperator; name = setFillCsOp.ColorSpaceID; }
                if (!colorSpaceCache.ContainsKey(Context)) colorSpaceCache[Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                Dictionary<PdfCosName, PdfColorSpace> collection = colorSpaceCache[Context];
                // Device names are created straight from the name, and any other name is looked up
                // in the container's /ColorSpace resource. If the name is not found there,
                // colorSpace stays null and the operator passes through unchanged.
                if (collection.ContainsKey(name)) colorSpace = collection[name];
                else if (name.Value == "/DeviceRGB" || name.Value == "/DeviceCMYK" || name.Value == "/DeviceGray") colorSpace = PdfColorSpace.CreateFromCosColorSpace(name);
                else
                {
                    cosResources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (cosResources != null)
                    {
                        cosColorSpaces = cosResources[PdfNames.ColorSpace] as PdfCosDictionary;
                        if (cosColorSpaces != null)
                        {
                            cosColorSpace = cosColorSpaces[name];
                            if (cosColorSpace != null) colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosColorSpace);
                        }
                    }
                }
                if (colorSpace != null)
                {
                    // Indexed spaces are initialised before use, because later sc/scn conversions
                    // go through their colour table.
                    if (colorSpace.Type == PdfColorSpaceType.Indexed) colorSpace.Init();
                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        strokeColorSpaces[strokeColorSpaces.Count - 1] = colorSpace;
                        // A Pattern space keeps its original operator, so the pattern name in a
                        // later scn stays valid. Every other space is written out as DeviceGray,
                        // which is why later colour operators are rewritten to carry a single grey
                        // component.
                        if (colorSpace.Type != PdfColorSpaceType.Pattern) input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceGray);
                    }
                    else
                    {
                        fillColorSpaces[fillColorSpaces.Count - 1] = colorSpace;
                        if (colorSpace.Type != PdfColorSpaceType.Pattern) input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceGray);
                    }
                    // The resolved space is stored, including device spaces, so the next use of
                    // this name in the same container skips resolution.
                    collection[name] = colorSpace;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                PdfSetStrokeColorOperator setColorOp = input as PdfSetStrokeColorOperator;
                PdfColorSpace lastColorSpace = strokeColorSpaces[strokeColorSpaces.Count - 1];
                // Converts through the original colour space on the stack, not the DeviceGray now
                // in the stream. colorBuffer is read according to DeviceColorSpaceType.
                lastColorSpace.ConvertToDeviceComponents(setColorOp.ColorComponents, 0, colorBuffer, 0);
                double[] resultColor = new double[1];
                // Only Rgb, Cmyk and Gray results are handled. For any other DeviceColorSpaceType the grey
                // value keeps its initial 0 (black).
                if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Rgb) resultColor[0] = 0.21 * colorBuffer[0] + 0.72 * colorBuffer[1] + 0.07 * colorBuffer[2];
                else if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
                {
                    double rgbR = 0;
                    double rgbG = 0;
                    double rgbB = 0;
                    // CMYK results are first turned into RGB and then weighted with the same three
                    // factors as the RGB case.
                    PdfColorUtility.ConvertCmykToRgb(colorBuffer, 0, ref rgbR, ref rgbG, ref rgbB);
                    resultColor[0] = 0.21 * rgbR + 0.72 * rgbG + 0.07 * rgbB;
                }
                else if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Gray) resultColor[0] = colorBuffer[0];
                // The replacement sc carries one component, which matches the DeviceGray space now
                // in the stream.
                input = new PdfSetStrokeColorOperator(resultColor);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                PdfSetFillColorOperator setColorOp = input as PdfSetFillColorOperator;
                PdfColorSpace lastColorSpace = fillColorSpaces[fillColorSpaces.Count - 1];
                // Uses the fill stack with the same conversion as the stroke case. colorBuffer is
                // overwritten here, so it must be read before the next conversion.
                lastColorSpace.ConvertToDeviceComponents(setColorOp.ColorComponents, 0, colorBuffer, 0);
                double[] resultColor = new double[1];
                if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Rgb) resultColor[0] = 0.21 * colorBuffer[0] + 0.72 * colorBuffer[1] + 0.07 * colorBuffer[2];
                else if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
                {
                    double rgbR = 0;
                    double rgbG = 0;
                    double rgbB = 0;
                    PdfColorUtility.ConvertCmykToRgb(colorBuffer, 0, ref rgbR, ref rgbG, ref rgbB);
                    resultColor[0] = 0.21 * rgbR + 0.72 * rgbG + 0.07 * rgbB;
                }
                else if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Gray) resultColor[0] = colorBuffer[0];
                input = new PdfSetFillColorOperator(resultColor);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                PdfSetStrokeColorNOperator setColorOp = input as PdfSetStrokeColorNOperator;
                PdfColorSpace lastColorSpace = strokeColorSpaces[strokeColorSpaces.Count - 1];
                // Under a Pattern space the scn operator carries a pattern name and is left as it
                // is. Otherwise it becomes a plain sc with one grey value.
                if (lastColorSpace.Type != PdfColorSpaceType.Pattern)
                {
                    lastColorSpace.ConvertToDeviceComponents(setColorOp.ColorComponents, 0, colorBuffer, 0);
                    double[] resultColor = new double[1];
                    if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Rgb) resultColor[0] = 0.21 * colorBuffer[0] + 0.72 * colorBuffer[1] + 0.07 * colorBuffer[2];
                    else if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
                    {
                        double rgbR = 0;
                        double rgbG = 0;
                        double rgbB = 0;
                        PdfColorUtility.ConvertCmykToRgb(colorBuffer, 0, ref rgbR, ref rgbG, ref rgbB);
                        resultColor[0] = 0.21 * rgbR + 0.72 * rgbG + 0.07 * rgbB;
                    }
                    else if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Gray) resultColor[0] = colorBuffer[0];
                    // Emits the sc form instead of scn, because the current space in the output is
                    // now DeviceGray.
                    input = new PdfSetStrokeColorOperator(resultColor);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                PdfSetFillColorNOperator setColorOp = input as PdfSetFillColorNOperator;
                PdfColorSpace lastColorSpace = fillColorSpaces[fillColorSpaces.Count - 1];
                // Same pattern rule as the stroke case, applied to the fill stack.
                if (lastColorSpace.Type != PdfColorSpaceType.Pattern)
                {
                    lastColorSpace.ConvertToDeviceComponents(setColorOp.ColorComponents, 0, colorBuffer, 0);
                    double[] resultColor = new double[1];
                    if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Rgb) resultColor[0] = 0.21 * colorBuffer[0] + 0.72 * colorBuffer[1] + 0.07 * colorBuffer[2];
                    else if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
                    {
                        double rgbR = 0;
                        double rgbG = 0;
                        double rgbB = 0;
                        PdfColorUtility.ConvertCmykToRgb(colorBuffer, 0, ref rgbR, ref rgbG, ref rgbB);
                        resultColor[0] = 0.21 * rgbR + 0.72 * rgbG + 0.07 * rgbB;
                    }
                    else if (lastColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Gray) resultColor[0] = colorBuffer[0];
                    input = new PdfSetFillColorOperator(resultColor);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
            {
                PdfSetCmykStrokeOperator setStrokeOp = input as PdfSetCmykStrokeOperator;
                // The k operands are packed into an array so ConvertCmykToRgb can read them from
                // offset 0.
                double[] cmykColor = new double[] { setStrokeOp.C, setStrokeOp.M, setStrokeOp.Y, setStrokeOp.K };
                double rgbR = 0;
                double rgbG = 0;
                double rgbB = 0;
                PdfColorUtility.ConvertCmykToRgb(cmykColor, 0, ref rgbR, ref rgbG, ref rgbB);
                double gray = 0.21 * rgbR + 0.72 * rgbG + 0.07 * rgbB;
                // The k operator is replaced by a G operator with the same grey weighting. This
                // sets the stroke space to DeviceGray as a side effect but leaves
                // strokeColorSpaces unchanged.
                input = new PdfSetGrayStrokeOperator(gray);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
            {
                PdfSetCmykFillOperator setFillOp = input as PdfSetCmykFillOperator;
                double[] cmykColor = new double[] { setFillOp.C, setFillOp.M, setFillOp.Y, setFillOp.K };
                double rgbR = 0;
                double rgbG = 0;
                double rgbB = 0;
                PdfColorUtility.ConvertCmykToRgb(cmykColor, 0, ref rgbR, ref rgbG, ref rgbB);
                double gray = 0.21 * rgbR + 0.72 * rgbG + 0.07 * rgbB;
                // Fill counterpart: k becomes g.
                input = new PdfSetGrayFillOperator(gray);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                PdfSetRgbStrokeOperator setStrokeOp = input as PdfSetRgbStrokeOperator;
                // Example: RG 0 1 0 gives G 0.72, and RG 0 0 1 gives G 0.07.
                double gray = 0.21 * setStrokeOp.R + 0.72 * setStrokeOp.G + 0.07 * setStrokeOp.B;
                input = new PdfSetGrayStrokeOperator(gray);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                PdfSetRgbFillOperator setFillOp = input as PdfSetRgbFillOperator;
                double gray = 0.21 * setFillOp.R + 0.72 * setFillOp.G + 0.07 * setFillOp.B;
                // rg becomes g using the same weights as the stroke case.
                input = new PdfSetGrayFillOperator(gray);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                PdfBeginImageDataOperator beginImageDataOp = input as PdfBeginImageDataOperator;
                // Inline images with no recognised colour space, images already in DeviceGray, and
                // images without data are left untouched.
                colorSpace = PdfColorSpace.CreateFromCosColorSpace(beginImageDataOp.ImageDictionary[PdfNames.ColorSpace]);
                if (colorSpace != null && colorSpace.Type != PdfColorSpaceType.Gray && beginImageDataOp.ImageData != null)
                {
                    // The inline data is wrapped in a temporary stream built from the image
                    // dictionary's entries, so it can go through the same decoder as XObject
                    // images.
                    cosXObject = new PdfCosStream(beginImageDataOp.ImageDictionary.Items);
                    cosXObject.InternalStream = new PdfBlockStream();
                    cosXObject.InternalStream.Write(beginImageDataOp.ImageData, 0, beginImageDataOp.ImageData.Length);
                    // compress is false here, so the grey samples are returned unfiltered and can
                    // be written straight back as the inline data.
                    newStream = ConvertImageToGray(cosXObject, colorSpace, false);
                    // The new samples replace the inline data. ColorSpace and BitsPerComponent are
                    // then copied from the new stream, so the dictionary describes the new data.
                    beginImageDataOp.ImageData = (newStream.DecodedStream as PdfBlockStream).ToArray();
                    beginImageDataOp.ImageDictionary[PdfNames.ColorSpace] = newStream[PdfNames.ColorSpace];
                    beginImageDataOp.ImageDictionary[PdfNames.BitsPerComponent] = newStream[PdfNames.BitsPerComponent];
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // Only image XObjects take this path. Form XObjects and other display operators
                // reach output.Add unchanged.
                PdfDisplayImageXObjectOperator displayImageOp = input as PdfDisplayImageXObjectOperator;
                if (displayImageOp != null)
                {
                    cosResources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (cosResources != null)
                    {
                        cosXObjects = cosResources[PdfNames.XObject] as PdfCosDictionary;
                        if (cosXObjects != null)
                        {
                            cosXObject = cosXObjects[displayImageOp.ImageID] as PdfCosStream;
                            if (cosXObject != null)
                            {
                                colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosXObject[PdfNames.ColorSpace]);
                                if (colorSpace != null && colorSpace.Type != PdfColorSpaceType.Gray)
                                {
                                    newStream = ConvertImageToGray(cosXObject, colorSpace, true);
                                    cosXObjects[displayImageOp.ImageID] = newStream;
                                }
                            }
                        }
                    }
                }
            }
            // Every branch ends here, so the output receives one operator per input, replaced or
            // not.
            output.Add(input);
        }

        /// <summary>
        /// Each page starts with the initial gray colour spaces; nested content (forms, patterns)
        /// goes on with the state of its page.
        /// </summary>
        protected override void Setup()
        {
            // The reset happens only when exactly one stream has been transformed so far. Deeper
            // streams leave the stacks as their page left them.
            if (transformedStreams.Count == 1)
            {
                strokeColorSpaces.Clear();
                strokeColorSpaces.Add(new PdfGrayColorSpace());
                fillColorSpaces.Clear();
                fillColorSpaces.Add(new PdfGrayColorSpace());
            }
        }

        protected override void CleanUp()
        {
            PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        /// <summary>
        /// For Indexed images the stream itself is kept and only the colour space object is
        /// changed. Every other colour space is decoded and replaced by a new stream from
        /// BuildGrayImageStream.
        /// </summary>
        PdfCosStream ConvertImageToGray(PdfCosStream imageStream, PdfColorSpace imageColorSpace, bool compress)
        {
            if (imageColorSpace.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace indexedColorSpace = imageColorSpace as PdfIndexedColorSpace;
                // A lookup table whose base space is already grey is left as it is.
                if (indexedColorSpace.BaseColorSpace.DeviceColorSpaceType != PdfColorSpaceType.Gray)
                {
                    indexedColorSpace.Init();
                    byte[] oldLookup = indexedColorSpace.RgbColorTable;
                    // The RGB table holds three bytes per entry, so the new table has one byte per
                    // entry. Example: (255, 0, 0) gives 53.55 + 0.5, stored as 54, and (255, 255,
                    // 255) gives 255.5, stored as 255.
                    int lookupLength = oldLookup.Length / 3;
                    byte[] newLookup = new byte[lookupLength];
                    for (int i = 0; i < lookupLength; i++) newLookup[i] = (byte)(0.21 * oldLookup[3 * i] + 0.72 * oldLookup[3 * i + 1] + 0.07 * oldLookup[3 * i + 2] + 0.5);
                    // The base becomes DeviceGray and the table is replaced in the same object, so
                    // the indices in the image data keep pointing at their entries.
                    indexedColorSpace.BaseColorSpace = new PdfGrayColorSpace();
                    indexedColorSpace.ColorTable = newLookup;
                }
            }
            else
            {
                // The image is decoded with its colour space, and the new stream is built from
                // those samples.
                PdfVisualImage image = PdfImageDecoder.Decode(imageStream, true);
                imageStream = BuildGrayImageStream(image, compress);
                // The new image keeps the soft mask, a stencil mask and Interpolate, as the indexed
                // branch keeps them. Decode is already applied to the samples, and a colour key
                // mask holds old components, so neither is kept; a Matte is converted to grey.
                PdfCosDictionary softMask = image.ImageXObject[PdfNames.SMask] as PdfCosDictionary;
                imageStream[PdfNames.SMask] = softMask;
                imageStream[PdfNames.Mask] = image.ImageXObject[PdfNames.Mask] as PdfCosStream;
                imageStream[PdfNames.Interpolate] = image.ImageXObject[PdfNames.Interpolate];
                // A Matte array only exists inside a soft mask, so without an SMask there is
                // nothing to convert.
                PdfCosArray matte = softMask == null ? null : softMask[PdfNames.Matte] as PdfCosArray;
                if (matte != null)
                {
                    image.ColorSpace.ConvertToRgb(matte.ToDoubleArray(), 0, workBuffer, 0);
                    // The new Matte has one component, which matches the single component of the
                    // DeviceGray image it now belongs to.
                    softMask[PdfNames.Matte] = new PdfCosArray((0.21 * workBuffer[0] + 0.72 * workBuffer[1] + 0.07 * workBuffer[2]) / 255.0);
                }
            }
            return imageStream;
        }

        /// <summary>
        /// Reads the decoded image row by row and writes one byte of grey per pixel, so the data is
        /// Width × Height bytes. It then wraps the data in a new 8-bit DeviceGray image XObject,
        /// optionally Flate-compressed.
        /// </summary>
        PdfCosStream BuildGrayImageStream(PdfVisualImage image, bool compress)
        {
            PdfBlockStream pdfBlockStream = new PdfBlockStream();
            int rowIdx, colIdx, compIdx;
            int compCount = image.ColorSpace.ColorComponentCount;
            int width = image.Width;
            int height = image.Height;
            // For an RGB image the bytes are weighted directly in the 0..255 range. Other spaces
            // go through ConvertToDeviceComponents on values scaled to 0..1.
            bool isRgb = image.ColorSpace.Type == PdfColorSpaceType.Rgb;
            double[] colorArr;
            double rgbR, rgbG, rgbB, gray;
            // Samples of 8 bits per component are read as they are; other depths are unpacked
            // from packed rows and scaled to 0..255.
            int bitsPerComponent = image.BitsPerComponent;
            // The product is computed in long so a wide image cannot overflow int before dividing.
            // Example: Width 3, three components at 4 bits gives (36 + 7) / 8 = 5 bytes.
            byte[] packedRow = new byte[((long)image.Width * compCount * bitsPerComponent + 7) / 8];
            {
                colorArr = new double[compCount];
                rgbR = 0;
                rgbG = 0;
                rgbB = 0;
                gray = 0;
                // One decoded row holds Width × compCount bytes. Every packed row starts on a
                // byte boundary, so rows can be read one at a time.
                byte[] decodedBuffer = new byte[image.Width * compCount];
                for (rowIdx = 0; rowIdx < height; rowIdx++)
                {
                    if (bitsPerComponent == 8) image.ImageStream.Read(decodedBuffer, 0, decodedBuffer.Length);
                    else
                    {
                        image.ImageStream.Read(packedRow, 0, packedRow.Length);
                        for (int sampleIdx = 0, bitPosition = 0; sampleIdx < decodedBuffer.Length; sampleIdx++)
                        {
                            int value = 0;
                            // Bits are read most significant first, across byte boundaries.
                            // Example at 4 bits: the byte 1011 0010 gives the samples 11 and 2.
                            for (int bitIdx = 0; bitIdx < bitsPerComponent; bitIdx++, bitPosition++) value = (value << 1) | ((packedRow[bitPosition >> 3] >> (7 - (bitPosition & 7))) & 1);
                            // Scales the largest sample value to 255. Example at 4 bits: 15 gives
                            // 255.5, stored as 255, and 8 gives 136.5, stored as 136. At 1 bit, 1
                            // becomes 255.
                            decodedBuffer[sampleIdx] = (byte)(value * 255.0 / ((1 << bitsPerComponent) - 1) + 0.5);
                        }
                    }
                    for (colIdx = 0; colIdx < width; colIdx++)
                    {
                        if (isRgb)
                        {
                            // Example: the pixel 255, 0, 0 gives 53.55, rounded by the +0.5 to 54.
                            gray = 0.21 * decodedBuffer[colIdx * 3] + 0.72 * decodedBuffer[colIdx * 3 + 1] + 0.07 * decodedBuffer[colIdx * 3 + 2];
                            pdfBlockStream.WriteByte((byte)(gray + 0.5));
                        }
                        else
                        {
                            for (compIdx = 0; compIdx < compCount; compIdx++) colorArr[compIdx] = decodedBuffer[colIdx * compCount + compIdx] / 255.0;
                            // colorArr and the shared colorBuffer are reused for every pixel, so
                            // no arrays are allocated inside the loop.
                            image.ColorSpace.ConvertToDeviceComponents(colorArr, 0, colorBuffer, 0);
                            if (image.ColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Rgb) gray = 0.21 * colorBuffer[0] + 0.72 * colorBuffer[1] + 0.07 * colorBuffer[2];
                            else if (image.ColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
                            {
                                PdfColorUtility.ConvertCmykToRgb(colorBuffer, 0, ref rgbR, ref rgbG, ref rgbB);
                                gray = 0.21 * rgbR + 0.72 * rgbG + 0.07 * rgbB;
                            }
                            else if (image.ColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Gray) gray = colorBuffer[0];
                            // Here the grey value is in 0..1, so it is scaled by 255 and rounded.
                            // A device space other than the three handled keeps the previous
                            // pixel's grey value.
                            pdfBlockStream.WriteByte((byte)(gray * 255.0 + 0.5));
                        }
                    }
                }
            }
            // The stream is rewound so that whoever reads or encodes it starts from the first
            // sample.
            pdfBlockStream.Position = 0;
            PdfCosStream colorStream = new PdfCosStream();
            colorStream[PdfNames.Type] = PdfNames.XObject;
            colorStream[PdfNames.Subtype] = PdfNames.Image;
            colorStream[PdfNames.Width] = new PdfCosNumber(image.Width);
            colorStream[PdfNames.Height] = new PdfCosNumber(image.Height);
            colorStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            // The dictionary always describes the data as 8-bit DeviceGray with the original size,
            // whatever the source depth or space was.
            colorStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            if (compress)
            {
                colorStream[PdfNames.Filter] = PdfNames.FlateDecode;
                // With compress set, the Filter entry is FlateDecode and the internal stream comes
                // from FlateEncode instead of the raw bytes.
                colorStream.InternalStream = Pcl.StreamFilters.FlateEncode(pdfBlockStream);
            }
            else colorStream.InternalStream = pdfBlockStream;
            // The returned stream carries only the entries set here. ConvertImageToGray adds the
            // mask and Interpolate entries afterwards.
            return colorStream;
        }
    }
}
