/*
 * Rewrites the images that a page's content stream draws so that they use a gray colour space. For
 * each image-drawing operator, TransformOperator looks up the image ID in the container's
 * /Resources /XObject dictionary, decodes the image and stores a replacement stream under the same
 * key. The operator itself is passed through unchanged. ConvertImageToGray picks a path by the
 * decoded colour-space type: RGB samples are weighted into one 8-bit gray byte per pixel, indexed
 * images keep their index data but get a gray palette, calibrated gray data is copied as is, and
 * any other space goes through RGB first. Every replacement keeps the original dictionary entries,
 * is Flate-encoded and gets a new /ColorSpace.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Transforms
{
	public class PdfConvertImagesToGrayTransform : PdfPageTransform
	{
		public PdfConvertImagesToGrayTransform()
		{

		}

		/// <summary>
		/// Called once per content-stream operator. Only image-drawing operators trigger a
		/// conversion, and any failed lookup along the resources chain leaves the image as it was.
		/// </summary>
		protected override void TransformOperator(
            PdfContentStreamOperator input,
            List<PdfContentStreamOperator> output)
		{
			PdfDisplayImageXObjectOperator displayImageXObjectOperator = input as PdfDisplayImageXObjectOperator;

			if (displayImageXObjectOperator != null)
			{
                PdfCosDictionary resourses = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                if(resourses != null)
                {
                    PdfCosDictionary xObject = resourses[PdfNames.XObject] as PdfCosDictionary;

                    if (xObject != null)
                    {
                        // The operator's image ID is the key of the image stream inside the
                        // /XObject resource dictionary. A missing key, or an entry that is not a
                        // stream, is skipped.
                        PdfCosStream iObject = xObject[displayImageXObjectOperator.ImageID] as PdfCosStream;

                        if (iObject != null)
                        {
                            string colorSpace = "";
                             colorSpace = iObject.GetStringValue("/ColorSpace", "");

                            // Images whose /ColorSpace reads back as an empty string are left
                            // alone.
                            if (colorSpace != "")
                            {
                                // Images already marked /DeviceGray are skipped. Because the
                                // replacement is written back into the shared dictionary, a later
                                // draw of the same ID sees /DeviceGray and is not converted a
                                // second time.
                                if (colorSpace != "/DeviceGray")
                                {
                                    PdfVisualImage pOb = PdfImageDecoder.Decode(iObject, true);
                                    PdfCosStream xObj = ConvertImageToGray(pOb);
                                    // Swapping the resource entry, rather than the operator, makes
                                    // every draw of this ID on the page use the gray image.
                                    xObject[displayImageXObjectOperator.ImageID] = xObj;
                                }

                            }
                        }
                    }
                }
			}

            // The operator is emitted in every case, because only the resource it points to
            // changes.
            output.Add(input);
		}

        /// <summary>
        /// It will change anything to grey.
        /// </summary>
        private PdfCosStream ConvertImageToGray(PdfVisualImage image)
        {
            PdfCosStream pdfCosObject = null;
            // Dispatches on the decoded colour-space type. Both Rgb and CalRgb share the RGB path,
            // and every type not named here falls through to the generic conversion.
            if((image.ColorSpace.Type == PdfColorSpaceType.Rgb) || (image.ColorSpace.Type == PdfColorSpaceType.CalRgb))
            {
                pdfCosObject = ConvertRgbImageToGray(image);
            }else if (image.ColorSpace.Type == PdfColorSpaceType.CalGray)
            {
                // Calibrated gray samples are already one gray value each, so the decoded data is
                // re-encoded unchanged and only relabelled as /DeviceGray.
                pdfCosObject = new PdfCosStream(image.ImageXObject.Items);

                pdfCosObject[PdfNames.Filter] = PdfNames.FlateDecode;
                pdfCosObject[PdfNames.ColorSpace] = PdfNames.DeviceGray;

                pdfCosObject.InternalStream = StreamFilters.FlateEncode(image.ImageStream);
            }else if(image.ColorSpace.Type == PdfColorSpaceType.Indexed)
            {
                pdfCosObject = ConvertIndexedImageToGray(image);
            }
            else
            {
                pdfCosObject = ConvertOtherImageToGray(image);
            }

            return pdfCosObject;
        }

        /// <summary>
        /// Converts RGB image data to gray.
        /// </summary>
        private PdfCosStream ConvertRgbImageToGray(PdfVisualImage image)
        {
            PdfBlockStream encodethis = new PdfBlockStream();

            // 8 and 4 bits have their own paths; other bit depths are unpacked bit by bit.
            if(image.BitsPerComponent == 8)
            {
                byte[] codejoin = new byte[3];

                // Each pixel is three consecutive bytes. A trailing group shorter than three bytes
                // ends the loop and is dropped.
                while (image.ImageStream.Read(codejoin,0,3)==3)
                {
                    // The weights sum to 1 and the added 0.5 rounds to the nearest value. For
                    // example, pure red (255,0,0) gives 53.55 + 0.5 = 54.05, which is stored as
                    // 54.
                    byte gray = (byte)(0.21 * codejoin[0] + 0.72*codejoin[1] + 0.07*codejoin[2] + 0.5);
                    encodethis.WriteByte(gray); 
                }
            }else if(image.BitsPerComponent == 4)
            {
                // At 4 bits, two pixels take 3 × 4 × 2 = 24 bits, which is three bytes. The first
                // pixel of a pair reads two bytes and the second reads one, with the flag
                // alternating between them.
                bool firstTime = true;
                byte stock = 0;
                byte memorize = 0;
                byte red = 0, green = 0, blue = 0;
                byte byteGray = 0;

                for(int s = 0; s < image.Height; s++)
                {
                    // Resetting the flag at every row means each row starts reading on a fresh
                    // byte.
                    firstTime = true;
                    for(int w = 0; w < image.Width; w++)
                    {
                        if (firstTime)
                        {
                            stock = (byte)image.ImageStream.ReadByte();
                            memorize = (byte)image.ImageStream.ReadByte();
                            red = (byte)(stock|15);
                            green = (byte)((stock<<4)|15);
                            blue = (byte)(memorize | 15);
                        }
                        else
                        {
                            stock = (byte)image.ImageStream.ReadByte();
                            red = (byte)((memorize<<4)|15);
                            green = (byte)(stock |15);
                            blue = (byte)((stock<<4)|15);
                        }
                        byteGray = (byte)(0.21*red + 0.72*green + 0.07 * blue + 0.5);
                        encodethis.WriteByte(byteGray);
                        firstTime = !firstTime;
                    }
                }
            }else
            {
                // Samples are unpacked bit by bit and scaled to 0..255; each row begins on a byte boundary.
                int bits = image.BitsPerComponent;
                // This is the largest sample value for the bit depth. For example, 2 bits give 3.
                int maxSample = (1 << bits) - 1;
                int[] rgb = new int[3];

                for (int s = 0; s < image.Height; s++)
                {
                    // The bit buffer is cleared at each row start, so any padding bits left at the
                    // end of a row are thrown away.
                    int bitBuffer = 0;
                    int bitCount = 0;
                    for (int w = 0; w < image.Width; w++)
                    {
                        for (int c = 0; c < 3; c++)
                        {
                            while (bitCount < bits)
                            {
                                int next = image.ImageStream.ReadByte();
                                // A read past the end of the stream returns -1, which is treated
                                // as a zero byte so that the loop still terminates.
                                bitBuffer = (bitBuffer << 8) | (next < 0 ? 0 : next);
                                bitCount += 8;
                            }
                            bitCount -= bits;
                            // The top `bits` bits still buffered form the sample, scaled to
                            // 0..255. For example, a 2-bit sample of 2 becomes 2 × 255 / 3 = 170.
                            // The following mask then drops the consumed bits.
                            rgb[c] = ((bitBuffer >> bitCount) & maxSample) * 255 / maxSample;
                            bitBuffer &= (1 << bitCount) - 1;
                        }
                        byte gray = (byte)(0.21 * rgb[0] + 0.72 * rgb[1] + 0.07 * rgb[2] + 0.5);
                        encodethis.WriteByte(gray);
                    }
                }
            }


            // The stream is rewound so that FlateEncode reads the gray bytes from the start.
            encodethis.Position = 0;

            PdfCosStream grayObject = new PdfCosStream(image.ImageXObject.Items);
            grayObject[PdfNames.Filter] = PdfNames.FlateDecode;
            grayObject[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            // The output is always one byte per pixel, whatever the source depth was.
            grayObject[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            grayObject.InternalStream = StreamFilters.FlateEncode(encodethis);

            return grayObject;
        }

        /// <summary>
        /// Change IndexColor to Gray
        /// </summary>
        private PdfCosStream ConvertIndexedImageToGray(PdfVisualImage image)
        {
            PdfIndexedColorSpace respondToThis = image.ColorSpace as PdfIndexedColorSpace;

            // Init is called before RgbColorTable is read.
            respondToThis.Init();

            byte[] indexByte = respondToThis.RgbColorTable;
            // Three RGB bytes make one palette entry, and any leftover bytes are ignored.
            byte[] grayTable = new byte[indexByte.Length / 3];

            for (int i = 0; i < grayTable.Length; i++)
            {
                grayTable[i] = (byte)(0.21 * indexByte[3 * i] + 0.72 * indexByte[3 * i + 1] + 0.07 * indexByte[3 * i + 2 ] + 0.5);
            }

            PdfIndexedColorSpace grayScale = new PdfIndexedColorSpace();
            grayScale.BaseColorSpace = new PdfGrayColorSpace();
            // The new palette has the same number of entries as the old one, so the existing index
            // values still point at the same colours, now in gray.
            grayScale.ColorCount = grayTable.Length;
            grayScale.ColorTable = grayTable;

            PdfCosStream pdfObjet = new PdfCosStream(image.ImageXObject.Items);
            pdfObjet[PdfNames.Filter] = PdfNames.FlateDecode;
            
            pdfObjet[PdfNames.ColorSpace] = grayScale.ColorSpaceObject;
            
            // The index samples are kept as they are, including their bit depth. Only the palette
            // changes.
            pdfObjet.InternalStream = StreamFilters.FlateEncode(image.ImageStream);

            return pdfObjet;
        }

        /// <summary>
        /// In case everything failed
        /// </summary>
        private PdfCosStream ConvertOtherImageToGray(PdfVisualImage image)
        {
            PdfBlockStream encodethis = new PdfBlockStream();

            // This is the number of samples per pixel for the source colour space, for example
            // four for a CMYK-like space.
            int loop = image.ColorSpace.ColorComponentCount;

            if (image.BitsPerComponent == 8)
            {
                double[] normalize = new double[loop];
                // A trailing partial pixel is dropped.
                while (image.ImageStream.Read(workBuffer, 0, loop) == loop)
                {

                    for (int i =0; i< loop; i++)
                    {
                        // Each 8-bit sample is scaled to the 0..1 range before ConvertToRgb is
                        // called.
                        normalize[i] = workBuffer[i] / 255d;
                    }

                    // ConvertToRgb writes the RGB result into workBuffer starting at index 0, and
                    // the first three entries are then weighted into gray.
                    image.ColorSpace.ConvertToRgb(normalize, 0, workBuffer, 0);

                    // The RGB result is weighted exactly like ConvertRgbImageToGray, so every path
                    // yields the same gray for the same colour.
                    byte gray = (byte)(0.21 * workBuffer[0] + 0.72 * workBuffer[1] + 0.07 * workBuffer[2] + 0.5);
                    encodethis.WriteByte(gray);
                }
            }
            else
            {
                // Samples are unpacked bit by bit and scaled to 0..1; each row begins on a byte boundary.
                int bits = image.BitsPerComponent;
                int maxSample = (1 << bits) - 1;
                double[] normalize = new double[loop];

                for (int s = 0; s < image.Height; s++)
                {
                    int bitBuffer = 0;
                    int bitCount = 0;
                    for (int w = 0; w < image.Width; w++)
                    {
                        for (int c = 0; c < loop; c++)
                        {
                            while (bitCount < bits)
                            {
                                int next = image.ImageStream.ReadByte();
                                bitBuffer = (bitBuffer << 8) | (next < 0 ? 0 : next);
                                bitCount += 8;
                            }
                            bitCount -= bits;
                            // This works like the RGB bit unpacking, but the sample is scaled to
                            // 0..1 instead. For example, a 4-bit sample of 15 gives 1.0.
                            normalize[c] = ((bitBuffer >> bitCount) & maxSample) / (double)maxSample;
                            bitBuffer &= (1 << bitCount) - 1;
                        }

                        image.ColorSpace.ConvertToRgb(normalize, 0, workBuffer, 0);
                        byte gray = (byte)(0.21 * workBuffer[0] + 0.72 * workBuffer[1] + 0.07 * workBuffer[2] + 0.5);
                        encodethis.WriteByte(gray);
                    }
                }
            }

            encodethis.Position = 0;

            PdfCosStream grayObject = new PdfCosStream(image.ImageXObject.Items);
            grayObject[PdfNames.Filter] = PdfNames.FlateDecode;
            grayObject[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            // The result is always written as 8-bit /DeviceGray, one byte per pixel, whatever the
            // source space and depth were.
            grayObject[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            grayObject.InternalStream = StreamFilters.FlateEncode(encodethis);

            return grayObject;
        }
	}


	
}
