/*
 * Turns each parsed content-stream operator into a typed PdfContentStreamOperator object and
 * passes it to a PdfPageTransform, one operator per HandleOperator call. The override receives the
 * operator type, an array of numeric operands and a list of object operands. Numeric operands are
 * read from index 1 on; the color cases show that index 0 holds the operand count. Operators that
 * name a resource, such as a color space, shading, XObject or font, are resolved through the
 * parser's context, cast to PdfContentStreamContainer. Operator types the switch does not list
 * produce no object and are not forwarded.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Transforms;
namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Builds operator objects for a page transform and relies on the base class's context,
	/// objectParser and workBuffer members to do so.
	/// </summary>
	internal class TransformContentParser : PdfContentParser
	{
		/// <summary>
		/// Receives every operator this parser builds. It is set once in the constructor and
		/// written to at the end of HandleOperator.
		/// </summary>
		private PdfPageTransform pageTransform;
		/// <summary>
		/// Decoder for the current font. It is rebuilt from the font dictionary on each
		/// font-and-size operator that resolves a font, and set to null when the font cannot be
		/// resolved.
		/// </summary>
		private FontTextDecoder fontSerializer;


		/// <summary>
		/// The transform is stored as given. HandleOperator calls it without a null check, so
		/// callers must pass a non-null transform for any operator to be forwarded.
		/// </summary>
		internal TransformContentParser(PdfPageTransform pageTransform)
		{
			this.pageTransform = pageTransform;
		}


		/// <summary>
		/// Builds at most one operator per call. For example, a move-to whose slots 1 and 2 hold 10
		/// and 20 becomes PdfMoveToOperator(10, 20).
		/// </summary>
		public override void HandleOperator(PdfContentStreamOperatorType operatorType, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// Stays null for any operator type that has no case below, and then nothing is
			// written.
			PdfContentStreamOperator _operator = null;

			switch (operatorType)
			{
				// These operators carry no operands, so only the type is recorded.
				case PdfContentStreamOperatorType.FillNonZeroStroke:
				case PdfContentStreamOperatorType.FillEvenOddStroke:
				case PdfContentStreamOperatorType.BeginText:
				case PdfContentStreamOperatorType.BeginCompatibilitySection:
				case PdfContentStreamOperatorType.CloseFillNonZeroStroke:
				case PdfContentStreamOperatorType.CloseFillEvenOddStroke:
				case PdfContentStreamOperatorType.EndMarkedContent:
				case PdfContentStreamOperatorType.EndText:
				case PdfContentStreamOperatorType.EndCompatibilitySection:
				case PdfContentStreamOperatorType.FillNonZero:
				case PdfContentStreamOperatorType.FillNonZero2:
				case PdfContentStreamOperatorType.FillOddEven:
				case PdfContentStreamOperatorType.CloseSubpath:
				case PdfContentStreamOperatorType.EndPath:
				case PdfContentStreamOperatorType.SaveGraphicsState:
				case PdfContentStreamOperatorType.RestoreGraphicsState:
				case PdfContentStreamOperatorType.Stroke:
				case PdfContentStreamOperatorType.CloseStroke:
				case PdfContentStreamOperatorType.MoveStartNextTextLine:
				case PdfContentStreamOperatorType.SetClipNonZero:
				case PdfContentStreamOperatorType.SetClipEvenOdd:
				{
					_operator = new PdfContentStreamOperator(operatorType);
					break;
				}
				case PdfContentStreamOperatorType.CCurveTo:
				{
					// Six-operand operators take slots 1 through 6 in order. Slot 0 is never
					// passed on.
					_operator = new PdfCCurveToOperator(doubleOperands[1], doubleOperands[2],
														doubleOperands[3], doubleOperands[4],
														doubleOperands[5], doubleOperands[6]);
					break;
				}
				case PdfContentStreamOperatorType.ConcatenateMatrix:
				{
					_operator = new PdfConcatenateMatrixOperator(doubleOperands[1], doubleOperands[2],
																 doubleOperands[3], doubleOperands[4],
																 doubleOperands[5], doubleOperands[6]);
					break;
				}
				case PdfContentStreamOperatorType.SetType3GlyphWidth:
				{
					_operator = new PdfSetType3GlyphWidthOperator(doubleOperands[1], doubleOperands[2]);
					break;
				}
				case PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox:
				{
					_operator = new PdfSetType3GlyphWidthAndBoundingBoxOperator(doubleOperands[1], doubleOperands[2],
																				doubleOperands[3], doubleOperands[4],
																				doubleOperands[5], doubleOperands[6]);
					break;
				}
				case PdfContentStreamOperatorType.SetGrayFill:
				{
					_operator = new PdfSetGrayFillOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.SetGrayStroke:
				{
					_operator = new PdfSetGrayStrokeOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.SetRgbFill:
				{
					_operator = new PdfSetRgbFillOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3]);
					break;
				}
				case PdfContentStreamOperatorType.SetRgbStroke:
				{
					_operator = new PdfSetRgbStrokeOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3]);
					break;
				}
				case PdfContentStreamOperatorType.SetCmykFill:
				{
					_operator = new PdfSetCmykFillOperator(doubleOperands[1], doubleOperands[2],
														   doubleOperands[3], doubleOperands[4]);
					break;
				}
				case PdfContentStreamOperatorType.SetCmykStroke:
				{
					_operator = new PdfSetCmykStrokeOperator(doubleOperands[1], doubleOperands[2],
															 doubleOperands[3], doubleOperands[4]);
					break;
				}
				case PdfContentStreamOperatorType.SetFlatnessTolerance:
				{
					_operator = new PdfSetFlatnessToleranceOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.SetLineJoin:
				{
					// The double is truncated to an int before the enum cast, so 1.0 becomes line
					// join 1. An integer with no named member still casts without error.
					_operator = new PdfSetLineJoinOperator((PdfLineJoin) (int) doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.SetLineCap:
				{
					_operator = new PdfSetLineCapOperator((PdfLineCap) (int) doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.LineTo:
				{
					_operator = new PdfLineToOperator(doubleOperands[1], doubleOperands[2]);
					break;
				}
				case PdfContentStreamOperatorType.MoveTo:
				{
					_operator = new PdfMoveToOperator(doubleOperands[1], doubleOperands[2]);
					break;
				}
				case PdfContentStreamOperatorType.SetMiterLimit:
				{
					_operator = new PdfSetMiterLimitOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.Rectangle:
				{
					_operator = new PdfRectangleOperator(doubleOperands[1], doubleOperands[2],
														 doubleOperands[3], doubleOperands[4]);
					break;
				}
				case PdfContentStreamOperatorType.SetFillColor:
				{
					// Slot 0 gives the component count. For example, {3, 0.2, 0.4, 0.6} gives the
					// three-element array 0.2, 0.4, 0.6.
					double[] components = new double[(int) doubleOperands[0]];
					Array.Copy(doubleOperands, 1, components, 0, components.Length);
					_operator = new PdfSetFillColorOperator(components);
					break;
				}
				case PdfContentStreamOperatorType.SetStrokeColor:
				{
					double[] components = new double[(int) doubleOperands[0]];
					Array.Copy(doubleOperands, 1, components, 0, components.Length);
					_operator = new PdfSetStrokeColorOperator(components);
					break;
				}
				case PdfContentStreamOperatorType.SetFillColorN:
				{
					// When the count in slot 0 is zero, components stays null and only a pattern
					// name is left. The pattern is null unless the first object operand is a name,
					// because the as cast yields null for any other type.
					double[] components = null;
					if (doubleOperands[0] > 0)
					{
						components = new double[(int) doubleOperands[0]];
						Array.Copy(doubleOperands, 1, components, 0, components.Length);
					}

					PdfCosName pattern = null;
					if (objectOperands.Count > 0)
					{
						pattern = objectOperands[0] as PdfCosName;
					}

					_operator = new PdfSetFillColorNOperator(components, pattern);
					break;
				}
				case PdfContentStreamOperatorType.SetStrokeColorN:
				{
					double[] components = null;
					if (doubleOperands[0] > 0)
					{
						components = new double[(int) doubleOperands[0]];
						Array.Copy(doubleOperands, 1, components, 0, components.Length);
					}

					PdfCosName pattern = null;
					if (objectOperands.Count > 0)
					{
						pattern = objectOperands[0] as PdfCosName;
					}

					_operator = new PdfSetStrokeColorNOperator(components, pattern);
					break;
				}
				case PdfContentStreamOperatorType.SetCharacterSpacing:
				{
					_operator = new PdfSetCharacterSpacingOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.MoveTextPosition:
				{
					_operator = new PdfMoveTextPositionOperator(doubleOperands[1], doubleOperands[2]);
					break;
				}
				case PdfContentStreamOperatorType.MoveTextPositionSetLeading:
				{
					_operator = new PdfMoveTextPositionSetLeadingOperator(doubleOperands[1], doubleOperands[2]);
					break;
				}
				case PdfContentStreamOperatorType.SetTextLeading:
				{
					_operator = new PdfSetTextLeadingOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.SetTextMatrix:
				{
					_operator = new PdfSetTextMatrixOperator(doubleOperands[1], doubleOperands[2],
															 doubleOperands[3], doubleOperands[4],
															 doubleOperands[5], doubleOperands[6]);
					break;
				}
				case PdfContentStreamOperatorType.SetTextRendering:
				{
					_operator = new PdfSetTextRenderingOperator((int) doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.SetTextRise:
				{
					_operator = new PdfSetTextRiseOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.SetWordSpacing:
				{
					_operator = new PdfSetWordSpacingOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.SetTextHorizontalScaling:
				{
					_operator = new PdfSetTextHorizontalScalingOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.VCurveTo:
				{
					// Four operands make up two points, taken from slots 1 through 4.
					_operator = new PdfVCurveToOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]);
					break;
				}
				case PdfContentStreamOperatorType.SetLineWidth:
				{
					_operator = new PdfSetLineWidthOperator(doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.YCurveTo:
				{
					_operator = new PdfYCurveToOperator(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]);
					break;
				}
				case PdfContentStreamOperatorType.SetFillColorSpace:
				{
					PdfCosName colorSpaceName = null;
					PdfCosObject colorSpace = null;

					if (objectOperands.Count > 0)
					{
						colorSpaceName = objectOperands[0] as PdfCosName;
						// The name is looked up in the container's color-space resources. When no
						// resource matches, the name itself is passed to CreateFromCosColorSpace.
						// With no object operands, both the name and the color space stay null.
						PdfContentStreamContainer pdfContentStreamContainer = this.context as PdfContentStreamContainer;
						colorSpace = pdfContentStreamContainer.GetColorSpaceResource(colorSpaceName);
						if (colorSpace == null)
						{
							colorSpace = colorSpaceName;
						}
					}
					_operator = new PdfSetFillColorSpaceOperator(colorSpaceName, PdfColorSpace.CreateFromCosColorSpace(colorSpace));
					// The operator also carries the container it was parsed from.
					_operator.Context = this.context as PdfContentStreamContainer;
					break;
				}
				case PdfContentStreamOperatorType.SetStrokeColorSpace:
				{
					PdfCosName colorSpaceName = null;
					PdfCosObject colorSpace = null;

					if (objectOperands.Count > 0)
					{
						colorSpaceName = objectOperands[0] as PdfCosName;
						PdfContentStreamContainer pdfContentStreamContainer = this.context as PdfContentStreamContainer;
						// Uses the same lookup and name fallback as the fill case.
						colorSpace = pdfContentStreamContainer.GetColorSpaceResource(colorSpaceName);
						if (colorSpace == null)
						{
							colorSpace = colorSpaceName;
						}
					}

					_operator = new PdfSetStrokeColorSpaceOperator(colorSpaceName, PdfColorSpace.CreateFromCosColorSpace(colorSpace));
					_operator.Context = this.context as PdfContentStreamContainer;
					break;
				}
				case PdfContentStreamOperatorType.SetGraphicsState:
				{
					PdfCosName graphicsStateName = null;

					if (objectOperands.Count > 0)
					{
						graphicsStateName = objectOperands[0] as PdfCosName;
					}
					// Only the name is recorded. Unlike color spaces and shadings, no resource
					// lookup is done here.
					_operator = new PdfSetGraphicsStateOperator(graphicsStateName);
					break;
				}
				case PdfContentStreamOperatorType.SetShading:
				{
					PdfCosName shadingName = null;
					PdfCosDictionaryContainer shadingDict = null;

					if (objectOperands.Count > 0)
					{
						shadingName = objectOperands[0] as PdfCosName;
						PdfContentStreamContainer pdfContentStreamContainer = this.context as PdfContentStreamContainer;
						// The shading resource is kept only if it is a PdfCosDictionaryContainer.
						// Any other result becomes null through the as cast.
						shadingDict = pdfContentStreamContainer.GetShadingResource(shadingName) as PdfCosDictionaryContainer;
					}
					_operator = new PdfSetShadingOperator(shadingName, shadingDict);
					break;
				}
				case PdfContentStreamOperatorType.SetRenderingIntent:
				{
					PdfCosName renderingIntentName = null;

					if (objectOperands.Count > 0)
					{
						renderingIntentName = objectOperands[0] as PdfCosName;
					}
					_operator = new PdfSetRenderingIntentOperator(renderingIntentName);
					break;
				}
				case PdfContentStreamOperatorType.BeginMarkedContentPropertyList:
				{
					PdfCosName tag = null;

					if (objectOperands.Count > 0)
					{
						tag = objectOperands[0] as PdfCosName;
					}

					// The tag comes from the first object operand. The property list is the second
					// object operand, passed as it stands with no type check.
					_operator = new PdfBeginMarkedContentPropertyListOperator(tag, objectOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.BeginMarkedContent:
				{
					PdfCosName tag = null;

					if (objectOperands.Count > 0)
					{
						tag = objectOperands[0] as PdfCosName;
					}

					_operator = new PdfBeginMarkedContentOperator(tag);
					break;
				}
				case PdfContentStreamOperatorType.DefineMarkedContentPropertyList:
				{
					PdfCosName tag = null;

					if (objectOperands.Count > 0)
					{
						tag = objectOperands[0] as PdfCosName;
					}

					_operator = new PdfDefineMarkedContentPropertyListOperator(tag, objectOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.DefineMarkedContent:
				{
					PdfCosName tag = null;

					if (objectOperands.Count > 0)
					{
						tag = objectOperands[0] as PdfCosName;
					}

					_operator = new PdfDefineMarkedContentOperator(tag);
					break;
				}
				case PdfContentStreamOperatorType.SetLineDashPattern:
				{
					PdfCosArray dashArray = null;

					if (objectOperands.Count > 0)
					{
						dashArray = objectOperands[0] as PdfCosArray;
					}

					// The dash array becomes a double array, or null when the first object operand
					// is missing or is not an array. The dash phase is the number in slot 1.
					double[] doubleArray = dashArray != null ? dashArray.ToDoubleArray() : null;
					_operator = new PdfSetLineDashPatternOperator(doubleArray, doubleOperands[1]);
					break;
				}
				case PdfContentStreamOperatorType.DisplayXObject:
				{
					string subType = null;
					PdfCosName xObjectName = objectOperands[0] as PdfCosName;
					PdfContentStreamContainer pdfContentStreamContainer = this.context as PdfContentStreamContainer;
					// The XObject's /Subtype picks the operator. Only "/Image" yields an image
					// operator that carries the stream. Any other subtype, and a name with no
					// matching resource, yields a form operator that holds only the name.
					PdfCosStream formXObject = pdfContentStreamContainer.GetXObjectResource(xObjectName);
					if (formXObject != null)
					{
						subType = formXObject.GetStringValue("/Subtype", null);
					}

					if (subType == "/Image")
					{
						_operator = new PdfDisplayImageXObjectOperator(objectOperands[0] as PdfCosName, formXObject);
					}
					else
					{
						_operator = new PdfDisplayFormXObjectOperator(objectOperands[0] as PdfCosName);
					}

					_operator.Context = pdfContentStreamContainer;

					break;
				}
				case PdfContentStreamOperatorType.SetTextFontAndSize:
				{
					PdfCosName font = null;
					PdfFont pdfFont = null;
					if (objectOperands.Count > 0)
					{
						font = objectOperands[0] as PdfCosName;
						PdfContentStreamContainer pdfContentStreamContainer = this.context as PdfContentStreamContainer;
						PdfCosDictionary fontResource = pdfContentStreamContainer.GetFontResource(font);
						if (fontResource != null)
						{
							pdfFont = PdfFont.CreateFromDictionary(fontResource);
						}
					}

					// The font size comes from slot 1. pdfFont is null when the name has no font
					// resource, and the operator is still written in that case.
					PdfSetTextFontAndSizeOperator fontAndSizeOperator =
						new PdfSetTextFontAndSizeOperator(font, doubleOperands[1], pdfFont);
					fontAndSizeOperator.Context = this.context as PdfContentStreamContainer;
					// fontSerializer always matches the latest font operator: a new decoder when
					// the font resolved, null otherwise.
					if (pdfFont != null)
					{
						this.fontSerializer = new FontTextDecoder(pdfFont.FontDictionary, null);
					}
					else
					{
						this.fontSerializer = null;
					}

					_operator = fontAndSizeOperator;
					break;
				}
				case PdfContentStreamOperatorType.ShowText:
				{
					PdfCosString str = null;

					if (objectOperands.Count > 0)
					{
						str = objectOperands[0] as PdfCosString;
					}

					_operator = new PdfShowTextOperator(str);
					break;
				}
				case PdfContentStreamOperatorType.ShowText2:
				{
					PdfCosArray strArray = null;

					if (objectOperands.Count > 0)
					{
						strArray = objectOperands[0] as PdfCosArray;
					}

					_operator = new PdfShowText2Operator(strArray);
					break;
				}
				case PdfContentStreamOperatorType.ShowText3:
				{
					PdfCosString str = null;

					if (objectOperands.Count > 0)
					{
						str = objectOperands[0] as PdfCosString;
					}

					_operator = new PdfShowText3Operator(str);
					break;
				}
				case PdfContentStreamOperatorType.ShowText4:
				{
					PdfCosString str = null;

					if (objectOperands.Count > 0)
					{
						str = objectOperands[0] as PdfCosString;
					}

					// The string and the numbers in slots 1 and 2 are passed to the operator
					// together.
					_operator = new PdfShowText4Operator(str, doubleOperands[1], doubleOperands[2]);
					break;
				}
				case PdfContentStreamOperatorType.BeginImage:
				{
					// The inline image dictionary is parsed from the base class's work buffer.
					PdfCosDictionary dict =
						this.objectParser.ParseDictionary(this.workBuffer, 0, 0);

					PdfVisualImage inlineImage = HandleInlineImage(
						this.context as PdfContentStreamContainer, dict, true);
					// The array is sized to the image stream's length and wrapped in a fixed-size
					// MemoryStream, so WriteTo fills it exactly. A 100-byte stream gives a
					// 100-byte array.
					byte[] rawData = new byte[inlineImage.ImageStream.Length];
					MemoryStream memoryStream = new MemoryStream(rawData);
					inlineImage.ImageStream.WriteTo(memoryStream);



					// For image masks, every byte is bit-inverted in place, so 0x0F becomes 0xF0.
					// The written data therefore has the opposite polarity to the stream.
					if (inlineImage.IsImageMask) // invert bits if mask image
					{
						for (int i = 0; i < rawData.Length; i++)
						{
							rawData[i] = (byte) ~rawData[i];
						}
					}

					// The Filter entry is cleared before the dictionary is paired with rawData.
					// rawData is written as taken from the image stream, and no filter is applied
					// to it here.
					dict[PdfNames.Filter] = null;
					_operator = new PdfBeginImageDataOperator(dict, rawData);
					break;
				}
			}
            
			// Only a built operator reaches the page transform. Operators are forwarded in the
			// order HandleOperator is called.
			if (_operator != null)
			{
				this.pageTransform.WriteOperator(_operator);
			}
		}
	}
}
