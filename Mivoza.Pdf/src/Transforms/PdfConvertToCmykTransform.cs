/*
 * Rewrites a page's content-stream operators so that colours and images come out in DeviceCMYK.
 * TransformOperator is called once per operator and emits its result into the output list; on a
 * page's first operator it also emits CMYK black for stroke and fill. It keeps the current stroke
 * and fill colour spaces in two parallel stacks that are pushed on save and popped on restore, so
 * later colour operators know how to read their components. Colour spaces resolved from a name are
 * cached per content-stream context, and Setup resets the per-page state. Inline and XObject
 * images go through ConvertImageToCmyk, which either rewrites an indexed palette or decodes the
 * pixels and rebuilds them in CreateCmykImage, converting any soft-mask Matte through
 * ConvertMatte.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Represents RGB and GRAY to CMYK color transform.
	/// </summary>
	public class PdfConvertToCmykTransform : PdfPageTransform
	{
		/// <summary>
		/// Stack of stroke colour spaces with one entry per open graphics-state level; the last
		/// entry is the active one that SC and SCN are interpreted against, so the list must never
		/// be empty.
		/// </summary>
		private List<PdfColorSpace> strokeColorSpaces;
		/// <summary>
		/// Fill-side twin of strokeColorSpaces; both lists are pushed, popped and reset together,
		/// so they always have the same count.
		/// </summary>
		private List<PdfColorSpace> fillColorSpaces;
		/// <summary>
		/// Shared scratch output for every ConvertToDeviceComponents call in the class; the code
		/// reads at most its first four slots.
		/// </summary>
		private double[] colorComponents;
		/// <summary>
		/// Per-context cache from a colour-space name to the space already resolved for it, so a
		/// repeated CS or cs with the same name skips the resource lookup and
		/// CreateFromCosColorSpace.
		/// </summary>
		private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> colorSpaceCache;
		/// <summary>
		/// True until the current page's first operator has been handled; Setup sets it again for
		/// each new page.
		/// </summary>
		private bool isFirstOperator;

		/// <summary>
		/// Initializes new instance of <see cref="PdfConvertToCmykTransform"/> class.
		/// </summary>
		public PdfConvertToCmykTransform()
		{
			// The bottom entry is gray because a PDF graphics state starts with DeviceGray for
			// both stroke and fill.
			strokeColorSpaces = new List<PdfColorSpace>();
			strokeColorSpaces.Add(new PdfGrayColorSpace());
			fillColorSpaces = new List<PdfColorSpace>();
			fillColorSpaces.Add(new PdfGrayColorSpace());
			colorSpaceCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();
			colorComponents = new double[8];
			isFirstOperator = true;
		}

		/// <summary>
		/// Transforms specified input operator and writes transformed operators to the specified output list.
		/// </summary>
		/// <param name="input">The source operator.</param>
		/// <param name="output">The output operator list.</param>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// Colour-space operators are rewritten to DeviceCMYK and colour values to four
			// components, so the output must start in DeviceCMYK as well; black (0,0,0,1) stands
			// in for the default gray black, and four-component SC or sc values stay valid even
			// before the stream's first CS or cs.
			if (isFirstOperator)
			{
				PdfSetStrokeColorSpaceOperator strokeColorSpaceOperator = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
				output.Add(strokeColorSpaceOperator);
				PdfSetStrokeColorOperator strokeColorOperator = new PdfSetStrokeColorOperator(new double[] { 0, 0, 0, 1 });
				output.Add(strokeColorOperator);
				PdfSetFillColorSpaceOperator fillColorSpaceOperator = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
				output.Add(fillColorSpaceOperator);
				PdfSetFillColorOperator fillColorOperator = new PdfSetFillColorOperator(new double[] { 0, 0, 0, 1 });
				output.Add(fillColorOperator);
				isFirstOperator = false;
			}
			// Save duplicates the top entry of both stacks, so a colour-space change inside the
			// saved level is dropped again by the matching restore.
			if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				strokeColorSpaces.Add(strokeColorSpaces[strokeColorSpaces.Count - 1]);
				fillColorSpaces.Add(fillColorSpaces[fillColorSpaces.Count - 1]);
			}
			else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				// Restore drops the top entry; a restore without a matching save keeps the bottom
				// entry, so the next colour operator still finds one.
				if (strokeColorSpaces.Count > 1)
				{
					strokeColorSpaces.RemoveAt(strokeColorSpaces.Count - 1);
					fillColorSpaces.RemoveAt(fillColorSpaces.Count - 1);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
			{
				// CS and cs only record the resolved space here; the colour values that follow are
				// converted against it later.
				PdfColorSpace colorSpace = null;
				PdfCosName colorSpaceId = null;
				PdfSetStrokeColorSpaceOperator strokeColorSpace = input as PdfSetStrokeColorSpaceOperator;
				if (strokeColorSpace != null)
				{
					colorSpaceId = strokeColorSpace.ColorSpaceID;
				}
				else
				{
					PdfSetFillColorSpaceOperator fillColorSpace = input as PdfSetFillColorSpaceOperator;
					colorSpaceId = fillColorSpace.ColorSpaceID;
				}
				// The cache is keyed by Context, so the same name in another form or pattern with
				// different resources resolves separately.
				if (!colorSpaceCache.ContainsKey(Context))
				{
					colorSpaceCache[Context] = new Dictionary<PdfCosName, PdfColorSpace>();
				}
				Dictionary<PdfCosName, PdfColorSpace> colorSpaces = colorSpaceCache[Context];
				if (colorSpaces.ContainsKey(colorSpaceId))
				{
					colorSpace = colorSpaces[colorSpaceId];
				}
				else if (colorSpaceId.Value == "/DeviceRGB" || colorSpaceId.Value == "/DeviceCMYK" || colorSpaceId.Value == "/DeviceGray")
				{
					colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceId);
				}
				else
				{
					// Other names come from the container's /Resources /ColorSpace; if any level
					// is missing, colorSpace stays null, the stack is left as it was and the
					// operator passes through unchanged.
					PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (resources != null)
					{
						PdfCosDictionary colorSpaceResources = resources[PdfNames.ColorSpace] as PdfCosDictionary;
						if (colorSpaceResources != null)
						{
							PdfCosObject colorSpaceObject = colorSpaceResources[colorSpaceId];
							if (colorSpaceObject != null)
							{
								colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);
							}
						}
					}
				}
				if (colorSpace != null)
				{
					// Init is called on indexed spaces before they convert components, as
					// ConvertImageToCmyk also does before it reads DeviceColorTable.
					if (colorSpace.Type == PdfColorSpaceType.Indexed)
					{
						colorSpace.Init();
					}
					if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
					{
						strokeColorSpaces[strokeColorSpaces.Count - 1] = colorSpace;
						// Pattern spaces keep their original operator so that the pattern names in
						// later SCN operators still resolve; every other space becomes DeviceCMYK
						// because the colour values that follow are rewritten as CMYK.
						if (colorSpace.Type != PdfColorSpaceType.Pattern)
						{
							input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
						}
					}
					else
					{
						fillColorSpaces[fillColorSpaces.Count - 1] = colorSpace;
						if (colorSpace.Type != PdfColorSpaceType.Pattern)
						{
							input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
						}
					}
					// Any space found or resolved is stored under its name, device names included.
					colorSpaces[colorSpaceId] = colorSpace;
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
			{
				// The active stroke space yields device components, which are then mapped to CMYK:
				// RGB goes through ConvertRgbToCmyk, CMYK is copied, and gray gives K = 1 - g with
				// C, M and Y left at zero from the fresh array; for example gray 0.25 becomes (0,
				// 0, 0, 0.75). Any other device type leaves all four at zero.
				double[] cmyk = new double[4];
				PdfSetStrokeColorOperator strokeColor = input as PdfSetStrokeColorOperator;
				strokeColorSpaces[strokeColorSpaces.Count - 1].ConvertToDeviceComponents(strokeColor.ColorComponents, 0, colorComponents, 0);
				if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Rgb)
				{
					PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
				}
				else if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
				{
					for (int index = 0; index < cmyk.Length; ++index) cmyk[index] = colorComponents[index];
				}
				else if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Gray)
				{
					cmyk[3] = 1 - colorComponents[0];
				}
				// Four components always match the DeviceCMYK space set by the injected operators
				// or by the rewritten CS.
				input = new PdfSetStrokeColorOperator(cmyk);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
			{
				// Same mapping as the stroke case, read against the active fill space.
				double[] cmyk = new double[4];
				PdfSetFillColorOperator fillColor = input as PdfSetFillColorOperator;
				fillColorSpaces[fillColorSpaces.Count - 1].ConvertToDeviceComponents(fillColor.ColorComponents, 0, colorComponents, 0);
				if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Rgb)
				{
					PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
				}
				else if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
				{
					for (int index = 0; index < cmyk.Length; ++index) cmyk[index] = colorComponents[index];
				}
				else if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Gray)
				{
					cmyk[3] = 1 - colorComponents[0];
				}
				input = new PdfSetFillColorOperator(cmyk);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				// Under a Pattern space, SCN is left untouched so its pattern name survives;
				// otherwise it is replaced by a plain SC carrying four CMYK values.
				double[] cmyk = new double[4];
				PdfSetStrokeColorNOperator strokeColorN = input as PdfSetStrokeColorNOperator;
				if (strokeColorSpaces[strokeColorSpaces.Count - 1].Type != PdfColorSpaceType.Pattern)
				{
					strokeColorSpaces[strokeColorSpaces.Count - 1].ConvertToDeviceComponents(strokeColorN.ColorComponents, 0, colorComponents, 0);
					if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Rgb)
					{
						PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
					}
					else if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
					{
						for (int index = 0; index < cmyk.Length; ++index) cmyk[index] = colorComponents[index];
					}
					else if (strokeColorSpaces[strokeColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Gray)
					{
						cmyk[3] = 1 - colorComponents[0];
					}
					input = new PdfSetStrokeColorOperator(cmyk);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
			{
				// Fill counterpart of the SCN case, producing a plain sc.
				double[] cmyk = new double[4];
				PdfSetFillColorNOperator fillColorN = input as PdfSetFillColorNOperator;
				if (fillColorSpaces[fillColorSpaces.Count - 1].Type != PdfColorSpaceType.Pattern)
				{
					fillColorSpaces[fillColorSpaces.Count - 1].ConvertToDeviceComponents(fillColorN.ColorComponents, 0, colorComponents, 0);
					if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Rgb)
					{
						PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
					}
					else if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
					{
						for (int index = 0; index < cmyk.Length; ++index) cmyk[index] = colorComponents[index];
					}
					else if (fillColorSpaces[fillColorSpaces.Count - 1].DeviceColorSpaceType == PdfColorSpaceType.Gray)
					{
						cmyk[3] = 1 - colorComponents[0];
					}
					input = new PdfSetFillColorOperator(cmyk);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
			{
				// G becomes K with K = 1 - g, so white (g = 1) becomes (0, 0, 0, 0) and black (g =
				// 0) becomes (0, 0, 0, 1).
				PdfSetGrayStrokeOperator grayStroke = input as PdfSetGrayStrokeOperator;
				input = new PdfSetCmykStrokeOperator(0, 0, 0, 1 - grayStroke.G);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
			{
				PdfSetGrayFillOperator grayFill = input as PdfSetGrayFillOperator;
				input = new PdfSetCmykFillOperator(0, 0, 0, 1 - grayFill.G);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
			{
				// RG is converted directly, without the colour-space stack, because it always
				// carries DeviceRGB values.
				PdfSetRgbStrokeOperator rgbStroke = input as PdfSetRgbStrokeOperator;
				double[] rgb = new double[] { rgbStroke.R, rgbStroke.G, rgbStroke.B };
				double[] cmyk = new double[4];
				PdfColorUtility.ConvertRgbToCmyk(rgb[0], rgb[1], rgb[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
				input = new PdfSetCmykStrokeOperator(cmyk[0], cmyk[1], cmyk[2], cmyk[3]);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
			{
				PdfSetRgbFillOperator rgbFill = input as PdfSetRgbFillOperator;
				double[] rgb = new double[] { rgbFill.R, rgbFill.G, rgbFill.B };
				double[] cmyk = new double[4];
				PdfColorUtility.ConvertRgbToCmyk(rgb[0], rgb[1], rgb[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
				input = new PdfSetCmykFillOperator(cmyk[0], cmyk[1], cmyk[2], cmyk[3]);
			}
			else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
			{
				// An inline image is wrapped in a temporary stream and converted without
				// compression; its decoded bytes and new ColorSpace and BitsPerComponent are
				// written back into the operator, and Filter is cleared because the new data is
				// stored unfiltered. Gray images, images whose space does not resolve and
				// operators with no data are left as they are.
				PdfBeginImageDataOperator imageDataOperator = input as PdfBeginImageDataOperator;
				PdfColorSpace imageColorSpace = PdfColorSpace.CreateFromCosColorSpace(imageDataOperator.ImageDictionary[PdfNames.ColorSpace]);
				if (imageColorSpace != null && imageColorSpace.Type != PdfColorSpaceType.Gray && imageDataOperator.ImageData != null)
				{
					PdfCosStream imageStream = new PdfCosStream(imageDataOperator.ImageDictionary.Items);
					imageStream.InternalStream = new PdfBlockStream();
					imageStream.InternalStream.Write(imageDataOperator.ImageData, 0, imageDataOperator.ImageData.Length);
					PdfCosStream cmykImage = ConvertImageToCmyk(imageStream, imageColorSpace, false);
					imageDataOperator.ImageData = (cmykImage.DecodedStream as PdfBlockStream).ToArray();
					imageDataOperator.ImageDictionary[PdfNames.ColorSpace] = cmykImage[PdfNames.ColorSpace];
					imageDataOperator.ImageDictionary[PdfNames.BitsPerComponent] = cmykImage[PdfNames.BitsPerComponent];
					imageDataOperator.ImageDictionary[PdfNames.Filter] = null;
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
			{
				// Only image XObjects pass the cast. Gray and CMYK images are kept; others are
				// converted with Flate compression and put back under the same name in the
				// resource dictionary.
				PdfDisplayImageXObjectOperator displayImage = input as PdfDisplayImageXObjectOperator;
				if (displayImage != null)
				{
					PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (resources != null)
					{
						PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
						if (xObjects != null)
						{
							PdfCosStream image = xObjects[displayImage.ImageID] as PdfCosStream;
							if (image != null)
							{
								PdfColorSpace imageColorSpace = PdfColorSpace.CreateFromCosColorSpace(image[PdfNames.ColorSpace]);
								if (imageColorSpace != null && imageColorSpace.Type != PdfColorSpaceType.Gray && imageColorSpace.Type != PdfColorSpaceType.Cmyk)
								{
									PdfCosStream cmykImage = ConvertImageToCmyk(image, imageColorSpace, true);
									xObjects[displayImage.ImageID] = cmykImage;
								}
							}
						}
					}
				}
			}
			// Every input, rewritten or not, is appended exactly once, after the setup operators
			// when those were injected.
			output.Add(input);
		}

		/// <summary>
		/// Each page starts with the CMYK setup and the initial grey colour spaces; nested content
		/// (forms, patterns) goes on with the state of its page.
		/// </summary>
		protected override void Setup()
		{
			// A count of one means the page's own stream is being set up; nested forms and
			// patterns see a higher count and keep the stacks and the flag as the page left them.
			if (transformedStreams.Count == 1)
			{
				isFirstOperator = true;
				strokeColorSpaces.Clear();
				strokeColorSpaces.Add(new PdfGrayColorSpace());
				fillColorSpaces.Clear();
				fillColorSpaces.Add(new PdfGrayColorSpace());
			}
		}

		/// <summary>
		/// Provides a way to clean up all unneeded resources and objects created by the transform.
		/// </summary>
		protected override void CleanUp()
		{
		}

		/// <summary>
		/// Indexed images keep their pixel data, and only the palette of their colour-space object
		/// is rewritten, as four bytes per entry; indexed spaces based on gray or CMYK are left
		/// alone. Every other space is decoded and rebuilt as a new 8-bit CMYK stream, and the
		/// original SMask is attached to it.
		/// </summary>
		private PdfCosStream ConvertImageToCmyk(PdfCosStream image, PdfColorSpace colorSpace, bool compress)
		{
			PdfCosDictionary softMask = image[PdfNames.SMask] as PdfCosDictionary;
			if (colorSpace.Type == PdfColorSpaceType.Indexed)
			{
				PdfIndexedColorSpace indexedColorSpace = colorSpace as PdfIndexedColorSpace;
				if (indexedColorSpace.BaseColorSpace.DeviceColorSpaceType != PdfColorSpaceType.Gray && indexedColorSpace.BaseColorSpace.DeviceColorSpaceType != PdfColorSpaceType.Cmyk)
				{
					indexedColorSpace.Init();
					double[] colorTable = indexedColorSpace.DeviceColorTable;
					// The device table holds three values per entry, so 12 values give 4 entries
					// and a 16-byte CMYK table.
					int colorCount = colorTable.Length / 3;
					double[] cmyk = new double[4];
					byte[] cmykTable = new byte[colorCount * 4];
					for (int i = 0; i < colorCount; ++i)
					{
						PdfColorUtility.ConvertRgbToCmyk(colorTable[3 * i], colorTable[3 * i + 1], colorTable[3 * i + 2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
						// Each 0..1 component is scaled to 0..255 and rounded by adding 0.5 before
						// truncation, so 0.5 becomes 128.
						cmykTable[4 * i] = (byte)(cmyk[0] * 255 + 0.5);
						cmykTable[4 * i + 1] = (byte)(cmyk[1] * 255 + 0.5);
						cmykTable[4 * i + 2] = (byte)(cmyk[2] * 255 + 0.5);
						cmykTable[4 * i + 3] = (byte)(cmyk[3] * 255 + 0.5);
					}
					// The same image object is returned in this branch; only the indexed
					// colour-space object is changed.
					indexedColorSpace.BaseColorSpace = new PdfCmykColorSpace();
					indexedColorSpace.ColorTable = cmykTable;
				}
			}
			else
			{
				PdfVisualImage visualImage = PdfImageDecoder.Decode(image, true);
				image = CreateCmykImage(visualImage, compress);
				// The new dictionary has no SMask of its own, so the original one is carried over,
				// or null when there was none.
				image[PdfNames.SMask] = softMask;
			}
			if (softMask != null)
			{
				// A Matte holds a colour in the image's original space, so it is converted to CMYK
				// to match the new data.
				PdfCosArray matte = softMask[PdfNames.Matte] as PdfCosArray;
				if (matte != null)
				{
					softMask[PdfNames.Matte] = ConvertMatte(matte, colorSpace);
				}
			}
			return image;
		}

		/// <summary>
		/// Writes the pixels one by one into a block stream as 8-bit CMYK and builds a fresh image
		/// dictionary with only Type, Subtype, Width, Height, ColorSpace, BitsPerComponent and,
		/// when compressing, Filter; the caller adds SMask back.
		/// </summary>
		private PdfCosStream CreateCmykImage(PdfVisualImage image, bool compress)
		{
			// buffer is the same array as workBuffer, which the 8-bit loop also reads into; the
			// bytes are copied into doubles before WriteCmykPixel overwrites the first four, so
			// the sharing holds.
			byte[] buffer = workBuffer;
			PdfBlockStream cmykStream = new PdfBlockStream();
			int componentCount = image.ColorSpace.ColorComponentCount;
			double[] cmyk = new double[4];
			// Converts one pixel's components and writes it as four CMYK bytes.
			void WriteCmykPixel(double[] components)
			{
				image.ColorSpace.ConvertToDeviceComponents(components, 0, colorComponents, 0);
				if (image.ColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Rgb)
				{
					PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
				}
				else if (image.ColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
				{
					for (int j = 0; j < cmyk.Length; ++j) cmyk[j] = colorComponents[j];
				}
				else if (image.ColorSpace.DeviceColorSpaceType == PdfColorSpaceType.Gray)
				{
					cmyk[0] = cmyk[1] = cmyk[2] = 0;
					cmyk[3] = 1 - colorComponents[0];
				}
				buffer[0] = (byte)(cmyk[0] * 255 + 0.5);
				buffer[1] = (byte)(cmyk[1] * 255 + 0.5);
				buffer[2] = (byte)(cmyk[2] * 255 + 0.5);
				buffer[3] = (byte)(cmyk[3] * 255 + 0.5);
				cmykStream.Write(buffer, 0, 4);
			}
			// 8-bit samples are read one byte per component; other depths are unpacked row by
			// row below. Either way the output is an 8-bit CMYK image of full size.
			if (image.BitsPerComponent == 8)
			{
				double[] components = new double[componentCount];
				// Each pass reads exactly one pixel of componentCount bytes and stops at the first
				// short read, so a trailing partial pixel is dropped; RGB bytes (255, 128, 0)
				// become 1.0, about 0.502 and 0.0.
				while (image.ImageStream.Read(workBuffer, 0, componentCount) == componentCount)
				{
					for (int i = 0; i < componentCount; ++i) components[i] = buffer[i] / 255.0;
					WriteCmykPixel(components);
				}
			}
			else
			{
				double[] components = new double[componentCount];
				int bits = (int)image.BitsPerComponent;
				int width = (int)image.Width;
				int height = (int)image.Height;
				// The largest sample for the depth: 4 bits give 15, so a sample of 15 maps to 1.0
				// and 7 maps to about 0.467.
				double maxValue = (1 << bits) - 1;
				// Rows are padded to whole bytes: width 3 with one 1-bit component needs 3 bits
				// and so takes 1 byte.
				byte[] row = new byte[(width * componentCount * bits + 7) / 8];
				for (int y = 0; y < height; ++y)
				{
					int read = 0;
					int count;
					while (read < row.Length && (count = image.ImageStream.Read(row, read, row.Length - read)) > 0) read += count;
					if (read < row.Length) break;
					// bitPosition restarts at each row, so the padding bits at the end of a row
					// are skipped.
					int bitPosition = 0;
					for (int x = 0; x < width; ++x)
					{
						for (int i = 0; i < componentCount; ++i)
						{
							int value = 0;
							for (int b = 0; b < bits; ++b, ++bitPosition)
							{
								// Samples are read most significant bit first: bitPosition 10
								// selects byte 1 and shifts it right by 7 - 2 = 5.
								value = (value << 1) | ((row[bitPosition >> 3] >> (7 - (bitPosition & 7))) & 1);
							}
							components[i] = value / maxValue;
						}
						WriteCmykPixel(components);
					}
				}
			}
			// Rewound so that FlateEncode or a later reader starts at the first pixel.
			cmykStream.Position = 0;
			PdfCosStream cmykImage = new PdfCosStream();
			cmykImage[PdfNames.Type] = PdfNames.XObject;
			cmykImage[PdfNames.Subtype] = PdfNames.Image;
			cmykImage[PdfNames.Width] = new PdfCosNumber(image.Width);
			cmykImage[PdfNames.Height] = new PdfCosNumber(image.Height);
			cmykImage[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
			cmykImage[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
			// XObjects are stored Flate-compressed, while inline images get the raw stream because
			// their caller clears Filter.
			if (compress)
			{
				cmykImage[PdfNames.Filter] = PdfNames.FlateDecode;
				cmykImage.InternalStream = StreamFilters.FlateEncode(cmykStream);
			}
			else
			{
				cmykImage.InternalStream = cmykStream;
			}
			return cmykImage;
		}

		/// <summary>
		/// Uses the same device mapping as the SC case and returns a four-number array; a space
		/// with another device type yields all zeros.
		/// </summary>
		private PdfCosArray ConvertMatte(PdfCosArray matte, PdfColorSpace colorSpace)
		{
			double[] cmyk = new double[4];
			double[] components = matte.ToDoubleArray();
			colorSpace.ConvertToDeviceComponents(components, 0, colorComponents, 0);
			if (colorSpace.DeviceColorSpaceType == PdfColorSpaceType.Rgb)
			{
				PdfColorUtility.ConvertRgbToCmyk(colorComponents[0], colorComponents[1], colorComponents[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
			}
			else if (colorSpace.DeviceColorSpaceType == PdfColorSpaceType.Cmyk)
			{
				for (int i = 0; i < cmyk.Length; ++i) cmyk[i] = colorComponents[i];
			}
			else if (colorSpace.DeviceColorSpaceType == PdfColorSpaceType.Gray)
			{
				cmyk[0] = cmyk[1] = cmyk[2] = 0;
				cmyk[3] = 1 - colorComponents[0];
			}
			return new PdfCosArray(cmyk);
		}
	}
}
