/*
 * Rewrites a content stream to OutputStream, removing whatever lies under redaction rectangles.
 * HandleOperator dispatches each parsed operator. Text strings with covered glyphs are re-emitted
 * as TJ arrays in which the covered glyphs become positioning numbers. Image and form XObjects are
 * changed in place before their Do is written again, and other operators are copied byte for byte
 * from the source. The rectangles, and the content kinds each one affects, come from the
 * RedactionContext assigned to Context. Form content is handled by a nested writer that receives
 * the same rectangles.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Portfolios;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Core.Filters;
using System.Linq;
using Mivoza.Pdf.Redaction;

namespace Mivoza.Pdf.Pcl
{
	class RedactionContentWriter: StyledTextFragmentParser
	{
		PdfContentStreamOperatorType lastOperator;
		/// <summary>
		/// Scratch buffer reused by every verbatim copy, so an operator is copied in chunks of at
		/// most 16384 bytes.
		/// </summary>
		byte[] copyBuffer;
		PdfBlockStream outputStream;

		internal RedactionContentWriter ()
		{
			outputStream = new PdfBlockStream ();
			copyBuffer = new byte[16384];
		}

		/// <summary>
		/// Used for form XObjects so parsing starts from the graphics state in force where the form
		/// is drawn.
		/// </summary>
		internal RedactionContentWriter (PdfGraphicsState initialState)
			: base (initialState)
		{
			outputStream = new PdfBlockStream ();
			copyBuffer = new byte[16384];
		}

		internal PdfBlockStream OutputStream
		{
			get
			{
				return outputStream;
			}
			set
			{
				outputStream = value;
			}
		}

		public override void HandleOperator (PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			// Byte length of the current operator with its operands in the source stream, read by
			// the verbatim copy below.
			long remaining = operatorEndIndex - operatorStartIndex;
			if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText3 || op == PdfContentStreamOperatorType.ShowText4)
			{
				// These text operators go to the base parser, and this method copies no bytes for
				// them.
				base.HandleOperator (op, doubleOperands, objectOperands);
			}
			else if (op == PdfContentStreamOperatorType.ShowText2)
			{
				// The array operand is always re-emitted as a new TJ array, even when none of its
				// strings is covered.
				RedactTextArray (graphicsState.Peek (), context as TextParserContext, objectOperands[0] as PdfCosArray);
			}
			else if (op == PdfContentStreamOperatorType.DisplayXObject)
			{
				TextParserContext viewContext = context as TextParserContext;
				PdfCosDictionary resources = viewContext.Resources;
				PdfCosName xObjectName = objectOperands[0] as PdfCosName;
				PdfCosStream xObject = FindXObjectInResources (resources, xObjectName);

				// Only image and form XObjects are re-emitted, so if the name is missing from the
				// resources or has another subtype, no Do is written.
				if (xObject != null)
				{
					string subtype = xObject.GetStringValue ("/Subtype", "");
					if (subtype == "/Image")
					{
						// The image stream is modified in place first, so the Do written next
						// draws the redacted pixels.
						RedactImage (graphicsState.Peek (), context as RedactionContext, xObject);

						PdfTokenWriter.WriteText (outputStream, xObjectName.Value + " Do\n");
					}
					else if (subtype == "/Form")
					{
						// The form's content is rewritten in place using the same rectangles
						// before its Do is written.
						RedactForm (graphicsState.Peek (), context as RedactionContext, xObject);

						PdfTokenWriter.WriteText (outputStream, xObjectName.Value + " Do\n");
					}
				}
			}
			else
			{
				// The base parser still handles the operator, and then the operator's original
				// bytes are copied unchanged.
				base.HandleOperator (op, doubleOperands, objectOperands);

				objectParser.Stream.Position = operatorStartIndex;
				// An operator spanning 40000 bytes is copied as 16384, 16384 and then 7232 bytes.
				while (remaining > 0)
				{
					int chunkLength = (int)Math.Min (remaining, copyBuffer.Length);
					chunkLength = objectParser.Stream.Read (copyBuffer, 0, chunkLength);
					outputStream.Write (copyBuffer, 0, chunkLength);
					remaining -= chunkLength;
				}
			}

			lastOperator = op;
		}

		/// <summary>
		/// Handles one string from a Tj, ' or " operator. If RedactText returns a replacement
		/// array, it is written as a TJ; otherwise the operator's source bytes are copied
		/// unchanged.
		/// </summary>
		protected internal override void HandleTextOperator (PdfGraphicsState state, TextParserContext viewContext, PdfCosString text, PdfContentStreamOperatorType operatorType)
		{
			// The string is the operator's only text operand, so it starts at horizontal offset 0.
			PdfCosArray redactedText = RedactText (state, viewContext, text, 0);
			if (redactedText != null)
			{
				// The TJ that replaces ' or " is preceded by the spacing " sets and the line move
				// both make.
				if (operatorType == PdfContentStreamOperatorType.ShowText4)
				{
					PdfTokenWriter.WriteText (outputStream, "\n");
					PdfTokenWriter.WriteNumbers (outputStream, state.WordSpacing);
					PdfTokenWriter.WriteText (outputStream, "Tw ");
					PdfTokenWriter.WriteNumbers (outputStream, state.CharacterSpacing);
					PdfTokenWriter.WriteText (outputStream, "Tc");
				}
				if (operatorType != PdfContentStreamOperatorType.ShowText)
				{
					PdfTokenWriter.WriteText (outputStream, "\nT* ");
				}
				// Serializes the replacement array into the output stream just before the TJ
				// keyword.
				SaveContext writer = new SaveContext (0, outputStream, new NullSecurityHandler(), false);
				redactedText.WriteObject (writer, 0);

				PdfTokenWriter.WriteText (outputStream, "TJ\n");
			}
			else
			{
				this.objectParser.Stream.Position = operatorStartIndex;
				long remaining = operatorEndIndex - operatorStartIndex;
				while (remaining > 0)
				{
					int chunkLength = (int)Math.Min (remaining, copyBuffer.Length);
					chunkLength = this.objectParser.Stream.Read (copyBuffer, 0, chunkLength);
					outputStream.Write (copyBuffer, 0, chunkLength);
					remaining -= chunkLength;
				}
			}
		}

		/// <summary>
		/// Builds one new TJ array and splices in RedactText's pieces for each covered string.
		/// Numbers, uncovered strings and other elements are kept in order, and the array is
		/// written even if nothing changed.
		/// </summary>
		private void RedactTextArray (PdfGraphicsState state, TextParserContext viewContext, PdfCosArray textArray)
		{
			PdfTokenWriter.WriteText (outputStream, "\n");
			PdfCosArray result = new PdfCosArray ();

			// The offset passed to RedactText is the value of the most recent number in the array,
			// not a running sum. For [(AB) -250 (CD)], (AB) gets 0 and (CD) gets -250.
			double currentX = 0;

			for (int i = 0; i < textArray.Length; i++)
			{
				PdfCosString text = textArray[i] as PdfCosString;
				if (text != null)
				{
					PdfCosArray redactedText = RedactText (state, viewContext, text, currentX);
					if (redactedText != null)
					{
						for (int j = 0; j < redactedText.Length; j++)
						{
							result.Add (redactedText[j]);
						}
					}
					else
					{
						result.Add (text);
					}
				}
				else
				{
					result.Add (textArray[i]);
					PdfCosNumber number = textArray[i] as PdfCosNumber;
					if (number != null)
					{
						currentX = number.Value;
					}
				}
			}

			SaveContext writer = new SaveContext (0, outputStream, new NullSecurityHandler(), false);
			result.WriteObject (writer, 0);

			PdfTokenWriter.WriteText (outputStream, "TJ\n");
		}

		/// <summary>
		/// Returns null, meaning keep the string, when the font has no decoder or no metrics, or
		/// when no glyph touches a text rectangle. Otherwise it returns kept strings alternating
		/// with negative adjustments that stand in for each covered run.
		/// </summary>
		private PdfCosArray RedactText (PdfGraphicsState state, TextParserContext viewContext, PdfCosString text, double startX)
		{
			PdfCosArray result = null;

			byte[] textBytes = text.BinaryValue;
			RedactionContext redactionContext = viewContext as RedactionContext;

			if (viewContext.FontSerializers.ContainsKey (state.FontDictionary))
			{
				FontTextDecoder fontDecoder = viewContext.FontSerializers[state.FontDictionary];
				List<PdfTextGlyph> glyphs = fontDecoder.Decode (textBytes);

				for (int i = 0; i < glyphs.Count; i++)
				{
					// Every glyph's first corner gets the same X offset before FillGlyphPositions
					// is called.
					glyphs[i].GlyphCorners[0].X = startX;
				}

				PdfTextFragment fragment = new PdfTextFragment ();
				fragment.FontSize = state.FontSize;
				fragment.Glyphs = new PdfTextGlyphCollection (glyphs);

				if (viewContext.FontMetrics.ContainsKey (state.FontDictionary))
				{
					PdfFontMetrics metrics = viewContext.FontMetrics[state.FontDictionary];
					FillGlyphPositions (fragment, state, metrics, null);

					// Walks backwards so that removing a glyph does not shift the indices still to
					// be visited.
					for (int i = fragment.Glyphs.Count - 1; i >= 0; i--)
					{
						if (fragment.Glyphs[i].CharCode == 0 && fragment.Glyphs[i].Text == " ")
						{
							fragment.Glyphs.RemoveGlyphAt (i);
						}
					}

					// Flat list of (start, length) pairs of consecutive covered glyph indices. If
					// glyphs 2, 3, 4 and 7 are hit, it holds [2, 3, 7, 1].
					List<int> ranges = new List<int> ();
					for (int i = 0; i < glyphs.Count; i++)
					{
						for (int j = 0; j < redactionContext.Rectangles.Count; j++)
						{
							// Only rectangles flagged for text are tested against the glyph's
							// corners.
							if ((redactionContext.RedactTypes[j] & PdfContentRedactType.Text) != 0 && ContentStreamWriter.IsRectangleVisible (redactionContext.Rectangles[j], glyphs[i].GlyphCorners))
							{
								if (ranges.Count == 0)
								{
									ranges.Add (i);
									ranges.Add (1);
								}
								else
								{
									int rangeCount = ranges.Count;
									if (ranges[rangeCount - 2] + ranges[rangeCount - 1] == i)
									{
										ranges[rangeCount - 1] = ranges[rangeCount - 1] + 1;
									}
									else
									{
										ranges.Add (i);
										ranges.Add (1);
									}
								}

								// Stops at the first matching rectangle so a glyph is counted only
								// once.
								break;
							}
						}
					}

					if (ranges.Count > 0)
					{
						result = new PdfCosArray ();
						PdfCosString keptText = null;
						List<byte> keptBytes = new List<byte> ();

						double removedWidth = 0;
						int nextGlyph = 0;
						// For glyphs ABCDE with the range [1, 2], this loop adds (A) and an
						// adjustment for B and C, and the tail below adds (DE).
						for (int j = 0; j < ranges.Count; j += 2)
						{
							int rangeStart = ranges[j];
							int rangeLength = ranges[j + 1];

							keptBytes.Clear ();
							for (int i = nextGlyph; i < rangeStart; i++)
							{
								// Re-encodes a kept glyph's code big-endian over CharCodeSize
								// bytes. Code 0x0102 with 2 bytes gives 0x01, 0x02.
								int shift = (glyphs[i].CharCodeSize - 1) * 8;
								for (int k = 0; k < glyphs[i].CharCodeSize; k++)
								{
									keptBytes.Add ((byte)(glyphs[i].CharCode >> shift & 0xff));
									shift -= 8;
								}
							}

							if (keptBytes.Count > 0)
							{
								keptText = new PdfCosString ();
								keptText.BinaryValue = keptBytes.ToArray ();
								result.Add (keptText);
							}

							removedWidth = 0;
							for (int i = rangeStart; i < rangeStart + rangeLength; i++)
							{
								removedWidth += glyphs[i].Width;
							}

							if (removedWidth > 0)
							{
								// Converts the removed width into thousandths of text space so the
								// text after it keeps its place. A width of 12 at font size 10
								// gives -1200, which moves the next glyph right.
								PdfCosNumber number = new PdfCosNumber (((-removedWidth) * 1000) / state.FontSize);
								result.Add (number);
							}

							// The next kept run starts right after this covered run.
							nextGlyph = rangeStart + rangeLength;
						}

						removedWidth = 0;
						keptBytes.Clear ();
						// Emits the glyphs after the last covered run.
						for (int i = nextGlyph; i < glyphs.Count; i++)
						{
							int shift = (glyphs[i].CharCodeSize - 1) * 8;
							for (int j = 0; j < glyphs[i].CharCodeSize; j++)
							{
								keptBytes.Add ((byte)(glyphs[i].CharCode >> shift & 0xff));
								shift -= 8;
							}
						}

						if (keptBytes.Count > 0)
						{
							keptText = new PdfCosString ();
							keptText.BinaryValue = keptBytes.ToArray ();
							result.Add (keptText);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Maps each image rectangle's overlap with the drawn image into pixel coordinates and
		/// blanks those pixels. A rectangular overlap is blanked as a region; any other overlap is
		/// blanked row by row from scanline spans. The image is decoded only on the first overlap
		/// and is re-encoded afterwards only if it was decoded.
		/// </summary>
		private void RedactImage (PdfGraphicsState state, RedactionContext redactionContext, PdfCosStream image)
		{
			PdfPoint[] unitSquare = new PdfPoint[]
			{
				new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1)
			};

			// The image occupies the unit square in its own space, so the CTM gives its corners on
			// the page.
			state.CTM.TransformPoints (unitSquare);

			PdfVisualImage imageData = null;
			for (int i = 0; i < redactionContext.Rectangles.Count; i++)
			{
				if ((redactionContext.RedactTypes[i] & PdfContentRedactType.Image) != 0)
				{
					PdfPoint[] polyPoints = redactionContext.Rectangles[i].IntersectPath (unitSquare);

					if (polyPoints != null && polyPoints.Length > 0)
					{
						// Moves the overlap back into the image's unit square for mapping to
						// pixels.
						state.CTM.InverseTransformPoints (polyPoints);

						if (imageData == null)
						{
							// Decoded once and then reused for every later rectangle.
							imageData = PdfImageDecoder.Decode (image, true);

							// For this format the method returns before anything is modified, so
							// the image stream is left as it was.
							if (imageData.ImageFormat == PdfVisualImageFormat.Jpeg2000)
								return;
						}

						int minY = imageData.Height - 1;
						int maxY = 0;

						int minX = imageData.Width - 1;
						int maxX = 0;

						for (int j = 0; j < polyPoints.Length; j++)
						{
							// Scales to pixel indices and flips Y, because unit-square y = 0 is
							// the bottom row. With a 101 by 101 image, (0.25, 0.8) becomes pixel
							// (25, 20).
							polyPoints[j].X = (int)(polyPoints[j].X * (imageData.Width - 1) + 0.5);
							polyPoints[j].X = polyPoints[j].X < 0 ? 0 : polyPoints[j].X > imageData.Width - 1 ? imageData.Width - 1 : polyPoints[j].X;
							polyPoints[j].Y = (int)((1 - polyPoints[j].Y) * (imageData.Height - 1) + 0.5);
							polyPoints[j].Y = polyPoints[j].Y < 0 ? 0 : polyPoints[j].Y > imageData.Height - 1 ? imageData.Height - 1 : polyPoints[j].Y;

							if (polyPoints[j].X < minX)
								minX = (int)polyPoints[j].X;

							if (polyPoints[j].X > maxX)
								maxX = (int)polyPoints[j].X;

							if (polyPoints[j].Y < minY)
								minY = (int)polyPoints[j].Y;

							if (polyPoints[j].Y > maxY)
								maxY = (int)polyPoints[j].Y;
						}

						// Four points with equal diagonal spans are handled as an axis-aligned
						// rectangle and blanked as their bounding box.
						if (polyPoints.Length == 4 &&
							Math.Abs(polyPoints[0].X - polyPoints[2].X) == Math.Abs(polyPoints[1].X - polyPoints[3].X) &&
							Math.Abs(polyPoints[0].Y - polyPoints[2].Y) == Math.Abs(polyPoints[1].Y - polyPoints[3].Y))
						{
							// An overlap that covers the whole image clears all the data instead
							// of blanking a region.
							if (minX == 0 && maxX == imageData.Width - 1 && minY == 0 && maxY == imageData.Height - 1)
							{
								imageData.ClearImageData();
							}
							else
							{
								imageData.RedactRegion(minX, minY, maxX, maxY);
							}
						}
						else
						{
							// One span slot per pixel row from minY to maxY; FillEdge records the
							// x values where edges cross each row.
							int[][] spans = new int[maxY - minY + 1][];

							for (int j = 0; j < polyPoints.Length - 1; j++)
							{
								FillEdge((int)polyPoints[j].X, (int)polyPoints[j].Y, (int)polyPoints[j + 1].X, (int)polyPoints[j + 1].Y, spans, minY);
							}
							// Closes the polygon with the edge from the last point back to the
							// first.
							FillEdge((int)polyPoints[(polyPoints.Length - 1)].X, (int)polyPoints[(polyPoints.Length - 1)].Y, (int)polyPoints[0].X, (int)polyPoints[0].Y, spans, minY);

							for (int j = 0; j < spans.Length; j++)
							{
								// Rows that no edge reached have no span and are left as they are.
								if (spans[j] != null)
								{
									imageData.RedactRow(spans[j][0], spans[j][1], j + minY);
								}
							}
						}

					}
				}
			}

			if (imageData != null)
			{
				// One bit per pixel in total, which is the only case in which CCITT re-encoding is
				// considered.
				if (imageData.BitsPerComponent * imageData.ColorSpace.ColorComponentCount == 1)
				{
					string filter = image.GetStringValue ("/Filter", "");

					// Images already stored with a CCITT filter are re-encoded the same way, and
					// all other bilevel images get Flate.
					if (filter.IndexOf ("CCITT") != -1 || filter.IndexOf ("CCF") != -1)
					{
						CcittEncoder fax4Encoder = new CcittEncoder (imageData.Width, imageData.Height, imageData.ImageStream);
						image.InternalStream = fax4Encoder.Encode ();
						image[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
					}
					else
					{
						image.InternalStream = StreamFilters.FlateEncode (imageData.ImageStream);
						image[PdfNames.Filter] = PdfNames.FlateDecode;
						// The old decode parameters described the previous filter, so they are
						// removed along with it.
						image[PdfNames.DecodeParms] = null;
					}
				}
				else
				{
					image.InternalStream = StreamFilters.FlateEncode (imageData.ImageStream);
					image[PdfNames.Filter] = PdfNames.FlateDecode;
					image[PdfNames.DecodeParms] = null;
				}
			}
		}

		/// <summary>
		/// Rasterizes one polygon edge into spans, storing one x per row indexed by y minus
		/// rowOffset. The first edge to reach a row stores [x, -1], and a later edge overwrites the
		/// second slot. Rows run from the lower y up to but not including the upper y, so a vertex
		/// shared by two edges is not recorded twice.
		/// </summary>
		private void FillEdge (int x0, int y0, int x1, int y1, int[][] spans, int rowOffset)
		{
			int temp;
			int dx;
			int dy;
			int x;
			int xstep;
			int numadd;
			int numpixels;

			// Orders the endpoints so the loops always step downward through rows with y
			// increasing.
			if (y0 > y1)
			{
				int swap;
				swap = y0;
				y0 = y1;
				y1 = swap;
				swap = x0;
				x0 = x1;
				x1 = swap;
			}

			dx = x1 - x0;
			dy = y1 - y0;

			xstep = dx > 0 ? 1 : -1;
			dx = System.Math.Abs(dx);

			// A horizontal edge records only its starting x on its single row.
			if (dy <= 0)
			{
				if (spans[y1 - rowOffset] == null)
				{
					spans[y1 - rowOffset] = new int[2];
					spans[y1 - rowOffset][0] = x0;
					spans[y1 - rowOffset][1] = -1;
				}
				else
				{
					spans[y1 - rowOffset][1] = x0;
				}
				return;
			}

			if (dx == 0)
			{
				// A vertical edge records the same x on rows y0 through y1 - 1.
				temp = dy;
				while (temp > 0)
				{
					if (spans[y0 - rowOffset + dy - temp] == null)
					{
						spans[y0 - rowOffset + dy - temp] = new int[2];
						spans[y0 - rowOffset + dy - temp][0] = x0;
						spans[y0 - rowOffset + dy - temp][1] = -1;
					}
					else
					{
						spans[y0 - rowOffset + dy - temp][1] = x0;
					}
					temp--;
				}
				return;
			}

			// At 45 degrees, x moves one pixel per row.
			if (dx == dy)
			{
				temp = dy;
				while (temp > 0)
				{
					if (spans[y0 - rowOffset + dy - temp] == null)
					{
						spans[y0 - rowOffset + dy - temp] = new int[2];
						spans[y0 - rowOffset + dy - temp][0] = x0;
						spans[y0 - rowOffset + dy - temp][1] = -1;
					}
					else
					{
						spans[y0 - rowOffset + dy - temp][1] = x0;
					}
					x0 += xstep;
					temp--;
				}
				return;
			}

			// In a steep edge, an error term accumulates dx per row and x steps once each time the
			// term turns positive. The start of -dy + 1 for leftward edges shifts when that step
			// happens.
			if (dy > dx)
			{
				if (xstep > 0)
				{
					x = 0;
				}
				else
				{
					x = -dy + 1;
				}

				temp = dy;
				while (temp > 0)
				{
					if (spans[y0 - rowOffset + dy - temp] == null)
					{
						spans[y0 - rowOffset + dy - temp] = new int[2];
						spans[y0 - rowOffset + dy - temp][0] = x0;
						spans[y0 - rowOffset + dy - temp][1] = -1;
					}
					else
					{
						spans[y0 - rowOffset + dy - temp][1] = x0;
					}

					x = x + dx;
					if (x > 0)
					{
						x0 = x0 + xstep;
						x = x - dy;
					}
					temp--;
				}
				return;
			}

			// In a shallow edge, x advances dx / dy each row and the remainder is carried in an
			// error term. With dx = 7 and dy = 3, the rows get x0, x0 + 3 and x0 + 5.
			numadd = dx / dy * xstep;
			numpixels = dx % dy;

			if (xstep > 0)
			{
				x = 0;
			}
			else
			{
				x = -dy + 1;
			}

			temp = dy;
			while (temp > 0)
			{
				if (spans[y0 - rowOffset + dy - temp] == null)
				{
					spans[y0 - rowOffset + dy - temp] = new int[2];
					spans[y0 - rowOffset + dy - temp][0] = x0;
					spans[y0 - rowOffset + dy - temp][1] = -1;
				}
				else
				{
					spans[y0 - rowOffset + dy - temp][1] = x0;
				}
				x0 = x0 + numadd;
				if ((x = x + numpixels) > 0)
				{
					x0 = x0 + xstep;
					x = x - dy;
				}
				temp--;
			}
		}

		/// <summary>
		/// Re-parses the form's content with a nested writer and the same rectangles, then replaces
		/// the form's stream with the Flate-encoded result. Nested forms are handled in the same
		/// way through the child writer's own Do handling.
		/// </summary>
		private void RedactForm (PdfGraphicsState state, RedactionContext redactionContext, PdfCosStream form)
		{
			PdfCosArray objMatrix = form[PdfNames.Matrix] as PdfCosArray;
			PdfMatrix matrix;
			if (objMatrix != null)
			{
				matrix = new PdfMatrix (objMatrix.ToDoubleArray ());
				// Copies the state so the form's matrix does not alter the caller's CTM.
				state = new PdfGraphicsState (state);
				state.CTM.Multiply (matrix);
			}

			RedactionContentWriter contentFilter = new RedactionContentWriter (state);
			// The new context is built from the form and receives the parent's rectangles and
			// types in matching order.
			RedactionContext newpagecontext = new RedactionContext (form);
			newpagecontext.Rectangles.AddRange (redactionContext.Rectangles);
			newpagecontext.RedactTypes.AddRange (redactionContext.RedactTypes);
			contentFilter.Context = newpagecontext;
			contentFilter.OutputStream = new PdfBlockStream ();
			contentFilter.ParseContent (form.DecodedStream, true, true);
			// Rewinds the output so encoding reads it from the start.
			contentFilter.OutputStream.Position = 0;

			form[PdfNames.Filter] = PdfNames.FlateDecode;
			form[PdfNames.DecodeParms] = null;
			form.InternalStream = StreamFilters.FlateEncode (contentFilter.OutputStream);
		}
	}
}
