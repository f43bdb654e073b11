#region Using derivatives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Exceptions;
using static Mivoza.Pdf.Pcl.WinAnsiEncoding;

#endregion

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Parses <see cref="Core.PdfStream"/> compliant with PDF content stream format and invoke handling for parsed PDF operators.
	/// </summary>
	public class PdfContentParser
	{
		#region Protected fields

		protected Stack<PdfGraphicsState> graphicsState;

		#endregion

		internal PdfObjectParser objectParser;

		private volatile bool stopRequested;

		protected object context;

		/// <summary>
		/// Starting index of content stream operator.
		/// </summary>
		protected long operatorStartIndex;

		/// <summary>
		/// Ending index of content stream operator.
		/// </summary>
		protected long operatorEndIndex;

		/// <summary>
		/// Active PDF object operands.
		/// </summary>
		private List<PdfCosObject> objectOperands;

		/// <summary>
		/// Active PDF floating point numbers.
		/// </summary>
		private double[] doubleOperands;

		#region Private

		protected byte[] workBuffer;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfContentParser"/> class.
		/// </summary>
		public PdfContentParser()
		{
			this.graphicsState = new Stack<PdfGraphicsState>();
			this.graphicsState.Push(new PdfGraphicsState());

			objectOperands = new List<PdfCosObject>();
			doubleOperands = new double[65];
			doubleOperands[0] = 0;
			stopRequested = false;
			workBuffer = new byte[1024 * 16];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfContentParser"/> class.
		/// </summary>
		/// <param name="initialGraphicsState">The initial graphics state.</param>
		public PdfContentParser(PdfGraphicsState initialGraphicsState)
		{
			this.graphicsState = new Stack<PdfGraphicsState>();
			this.graphicsState.Push(new PdfGraphicsState(initialGraphicsState));

			objectOperands = new List<PdfCosObject>();
			doubleOperands = new double[65];
			doubleOperands[0] = 0;
			workBuffer = new byte[1024 * 16];
		}

		/// <summary>
		/// Gets or sets the context object for PDF content stream parser. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object Context
		{
			get
			{
				return this.context;
			}
			set
			{
				this.context = value;
			}
		}

		#region ParseContent

		/// <summary>
		/// Parses content stream.
		/// </summary>
		/// <param name="stream">PDF content stream to be parsed.</param>
		/// <param name="clearOperandsList">Specifies whether to clear operands list.</param>
		/// <param name="notifyEndParsing">Notify about end of parsing.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ParseContent(PdfStream stream, bool clearOperandsList, bool notifyEndParsing)
		{
			int num1;
			PdfTokenType queueFactory;
			bool flag1 = false;
			this.operatorStartIndex = 0;
			this.operatorEndIndex = 0;
			if (clearOperandsList)
			{
				this.objectOperands.Clear();
				doubleOperands[0] = 0;
			}
			PdfCosObject obj1 = null;
			this.objectParser = new PdfObjectParser(stream);
			while (flag1 == false)
			{
				if (this.stopRequested)
				{
					break;
				}
				num1 = this.objectParser.Tokenizer.ReadToken(workBuffer, out queueFactory);
				if (num1 < 0)
				{
					throw new PdfInvalidPageContentException("Invalid token in page content stream.");
				}
				PdfTokenType queueFactory1 = queueFactory;
				switch (queueFactory1)
				{
					case PdfTokenType.EndOfFile:
					case PdfTokenType.EndStream:
						{
							flag1 = true;
							break;
						}
					case PdfTokenType.ArrayStart:
						{
							obj1 = this.objectParser.ParseArray(workBuffer, 0, 0);
							this.objectOperands.Add(obj1);
							break;
						}
					case PdfTokenType.DictionaryStart:
						{
							obj1 = this.objectParser.ParseDictionary(workBuffer, 0, 0);
							this.objectOperands.Add(obj1);
							break;
						}
					case PdfTokenType.Name:
						{
							obj1 = PdfNames.GetMatchingName("/" + Instance.GetString(workBuffer, 0, num1));
							this.objectOperands.Add(obj1);
							break;
						}
					case PdfTokenType.Real:
					case PdfTokenType.Integer:
						{
							doubleOperands[0]++;
							if ((int)doubleOperands[0] >= doubleOperands.Length)
							{
								Array.Resize(ref doubleOperands, doubleOperands.Length * 2);
							}
							doubleOperands[(int)doubleOperands[0]] = PdfStrings.ParseNumber(workBuffer, 0, num1);
							break;
						}
					case PdfTokenType.String:
						{
							byte[] buffer1 = new byte[num1];
							Array.Copy(workBuffer, buffer1, num1);
							obj1 = new PdfCosString();
							(obj1 as PdfCosString).BinaryValue = buffer1;
							this.objectOperands.Add(obj1);
							break;
						}
					case PdfTokenType.OtherKeyword:
						{
							this.operatorStartIndex = this.operatorEndIndex;
							this.operatorEndIndex = stream.Position;
							PdfContentStreamOperatorType operatorType1 = PdfContentStreamOperator.ParseBytes(workBuffer, num1);
							this.HandleOperator(operatorType1, doubleOperands, this.objectOperands);
							this.objectOperands.Clear();
							doubleOperands[0] = 0;
							break;
						}
				}

			}

			if (notifyEndParsing && !this.stopRequested)
			{
				this.HandleEndParsing();
			}

			this.objectParser = null;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles the operator and operands that are parsed.
		/// </summary>
		/// <param name="op">Type of the content stream operator.</param>
		/// <param name="doubleOperands">Floating point operands for PDF operator.</param>
		/// <param name="objectOperands">PDF objects operands for PDF operator.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
		}

		/// <summary>
		/// Handles the end of parsing PDF content.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void HandleEndParsing()
		{
		}

		/// <summary>
		/// Stops parsing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Stop()
		{
			this.stopRequested = true;
		}

		/// <summary>
		/// Rebuilds the internal graphics state for content parser.
		/// </summary>
		/// <param name="state">Graphics state for PDF document.</param>
		internal void ResetGraphicsState(PdfGraphicsState state)
		{
			this.graphicsState.Clear();
			this.graphicsState.Push(state);
		}

		/// <summary>
		/// Checks the operator's and operand's validity.
		/// </summary>
		/// <param name="op">Type of the operator.</param>
		/// <param name="doubleOperands">Double operands.</param>
		/// <param name="objectOperands">Object operands.</param>
		/// <returns>true if operator is valid; otherwise false.</returns>
		protected bool IsValidOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			bool isValid = true;
			PdfContentStreamOperatorType operatorType1 = op;
			switch (operatorType1)
			{
				case PdfContentStreamOperatorType.CCurveTo:
					{
						isValid = doubleOperands[0] == 6 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.ConcatenateMatrix:
					{
						isValid = doubleOperands[0] == 6 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.DisplayXObject:
					{
						isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
						break;
					}
				case PdfContentStreamOperatorType.LineTo:
					{
						isValid = doubleOperands[0] == 2 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.MoveTextPosition:
					{
						isValid = doubleOperands[0] == 2 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.MoveTextPositionSetLeading:
					{
						isValid = doubleOperands[0] == 2 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.MoveTo:
					{
						isValid = doubleOperands[0] == 2 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.Rectangle:
					{
						isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetCharacterSpacing:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetCmykFill:
					{
						isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetCmykStroke:
					{
						isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetFillColorSpace:
					{
						isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
						break;
					}
				case PdfContentStreamOperatorType.SetFlatnessTolerance:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetGrayFill:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetGraphicsState:
					{
						isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
						break;
					}
				case PdfContentStreamOperatorType.SetGrayStroke:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetLineCap:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetLineJoin:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetLineWidth:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetMiterLimit:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetRgbFill:
					{
						isValid = doubleOperands[0] == 3 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetRgbStroke:
					{
						isValid = doubleOperands[0] == 3 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetShading:
					{
						isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
						break;
					}
				case PdfContentStreamOperatorType.SetStrokeColorSpace:
					{
						isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
						break;
					}
				case PdfContentStreamOperatorType.SetTextFontAndSize:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
						break;
					}
				case PdfContentStreamOperatorType.SetTextHorizontalScaling:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetTextLeading:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetTextMatrix:
					{
						isValid = doubleOperands[0] == 6 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetTextRendering:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetTextRise:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.SetWordSpacing:
					{
						isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.ShowText:
					{
						isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
						break;
					}
				case PdfContentStreamOperatorType.ShowText2:
					{
						isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosArray;
						break;
					}
				case PdfContentStreamOperatorType.ShowText3:
					{
						isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
						break;
					}
				case PdfContentStreamOperatorType.ShowText4:
					{
						isValid = doubleOperands[0] == 2 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
						break;
					}
				case PdfContentStreamOperatorType.VCurveTo:
					{
						isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
						break;
					}
				case PdfContentStreamOperatorType.YCurveTo:
					{
						isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
						break;
					}
				default:
					{
						break;
					}
			}
			return isValid;
		}

		/// <summary>
		/// Searches the element up the container chain from the specified search start.
		/// </summary>
		/// <param name="containerDictionary">Base dictionary where to start search.</param>
		/// <param name="fontID">The font identifier.</param>
		/// <returns>PDF font dictionary object if found; otherwise null.</returns>
		protected PdfCosDictionary FindFontInResources(PdfCosDictionary containerDictionary, PdfCosName fontID)
		{
			PdfCosDictionary dictionary1 = null;
			while (containerDictionary != null)
			{
				PdfCosDictionary dictionary2 = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (dictionary2 != null)
				{
					PdfCosDictionary dictionary3 = dictionary2[PdfNames.Font] as PdfCosDictionary;
					if (dictionary3 != null)
					{
						dictionary1 = dictionary3[fontID] as PdfCosDictionary;
					}
				}
				if (dictionary1 != null)
				{
					break;
				}
				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
			return dictionary1;
		}

		/// <summary>
		/// Searches the element up the container chain from the specified search start.
		/// </summary>
		/// <param name="containerDictionary">Base dictionary where to start search.</param>
		/// <param name="colorSpaceID">The color space resource identifier.</param>
		/// <returns>PDF color space object if found; otherwise null.</returns>
		protected PdfCosObject FindColorSpaceInResources(PdfCosDictionary containerDictionary, PdfCosName colorSpaceID)
		{
			PdfCosObject obj1 = null;
			if ((colorSpaceID.Value == "/DeviceRGB") || (colorSpaceID.Value == "/DeviceCMYK") || (colorSpaceID.Value == "/DeviceGray"))
			{
				return colorSpaceID;
			}
			while (containerDictionary != null)
			{
				PdfCosDictionary dictionary1 = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (dictionary1 != null)
				{
					PdfCosDictionary dictionary2 = dictionary1[PdfNames.ColorSpace] as PdfCosDictionary;
					if (dictionary2 != null)
					{
						obj1 = dictionary2[colorSpaceID];
					}
				}
				if (obj1 != null)
				{
					break;
				}
				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
			return obj1;
		}

		/// <summary>
		/// Searches the element up the container chain from the specified search start.
		/// </summary>
		/// <param name="containerDictionary">Base dictionary where to start search.</param>
		/// <param name="xObjectID">The XObject resource identifier.</param>
		/// <returns>PDF XObject if found; otherwise null.</returns>
		protected PdfCosStream FindXObjectInResources(PdfCosDictionary containerDictionary, PdfCosName xObjectID)
		{
			PdfCosStream obj1 = null;
			while (containerDictionary != null)
			{
				PdfCosDictionary dictionary1 = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (dictionary1 != null)
				{
					PdfCosDictionary dictionary2 = dictionary1[PdfNames.XObject] as PdfCosDictionary;
					if (dictionary2 != null)
					{
						obj1 = dictionary2[xObjectID] as PdfCosStream;
					}
				}
				if (obj1 != null)
				{
					break;
				}
				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
			return obj1;
		}

		/// <summary>
		/// Searches the element up the container chain from the specified search start.
		/// </summary>
		/// <param name="containerDictionary">Base dictionary where to start search.</param>
		/// <param name="shadingID">The shading resource identifier.</param>
		/// <returns>PDF shading dictionary if found; otherwise null.</returns>
		protected PdfCosDictionary FindShadingInResources(PdfCosDictionary containerDictionary, PdfCosName shadingID)
		{
			PdfCosDictionary dictionary1 = null;
			while (containerDictionary != null)
			{
				PdfCosDictionary dictionary2 = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (dictionary2 != null)
				{
					PdfCosDictionary dictionary3 = dictionary2[PdfNames.Shading] as PdfCosDictionary;
					if (dictionary3 != null)
					{
						dictionary1 = dictionary3[shadingID] as PdfCosDictionary;
					}
				}
				if (dictionary1 != null)
				{
					break;
				}
				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
			return dictionary1;
		}

		/// <summary>
		/// Searches the element up the container chain from the specified search start.
		/// </summary>
		/// <param name="containerDictionary">Base dictionary where to start search.</param>
		/// <param name="patternID">The pattern resource identifier.</param>
		/// <returns>PDF pattern dictionary if found; otherwise null.</returns>
		protected PdfCosDictionary FindPatternInResources(PdfCosDictionary containerDictionary, PdfCosName patternID)
		{
			PdfCosDictionary dictionary1 = null;
			while (containerDictionary != null)
			{
				PdfCosDictionary dictionary2 = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (dictionary2 != null)
				{
					PdfCosDictionary dictionary3 = dictionary2[PdfNames.Pattern] as PdfCosDictionary;
					if (dictionary3 != null)
					{
						dictionary1 = dictionary3[patternID] as PdfCosDictionary;
					}
				}
				if (dictionary1 != null)
				{
					break;
				}
				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
			return dictionary1;
		}

		/// <summary>
		/// Searches the element up the container chain from the specified search start.
		/// </summary>
		/// <param name="containerDictionary">Base dictionary where to start search.</param>
		/// <param name="gsID">The extended graphics state resource identifier.</param>
		/// <returns>PDF extended graphics state dictionary if found; otherwise null.</returns>
		protected PdfCosDictionary FindExtGStateInResources(PdfCosDictionary containerDictionary, PdfCosName gsID)
		{
			PdfCosDictionary dictionary1 = null;
			while (containerDictionary != null)
			{
				PdfCosDictionary dictionary2 = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (dictionary2 != null)
				{
					PdfCosDictionary dictionary3 = dictionary2[PdfNames.ExtGState] as PdfCosDictionary;
					if (dictionary3 != null)
					{
						dictionary1 = dictionary3[gsID] as PdfCosDictionary;
					}
				}
				if (dictionary1 != null)
				{
					break;
				}
				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
			return dictionary1;
		}


		/// <summary>
		/// Searches the element up the container chain from the specified search start.
		/// </summary>
		/// <param name="containerDictionary">Base dictionary where to start search.</param>
		/// <param name="propertyID">The property identifier.</param>
		/// <returns>PDF property dictionary if found; otherwise null.</returns>
		protected PdfCosDictionary FindPropertyInResources(PdfCosDictionary containerDictionary, PdfCosName propertyID)
		{
			PdfCosDictionary dictionary1 = null;
			while (containerDictionary != null)
			{
				PdfCosDictionary dictionary2 = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (dictionary2 != null)
				{
					PdfCosDictionary dictionary3 = dictionary2[PdfNames.Properties] as PdfCosDictionary;
					if (dictionary3 != null)
					{
						dictionary1 = dictionary3[propertyID] as PdfCosDictionary;
					}
				}
				if (dictionary1 != null)
				{
					break;
				}
				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}
			return dictionary1;
		}

		/// <summary>
		/// Handles the ConcatenateMatrix operator.
		/// </summary>
		/// <param name="gs">Graphics state.</param>
		/// <param name="doubleOperands">Operands.</param>
		protected void HandleConcatenateMatrix(PdfGraphicsState gs, double[] doubleOperands)
		{
			PdfMatrix matrix1 = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
			gs.CTM.Multiply(matrix1);
		}

		/// <summary>
		/// Handles the SetStrokeColorSpace operator.
		/// </summary>
		/// <param name="gs">Graphics state.</param>
		/// <param name="container">Parent container.</param>
		/// <param name="colorSpaceID">Color space resource identifier.</param>
		protected void HandleSetStrokeColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
		{
			gs.StrokeColorSpaceID = colorSpaceID.Value;

			PdfCosObject obj1 = this.FindColorSpaceInResources(container, colorSpaceID);
			if (obj1 != null)
			{
				gs.StrokeColorSpace = PdfColorSpace.CreateFromCosColorSpace(obj1);
				if (gs.StrokeColorSpace != null)
				{
					gs.StrokeColorSpace.Name = colorSpaceID.Value;

					switch (gs.StrokeColorSpace.Type)
					{
						case PdfColorSpaceType.CalGray:
						case PdfColorSpaceType.CalRgb:
						case PdfColorSpaceType.Lab:
							{
								break;
							}
						case PdfColorSpaceType.Rgb:
							{
								gs.StrokeColorSpaceID = "/DeviceRGB";

								gs.StrokeColor = new double[3];
								break;
							}
						case PdfColorSpaceType.Cmyk:
							{
								gs.StrokeColorSpaceID = "/DeviceCMYK";

								gs.StrokeColor = new double[4] { 0, 0, 0, 1 };
								break;
							}
						case PdfColorSpaceType.Gray:
							{
								gs.StrokeColorSpaceID = "/DeviceGray";

								gs.StrokeColor = new double[1] { 0 };
								break;
							}
						case PdfColorSpaceType.Indexed:
							{
								(gs.StrokeColorSpace as PdfIndexedColorSpace).Init();
								break;
							}
						case PdfColorSpaceType.IccBased:
							{
								PdfIccColorSpace iccCS = gs.StrokeColorSpace as PdfIccColorSpace;
								if (iccCS.AlternateColorSpace.Type == PdfColorSpaceType.Rgb)
								{
									gs.StrokeColor = new double[3];
								}
								else if (iccCS.AlternateColorSpace.Type == PdfColorSpaceType.Cmyk)
								{
									gs.StrokeColor = new double[4] { 0, 0, 0, 1 };
								}
								else if (iccCS.AlternateColorSpace.Type == PdfColorSpaceType.Gray)
								{
									gs.StrokeColor = new double[1] { 0 };
								}
								break;
							}
					}
				}
			}
			else
			{
				if (colorSpaceID.Value == "/Pattern")
				{
					gs.StrokePatternColorID = "/Pattern";

					gs.StrokeColorSpace = new PdfPatternColorSpace(null);
					gs.StrokeColorSpace.Name = colorSpaceID.Value;
				}
			}
		}

		/// <summary>
		/// Handles the SetFillColorSpace operator.
		/// </summary>
		/// <param name="gs">Graphics state.</param>
		/// <param name="container">Parent container.</param>
		/// <param name="colorSpaceID">Color space resource identifier.</param>
		protected void HandleSetFillColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
		{
			gs.FillColorSpaceID = colorSpaceID.Value;

			PdfCosObject obj1 = this.FindColorSpaceInResources(container, colorSpaceID);
			if (obj1 != null)
			{
				gs.FillColorSpace = PdfColorSpace.CreateFromCosColorSpace(obj1);
				if (gs.FillColorSpace != null)
				{
					gs.FillColorSpace.Name = colorSpaceID.Value;

					switch (gs.FillColorSpace.Type)
					{
						case PdfColorSpaceType.CalGray:
						case PdfColorSpaceType.CalRgb:
						case PdfColorSpaceType.Lab:
							{
								break;
							}
						case PdfColorSpaceType.Rgb:
							{
								gs.FillColorSpaceID = "/DeviceRGB";

								gs.FillColor = new double[3];
								break;
							}
						case PdfColorSpaceType.Cmyk:
							{
								gs.FillColorSpaceID = "/DeviceCMYK";

								gs.FillColor = new double[4] { 0, 0, 0, 1 };
								break;
							}
						case PdfColorSpaceType.Gray:
							{
								gs.FillColorSpaceID = "/DeviceGray";

								gs.FillColor = new double[1] { 0 };
								break;
							}
						case PdfColorSpaceType.Indexed:
							{
								(gs.FillColorSpace as PdfIndexedColorSpace).Init();
								break;
							}
						case PdfColorSpaceType.IccBased:
							{
								PdfIccColorSpace iccCS = gs.FillColorSpace as PdfIccColorSpace;
								if (iccCS.AlternateColorSpace.Type == PdfColorSpaceType.Rgb)
								{
									gs.FillColor = new double[3];
								}
								else if (iccCS.AlternateColorSpace.Type == PdfColorSpaceType.Cmyk)
								{
									gs.FillColor = new double[4] { 0, 0, 0, 1 };
								}
								else if (iccCS.AlternateColorSpace.Type == PdfColorSpaceType.Gray)
								{
									gs.FillColor = new double[1] { 0 };
								}
								break;
							}
					}
				}
			}
			else
			{
				if (colorSpaceID.Value == "/Pattern")
				{
					gs.FillPatternColorID = "/Pattern";

					gs.FillColorSpace = new PdfPatternColorSpace(null);
					gs.FillColorSpace.Name = colorSpaceID.Value;
				}
			}
		}

		/// <summary>
		/// Handles the SetStrokeColor operator.
		/// </summary>
		/// <param name="gs">Graphics state.</param>
		/// <param name="operands">Color values.</param>
		protected void HandleSetStrokeColor(PdfGraphicsState gs, double[] operands)
		{
			gs.StrokePatternColorID = "";

			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Handles the SetFillColor operator.
		/// </summary>
		/// <param name="gs">Graphics state.</param>
		/// <param name="operands">Color values.</param>
		protected void HandleSetFillColor(PdfGraphicsState gs, double[] operands)
		{
			gs.FillPatternColorID = "";

			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Handles SetRgbStroke operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetRgbStroke(PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceRGB";
			gs.StrokeColorSpace = new PdfRgbColorSpace();

			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Handles SetRgbFill operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetRgbFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceRGB";
			gs.FillColorSpace = new PdfRgbColorSpace();

			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Handles SetCmykStroke operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetCmykStroke(PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceCMYK";
			gs.StrokeColorSpace = new PdfCmykColorSpace();

			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Handles SetCmykFill operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetCmykFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceCMYK";
			gs.FillColorSpace = new PdfCmykColorSpace();

			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Handles SetGrayStroke operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetGrayStroke(PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceGray";
			gs.StrokeColorSpace = new PdfGrayColorSpace();

			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		/// <summary>
		/// Handles SetGrayFill operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetGrayFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceGray";
			gs.FillColorSpace = new PdfGrayColorSpace();

			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		/// <summary>
		/// Handles SetLineWidth operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetLineWidth(PdfGraphicsState gs, double[] operands)
		{
			gs.LineWidth = operands[1];
		}

		/// <summary>
		/// Handles SetLineCap operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetLineCap(PdfGraphicsState gs, double[] operands)
		{
			gs.LineCap = (PdfLineCap)operands[1];
		}

		/// <summary>
		/// Handles SetLineJoin operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetLineJoin(PdfGraphicsState gs, double[] operands)
		{
			gs.LineJoin = (PdfLineJoin)operands[1];
		}

		/// <summary>
		/// Handles SetLineDashPattern operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		/// <param name="objectOperands">The object operands.</param>
		protected void HandleSetLineDashPattern(PdfGraphicsState gs, double[] operands, List<PdfCosObject> objectOperands)
		{
			if (operands[0] > 0)
			{
				gs.DashPhase = operands[1];
			}
			if (objectOperands.Count > 0)
			{
				PdfCosArray pattern = objectOperands[0] as PdfCosArray;

				double[] dash = new double[pattern.Length];
				for (int i = 0; i < dash.Length; i++)
				{
					dash[i] = pattern.GetElementAsNumber(i);
				}
				gs.DashPattern = dash;
			}
		}

		/// <summary>
		/// Handles the BeginText operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		protected void HandleBeginText(PdfGraphicsState gs)
		{
			gs.Tm = new PdfMatrix();
			gs.Tlm = new PdfMatrix();
		}

		/// <summary>
		/// Handles the SetTextMatrix operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetTextMatrix(PdfGraphicsState gs, double[] operands)
		{
			gs.Tm = new PdfMatrix(operands[1],
				operands[2],
				operands[3],
				operands[4],
				operands[5],
				operands[6]);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Handles the MoveTextPosition operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleMoveTextPosition(PdfGraphicsState gs, double[] operands)
		{
			gs.Tm.Translate(operands[1], operands[2]);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Handles the MoveTextPositionSetLeading operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleMoveTextPositionSetLeading(PdfGraphicsState gs, double[] operands)
		{
			HandleMoveTextPosition(gs, operands);

			gs.TextLeading = -operands[2];
		}

		/// <summary>
		/// Handles the MoveStartNextTextLine operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		protected void HandleMoveStartNextTextLine(PdfGraphicsState gs)
		{
			gs.Tm.Translate(0, -gs.TextLeading);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		/// <summary>
		/// Handles SetCharacterSpacing operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetCharacterSpacing(PdfGraphicsState gs, double[] operands)
		{
			gs.CharacterSpacing = operands[1];
		}

		/// <summary>
		/// Handles SetWordSpacing operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetWordSpacing(PdfGraphicsState gs, double[] operands)
		{
			gs.WordSpacing = operands[1];
		}

		/// <summary>
		/// Handles SetTextHorizontalScaling operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetTextHorizontalScaling(PdfGraphicsState gs, double[] operands)
		{
			gs.HorizontalScaling = operands[1] / 100;
		}

		/// <summary>
		/// Handles SetTextLeading operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetTextLeading(PdfGraphicsState gs, double[] operands)
		{
			gs.TextLeading = operands[1];
		}

		/// <summary>
		/// Handles SetTextRendering operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetTextRendering(PdfGraphicsState gs, double[] operands)
		{
			gs.TextRenderingMode = (PdfTextRenderingMode)operands[1];
		}

		/// <summary>
		/// Handles SetTextRise operator.
		/// </summary>
		/// <param name="gs">The graphics state.</param>
		/// <param name="operands">The operands.</param>
		protected void HandleSetTextRise(PdfGraphicsState gs, double[] operands)
		{
			gs.TextRise = operands[1];
		}

		/// <summary>
		/// Handles the InlineImage operator.
		/// </summary>
		/// <param name="container">The parsed content stream container.</param>
		/// <param name="imageDictionary">The inline image dictionary.</param>
		/// <param name="decodeImageData">Indicates whether to decode image data.</param>
		/// <returns>PDF image object if image was decoded; otherwise null.</returns>
		protected PdfVisualImage HandleInlineImage(PdfContentStreamContainer container, PdfCosDictionary imageDictionary, bool decodeImageData)
		{
			if (imageDictionary == null)
			{
				imageDictionary = this.objectParser.ParseDictionary(this.workBuffer, 0, 0);
			}
			int value = this.objectParser.Stream.Peek();
			if ((value == 13) || (value == 10) || (value == 32))
			{
				this.objectParser.Stream.ReadByte();
				if (this.objectParser.Stream.Peek() == 10)
				{
					value = this.objectParser.Stream.ReadByte();
				}
			}
			PdfCosStream stream1 = imageDictionary.ToStream();
			if (stream1[PdfNames.ColorSpace] == null)
			{
				stream1[PdfNames.ColorSpace] = stream1[PdfNames.CS];
				stream1[PdfNames.CS] = null;
			}
			PdfCosName obj1 = stream1[PdfNames.ColorSpace] as PdfCosName;
			if (obj1 != null)
			{
				PdfCosObject obj2 = container.GetColorSpaceResource(obj1);
				if (obj2 != null)
				{
					stream1[PdfNames.ColorSpace] = obj2;
				}
			}
			if (stream1[PdfNames.Width] == null)
			{
				stream1[PdfNames.Width] = stream1[PdfNames.W];
				stream1[PdfNames.W] = null;
			}
			if (stream1[PdfNames.Height] == null)
			{
				stream1[PdfNames.Height] = stream1[PdfNames.H];
				stream1[PdfNames.H] = null;
			}
			if (stream1[PdfNames.BitsPerComponent] == null)
			{
				stream1[PdfNames.BitsPerComponent] = stream1["/BPC"];
				stream1["/BPC"] = null;
			}
			if (stream1[PdfNames.Decode] == null)
			{
				stream1[PdfNames.Decode] = stream1[PdfNames.D];
				stream1[PdfNames.D] = null;
			}
			if (stream1[PdfNames.ImageMask] == null)
			{
				stream1[PdfNames.ImageMask] = stream1["/IM"];
				stream1["/IM"] = null;
			}
			if (stream1[PdfNames.DecodeParms] == null)
			{
				stream1[PdfNames.DecodeParms] = stream1[PdfNames.DP];
				stream1[PdfNames.DP] = null;
			}
			if (stream1[PdfNames.Filter] == null)
			{
				stream1[PdfNames.Filter] = stream1[PdfNames.F];
				stream1[PdfNames.F] = null;
			}
			int num1 = 0;
			PdfVisualImage image1 = null;
			if (decodeImageData)
			{
				stream1.InternalStream = this.objectParser.Stream;
				stream1.IsInlineImage = true;
				long num2 = this.objectParser.Stream.Position;
				image1 = PdfImageDecoder.Decode(stream1, true, true, null);
				long num3 = this.objectParser.Stream.Position;
				if (num2 == num3)
				{
					this.objectParser.Stream.Position += image1.ImageStream.Length;
				}
				value = this.objectParser.Stream.Peek();
				if (value == 73)
				{
					value = 69;
					num1 = 32;
				}
				else if (value == 69)
				{
					num1 = 32;
					this.objectParser.Stream.ReadByte();
				}
			}
			else if (stream1[PdfNames.Filter] == null)
			{
				int num4 = stream1.GetIntValue(PdfNames.Width, 0);
				int num5 = stream1.GetIntValue(PdfNames.Height, 0);
				int num6 = stream1.GetIntValue(PdfNames.BitsPerComponent, 0);
				int num7 = 1;
				if (stream1[PdfNames.ColorSpace] != null)
				{
					PdfColorSpace space1 = PdfColorSpace.CreateFromCosColorSpace(stream1[PdfNames.ColorSpace]);
					num7 = space1.ColorComponentCount;
				}
				int num8 = 0;
				switch (num6)
				{
					case 1:
						{
							num8 = (num4 + 7) / 8;
							break;
						}
					case 8:
						{
							num8 = num4 * num7;
							break;
						}
				}
				this.objectParser.Stream.Position += num5 * num8;
                value = 32;
			}
            while (value != -1)
            {
                if (value == 69)
                {
                    value = this.objectParser.Stream.ReadByte();
                    if ((value == 73) && PdfSyntaxHelper.IsWhiteSpace(this.objectParser.Stream.Peek()) && (PdfSyntaxHelper.IsWhiteSpace(num1) || (num1 == 62) || (num1 == 126)))
                    {
                        break;
                    }
                }

                num1 = value;
                value = this.objectParser.Stream.ReadByte();
            }
            return image1;
        }
		#endregion
	}
}
