/*
 * Turns one glyph's charstring from a CffFontProgram into a GraphicPath. ReadGlyph may first map
 * the incoming value through the font's CID-to-glyph table, then runs Translate over the
 * charstring bytes. Translate decodes operands onto a single NumberStack. Each operator byte then
 * consumes that stack to add relative lines, curves and moves to the path, count stems for
 * hint-mask skipping, do arithmetic, or recurse through TranslateNested into subroutines and
 * seac-style components. The stack, the stem count and the path are passed down and shared by
 * every nesting level. Any exception from a malformed program ends up in ReadGlyph's catch, which
 * returns an empty glyph.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Per-font interpreter state. The transient array is never reset by the shown code, so values
	/// stored by put survive into later glyphs read through the same instance. nestingDepth returns
	/// to zero after every top-level call.
	/// </summary>
	internal class CharStringInterpreter
	{
		private byte[] activeValues = new byte[32];
		private CffFontProgram font;
		/// <summary>
		/// Storage for the put and get operators. Put and Get silently ignore indices outside
		/// 0..63.
		/// </summary>
		private double[] transientArray = new double[64];
		// ten nested subroutine levels plus one accent component level
		private const int MaxNestingDepth = 11;
		/// <summary>
		/// Raised and lowered around every TranslateNested call, including inside finally, so it
		/// equals the current subroutine/component depth and is zero again after each ReadGlyph.
		/// </summary>
		private int nestingDepth;
		#region Constructor
		/// <summary>
		/// The parameter named activeValues is the font program. Every later lookup of charstrings,
		/// subroutines, dictionaries and matrices goes through it.
		/// </summary>
		internal CharStringInterpreter(CffFontProgram activeValues)
		{
			font = activeValues;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns an empty GlyphDefinition when the value maps to glyph 0 through the CID table,
		/// fails the GlyphCount check, has no charstring, or throws while interpreting. Otherwise
		/// the result holds exactly one path, already transformed by the font matrix.
		/// </summary>
		internal GlyphDefinition ReadGlyph(int activeValues)
		{
			var currentUrl = new GlyphDefinition();

			//
			// Character glyph description
			//
			var checkRange = true;

			// The CID table is consulted only when registry differs from 65535 and the table's
			// glyphs are present. In that case the GlyphCount range check below is switched off.
			if (font.TopDict.registry != 65535)
			{
				//
				// check user-defined symbol sets.
				//				
				if (font.CidToGlyph.glyphs != null)
				{
					checkRange = false;

					// Zero is passed through untranslated. A nonzero value whose lookup returns 0
					// ends early with an empty glyph.
					if (activeValues != 0)
					{
						activeValues = font.CidToGlyph.GetGlyphIndex((ushort)activeValues);

						if (activeValues == 0)
						{
							return currentUrl;
						}
					}
				}
			}

			// check for range
			if (checkRange && activeValues >= font.GlyphCount)
			{
				return currentUrl;
			}

			// A null charstring leaves the glyph empty and skips interpretation entirely.
			byte[] charString = font.GetCharString(activeValues);

			if (charString != null)
			{
				// This key is forwarded down to CallSubr, where it selects which local subroutine
				// set GetLocalSubroutine searches.
				var charStringKey = font.GetFontDictIndex(activeValues);

				// Stem count, shared by reference with every stem, mask and subroutine call for
				// this glyph. HintMask and CntrMask use it to work out how many mask bytes to
				// skip.
				var rootHeader = 0;

				// The path is seeded with a MoveTo whose two points are zero, so the first
				// relative operator is measured from the origin.
				var graphicPath = new GraphicPath(new GraphicPathItem { ItemCommand = GraphicPathItemCommand.MoveTo, Points = new double[2] });
				// One operand stack serves the glyph program and every subroutine it calls, so
				// operands pushed before callsubr are visible inside the subroutine.
				var rootStack = new NumberStack();

				try
				{
					Translate(charString, charStringKey, rootStack, ref rootHeader, graphicPath);

					// The top dictionary's matrix is the default. The first font dictionary's
					// matrix replaces it only when its M11 or M22 differs from 1. For example, a
					// FontDicts[0] matrix with M11 = 0.001 wins, while one with both scales at 1
					// is ignored.
					PdfMatrix matrix = font.TopDict.fontMatrix;

					if (font.FontDicts != null && font.FontDicts.Count > 0)
					{
						var options = font.FontDicts[0];

						if (options != null && options.fontMatrix != null)
						{
							if (options.fontMatrix.M11 != 1 || options.fontMatrix.M22 != 1)
							{
								matrix = options.fontMatrix;
							}
						}
					}

					var matrix2 = new PdfMatrix(matrix);

					graphicPath.Transform(matrix2);

					// This line is reached only when translation and transform both finish. Any
					// exception jumps to the catch, so a partially built path is never added.
					currentUrl.Paths.Add(graphicPath);
				}
				catch
				{
					// a malformed glyph program yields an empty glyph
				}
			}

			return currentUrl;
		}

		/// <summary>
		/// Walks the byte array once. Bytes 32–254, 28 and 255 produce operands, and the remaining
		/// bytes are operators that consume the shared stack. Unrecognized operator bytes match no
		/// case and change nothing. Reaching the end of the array ends the program, which is how a
		/// subroutine returns to its caller.
		/// </summary>
		private void Translate(byte[] activeValues, int lastUri, NumberStack activeGenerator, ref int nameCollection, GraphicPath activePath)
		{
			// Stays true until a stem or move operator actually strips a leading extra operand as
			// the advance width. Each consumer clears it only when it removes one.
			var hasRegistered = true;

			int optionsDisposed = 0; // the last byte we got off the stream, inc escape bytes;
			double parameter = 0; // constructed number based on parameter bytes in stream

			for (var i = 0; i < activeValues.Length; i++)
			{
				optionsDisposed = activeValues[i];

				// One-byte operand: the value is b - 139, so 32 gives -107, 139 gives 0 and 246
				// gives 107.
				if (optionsDisposed >= 32 && optionsDisposed <= 246)
				{
					parameter = optionsDisposed - 139;
					activeGenerator.Push(parameter);
				}
				else if (optionsDisposed >= 247 && optionsDisposed <= 250)
				{
					// Reading past the end of a truncated program throws. ReadGlyph catches
					// that and returns an empty glyph.
					var myIdx = activeValues[i + 1];

					// Two-byte positive operand: (b0-247)*256 + b1 + 108. For example, 247,0 gives
					// 108 and 250,255 gives 768+255+108 = 1131.
					parameter = ((optionsDisposed - 247) * 256) + myIdx + 108;

					activeGenerator.Push(parameter);
					i++;
				}
				else if (optionsDisposed >= 251 && optionsDisposed <= 254)
				{
					var myIdx = activeValues[i + 1];
					// Negative counterpart of the previous case: 251,0 gives -108 and 254,255
					// gives -1131.
					parameter = (-(optionsDisposed - 251) * 256) - myIdx - 108;
					activeGenerator.Push(parameter);
					i++;
				}
				else switch (optionsDisposed)
					{
						case 28: // 16bit integer follows
							{
								// Big-endian 16-bit value. The cast to short makes the high bit
								// the sign, so 0xFF,0xFF gives -1.
								parameter = (short)((activeValues[i + 1] << 8) + activeValues[i + 2]);
								activeGenerator.Push(parameter);
								i += 2;
								break;
							}

						case 255: // fixed point number
							{
								// 16.16 fixed point: a signed integer half plus an unsigned
								// fraction divided by 65536. For example, 0x0001,0x8000 gives 1 +
								// 32768/65536 = 1.5.
								var int_part = (short)((activeValues[i + 1] << 8) + activeValues[i + 2]);
								var frac_part = (activeValues[i + 3] << 8) + activeValues[i + 4];

								parameter = int_part + (((float)frac_part) / 65536);
								activeGenerator.Push(parameter);
								i += 4;
								break;
							}

						case 1:
							HStem(activeGenerator, ref nameCollection, ref hasRegistered);
							break; // hstem
						case 3:
							VStem(activeGenerator, ref nameCollection, ref hasRegistered);
							break; // vstem
						case 4:
							VMoveTo(activeGenerator, activePath, ref hasRegistered);
							break; // vmoveto
						case 5:
							RLineTo(activeGenerator, activePath);
							break; // rlineto
						case 6:
							HLineTo(activeGenerator, activePath);
							break; // hlineto
						case 7:
							VLineTo(activeGenerator, activePath);
							break; // vlineto
						case 8:
							RRCurveTo(activeGenerator, activePath);
							break; // rrcurveto
						case 10:
							// Local subroutines are found with the font-dictionary key taken in
							// ReadGlyph. Global ones, in case 29, need no key.
							CallSubr(lastUri, activeGenerator, ref nameCollection, activePath);
							break; // callsubr

						case 12: // escape
							{
								// Two-byte operators. Unlisted second bytes do nothing, and the
								// i++ below skips the second byte in every case.
								switch (activeValues[i + 1])
								{
									case 3:
										And(activeGenerator);
										break; // and
									case 4:
										Or(activeGenerator);
										break; // or
									case 5:
										Not(activeGenerator);
										break; // not
									case 9:
										Abs(activeGenerator);
										break; // abs
									case 10:
										Add(activeGenerator);
										break; // add
									case 11:
										Sub(activeGenerator);
										break; // sub
									case 12:
										Div(activeGenerator);
										break; // div
									case 14:
										Neg(activeGenerator);
										break; // neg
									case 15:
										Eq(activeGenerator);
										break; // eq
									case 18:
										Drop(activeGenerator);
										break; // drop
									case 20:
										Put(activeGenerator);
										break; // put
									case 21:
										Get(activeGenerator);
										break; // get
									case 22:
										IfElse(activeGenerator);
										break; // ifelse
									case 23:
										RandomValue(activeGenerator);
										break; // random
									case 24:
										Mul(activeGenerator);
										break; // mul
									case 26:
										Sqrt(activeGenerator);
										break; // sqrt
									case 27:
										Dup(activeGenerator);
										break; // dup
									case 28:
										Exch(activeGenerator);
										break; // exch
									case 29:
										Index(activeGenerator);
										break; // index
									case 30:
										Roll(activeGenerator);
										break; // roll
									case 34:
										HFlex(activeGenerator, activePath);
										break; // hflex
									case 35:
										Flex(activeGenerator, activePath);
										break; // flex
									case 36:
										HFlex1(activeGenerator, activePath);
										break; // hflex1
									case 37:
										Flex1(activeGenerator, activePath);
										break; // flex1
								}

								i++;
								break;
							}

						case 11:
							break; // return

						// Only draws when ReadSeacOperands finds two component charstrings.
						// Otherwise it consumes or leaves operands and draws nothing.
						case 14:
							EndChar(lastUri, activeGenerator, ref nameCollection, activePath);
							break; // endchar
						case 18:
							HStem(activeGenerator, ref nameCollection, ref hasRegistered);
							break; // hstemhm
						// The returned byte count is added to i so the mask bytes that follow the
						// operator are not decoded as operands or operators.
						case 19: // hintmask
							i += HintMask(activeGenerator, ref nameCollection, ref hasRegistered);
							break;
						case 20: // cntrmask
							i += CntrMask(activeGenerator, ref nameCollection, ref hasRegistered);
							break;
						case 21:
							RMoveTo(activeGenerator, activePath, ref hasRegistered);
							break; // rmoveto
						case 22:
							HMoveTo(activeGenerator, activePath, ref hasRegistered);
							break; // hmoveto

						case 23: // vstemhm
							VStem(activeGenerator, ref nameCollection, ref hasRegistered);
							break;

						case 24: // rcurveline
							RCurveLine(activeGenerator, activePath);
							break;

						case 25: // rlinecurve
							RLineCurve(activeGenerator, activePath);
							break;

						case 26: // vvcurveto
							VVCurveTo(activeGenerator, activePath);
							break;

						case 27: // hhcurveto
							HHCurveTo(activeGenerator, activePath);
							break;

						case 29:
							CallGSubr(lastUri, activeGenerator, ref nameCollection, activePath);
							break; // callgsubr

						case 30: // vhcurveto
							VHCurveTo(activeGenerator, activePath);
							break;

						case 31: // hvcurveto
							HVCurveTo(activeGenerator, activePath);
							break;
					}
			}
		}

		/// <summary>
		/// Only the number of stems matters: the stem values are popped and discarded. An odd
		/// operand count while the width flag is set drops the bottom operand first. Each remaining
		/// pair then adds one stem, so 5 operands drop one and add 2 stems.
		/// </summary>
		private void HStem(NumberStack activeValues, ref int lastUri, ref bool activeGenerator)
		{
			if ((activeGenerator) && ((activeValues.Size % 2) == 1))
			{
				double b = activeValues.PopBottom();
				activeGenerator = false;
			}

			while (activeValues.Size > 0)
			{
				lastUri += 1;

				double height = activeValues.Pop();
				double y = activeValues.Pop();
			}
		}

		/// <summary>
		/// Counts stems exactly like HStem. HintMask and CntrMask also call it to absorb vstem
		/// operands written just before the mask.
		/// </summary>
		private void VStem(NumberStack activeValues, ref int lastUri, ref bool activeGenerator)
		{
			if ((activeGenerator) && ((activeValues.Size % 2) == 1))
			{
				double x = activeValues.PopBottom();
				activeGenerator = false;
			}

			while (activeValues.Size > 0)
			{
				lastUri += 1;
				double width = activeValues.Pop();
				double y = activeValues.Pop();
			}
		}

		/// <summary>
		/// Pending operands are counted as vertical stems first so the total is current. The mask
		/// length is then one bit per stem rounded up to whole bytes: 0 stems give 0 bytes, 1–8
		/// give 1 byte and 9 give 2 bytes. The stack is cleared, and Translate skips the returned
		/// number of bytes.
		/// </summary>
		private int HintMask(NumberStack activeValues, ref int lastUri, ref bool activeGenerator)
		{
			var bytes = 0;

			if (activeValues.Size > 0)
			{
				VStem(activeValues, ref lastUri, ref activeGenerator);
			}

			// Calculate how many bytes the mask takes up, one bit per stem.
			if (lastUri > 0)
			{
				// For 9 stems: (9-1)/8 + 1 = 2 bytes.
				bytes = ((lastUri - 1) / 8) + 1;
			}

			// we are done with the numbers
			activeValues.Clear();

			return bytes;
		}

		/// <summary>
		/// Same counting and sizing as HintMask. Only the operator byte that reaches it differs.
		/// </summary>
		private int CntrMask(NumberStack activeValues, ref int lastUri, ref bool activeGenerator)
		{
			var bytes = 0;

			if (activeValues.Size > 0)
			{
				VStem(activeValues, ref lastUri, ref activeGenerator);
			}

			// Calculate how many bytes the mask takes up, one bit per stem.
			if (lastUri > 0)
			{
				bytes = ((lastUri - 1) / 8) + 1;
			}

			// we are done with the numbers
			activeValues.Clear();

			return bytes;
		}

		/// <summary>
		/// With an odd count and the width flag set, the bottom operand is dropped as the width.
		/// The next two are the relative move, so [w, 10, 20] moves by (10, 20). Anything left over
		/// is cleared.
		/// </summary>
		private void RMoveTo(NumberStack activeValues, GraphicPath lastUri, ref bool activeGenerator)
		{
			if (activeGenerator)
			{
				if ((activeValues.Size % 2) == 1)
				{
					double x1 = activeValues.PopBottom();

					activeGenerator = false;
				}
			}
			double dx = activeValues.PopBottom();
			double dy = activeValues.PopBottom();

			lastUri.RelativeMoveTo(dx, dy);

			activeValues.Clear();
		}

		/// <summary>
		/// The bottom operand is the horizontal move distance. An even count while the width flag
		/// is set makes the first operand the width instead, so [w, 30] moves right by 30.
		/// </summary>
		private void HMoveTo(NumberStack activeValues, GraphicPath lastUri, ref bool activeGenerator)
		{
			if (activeGenerator)
			{
				if ((activeValues.Size % 2) == 0)
				{
					double y1 = activeValues.PopBottom();
					activeGenerator = false;
				}
			}
			double dx = activeValues.PopBottom();
			lastUri.RelativeMoveTo(dx, 0);


			activeValues.Clear();
		}

		/// <summary>
		/// Vertical counterpart of HMoveTo: [w, 30] drops w and moves up by 30.
		/// </summary>
		private void VMoveTo(NumberStack activeValues, GraphicPath lastUri, ref bool activeGenerator)
		{
			if (activeGenerator)
			{
				if ((activeValues.Size % 2) == 0)
				{
					double x1 = activeValues.PopBottom();
					activeGenerator = false;
				}
			}
			double dy = activeValues.PopBottom();
			lastUri.RelativeMoveTo(0, dy);

			activeValues.Clear();
		}

		/// <summary>
		/// Consumes operand pairs oldest first, one relative line per pair, so [10, 0, 0, 10] draws
		/// right 10 and then up 10. An unpaired last operand is discarded by Clear.
		/// </summary>
		private void RLineTo(NumberStack activeValues, GraphicPath lastUri)
		{
			while (activeValues.Size >= 2)
			{
				var x = activeValues.PopBottom();
				var y = activeValues.PopBottom();
				lastUri.RelativeLineTo(x, y);
			}
			activeValues.Clear();
		}

		/// <summary>
		/// Lines alternate horizontal then vertical. With an odd count, the first operand is a lone
		/// horizontal run and the rest follow as (dy, dx) pairs, so [10, 20, 30] goes right 10, up
		/// 20, right 30. With an even count the pairs are (dx, dy), so [10, 20] goes right 10, up
		/// 20.
		/// </summary>
		private void HLineTo(NumberStack activeValues, GraphicPath lastUri)
		{
			if ((activeValues.Size % 2) == 1)
			{
				double dx = activeValues.PopBottom();
				lastUri.RelativeLineTo(dx, 0);

				while (activeValues.Size > 0)
				{
					double dy = activeValues.PopBottom();
					lastUri.RelativeLineTo(0, dy);
					dx = activeValues.PopBottom();
					lastUri.RelativeLineTo(dx, 0);
				}
			}
			else
			{
				while (activeValues.Size > 0)
				{
					double dx = activeValues.PopBottom();
					lastUri.RelativeLineTo(dx, 0);
					double dy = activeValues.PopBottom();
					lastUri.RelativeLineTo(0, dy);
				}
			}
		}


		/// <summary>
		/// Mirror of HLineTo that starts vertical: [5, 6] goes up 5 and then right 6.
		/// </summary>
		private void VLineTo(NumberStack activeValues, GraphicPath lastUri)
		{
			if ((activeValues.Size % 2) == 1)
			{
				double dy = activeValues.PopBottom();
				lastUri.RelativeLineTo(0, dy);
				while (activeValues.Size > 0)
				{
					double dx = activeValues.PopBottom();
					lastUri.RelativeLineTo(dx, 0);
					dy = activeValues.PopBottom();
					lastUri.RelativeLineTo(0, dy);
				}
			}
			else
			{
				while (activeValues.Size > 0)
				{
					double dy = activeValues.PopBottom();
					lastUri.RelativeLineTo(0, dy);
					double dx = activeValues.PopBottom();
					lastUri.RelativeLineTo(dx, 0);
				}
			}
		}

		/// <summary>
		/// Every six operands, oldest first, form one relative cubic: first control offset, second
		/// control offset, end offset. A remainder below six is cleared.
		/// </summary>
		private void RRCurveTo(NumberStack activeValues, GraphicPath lastUri)
		{
			while (activeValues.Size >= 6)
			{
				var x1 = activeValues.PopBottom();
				var y1 = activeValues.PopBottom();

				var x2 = activeValues.PopBottom();
				var y2 = activeValues.PopBottom();

				var x = activeValues.PopBottom();
				var y = activeValues.PopBottom();

				lastUri.RelativeCurveTo(x1, y1, x2, y2, x, y);
			}

			activeValues.Clear();
		}

		/// <summary>
		/// Six-operand curves are drawn while at least eight operands remain, and the final two
		/// become one relative line. So 8 operands give one curve and one line, and 14 give two
		/// curves and one line.
		/// </summary>
		private void RCurveLine(NumberStack activeValues, GraphicPath lastUri)
		{
			double x1, y1, x2, y2, x, y;

			while (activeValues.Size >= 8)
			{
				x1 = activeValues.PopBottom();
				y1 = activeValues.PopBottom();

				x2 = activeValues.PopBottom();
				y2 = activeValues.PopBottom();

				x = activeValues.PopBottom();
				y = activeValues.PopBottom();

				lastUri.RelativeCurveTo(x1, y1, x2, y2, x, y);
			}

			x = activeValues.PopBottom();
			y = activeValues.PopBottom();

			lastUri.RelativeLineTo(x, y);

			activeValues.Clear();
		}

		/// <summary>
		/// Operand pairs become lines while eight or more operands remain, and the last six become
		/// one curve. So 8 operands give one line and a curve, and 10 give two lines and a curve.
		/// </summary>
		private void RLineCurve(NumberStack activeValues, GraphicPath lastUri)
		{
			double x1, y1, x2, y2, x, y;

			while (activeValues.Size >= 8)
			{
				x = activeValues.PopBottom();
				y = activeValues.PopBottom();
				lastUri.RelativeLineTo(x, y);
			}

			x1 = activeValues.PopBottom();
			y1 = activeValues.PopBottom();

			x2 = activeValues.PopBottom();
			y2 = activeValues.PopBottom();

			x = activeValues.PopBottom();
			y = activeValues.PopBottom();

			lastUri.RelativeCurveTo(x1, y1, x2, y2, x, y);

			activeValues.Clear();
		}

		/// <summary>
		/// An odd count makes the first operand the horizontal offset of the first control point,
		/// for the first curve only. Each curve then takes dy1, dx2, dy2, dy with horizontal start
		/// and end offsets of zero. For example, [3, 10, 5, 5, 10] gives the curve
		/// (3,10),(5,5),(0,10).
		/// </summary>
		private void VVCurveTo(NumberStack activeValues, GraphicPath lastUri)
		{
			double x = 0;

			if ((activeValues.Size % 2) == 1)
			{
				x = activeValues.PopBottom();
			}

			while (activeValues.Size >= 4)
			{
				double y1 = activeValues.PopBottom();

				double x2 = activeValues.PopBottom();
				double y2 = activeValues.PopBottom();

				double y = activeValues.PopBottom();

				lastUri.RelativeCurveTo(x, y1, x2, y2, 0, y);
				x = 0;
			}

			activeValues.Clear();
		}

		/// <summary>
		/// Horizontal counterpart of VVCurveTo. An odd count supplies the first curve's starting
		/// dy, and each curve takes dx1, dx2, dy2, dx with vertical start and end offsets of zero.
		/// </summary>
		private void HHCurveTo(NumberStack activeValues, GraphicPath lastUri)
		{
			double y = 0;

			if ((activeValues.Size % 2) == 1)
			{
				y = activeValues.PopBottom();
			}

			while (activeValues.Size >= 4)
			{
				double x1 = activeValues.PopBottom();

				double x2 = activeValues.PopBottom();
				double y2 = activeValues.PopBottom();

				double x = activeValues.PopBottom();

				lastUri.RelativeCurveTo(x1, y, x2, y2, x, 0);
				y = 0;
			}

			activeValues.Clear();
		}

		/// <summary>
		/// Curves alternate between a vertical and a horizontal start tangent. A count of 4 or 5
		/// above a multiple of 8 draws one vertical-start curve first and then pairs. A count that
		/// is a multiple of 8, or one more, runs only the paired loop. A fifth trailing operand is
		/// popped from the top to fill an offset that is otherwise 0. Any other count draws nothing
		/// and is cleared. For example, [a, b, c, d] gives (0,a),(b,c),(d,0).
		/// </summary>
		private void VHCurveTo(NumberStack activeValues, GraphicPath lastUri)
		{
			int i = activeValues.Size;

			if ((i - 4) % 8 == 0 || (i - 4) % 8 == 1)
			{
				var y = 0.0D;
				if (i == 5)
				{
					y = activeValues.Pop();
				}

				lastUri.RelativeCurveTo(0,
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   y);
				while (activeValues.Size >= 8)
				{
					lastUri.RelativeCurveTo(activeValues.PopBottom(), 0,
							   activeValues.PopBottom(),
							   activeValues.PopBottom(),
							   0,
							   activeValues.PopBottom());

					y = activeValues.Size == 5 ? activeValues.Pop() : 0;
					lastUri.RelativeCurveTo(0,
							   activeValues.PopBottom(),
							   activeValues.PopBottom(),
							   activeValues.PopBottom(),
							   activeValues.PopBottom(),
							   y);
				}
			}
			else if ((i % 8) == 0 || (i % 8) == 1)
			{
				while (activeValues.Size >= 8)
				{
					lastUri.RelativeCurveTo(0,
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   0);


					var y = activeValues.Size == 5 ? activeValues.Pop() : 0;

					lastUri.RelativeCurveTo(activeValues.PopBottom(),
						   0,
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   y,
						   activeValues.PopBottom());
				}
			}
			activeValues.Clear();
		}

		/// <summary>
		/// Mirror of VHCurveTo that starts with a horizontal tangent: [a, b, c, d] gives
		/// (a,0),(b,c),(0,d). The counts accepted and the handling of the extra operand are the
		/// same.
		/// </summary>
		private void HVCurveTo(NumberStack activeValues, GraphicPath lastUri)
		{
			int i = activeValues.Size;

			if ((i - 4) % 8 == 0 || (i - 4) % 8 == 1)
			{
				var y = 0.0D;
				if (i == 5)
				{
					y = activeValues.Pop();
				}

				lastUri.RelativeCurveTo(activeValues.PopBottom(),
						   0,
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   y,
						   activeValues.PopBottom()
				);

				while (activeValues.Size >= 8)
				{
					lastUri.RelativeCurveTo(0,
							   activeValues.PopBottom(),
							   activeValues.PopBottom(),
							   activeValues.PopBottom(),
							   activeValues.PopBottom(),
							   0);

					y = activeValues.Size == 5 ? activeValues.Pop() : 0;

					lastUri.RelativeCurveTo(activeValues.PopBottom(),
								0,
								activeValues.PopBottom(),
								activeValues.PopBottom(),
								y,
								activeValues.PopBottom()
					);

				}
			}
			else if ((i % 8) == 0 || (i % 8) == 1)
			{
				while (activeValues.Size >= 8)
				{
					lastUri.RelativeCurveTo(activeValues.PopBottom(),
						   0,
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   0,
						   activeValues.PopBottom()
					);

					var y = activeValues.Size == 5 ? activeValues.Pop() : 0;

					lastUri.RelativeCurveTo(0,
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   activeValues.PopBottom(),
						   y);

				}
			}

			activeValues.Clear();
		}

		/// <summary>
		/// Twelve operands become two consecutive relative curves. A thirteenth operand left on the
		/// stack is discarded by Clear.
		/// </summary>
		private void Flex(NumberStack activeValues, GraphicPath lastUri)
		{

			var x1 = activeValues.PopBottom();
			var y1 = activeValues.PopBottom();

			var x2 = activeValues.PopBottom();
			var y2 = activeValues.PopBottom();

			var x = activeValues.PopBottom();
			var y = activeValues.PopBottom();

			lastUri.RelativeCurveTo(x1, y1, x2, y2, x, y);

			x1 = activeValues.PopBottom();
			y1 = activeValues.PopBottom();

			x2 = activeValues.PopBottom();
			y2 = activeValues.PopBottom();

			x = activeValues.PopBottom();
			y = activeValues.PopBottom();

			lastUri.RelativeCurveTo(x1, y1, x2, y2, x, y);

			activeValues.Clear();
		}
		/// <summary>
		/// Read by position as o1..o7, not by the local names. The first curve is
		/// (o1,0),(o2,o3),(o4,0) and the second is (o5,0),(o6,-o3),(o7,0). The -o3 returns the pen
		/// to the starting height.
		/// </summary>
		private void HFlex(NumberStack activeValues, GraphicPath lastUri)
		{
			double dx2 = activeValues.PopBottom();
			double dy2 = activeValues.PopBottom();

			double dx3 = activeValues.PopBottom();
			double dy3 = activeValues.PopBottom();

			double dx4 = activeValues.PopBottom();
			double dy4 = activeValues.PopBottom();

			double dx5 = activeValues.PopBottom();

			lastUri.RelativeCurveTo(dx2, 0, dy2, dx3, dy3, 0);

			lastUri.RelativeCurveTo(dx4, 0, dy4, -dx3, dx5, 0);

			activeValues.Clear();
		}
		/// <summary>
		/// Ten operands give five offsets, and their sums dx6/dy6 decide which axis the eleventh
		/// operand d6 moves along. For example, with sums (100, 10), |100| &gt; |10|, so the end
		/// offset is (d6, -10) and the pen returns to the starting y. Otherwise the end offset is
		/// (-dx6, d6).
		/// </summary>
		private void Flex1(NumberStack activeValues, GraphicPath lastUri)
		{
			var dx1 = activeValues.PopBottom();
			var dy1 = activeValues.PopBottom();

			var dx2 = activeValues.PopBottom();
			var dy2 = activeValues.PopBottom();

			var dx3 = activeValues.PopBottom();
			var dy3 = activeValues.PopBottom();

			var dx4 = activeValues.PopBottom();
			var dy4 = activeValues.PopBottom();

			var dx5 = activeValues.PopBottom();
			var dy5 = activeValues.PopBottom();

			var dx6 = dx1 + dx2 + dx3 + dx4 + dx5;
			var dy6 = dy1 + dy2 + dy3 + dy4 + dy5;

			var d6 = activeValues.PopBottom();

			double dx, dy;

			if (Math.Abs(dx6) > Math.Abs(dy6))
			{
				dx = d6;
				dy = -dy6;
			}
			else
			{
				dx = -dx6;
				dy = d6;
			}

			lastUri.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
			lastUri.RelativeCurveTo(dx4, dy4, dx5, dy5, dx, dy);

			activeValues.Clear();
		}

		/// <summary>
		/// Nine operands. The second curve ends at y offset -(dy1+dy2+dy5), so both curves together
		/// return to the starting height. For example, dy1=5, dy2=3 and dy5=-2 give an end y of -6.
		/// </summary>
		private void HFlex1(NumberStack activeValues, GraphicPath lastUri)
		{
			var dx1 = activeValues.PopBottom();
			var dy1 = activeValues.PopBottom();

			var dx2 = activeValues.PopBottom();
			var dy2 = activeValues.PopBottom();

			var dx3 = activeValues.PopBottom();

			var dx4 = activeValues.PopBottom();

			var dx5 = activeValues.PopBottom();
			var dy5 = activeValues.PopBottom();

			var dx6 = activeValues.PopBottom();

			lastUri.RelativeCurveTo(dx1, dy1, dx2, dy2, dx3, 0);

			lastUri.RelativeCurveTo(dx4, 0, dx5, dy5, dx6, -(dy1 + dy2 + dy5));

			activeValues.Clear();
		}

		/// <summary>
		/// When ReadSeacOperands yields two component charstrings, the charstring for the third of
		/// the last four operands is drawn first. The charstring for the fourth is drawn after a
		/// move to the first two operands. Both run through TranslateNested, so each takes one
		/// nesting level.
		/// </summary>
		private void EndChar(int activeValues, NumberStack lastUri, ref int activeGenerator, GraphicPath nameCollection)
		{
			byte[] blendCalls;
			byte[] activeLine;
			double validationResult;
			double offsetY;

			ReadSeacOperands(lastUri, out blendCalls, out activeLine, out validationResult, out offsetY);

			if (blendCalls != null && activeLine != null)
			{
				//
				// Use subroutine reserved for flex character rendering
				//
				TranslateNested(activeLine, activeValues, lastUri, ref activeGenerator, nameCollection);
				// The move is absolute, not relative: it places the second component at (first
				// operand, second operand) in font units.
				nameCollection.MoveTo(validationResult, offsetY);

				// The second component declares its own stems, so mask sizing restarts from zero.
				activeGenerator = 0;

				// execute subroutine
				TranslateNested(blendCalls, activeValues, lastUri, ref activeGenerator, nameCollection);
			}
		}

		/// <summary>
		/// At least four operands are needed. Extra operands below the last four are dropped from
		/// the bottom, leaving x offset, y offset and two character codes in that order. Each code
		/// is mapped to a glyph through GetStandardEncodingGlyph and its charstring fetched. With
		/// fewer than four operands both outputs stay null and the offsets stay 0.
		/// </summary>
		private void ReadSeacOperands(NumberStack activeValues, out byte[] lastUri, out byte[] activeGenerator, out double nameCollection, out double activePath)
		{
			var validationResult = 0;
			var initializedBuilders = 0;

			lastUri = activeGenerator = null;
			nameCollection = activePath = 0;

			if (activeValues.Size >= 4)
			{
				while (activeValues.Size >= 5)
				{
					activeValues.PopBottom();
				}

				nameCollection = activeValues.PopBottom();
				activePath = activeValues.PopBottom();
				initializedBuilders = (int)activeValues.PopBottom();
				validationResult = (int)activeValues.PopBottom();

				validationResult = this.font.GetStandardEncodingGlyph(validationResult);
				lastUri = this.font.GetCharString(validationResult);

				initializedBuilders = this.font.GetStandardEncodingGlyph(initializedBuilders);
				activeGenerator = this.font.GetCharString(initializedBuilders);
			}
		}

		/// <summary>
		/// Pops the subroutine number from the top of the stack and looks it up among the local
		/// subroutines for this key. A null result skips the call, but the number is still
		/// consumed.
		/// </summary>
		private void CallSubr(int activeValues, NumberStack lastUri, ref int activeGenerator, GraphicPath nameCollection)
		{
			var validationResult = (int)lastUri.Pop();

			var bytes = this.font.GetLocalSubroutine(activeValues, validationResult, true);

			if (bytes != null)
			{
				TranslateNested(bytes, activeValues, lastUri, ref activeGenerator, nameCollection);
			}
		}

		/// <summary>
		/// Works like CallSubr but searches the global subroutines. The key is still passed on so
		/// local calls made inside the global subroutine resolve correctly.
		/// </summary>
		private void CallGSubr(int activeValues, NumberStack lastUri, ref int activeGenerator, GraphicPath nameCollection)
		{
			var validationResult = (int)lastUri.Pop();

			var bytes = this.font.GetGlobalSubroutine(validationResult, true);
			if (bytes != null)
			{
				TranslateNested(bytes, activeValues, lastUri, ref activeGenerator, nameCollection);
			}
		}

		/// <summary>
		/// Every recursive entry, whether a subroutine or a seac component, goes through here so
		/// the depth check sees all of them. The finally block lowers the depth even when an inner
		/// level throws.
		/// </summary>
		private void TranslateNested(byte[] charString, int key, NumberStack stack, ref int stemCount, GraphicPath path)
		{
			// Exceeding the limit throws, and ReadGlyph turns that into an empty glyph. This
			// stops a subroutine that calls itself from recursing without end.
			if (nestingDepth >= MaxNestingDepth)
			{
				throw new InvalidOperationException("Charstring nesting is too deep.");
			}

			nestingDepth++;
			try
			{
				Translate(charString, key, stack, ref stemCount, path);
			}
			finally
			{
				nestingDepth--;
			}
		}

		#endregion

		#region // Specification appendix functions

		/// <summary>
		/// Logical and.
		/// </summary>
		private void And(NumberStack activeValues)
		{
			// The top of the stack is v2. Any nonzero value counts as true, and the result pushed
			// is 1 or 0.
			var v2 = activeValues.Pop();
			var v1 = activeValues.Pop();

			if (v2 != 0 && v1 != 0)
			{
				activeValues.Push(1);
			}
			else
			{
				activeValues.Push(0);
			}
		}

		/// <summary>
		/// Pushes 1 when either of the top two operands is nonzero, and 0 otherwise.
		/// </summary>
		private void Or(NumberStack activeValues)
		{
			var v2 = activeValues.Pop();
			var v1 = activeValues.Pop();

			if (v1 != 0 || v2 != 0)
			{
				activeValues.Push(1);

				return;
			}

			activeValues.Push(0);
		}

		/// <summary>
		/// Logical not.
		/// </summary>
		private void Not(NumberStack activeValues)
		{
			// Nonzero becomes 0 and zero becomes 1.
			var v = activeValues.Pop();

			if (v != 0)
			{
				activeValues.Push(0);
			}
			else
			{
				activeValues.Push(1);
			}
		}

		/// <summary>
		/// Exact double comparison of the top two operands: 1 when equal, 0 otherwise.
		/// </summary>
		private void Eq(NumberStack activeValues)
		{
			var v2 = activeValues.Pop();
			var v1 = activeValues.Pop();

			if (v1 == v2)
			{
				activeValues.Push(1);
			}
			else
			{
				activeValues.Push(0);
			}
		}

		/// <summary>
		/// Pops in the order v2, v1, v3, v4 and pushes v3 when v1 &gt; v2, else v4. For example,
		/// with [s1, s2, 5, 3] and the top last, v2=3 and v1=5, so s2 is pushed.
		/// </summary>
		private void IfElse(NumberStack activeValues)
		{
			var v2 = activeValues.Pop();
			var v1 = activeValues.Pop();
			var v3 = activeValues.Pop();
			var v4 = activeValues.Pop();

			if (v1 > v2)
			{
				activeValues.Push(v3);
			}
			else
			{
				activeValues.Push(v4);
			}
		}

		/// <summary>
		/// The top is the index and the value lies beneath it. An out-of-range index consumes both
		/// without storing anything.
		/// </summary>
		private void Put(NumberStack activeValues)
		{
			var index = (int)activeValues.Pop();
			var value = activeValues.Pop();

			if (index >= 0 && index < transientArray.Length)
			{
				transientArray[index] = value;
			}
		}

		/// <summary>
		/// An out-of-range index pushes nothing, so the stack shrinks by one. Slots never written
		/// read as 0.
		/// </summary>
		private void Get(NumberStack activeValues)
		{
			var index = (int)activeValues.Pop();

			if (index >= 0 && index < transientArray.Length)
			{
				activeValues.Push(transientArray[index]);
			}
		}

		private void Abs(NumberStack activeValues)
		{
			var b = activeValues.Pop();

			activeValues.Push(Math.Abs(b));
		}

		private void Add(NumberStack activeValues)
		{
			var b = activeValues.Pop();
			var a = activeValues.Pop();
			activeValues.Push(a + b);
		}

		/// <summary>
		/// Computes the second value minus the top value, so [7, 2] gives 5. Add and Mul use the
		/// same pop order.
		/// </summary>
		private void Sub(NumberStack activeValues)
		{
			var b = activeValues.Pop();
			var a = activeValues.Pop();
			activeValues.Push(a - b);
		}

		/// <summary>
		/// A zero divisor pushes 0 instead of infinity or NaN. Otherwise [9, 3] gives 3.
		/// </summary>
		private void Div(NumberStack activeValues)
		{
			var b = activeValues.Pop();
			var a = activeValues.Pop();

			if (b == 0)
			{
				activeValues.Push(0);
				return;
			}

			activeValues.Push(a / b);
		}

		private void Neg(NumberStack activeValues)
		{
			var a = activeValues.Pop();

			activeValues.Push(-a);
		}

		/// <summary>
		/// The pushed value is never 0: a zero draw is replaced by 1.
		/// </summary>
		private void RandomValue(NumberStack activeValues)
		{
			// use System.Random local for thread safety
			var random = new Random();
			double number = (float)random.NextDouble();
			if (number == 0)
			{
				number = 1;
			}
			activeValues.Push(number);
		}

		private void Mul(NumberStack activeValues)
		{
			var b = activeValues.Pop();
			var a = activeValues.Pop();

			activeValues.Push(b * a);
		}

		/// <summary>
		/// A negative input is clamped to 0, so the result is never NaN. The root is rounded to
		/// float precision.
		/// </summary>
		private void Sqrt(NumberStack activeValues)
		{
			var a = activeValues.Pop();

			if (a < 0)
			{
				a = 0;
			}

			activeValues.Push((float)Math.Sqrt(a));
		}

		private void Drop(NumberStack activeValues)
		{
			activeValues.Pop();
		}

		/// <summary>
		/// Swaps the top two operands: [a, b] becomes [b, a].
		/// </summary>
		private void Exch(NumberStack activeValues)
		{
			var b = activeValues.Pop();
			var a = activeValues.Pop();

			activeValues.Push(b);
			activeValues.Push(a);
		}

		/// <summary>
		/// Pushes the element at position Size - index - 1 after the index is popped. An index of 0
		/// therefore copies the top, and a negative or too-large index falls back to 0. For
		/// example, with Size 3 and index 2, position 0 is read.
		/// </summary>
		private void Index(NumberStack activeValues)
		{
			var index = (int)activeValues.Pop();

			if (index < 0 || index >= activeValues.Size)
			{
				index = 0;
			}

			activeValues.Push(activeValues[activeValues.Size - index - 1]);
		}

		/// <summary>
		/// The top is the shift j and beneath it the count i. Both are consumed, and no roll
		/// happens when i ≤ 0.
		/// </summary>
		private void Roll(NumberStack activeValues)
		{
			var j = (int)activeValues.Pop();
			var i = (int)activeValues.Pop();

			if (i > 0)
			{
				activeValues.Roll(i, j);
			}
		}

		private void Dup(NumberStack activeValues)
		{
			activeValues.Push(activeValues.Peek());
		}

		#endregion
	}
}
