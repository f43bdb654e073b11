/*
 * Rewrites a page's content stream so that colours are given in DeviceRGB. TransformOperator is
 * called once per operator and appends the result to the output list; a stroking and a
 * non-stroking stack of colour spaces follow q/Q so that each colour operator is converted with
 * the space that is in force when it runs. Named colour spaces are resolved through the Resources
 * of the current Context and cached per Context. Inline images and image XObjects go through
 * ConvertImageToRgb, which either renames a Cal space, rewrites an Indexed lookup table, or
 * decodes the samples and rebuilds an 8-bit RGB image in CreateRgbImage. Setup resets the state
 * when a page's first stream begins.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Actions;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Represents PDF page transform that converts all colors in PDF page to RGB color space.
	/// </summary>
	public class PdfConvertToRgbTransform : PdfPageTransform
	{
		/// <summary>
		/// The last entry is the current stroking colour space; a new entry is pushed on q and
		/// dropped on Q. It starts as gray, matching a fresh graphics state.
		/// </summary>
		private List<PdfColorSpace> strokingColorSpaceStack;
		/// <summary>
		/// Same as the stroking stack, for fill operators.
		/// </summary>
		private List<PdfColorSpace> nonStrokingColorSpaceStack;
		/// <summary>
		/// Colour spaces already resolved, keyed first by the Context they were found in and then
		/// by their resource name.
		/// </summary>
		private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> colorSpaceCollection;
		private bool transformPathOperators;

		/// <summary>
		/// Initializes new instance of PdfConvertToRgbTransform class.
		/// </summary>
		public PdfConvertToRgbTransform()
			: base()
		{
			strokingColorSpaceStack = new List<PdfColorSpace>();
			strokingColorSpaceStack.Add(new PdfGrayColorSpace());

			nonStrokingColorSpaceStack = new List<PdfColorSpace>();
			nonStrokingColorSpaceStack.Add(new PdfGrayColorSpace());

			colorSpaceCollection = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();

			// Set only until the first operator is handled, so the RGB defaults are emitted once per
			// page, ahead of its content.
			transformPathOperators = true;
		}

		/// <summary>
		/// Process input operator and adds new operators to output if required.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="output"></param>
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// Before the first operator, both spaces are set to DeviceRGB with black, so content
			// that never sets a colour still draws in black, as it would under the default gray 0.
			if (transformPathOperators)
			{
				PdfSetStrokeColorSpaceOperator strokingColorSpace = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceRGB);
				output.Add(strokingColorSpace);

				PdfSetStrokeColorOperator strokingColor = new PdfSetStrokeColorOperator(new double[] { 0.0, 0.0, 0.0 });
				output.Add(strokingColor);

				PdfSetFillColorSpaceOperator nonStrokingColorSpace = new PdfSetFillColorSpaceOperator(PdfNames.DeviceRGB);
				output.Add(nonStrokingColorSpace);

				PdfSetFillColorOperator nonStrokingColor = new PdfSetFillColorOperator(new double[] { 0.0, 0.0, 0.0 });
				output.Add(nonStrokingColor);

				transformPathOperators = false;
			}

			if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
			{
				// q copies the current top, so a later cs/CS inside the block replaces only the
				// copy and Q brings the outer space back.
				strokingColorSpaceStack.Add(strokingColorSpaceStack[strokingColorSpaceStack.Count - 1]);
				nonStrokingColorSpaceStack.Add(nonStrokingColorSpaceStack[nonStrokingColorSpaceStack.Count - 1]);
			}
			else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
			{
				// Restore drops the top; the initial entry is always kept, so an unbalanced restore
				// leaves the stack readable.
				if (strokingColorSpaceStack.Count > 1) strokingColorSpaceStack.RemoveAt(strokingColorSpaceStack.Count - 1);
				if (nonStrokingColorSpaceStack.Count > 1) nonStrokingColorSpaceStack.RemoveAt(nonStrokingColorSpaceStack.Count - 1);
			}
			else if ((input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace) || (input.Type == PdfContentStreamOperatorType.SetFillColorSpace))
			{
				// A CS or cs operator is resolved to a colour space, recorded on the matching
				// stack and, unless it is a Pattern, replaced by the same operator naming
				// DeviceRGB.
				PdfColorSpace cs = null;
				PdfCosName csID = null;

				PdfSetStrokeColorSpaceOperator op1 = input as PdfSetStrokeColorSpaceOperator;
				if (op1 != null)
				{
					csID = op1.ColorSpaceID;
				}
				else
				{
					PdfSetFillColorSpaceOperator op2 = input as PdfSetFillColorSpaceOperator;
					csID = op2.ColorSpaceID;
				}

				// Each Context gets its own map, because the same resource name can mean different
				// spaces in different resource dictionaries.
				if (!this.colorSpaceCollection.ContainsKey(this.Context))
				{
					this.colorSpaceCollection[this.Context] = new Dictionary<PdfCosName, PdfColorSpace>();
				}

				Dictionary<PdfCosName, PdfColorSpace> colorSpaceMap = this.colorSpaceCollection[this.Context];

				if (colorSpaceMap.ContainsKey(csID))
				{
					cs = colorSpaceMap[csID];
				}
				else if ((csID.Value == "/DeviceRGB") || (csID.Value == "/DeviceCMYK") || (csID.Value == "/DeviceGray") || (csID.Value == "/Pattern"))
				{
					// Device names and the Pattern family name are built directly, since they are
					// not looked up in the resource dictionary.
					cs = PdfColorSpace.CreateFromCosColorSpace(csID);
				}
				else
				{
					// color space is named resource.
					PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (resources != null)
					{
						// This local is the ColorSpace entry of the resources, not the field with
						// the same name.
						PdfCosDictionary colorSpaceCollection = resources[PdfNames.ColorSpace] as PdfCosDictionary;
						if (colorSpaceCollection != null)
						{
							var colorSpace = colorSpaceCollection[csID];
							if (colorSpace != null)
							{
								cs = PdfColorSpace.CreateFromCosColorSpace(colorSpace);
							}
						}
					}
				}

				// When the name cannot be resolved, cs stays null, the operator passes through
				// unchanged and the stack keeps its previous space.
				if (cs != null)
				{
					// Indexed spaces are initialised here before their first ConvertToRgb call.
					if (cs.Type == PdfColorSpaceType.Indexed) cs.Init();

					if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
					{
						strokingColorSpaceStack[strokingColorSpaceStack.Count - 1] = cs;

						// Pattern spaces keep their original operator, so later SCN operators can
						// still name the pattern; the stack holds Pattern, which makes the SCN
						// branches pass them through.
						if (cs.Type != PdfColorSpaceType.Pattern) input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceRGB);
					}
					else
					{
						nonStrokingColorSpaceStack[nonStrokingColorSpaceStack.Count - 1] = cs;

						if (cs.Type != PdfColorSpaceType.Pattern) input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceRGB);
					}

					// Caching the instance means a repeated cs with the same name skips the
					// resource lookup.
					colorSpaceMap[csID] = cs;
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
			{
				// The space in the output is already DeviceRGB, so only the component values
				// change; ConvertToRgb writes three bytes, which are scaled to 0..1. For example,
				// bytes 255, 128, 0 become 1.0, about 0.502, 0.0.
				if ((strokingColorSpaceStack[strokingColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Rgb))
				{
					PdfSetStrokeColorOperator color = input as PdfSetStrokeColorOperator;
					strokingColorSpaceStack[strokingColorSpaceStack.Count - 1].ConvertToRgb(color.ColorComponents, 0, workBuffer, 0);

					double[] rgbColor = new double[3];
					for (int i = 0; i < 3; i++)
					{
						rgbColor[i] = workBuffer[i] / 255.0;
					}

					input = new PdfSetStrokeColorOperator(rgbColor);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
			{
				if ((nonStrokingColorSpaceStack[nonStrokingColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Rgb))
				{
					PdfSetFillColorOperator color = input as PdfSetFillColorOperator;
					nonStrokingColorSpaceStack[nonStrokingColorSpaceStack.Count - 1].ConvertToRgb(color.ColorComponents, 0, workBuffer, 0);

					double[] rgbColor = new double[3];
					for (int i = 0; i < 3; i++)
					{
						rgbColor[i] = workBuffer[i] / 255.0;
					}

					input = new PdfSetFillColorOperator(rgbColor);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
			{
				// Pattern is skipped because its SCN operands name a pattern rather than
				// components.
				if ((strokingColorSpaceStack[strokingColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Rgb) &&
					(strokingColorSpaceStack[strokingColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Pattern))
				{
					PdfSetStrokeColorNOperator color = input as PdfSetStrokeColorNOperator;
					strokingColorSpaceStack[strokingColorSpaceStack.Count - 1].ConvertToRgb(color.ColorComponents, 0, workBuffer, 0);

					double[] rgbColor = new double[3];
					for (int i = 0; i < 3; i++)
					{
						rgbColor[i] = workBuffer[i] / 255.0;
					}

					// The SCN becomes a plain SC with three values, which is enough once the space
					// is DeviceRGB.
					input = new PdfSetStrokeColorOperator(rgbColor);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
			{
				if ((nonStrokingColorSpaceStack[nonStrokingColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Pattern) &&
					(nonStrokingColorSpaceStack[nonStrokingColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Rgb))
				{
					PdfSetFillColorNOperator color = input as PdfSetFillColorNOperator;
					nonStrokingColorSpaceStack[nonStrokingColorSpaceStack.Count - 1].ConvertToRgb(color.ColorComponents, 0, workBuffer, 0);

					double[] rgbColor = new double[3];
					for (int i = 0; i < 3; i++)
					{
						rgbColor[i] = workBuffer[i] / 255.0;
					}

					input = new PdfSetFillColorOperator(rgbColor);
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
			{
				PdfSetGrayStrokeOperator opeartor = input as PdfSetGrayStrokeOperator;
				// A gray level g becomes equal red, green and blue; for example G 0.25 becomes
				// 0.25 0.25 0.25 RG.
				input = new PdfSetRgbStrokeOperator(opeartor.G, opeartor.G, opeartor.G);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
			{
				PdfSetGrayFillOperator opeartor = input as PdfSetGrayFillOperator;
				input = new PdfSetRgbFillOperator(opeartor.G, opeartor.G, opeartor.G);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
			{
				PdfSetCmykStrokeOperator color = input as PdfSetCmykStrokeOperator;
				// K and k name DeviceCMYK directly, so a fresh CMYK space is used for the
				// conversion and the stacks are left as they are.
				double[] cmykColor = new double[4] { color.C, color.M, color.Y, color.K };

				PdfCmykColorSpace cs = new PdfCmykColorSpace();
				cs.ConvertToRgb(cmykColor, 0, workBuffer, 0);

				double[] rgbColor = new double[3];
				for (int i = 0; i < 3; i++)
				{
					rgbColor[i] = workBuffer[i] / 255.0;
				}

				input = new PdfSetRgbStrokeOperator(rgbColor[0], rgbColor[1], rgbColor[2]);
			}
			else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
			{
				PdfSetCmykFillOperator color = input as PdfSetCmykFillOperator;
				double[] cmykColor = new double[4] { color.C, color.M, color.Y, color.K };

				PdfCmykColorSpace cs = new PdfCmykColorSpace();
				cs.ConvertToRgb(cmykColor, 0, workBuffer, 0);

				double[] rgbColor = new double[3];
				for (int i = 0; i < 3; i++)
				{
					rgbColor[i] = workBuffer[i] / 255.0;
				}

				input = new PdfSetRgbFillOperator(rgbColor[0], rgbColor[1], rgbColor[2]);
			}
			else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
			{
				PdfBeginImageDataOperator op = input as PdfBeginImageDataOperator;

				PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(op.ImageDictionary[PdfNames.ColorSpace]);
				// Unlike the XObject branch, only Gray is excluded here, so an RGB inline image
				// also goes through ConvertImageToRgb.
				if ((colorSpace != null) && (colorSpace.Type != PdfColorSpaceType.Gray) &&  (op.ImageData != null))
				{
					// The inline data is wrapped in a stream carrying the image dictionary so that
					// it can be handled like an image XObject.
					PdfCosStream imageStream = new PdfCosStream(op.ImageDictionary.Items);

					imageStream.InternalStream = new PdfBlockStream();
					imageStream.InternalStream.Write(op.ImageData, 0, op.ImageData.Length);

					PdfCosStream newImageStream = ConvertImageToRgb(imageStream, colorSpace, false);

					// The converted bytes become the new inline data.
					op.ImageData = (newImageStream.DecodedStream as PdfBlockStream).ToArray();

					// The data is decoded, so no filter is left.
					op.ImageDictionary[PdfNames.Filter] = null;
					// Copied because a rebuilt image is always 8 bits per component.
					op.ImageDictionary[PdfNames.BitsPerComponent] = newImageStream[PdfNames.BitsPerComponent];

					if (newImageStream[PdfNames.ColorSpace] != null)
						op.ImageDictionary[PdfNames.ColorSpace] = newImageStream[PdfNames.ColorSpace];
				}
			}
			else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
			{
				PdfDisplayImageXObjectOperator op = input as PdfDisplayImageXObjectOperator;

				if (op != null)
				{
					PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

					if (resources != null)
					{
						PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;

						if (xObjects != null)
						{
							PdfCosStream xObject = xObjects[op.ImageID] as PdfCosStream;

							if (xObject != null)
							{
								PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(xObject[PdfNames.ColorSpace]);

								if ((colorSpace != null) && (colorSpace.Type != PdfColorSpaceType.Gray) && (colorSpace.Type != PdfColorSpaceType.Rgb))
								{
									PdfCosStream newImage = this.ConvertImageToRgb(xObject, colorSpace, false);
									// The new stream is stored under the same name, so the
									// unchanged Do operator now draws the converted image.
									xObjects[op.ImageID] = newImage;
								}
							}
						}
					}
				}
			}

			// Every operator, original or replacement, is appended after any defaults emitted
			// above.
			output.Add(input);
		}

		/// <summary>
		/// Each page starts with the RGB defaults and the initial gray colour spaces; nested content
		/// (forms, patterns) goes on with the state of its page.
		/// </summary>
		protected override void Setup()
		{
			if (transformedStreams.Count == 1)
			{
				transformPathOperators = true;
				strokingColorSpaceStack.Clear();
				strokingColorSpaceStack.Add(new PdfGrayColorSpace());
				nonStrokingColorSpaceStack.Clear();
				nonStrokingColorSpaceStack.Add(new PdfGrayColorSpace());
			}
		}

		/// <summary>
		/// CLeanup function.
		/// </summary>
		protected override void CleanUp()
		{
			PdfCosDictionary resources = this.Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
		}

		/// <summary>
		/// Returns an RGB or gray version of the image. CalGray and CalRgb are only renamed to
		/// their device spaces, since the sample layout is the same; an Indexed space keeps its
		/// indices but gets an RGB table; every other space is decoded and rebuilt by
		/// CreateRgbImage.
		/// </summary>
		private PdfCosStream ConvertImageToRgb(PdfCosStream imageStream, PdfColorSpace colorSpace, bool nonMonochromeAsRGB)
		{
			if (colorSpace.Type == PdfColorSpaceType.CalGray)
			{
				imageStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
			}
			else if (colorSpace.Type == PdfColorSpaceType.CalRgb)
			{
				imageStream[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
			}
			else if (colorSpace.Type == PdfColorSpaceType.Indexed)
			{
				PdfIndexedColorSpace iccs = colorSpace as PdfIndexedColorSpace;
				// Indexed images over a gray or RGB base are returned unchanged.
				if (iccs.BaseColorSpace.Type != PdfColorSpaceType.Gray && iccs.BaseColorSpace.Type != PdfColorSpaceType.Rgb)
				{
					iccs.Init();
					// The table is read while the old base space is still set, then the base
					// becomes RGB with that table.
					byte[] rgbColorTable = iccs.RgbColorTable;
					iccs.BaseColorSpace = new PdfRgbColorSpace();
					iccs.ColorTable = rgbColorTable;
				}
			}
			else
			{
				PdfVisualImage decodedImage = PdfImageDecoder.Decode(imageStream, true);
				imageStream = CreateRgbImage(decodedImage, nonMonochromeAsRGB);
				// The new image keeps the soft mask, a stencil mask and Interpolate, as the other
				// branches keep them. Decode is already applied to the samples, and a colour key
				// mask holds old components, so neither is kept; a Matte is converted to RGB.
				PdfCosDictionary softMask = decodedImage.ImageXObject[PdfNames.SMask] as PdfCosDictionary;
				imageStream[PdfNames.SMask] = softMask;
				imageStream[PdfNames.Mask] = decodedImage.ImageXObject[PdfNames.Mask] as PdfCosStream;
				imageStream[PdfNames.Interpolate] = decodedImage.ImageXObject[PdfNames.Interpolate];
				PdfCosArray matte = softMask == null ? null : softMask[PdfNames.Matte] as PdfCosArray;
				if (matte != null)
				{
					// The Matte holds one component per channel of the original space, so it is
					// converted with that space and scaled back to 0..1.
					decodedImage.ColorSpace.ConvertToRgb(matte.ToDoubleArray(), 0, workBuffer, 0);
					softMask[PdfNames.Matte] = new PdfCosArray(workBuffer[0] / 255.0, workBuffer[1] / 255.0, workBuffer[2] / 255.0);
				}
			}

			return imageStream;
		}
		
		/// <summary>
		/// Builds a DeviceRGB image stream with 8 bits per component from the decoded samples,
		/// converting one pixel at a time through the image's colour space.
		/// </summary>
		private PdfCosStream CreateRgbImage(PdfVisualImage image, bool nonMonochromeAsRGB)
		{
			PdfBlockStream destination = new PdfBlockStream();
			int componentCount = image.ColorSpace.ColorComponentCount;

			// 8-bit samples are read byte by byte; other depths are unpacked from packed rows
			// below.
			if (image.BitsPerComponent == 8)
			{
				double[] srcColor = new double[componentCount];

				// Reading stops as soon as fewer than one pixel's bytes come back, so a trailing
				// partial pixel is not written.
				while (image.ImageStream.Read(workBuffer, 0, componentCount) == componentCount)
				{
					for (int i = 0; i < componentCount; i++)
					{
						srcColor[i] = workBuffer[i] / 255.0;
					}

					image.ColorSpace.ConvertToRgb(srcColor, 0, workBuffer, 0);
					destination.Write(workBuffer, 0, 3);
				}
			}
			else
			{
				// Rows of packed samples start on a byte boundary.
				int bitsPerComponent = image.BitsPerComponent;
				// For 4 bits, maxValue is 15, so a sample of 15 maps to 1.0 and 5 maps to about
				// 0.333.
				double maxValue = (1 << bitsPerComponent) - 1;
				// The product is taken as long before dividing, so a wide image cannot overflow
				// int. For width 3, one component and 4 bits: (12 + 7) / 8 = 2 bytes per row.
				int rowLength = (int)(((long)image.Width * componentCount * bitsPerComponent + 7) / 8);
				byte[] row = new byte[rowLength];
				double[] srcColor = new double[componentCount];

				for (int y = 0; y < image.Height; y++)
				{
					if (image.ImageStream.Read(row, 0, rowLength) != rowLength) break;

					int bitPosition = 0;
					for (int x = 0; x < image.Width; x++)
					{
						for (int i = 0; i < componentCount; i++)
						{
							int value = 0;
							for (int b = 0; b < bitsPerComponent; b++, bitPosition++)
							{
								// Bits are read from the most significant end: bitPosition >> 3
								// picks the byte and 7 - (bitPosition & 7) the bit, so positions 0
								// to 3 form the high nibble of the first byte.
								value = (value << 1) | ((row[bitPosition >> 3] >> (7 - (bitPosition & 7))) & 1);
							}
							srcColor[i] = value / maxValue;
						}

						image.ColorSpace.ConvertToRgb(srcColor, 0, workBuffer, 0);
						destination.Write(workBuffer, 0, 3);
					}
				}
			}
          
            // Rewound so that the data is read from the start when it is stored or encoded.
            destination.Position = 0;

			PdfCosStream imageXObject = new PdfCosStream();
			imageXObject[PdfNames.Type] = PdfNames.XObject;
			imageXObject[PdfNames.Subtype] = PdfNames.Image;
			imageXObject[PdfNames.Width] = new PdfCosNumber(image.Width);
			imageXObject[PdfNames.Height] = new PdfCosNumber(image.Height);
			imageXObject[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
			// Each RGB component was written as one byte, so the result is always 8 bits per
			// component.
			imageXObject[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

			// Only when this flag is set is the data passed through StreamFilters.FlateEncode and
			// tagged FlateDecode; otherwise the raw RGB bytes are stored.
			if (nonMonochromeAsRGB)
			{
				imageXObject[PdfNames.Filter] = PdfNames.FlateDecode;
				imageXObject.InternalStream = Mivoza.Pdf.Pcl.StreamFilters.FlateEncode(destination);
			}
			else
			{
				imageXObject.InternalStream = destination;
			}

			return imageXObject;
		}

	}
}
