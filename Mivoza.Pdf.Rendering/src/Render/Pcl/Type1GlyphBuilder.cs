using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Class used to create positioned glyph definition.
	/// </summary>
	internal class Type1GlyphBuilder
	{
		#region Fields

		private Dictionary<int, int> hpExemplar;
		private int subrCount;
		private byte[] hexGlyph;
		private Type1FontProgram font;
		private double[] transiTable;
		private bool flexMode;
		private PdfPoint[] flexPoints;
		private int flexPointCount;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the Type1GlyphBuilder class.
		/// </summary>
		/// <param name="dgcFont">font where glyph is defined</param>
		internal Type1GlyphBuilder(Type1FontProgram dgcFont)
		{
			font = dgcFont;
			hexGlyph = new byte[32];
			transiTable = new double[64];
			flexPoints = new PdfPoint[7];
			hpExemplar = new Dictionary<int, int>();
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Gets glyph definition from dcg font for specified character code.
		/// </summary>
		/// <param name="glyphKey">character code for which glyph need to be found</param>
		/// <returns>glyph definition</returns>
		internal GlyphDefinition GetGlyph(int glyphKey)
		{
			// A key of 256 or more yields an empty definition with no outline, so callers always
			// receive a non-null result.
			GlyphDefinition result = new GlyphDefinition();

			if (glyphKey >= 256)
			{
				return result;
			}

			// get binary glyph data
			byte[] byteGlyph = font.GetCharString(glyphKey);
			if (byteGlyph != null)
			{
				// Per-glyph state is reset here because the same factory is reused across glyphs;
				// leftover subroutine depth, flex mode or flex point count from an earlier glyph
				// would corrupt this one.
				hpExemplar.Clear();
				subrCount = 0;
				flexMode = false;
				flexPointCount = 0;

				// set current point to zero
				GraphicPathItem hmnt = new GraphicPathItem();
				hmnt.ItemCommand = 1;
				hmnt.Points = new double[2];
				GraphicPath glyphPath = new GraphicPath(hmnt);

				// create stacks for glyph drawing
				NumberStack argumentStack = new NumberStack();
				NumberStack transientStack = new NumberStack();

				// The same dictionary instance is handed down through every nested subroutine
				// call, so recursion guards see the whole call chain rather than one level.
				DrawCharString(byteGlyph, 0, argumentStack, transientStack, glyphPath, hpExemplar);

				// create scale matrix to scale glyph from 1 x 1 to 1 x height size
				PdfMatrix scaleMatrix = new PdfMatrix(1.0 / font.UnitsPerEm, 0, 0, 1.0 / font.UnitsPerEm, 0, 0);

				glyphPath.Transform(scaleMatrix);

				result.Paths.Add(glyphPath);
			}

			return result;
		}

		/// <summary>
		/// Draws a glyph.
		/// </summary>
		/// <param name="charString">buffer array containing char strings bytes</param>
		/// <param name="startIndex">start index in buffer array</param>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="transientStack">transient stack</param>
		/// <param name="currentPath">current glyph graphic path</param>
		/// <param name="sbsw">set side bearing in x direction</param>
		private void DrawCharString(byte[] charString, int startIndex, NumberStack argumentsStack, NumberStack transientStack, GraphicPath currentPath, Dictionary<int, int> sbsw)
		{
			// The flag is passed by reference to the move operators but is never read or changed
			// in the shown code.
			bool width = true;

			int value1 = 0;
			double value = 0;

			// Each byte is either an operand encoding or an operator; multi-byte operands advance
			// the index past their extra bytes so they are not read again as operators.
			for (int i = 0; i < charString.Length; i++)
			{
				value1 = charString[i];

				// A single byte from 32 to 246 encodes a small integer directly: 32 gives -107,
				// 139 gives 0 and 246 gives 107.
				if (value1 >= 32 && value1 <= 246)
				{
					value = value1 - 139;
					argumentsStack.Push(value);
				}
				else
				{
					if (value1 >= 247 && value1 <= 250)
					{
						// A truncated two-byte operand clears the stack and stops decoding this
						// stream rather than reading past the end of the buffer.
						if (i + 1 >= charString.Length)
						{
							argumentsStack.Clear();
							break;
						}

						int value2 = charString[i + 1];

						// Bytes 247 to 250 encode 108 to 1131; for example 248 followed by 10
						// gives (1 * 256) + 10 + 108 = 374.
						value = ((value1 - 247) * 256) + value2 + 108;
						argumentsStack.Push(value);
						
						i++;
					}
					else
					{
						if (value1 >= 251 && value1 <= 254)
						{
							if (i + 1 < charString.Length)
							{
								int value3 = charString[i + 1];

								// Bytes 251 to 254 mirror the positive range and encode -108 to
								// -1131; for example 251 followed by 0 gives -108.
								value = -((value1 - 251) * 256) - value3 - 108;
								argumentsStack.Push(value);
								i++;
							}
							else
							{
								argumentsStack.Clear();
								break;
							}
						}
						else
						{
							switch (value1)
							{
								case 255:
									// Byte 255 carries a 32-bit big-endian integer in the next
									// four bytes; if fewer remain the stack is cleared and the
									// loop moves on to the next byte.
									if (i + 4 < charString.Length)
									{
										value = (charString[i + 1] << 24) | (charString[i + 2] << 16) | (charString[i + 3] << 8) | charString[i + 4];
									}
									else
									{
										argumentsStack.Clear();
										continue;
									}

									argumentsStack.Push(value);
									i += 4;
									break;
								case 28:
									if (i + 2 < charString.Length)
									{
										// Byte 28 carries a signed 16-bit big-endian integer; the
										// short cast keeps the sign, so 0xFF 0xFE gives -2 rather
										// than 65534.
										value = (short)((charString[i + 1] << 8) | charString[i + 2]);
										argumentsStack.Push(value);
										i += 2;
									}
									else
									{
										// A truncated 16-bit operand only clears the stack;
										// decoding then continues with the next byte.
										argumentsStack.Clear();
									}

									break;
								case 1:
									HStem(argumentsStack);
									break;
								case 3:
									VStem(argumentsStack);
									break;
								case 4:
									VMoveTo(argumentsStack, currentPath, ref width);
									break;
								case 5:
									RLineTo(argumentsStack, currentPath);
									break;
								case 6:
									HLineTo(argumentsStack, currentPath);
									break;
								case 7:
									VLineTo(argumentsStack, currentPath);
									break;
								case 8:
									RRCurveTo(argumentsStack, currentPath);
									break;
								case 9:
									ClosePath(argumentsStack, currentPath);
									break;
								case 10:
									// The subroutine call gets the original start index, not the
									// current position; the called stream is always decoded from
									// its own first byte.
									CallSubr(startIndex, argumentsStack, transientStack, currentPath, sbsw);
									break;
								case 11: 
									Return();
									break;
								case 12:
									// Byte 12 is an escape whose operator is in the next byte; at
									// the end of the buffer a zero is used, which matches no case
									// here.
									byte value12 = i + 1 < charString.Length ? charString[i + 1] : (byte)0;
									switch (value12)
									{
										case 1:
											DotSection(argumentsStack);
											break;
										case 2:
											VStem3(argumentsStack);
											break;
										case 6:
											Seac(argumentsStack, transientStack, currentPath, sbsw);
											break;
										case 7:
											Sbw(argumentsStack, currentPath);
											break;
										case 12:
											Div(argumentsStack);
											break;
										case 16:
											CallOtherSubr(argumentsStack, transientStack, currentPath);
											break;
										case 17:
											Pop(argumentsStack, transientStack);
											break;
										case 33:
											SetCurrentPoint(argumentsStack, currentPath);
											break;
										default:
											break;
									}

									// The escape's second byte is skipped unconditionally,
									// including when it was not recognised.
									i++;
									break;
								case 13:
									Hsbw(argumentsStack, currentPath);
									break;
								case 14:
									EndChar(argumentsStack, currentPath);
									break;
								case 18:
									HStem(argumentsStack);
									break;
								case 21:
									RMoveTo(argumentsStack, currentPath, ref width);
									break;
								case 22:
									HMoveTo(argumentsStack, currentPath, ref width);
									break;
								case 30:
									VHCurveTo(argumentsStack, currentPath);
									break;
								case 31:
									HVCurveTo(argumentsStack, currentPath);
									break;
								default:
									break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves into a new location in the Type 2 charstring dictionary without first closing the current subpath.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void HStem(NumberStack argumentsStack)
		{
			// The two popped operands are discarded and the stack is cleared; no point is added to
			// the path.
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws a Bezier curve when the curve is non-vertical.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void VStem3(NumberStack argumentsStack)
		{
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Clear();
		}

		/// <summary>
		/// Reserves storage for flex hints not previously reserved in the font dictionary.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void VStem(NumberStack argumentsStack)
		{
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Clear();
		}

		/// <summary>
		/// Performs a hint-replacement operation.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void DotSection(NumberStack argumentsStack)
		{
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Clear();
		}

		/// <summary>
		/// Hint-replacement operator. Reserves storage for hints that are neither horizontal nor vertical.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="dualCompile">dual compile</param>
		/// <param name="flexMode">hp patt</param>
		/// <returns>number of hint pairs</returns>
		private int HintMask(NumberStack argumentsStack, ref int dualCompile, ref bool flexMode)
		{
			int hintCount = 0;

			if (argumentsStack.Size > 0)
			{
				VStem(argumentsStack);
			}

			if (dualCompile > 0)
			{
				hintCount = ((dualCompile - 1) / 8) + 1;
			}

			argumentsStack.Clear();

			return hintCount;
		}

		/// <summary>
		/// Performs a hint-replacement operation. 
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="dualCompile">dual compile</param>
		/// <param name="flexMode">hp patt</param>
		/// <returns>number of hint pairs</returns>
		private int CntrMask(NumberStack argumentsStack, ref int dualCompile, ref bool flexMode)
		{
			int hintCount = 0;

			if (argumentsStack.Size > 0)
			{
				VStem(argumentsStack);
			}

			if (dualCompile > 0)
			{
				hintCount = ((dualCompile - 1) / 8) + 1;
			}

			argumentsStack.Clear();

			return hintCount;
		}

		/// <summary>
		/// Hint operator. Removes two numbers from the argument stack and ignores them.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void SetCurrentPoint(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			argumentsStack.Pop();
			argumentsStack.Pop();
			argumentsStack.Clear();
		}

		/// <summary>
		/// Moves current point to the absolute y value (x, y).
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void Hsbw(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			// The first popped value is discarded; only the second is used as the x of the point
			// with y fixed at zero.
			argumentsStack.Pop();
			double xFromY = argumentsStack.Pop();

			glyphPath.SetPendingOffset(xFromY, 0);

			argumentsStack.Clear();
		}

		/// <summary>
		/// Moves current point to the absolute x value (x, y).
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void Sbw(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			argumentsStack.Pop();
			argumentsStack.Pop();
			double yFromX = argumentsStack.Pop();
			double x = argumentsStack.Pop();

			glyphPath.SetPendingOffset(x, yFromX);
			argumentsStack.Clear();
		}

		/// <summary>
		/// Moves current point to the absolute x value (x, y).
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void RMoveTo(NumberStack argumentsStack, GraphicPath glyphPath, ref bool width)
		{
			double yFromX = argumentsStack.Pop();
			double x = argumentsStack.Pop();

			// While flex mode is on, the move is stored as a flex point at the current counter
			// slot instead of being drawn; once the counter leaves 0 to 6 the move goes to the
			// path again.
			if (flexMode == true && flexPointCount >= 0 && flexPointCount < flexPoints.Length)
			{
				flexPoints[flexPointCount] = new PdfPoint(x, yFromX);
			}
			else
			{
				glyphPath.RelativeMoveTo(x, yFromX);
			}
			
			argumentsStack.Clear();
		}

		/// <summary>
		/// Moves current point to the absolute x value (x, y).
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void HMoveTo(NumberStack argumentsStack, GraphicPath glyphPath, ref bool width)
		{
			double xFromY = argumentsStack.Pop();

			if (flexMode == true && flexPointCount >= 0 && flexPointCount < flexPoints.Length)
			{
				// The float cast drops precision compared with the direct path call below.
				flexPoints[flexPointCount] = new PdfPoint((float)xFromY, 0);
			}
			else
			{
				glyphPath.RelativeMoveTo(xFromY, 0);
			}

			argumentsStack.Clear();
		}

		/// <summary>
		/// Moves current point to the absolute x value (x, y).
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void VMoveTo(NumberStack argumentsStack, GraphicPath glyphPath, ref bool width)
		{
			double x = argumentsStack.Pop();


			if (flexMode == true && flexPointCount >= 0 && flexPointCount < flexPoints.Length)
			{
				flexPoints[flexPointCount] = new PdfPoint(0, x);
			}
			else
			{
				glyphPath.RelativeMoveTo(0, x);
			}

			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws a Bezier curve described by six numeric arguments, starting in the current point. 
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void RLineTo(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			// The top of the stack becomes the second coordinate and the value beneath it the
			// first.
			double x3 = argumentsStack.Pop();
			double x2 = argumentsStack.Pop();

			glyphPath.RelativeLineTo(x2, x3);
			argumentsStack.Clear();
		}

		/// <summary>
		/// Moves current point in x direction followed by draw Bezier curve.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void HLineTo(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double xInX = argumentsStack.Pop();

			glyphPath.RelativeLineTo(xInX, 0);
			argumentsStack.Clear();
		}

		/// <summary>
		/// Moves current point to y direction followed by Bezier curve.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void VLineTo(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			// Unlike the sibling operators, this one leaves the argument stack uncleared, so
			// remaining operands stay for the next operator.
			double yInX = argumentsStack.Pop();
			glyphPath.RelativeLineTo(0, yInX);
		}

		/// <summary>
		/// Draws one Bezier curve.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void RRCurveTo(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double y3InX3 = argumentsStack.Pop();
			double y2InX3 = argumentsStack.Pop();

			double x3InX2 = argumentsStack.Pop();
			double y1InX2 = argumentsStack.Pop();

			double x2InX1 = argumentsStack.Pop();
			double x1InX = argumentsStack.Pop();

			glyphPath.RelativeCurveTo(x1InX, x2InX1, y1InX2, x3InX2, y2InX3, y3InX3);
			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws another line between two y side bearings and then draws a Bezier curve described by six numeric arguments. 
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void RCurveLine(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			for (; ; )
			{
				// Each pass consumes six operands for one curve while at least eight remain; the
				// last two then form the closing point.
				if (argumentsStack.Size < 8)
				{
					break;
				}

				double x = argumentsStack.PopBottom();
				double y = argumentsStack.PopBottom();
				double x1 = argumentsStack.PopBottom();
				double y1 = argumentsStack.PopBottom();
				double x2 = argumentsStack.PopBottom();
				double y2 = argumentsStack.PopBottom();

				glyphPath.RelativeCurveTo(x, y, x1, y1, x2, y2);
			}

			double x3 = argumentsStack.PopBottom();
			double y3 = argumentsStack.PopBottom();

			glyphPath.RelativeLineTo(x3, y3);
			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws a side bearings before draw Bezier curve.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void RLineCurve(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			for (; ; )
			{
				if (argumentsStack.Size < 8)
				{
					break;
				}

				double x = argumentsStack.PopBottom();
				double y = argumentsStack.PopBottom();
				glyphPath.RelativeLineTo(x, y);
			}

			double x1 = argumentsStack.PopBottom();
			double y1 = argumentsStack.PopBottom();
			double x2 = argumentsStack.PopBottom();
			double y2 = argumentsStack.PopBottom();
			double x3 = argumentsStack.PopBottom();
			double y3 = argumentsStack.PopBottom();

			glyphPath.RelativeCurveTo(x1, y1, x2, y2, x3, y3);
			argumentsStack.Clear();
		}

		/// <summary>
		/// Creates one or more horizontal flex curves 
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void HHCurveTo(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double firstDeltY = 0;

			// With an odd operand count the extra first value is applied only to the first curve,
			// then reset to zero for the rest.
			if (argumentsStack.Size % 2 == 1)
			{
				firstDeltY = argumentsStack.PopBottom();
			}

			// Operands are taken in groups of four; any remainder smaller than four is dropped
			// when the stack is cleared.
			while (argumentsStack.Size >= 4)
			{
				double dx1 = argumentsStack.PopBottom();
				double dx2 = argumentsStack.PopBottom();
				double dy2 = argumentsStack.PopBottom();
				double dx3 = argumentsStack.PopBottom();

				glyphPath.RelativeCurveTo(firstDeltY, dx1, dx2, dy2, 0, dx3);

				firstDeltY = 0;
			}

			argumentsStack.Clear();
		}

		/// <summary>
		/// Creates one or more vertical flex curves 
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void VVCurveTo(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double firstdeltX = 0;

			if (argumentsStack.Size % 2 == 1)
			{
				firstdeltX = argumentsStack.PopBottom();
			}

			while (argumentsStack.Size >= 4)
			{
				double dy1 = argumentsStack.PopBottom();
				double dx2 = argumentsStack.PopBottom();
				double dy2 = argumentsStack.PopBottom();
				double dy3 = argumentsStack.PopBottom();

				glyphPath.RelativeCurveTo(dy1, firstdeltX, dx2, dy2, dy3, 0);

				firstdeltX = 0;
			}

			argumentsStack.Clear();
		}

		/// <summary>
		/// Causes two hints to be executed as a pair. 
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void VHCurveTo(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double dx1 = argumentsStack.Pop();
			double dx2 = argumentsStack.Pop();
			double dy2 = argumentsStack.Pop();
			double dy1 = argumentsStack.Pop();

			glyphPath.RelativeCurveTo(0, dy1, dy2, dx2, dx1, 0);
			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws a Bezier curve described by 8 numeric arguments 
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void HVCurveTo(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double dx1 = argumentsStack.Pop();
			double dx2 = argumentsStack.Pop();
			double dy2 = argumentsStack.Pop();
			double dy3 = argumentsStack.Pop();

			glyphPath.RelativeCurveTo(dy3, 0, dy2, dx2, 0, dx1);
			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws a Bezier curve and a line.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void Flex(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double dx1 = argumentsStack.PopBottom();
			double dy1 = argumentsStack.PopBottom();
			double dx2 = argumentsStack.PopBottom();
			double dy2 = argumentsStack.PopBottom();
			double dx3 = argumentsStack.PopBottom();
			double dy3 = argumentsStack.PopBottom();
			glyphPath.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);

			dx1 = argumentsStack.PopBottom();
			dy1 = argumentsStack.PopBottom();
			dx2 = argumentsStack.PopBottom();
			dy2 = argumentsStack.PopBottom();
			dx3 = argumentsStack.PopBottom();
			dy3 = argumentsStack.PopBottom();
			glyphPath.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);

			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws two Bezier curves.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void HFlex(NumberStack argumentsStack, GraphicPath glyphPath)
		{

			double dx1 = argumentsStack.PopBottom();
			double dx2 = argumentsStack.PopBottom();
			double dy2 = argumentsStack.PopBottom();
			double dx3 = argumentsStack.PopBottom();
			double dx4 = argumentsStack.PopBottom();
			double dy4 = argumentsStack.PopBottom();
			double dx5 = argumentsStack.PopBottom();

			glyphPath.RelativeCurveTo(dx1, 0, dx2, dy2, dx3, 0);
			glyphPath.RelativeCurveTo(dx4, 0, dy4, 0, dx5, 0);

			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws a Bezier curve with a specific bending option.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void Flex1(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double dx1 = argumentsStack.PopBottom();
			double dy1 = argumentsStack.PopBottom();
			double dx2 = argumentsStack.PopBottom();
			double dy2 = argumentsStack.PopBottom();
			double dx3 = argumentsStack.PopBottom();
			double dy3 = argumentsStack.PopBottom();

			double dx4 = argumentsStack.PopBottom();
			double dy4 = argumentsStack.PopBottom();
			double dx5 = argumentsStack.PopBottom();
			double dy5 = argumentsStack.PopBottom();

			// The sum of the five deltas decides which axis the final single value moves along;
			// for deltas summing to (30, 5) the last value is taken as dx.
			double dx6 = dx1 + dx2 + dx3 + dx4 + dx5;
			double dy6 = dy1 + dy2 + dy3 + dy4 + dy5;

			double endValue = argumentsStack.PopBottom();

			double dx = 0;
			double dy = 0;

			if (System.Math.Abs(dx6) > System.Math.Abs(dy6))
			{
				dx = endValue;
			}
			else
			{
				dy = endValue;
			}

			glyphPath.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
			glyphPath.RelativeCurveTo(dx4, dy4, dx5, dy5, dx, dy);

			argumentsStack.Clear();
		}

		/// <summary>
		/// Draws one or two Bezier curves from current point without using operands on the argument stack.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void HFlex1(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			double dx1 = argumentsStack.PopBottom();
			double dy1 = argumentsStack.PopBottom();
			double dx2 = argumentsStack.PopBottom();
			double dy2 = argumentsStack.PopBottom();
			double dx3 = argumentsStack.PopBottom();
			double dx4 = argumentsStack.PopBottom();
			double dy4 = argumentsStack.PopBottom();
			double dx5 = argumentsStack.PopBottom();
			double dy5 = argumentsStack.PopBottom();

			glyphPath.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, 0);
			glyphPath.RelativeCurveTo(dx4, 0, dy4, dx5, dy5, 0);

			argumentsStack.Clear();
		}

		/// <summary>
		/// Closes the current subpath.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void ClosePath(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			glyphPath.ClosePath();
		}

		/// <summary>
		/// Closes the current subpath at the end of the glyph.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void EndChar(NumberStack argumentsStack, GraphicPath glyphPath)
		{
			glyphPath.ClosePath();
		}

		/// <summary>
		/// Draws a glyph from call subroutine.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="transientStack">transient stack</param>
		/// <param name="glyphPath">glyph path</param>
		/// <param name="sbsw">set side bearing in x direction</param>
		private void Seac(NumberStack argumentsStack, NumberStack transientStack, GraphicPath glyphPath, Dictionary<int, int> sbsw)
		{
			// Nesting deeper than seven calls is cut off; the counter is decremented only on paths
			// that pass this check, so a refused call leaves it raised.
			subrCount++;

			if (subrCount >= 8)
			{
				return;
			}

			byte[] subrBytes;
			byte[] globalSubrBytes;

			double pos;
			double bias;

			ReadSeacOperands(argumentsStack, out subrBytes, out globalSubrBytes, out pos, out bias);

			// The call draws nothing unless both the local and global streams exist.
			if (subrBytes != null)
			{
				if (globalSubrBytes != null)
				{
					DrawCharString(globalSubrBytes, 0, argumentsStack, transientStack, glyphPath, sbsw);
					// The two positional values popped with the indices are applied between the
					// global and the local stream.
					glyphPath.MoveTo(pos, bias);

					DrawCharString(subrBytes, 0, argumentsStack, transientStack, glyphPath, sbsw);
				}
			}

			subrCount--;
		}

		/// <summary>
		/// Calls a subroutine.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="subR">local subroutine</param>
		/// <param name="globSub">global subroutine</param>
		/// <param name="pos">position in local subroutines dt</param>
		/// <param name="bias">position in global subroutines dt</param>
		private void ReadSeacOperands(NumberStack argumentsStack, out byte[] subR, out byte[] globSub, out double pos, out double bias)
		{
			int subrIndex = 0;
			int globSubrIndex = 0;
			pos = bias = 0;

			subR = globSub = null;

			// With fewer than four operands nothing is popped and both streams stay null, so the
			// caller draws nothing.
			if (argumentsStack.Size >= 4)
			{
				// Extra operands beyond the top four are popped and discarded first, so the
				// positions and indices always come from the last four pushed.
				while (argumentsStack.Size >= 5)
				{
					double val = argumentsStack.PopBottom();
				}

				pos = argumentsStack.PopBottom();
				bias = argumentsStack.PopBottom();

				globSubrIndex = (int)argumentsStack.PopBottom();
				subrIndex = (int)argumentsStack.PopBottom();

				subR = font.GetCharString(subrIndex);
				globSub = font.GetCharString(globSubrIndex);
			}
		}

		/// <summary>
		/// Handles the return operator; nothing needs to be done.
		/// </summary>
		private void Return()
		{
			return;
		}

		/// <summary>
		/// Draws a glyph by calling subroutine.
		/// </summary>
		/// <param name="subrCount">target subr count</param>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="transientStack">transient stack</param>
		/// <param name="glyphPath">glyph path</param>
		/// <param name="sbsw">set side bearing in x direction</param>
		private void CallSubr(int subrCount, NumberStack argumentsStack, NumberStack transientStack, GraphicPath glyphPath, Dictionary<int, int> sbsw)
		{
			// The id is recorded for the duration of the call so a subroutine that calls itself,
			// directly or through others, is skipped instead of recursing forever.
			int id = (int)argumentsStack.Pop();

			if (sbsw.ContainsKey(id) == true)
			{
				return;
			}

			sbsw[id] = id;
			byte[] subrBytes = font.GetSubroutine(id);

			if (subrBytes != null)
			{
				DrawCharString(subrBytes, subrCount, argumentsStack, transientStack, glyphPath, sbsw);
			}

			// The id is removed afterwards, so the same subroutine may be called again later in
			// sequence, just not while it is running.
			sbsw.Remove(id);
		}

		/// <summary>
		/// Operator that flexes the image by combining two curves into one curver and exit the caller subroutine.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="transientStack">transient stack</param>
		/// <param name="glyphPath">glyph path</param>
		private void CallOtherSubr(NumberStack argumentsStack, NumberStack transientStack, GraphicPath glyphPath)
		{
			// The top value selects the action; the value beneath it is popped and ignored.
			int eflag = (int)argumentsStack.Pop();
			argumentsStack.Pop();

			switch (eflag)
			{
				case 0: // flex
					int oldhintCount = (int)argumentsStack.Pop();
					int hintCount = (int)argumentsStack.Pop();

					argumentsStack.Pop(); // ignore flex depth

					// Curves are drawn only when exactly seven flex points were collected; with
					// any other count the points are dropped and only the state is reset.
					if (flexPointCount == 7)
					{
						double dx1 = flexPoints[0].X;
						double dy1 = flexPoints[0].Y;
						// The second control point is offset by the first stored point, folding
						// the reference move into the first curve.
						double dx2 = dx1 + flexPoints[1].X;
						double dy2 = dy1 + flexPoints[1].Y;
						double dx3 = flexPoints[2].X;
						double dy3 = flexPoints[2].Y;
						double dx4 = flexPoints[3].X;
						double dy4 = flexPoints[3].Y;

						glyphPath.RelativeCurveTo(dx2, dy2, dx3, dy3, dx4, dy4);

						dx2 = flexPoints[4].X;
						dy2 = flexPoints[4].Y;
						dx3 = flexPoints[5].X;
						dy3 = flexPoints[5].Y;

						dx4 = flexPoints[6].X;
						dy4 = flexPoints[6].Y;

						glyphPath.RelativeCurveTo(dx2, dy2, dx3, dy3, dx4, dy4);
					}

					flexMode = false;
					flexPointCount = 0;

					// The two hint counts are pushed onto the transient stack for a later pop
					// operator to return.
					transientStack.Push(oldhintCount);
					transientStack.Push(hintCount);

					break;

				case 1:
					flexMode = true;
					flexPointCount = 0;

					break;

				case 2: // get next value
					flexPointCount++;
					break;

				case 3: // reset to use normal hintmask replacement
					transientStack.Push(3);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Draws a glyph by using random access.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		/// <param name="transientStack">transient stack</param>
		private void Pop(NumberStack argumentsStack, NumberStack transientStack)
		{
			// With an empty transient stack a zero is pushed, so later operators still find an
			// operand.
			if (transientStack.Size > 0)
			{
				double storeValue = transientStack.Pop();
				argumentsStack.Push(storeValue);
			}
			else
			{
				// if index not found store zero.
				argumentsStack.Push(0);
			}
		}

		/// <summary>
		/// Used on AND conditional test.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void And(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();

			if (v2 == 0 || v1 == 0)
			{
				argumentsStack.Push(0);
			}
			else
			{
				argumentsStack.Push(1);
			}
		}

		/// <summary>
		/// Used on inclusive OR conditional test.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Or(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();

			if (v2 != 0 || v1 != 0)
			{
				argumentsStack.Push(1);
			}
			else
			{
				argumentsStack.Push(0);
			}
		}

		/// <summary>
		/// Used on NOT conditional test.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Not(NumberStack argumentsStack)
		{
			double value = argumentsStack.Pop();

			if (value != 0)
			{
				argumentsStack.Push(0);
			}
			else
			{
				argumentsStack.Push(1);
			}
		}

		/// <summary>
		/// Used on equals conditional test dataset.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Eq(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();

			if (v2 == v1)
			{
				argumentsStack.Push(1);
			}
			else
			{
				argumentsStack.Push(0);
			}
		}

		/// <summary>
		/// Used on less then or equal conditional test..
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void IfElse(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();

			double thenValue = argumentsStack.Pop();
			double elseValue = argumentsStack.Pop();

			// When the second popped value is at most the first, the value popped fourth is
			// pushed; otherwise the third.
			if (v2 <= v1)
			{
				argumentsStack.Push(elseValue);
			}
			else
			{
				argumentsStack.Push(thenValue);
			}
		}

		/// <summary>
		/// Used on put dataset.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Put(NumberStack argumentsStack)
		{
			int idx = (int)argumentsStack.Pop();
			double val = argumentsStack.Pop();

			// Indices outside 0 to 63 are ignored, so an out-of-range store writes nothing.
			if (idx >= 0 && idx < transiTable.Length)
			{
				transiTable[idx] = val;
			}
		}

		/// <summary>
		/// Used on get dataset.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Get(NumberStack argumentsStack)
		{
			int idx = (int)argumentsStack.Pop();

			// An out-of-range read pushes nothing, which leaves the stack one value shorter than a
			// successful read.
			if (idx >= 0 && idx < transiTable.Length)
			{
				argumentsStack.Push(transiTable[idx]);
			}
		}

		/// <summary>
		/// Used on abs value operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Abs(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();

			argumentsStack.Push(System.Math.Abs(v1));
		}

		/// <summary>
		/// Used on add value operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Add(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();

			argumentsStack.Push(v2 + v1);
		}

		/// <summary>
		/// Used on sub value operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Sub(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();

			argumentsStack.Push(v2 - v1);
		}

		/// <summary>
		/// Used on div operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Div(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();

			// Division by zero pushes 0 instead of an infinity or NaN.
			if (v1 == 0)
			{
				argumentsStack.Push(0);
			}
			else
			{
				argumentsStack.Push(v2 / v1);
			}
		}

		/// <summary>
		/// Used on neg operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Neg(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			argumentsStack.Push(-v1);
		}

		/// <summary>
		/// Used on random operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void RandomValue(NumberStack argumentsStack)
		{
			System.Random rnd = new Random();
			double rndVal = (float)rnd.NextDouble();

			// Zero is replaced by 1 so the result always lies in (0, 1].
			if (rndVal == 0)
			{
				rndVal = 1;
			}

			argumentsStack.Push(rndVal);
		}

		/// <summary>
		/// Used on mul operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Mul(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();
			argumentsStack.Push(v2 * v1);
		}

		/// <summary>
		/// Used on sqrt operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Sqrt(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();

			// Negative input is treated as zero, giving 0 instead of NaN.
			if (v1 < 0)
			{
				v1 = 0;
			}

			argumentsStack.Push((float)System.Math.Sqrt(v1));
		}

		/// <summary>
		/// Used on drop operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Drop(NumberStack argumentsStack)
		{
			argumentsStack.Pop();
		}

		/// <summary>
		/// Used on exchange operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Exch(NumberStack argumentsStack)
		{
			double v1 = argumentsStack.Pop();
			double v2 = argumentsStack.Pop();

			argumentsStack.Push(v1);
			argumentsStack.Push(v2);
		}

		/// <summary>
		/// Used on index operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Index(NumberStack argumentsStack)
		{
			int idx = (int)argumentsStack.Pop();

			// An index outside the stack depth falls back to 0, copying the top element.
			if (idx < 0 || idx >= argumentsStack.Size)
			{
				idx = 0;
			}
				
			argumentsStack.Push(argumentsStack[argumentsStack.Size - idx - 1]);
		}

		/// <summary>
		/// Used on roll operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Roll(NumberStack argumentsStack)
		{
			int N = (int)argumentsStack.Pop();
			int J = (int)argumentsStack.Pop();

			// A non-positive shift amount leaves the stack as it is.
			if (J > 0)
			{
				argumentsStack.Roll(J, N);
			}
		}

		/// <summary>
		/// Used on dup operator.
		/// </summary>
		/// <param name="argumentsStack">arguments stack</param>
		private void Dup(NumberStack argumentsStack)
		{
			argumentsStack.Push(argumentsStack.Peek());
		}

		#endregion Methods
	}
}
