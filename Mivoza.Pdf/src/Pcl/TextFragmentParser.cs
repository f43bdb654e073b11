/*
 * Extracts text fragments from content streams by tracking graphics and text state operator by
 * operator. HandleOperator dispatches each operator. Show operators decode string bytes into
 * glyphs through a per-font FontTextDecoder cached in the shared TextParserContext, build a
 * PdfTextFragment, pass it to HandleFragment, and then let FillGlyphPositions compute glyph boxes,
 * advance the text line matrix and build the text with inferred spaces. Form XObjects are parsed
 * by a nested StyledTextFragmentParser that shares the context and the active-form list, and its
 * fragments are appended. StyledTextFragmentParser adds colour and line-style tracking and sets
 * each fragment's brush and pen.
 */
namespace Mivoza.Pdf.Pcl
{
    using System;
    using System.Linq;
    using System.Text;

    using System.Collections.Generic;

    using Mivoza.Pdf.Content;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Graphics.Operators;
    using Mivoza.Pdf.Graphics.Text;

    using Mivoza.Pdf.Core.Encodings;

    /// <summary>
    /// Content stream parser that extracts text fragments from a PDF content stream.
    /// </summary>
    internal class TextFragmentParser : PdfContentParser
    {
        /// <summary>
        /// Text fragments extracted so far.
        /// </summary>
        protected List<PdfTextFragment> fragments;

        /// <summary>
        /// Set to each operator that passes validation and reaches the end of this class's
        /// HandleOperator.
        /// </summary>
        private PdfContentStreamOperatorType lastOperator;

        /// <summary>
        /// Form XObjects being parsed along the current nesting chain; nested parsers receive this
        /// same list, so a form that draws itself, directly or through other forms, is skipped
        /// instead of recursing.
        /// </summary>
        private List<object> activeForms;

        /// <summary>
        /// Initializes a new instance of the TextFragmentParser class.
        /// </summary>
        public TextFragmentParser()
        {
            // Each parser starts with its own lists; a nested form parser has its activeForms
            // replaced by the parent's.
            fragments = new List<PdfTextFragment>();
            lastOperator = PdfContentStreamOperatorType.Stroke;
            activeForms = new List<object>();
        }

        /// <summary>
        /// Initializes a new instance of the TextFragmentParser class with a start graphics state.
        /// </summary>
        /// <param name="state">Initial graphics state of parser.</param>
        internal TextFragmentParser(PdfGraphicsState state)
            : base(state)
        {
            fragments = new List<PdfTextFragment>();
            lastOperator = PdfContentStreamOperatorType.Stroke;
            activeForms = new List<object>();
        }

        /// <summary>
        /// Gets the extracted text fragments.
        /// </summary>
        internal List<PdfTextFragment> Fragments
        {
            // Returns the live list, not a copy, so changes made through it affect the fragments
            // this parser holds and appends to.
            get
            {
                return fragments;
            }
        }

        /// <summary>
        /// Overridden method of PdfContentParser class.
        /// </summary>
        /// <param name="op">PdfContentStreamOperatorType enumeration.</param>
        /// <param name="doubleOperands">Operands.</param>
        /// <param name="objectOperands">Object operands.</param>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Operators rejected by the base validity check change no state and do not update
            // lastOperator.
            if (!IsValidOperator(op, doubleOperands, objectOperands))
            {
                return;
            }

            var rt = context as TextParserContext;
            // The top of the state stack; handlers below change it in place, so changes last until
            // a Q pops it.
            var gs = graphicsState.Peek();

            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes a new state built from the current one; later changes go to that state
                // until the matching Q pops it.
                graphicsState.Push(new PdfGraphicsState(gs));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                graphicsState.Pop();
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                HandleConcatenateMatrix(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                HandleBeginText(gs);
            }
            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                HandleSetTextMatrix(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                HandleMoveTextPosition(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                HandleMoveTextPositionSetLeading(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                HandleMoveStartNextTextLine(gs);
            }
            else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
            {
                HandleSetCharacterSpacing(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetWordSpacing)
            {
                HandleSetWordSpacing(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
            {
                HandleSetTextHorizontalScaling(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextLeading)
            {
                HandleSetTextLeading(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                HandleSetTextRendering(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextRise)
            {
                HandleSetTextRise(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Inline image data goes to the base handler with the current resources; no text
                // fragment results.
                HandleInlineImage(new PdfContentStreamContainer(rt.Resources as PdfCosDictionaryContainer), null, false);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                rt = context as TextParserContext;

                var res = rt.Resources;
                var name = objectOperands[0] as PdfCosName;
                // An unknown name yields null and the operator is ignored.
                var xobject = FindXObjectInResources(res, name);

                if (xobject != null)
                {
                    var subtype = xobject.GetStringValue("/Subtype", "");

                    // Only forms are descended into, and the check uses reference identity: a form
                    // already on the active chain is skipped, while a distinct form with equal
                    // content still parses.
                    if (subtype == "/Form" && !activeForms.Any(f => ReferenceEquals(f, xobject)))
                    {
                        var matrix = xobject[PdfNames.Matrix] as PdfCosArray;

                        if (matrix != null)
                        {
                            // The form's /Matrix is multiplied into the CTM of a new state built
                            // from the current one; without /Matrix, the current state object
                            // itself is passed to the child parser.
                            var csm = new PdfMatrix(matrix.ToDoubleArray());
                            gs = new PdfGraphicsState(gs);
                            gs.CTM.Multiply(csm);
                        }

                        // The child is always the styled parser, even under a plain
                        // TextFragmentParser, so fragments from forms carry brush and pen.
                        var pdfContentParser = new StyledTextFragmentParser(gs);
                        ((TextFragmentParser)pdfContentParser).activeForms = activeForms;
                        activeForms.Add(xobject);
                        xobject[PdfNames.Parent] = res;
                        // The child shares this context, so switching Resources lets the form's
                        // names resolve and the font caches be reused. The finally block restores
                        // the outer resources and clears /Parent even when parsing throws.
                        rt.Resources = xobject as PdfCosDictionary;
                        pdfContentParser.Context = rt;
                        try
                        {
                            pdfContentParser.ParseContent(xobject.DecodedStream, true, true);
                        }
                        finally
                        {
                            // The form was added last, so removing the last entry keeps additions
                            // and removals balanced.
                            activeForms.RemoveAt(activeForms.Count - 1);
                            xobject[PdfNames.Parent] = null;
                            rt.Resources = res;
                        }

                        // Child fragments are appended after the nested parse, following those
                        // already collected here.
                        for (var i = 0; i < pdfContentParser.Fragments.Count; i++)
                        {
                            fragments.Add(pdfContentParser.Fragments[i]);
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                rt = context as TextParserContext;

                // Tf operands: the font name comes first and the size second; a non-name operand
                // leaves an empty font ID.
                gs.FontSize = doubleOperands[1];
                var fontID = objectOperands[0] as PdfCosName;
                gs.FontDictionaryID = fontID != null ? fontID.Value : "";
                // A font that is not found leaves FontDictionary null, and show operators then
                // produce no fragment until the next successful Tf.
                gs.FontDictionary = FindFontInResources(rt.Resources, fontID);

                if (gs.FontDictionary != null)
                {
                    if (!rt.FontSerializers.ContainsKey(gs.FontDictionary))
                    {
                        // One decoder per font dictionary, cached in the shared context and reused
                        // by every later Tf and every nested form that selects the same
                        // dictionary.
                        rt.FontSerializers[gs.FontDictionary] = new FontTextDecoder((PdfCosDictionary)gs.FontDictionary, rt.Encodings);
                    }

                    if (!rt.FontMetrics.ContainsKey(gs.FontDictionary))
                    {
                        // Metrics are built from the decoder's encoding, so the decoder must exist
                        // first. A null result is not cached, so each later Tf tries again, and
                        // text shown meanwhile gets no glyph positions and no Text from
                        // FillGlyphPositions.
                        var font = PdfFontMetrics.CreateFromDictionary(gs.FontDictionary, rt.FontSerializers[gs.FontDictionary].FontEncoding);
                        if (font != null)
                        {
                            rt.FontMetrics[gs.FontDictionary] = font;
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.ShowText)
            {
                var str = objectOperands[0] as PdfCosString;
                HandleTextOperator(gs, context as TextParserContext, str, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText3)
            {
                // The ' operator moves to the next line before showing, the same as T* followed by
                // Tj.
                HandleMoveStartNextTextLine(gs);

                var str = objectOperands[0] as PdfCosString;
                HandleTextOperator(gs, context as TextParserContext, str, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText4)
            {
                // For the " operator, the operand at index 1 sets word spacing and the one at
                // index 2 sets character spacing, both before the line move; they stay in the
                // state for later text.
                gs.WordSpacing = doubleOperands[1];
                gs.CharacterSpacing = doubleOperands[2];

                HandleMoveStartNextTextLine(gs);

                var str = objectOperands[0] as PdfCosString;
                HandleTextOperator(gs, context as TextParserContext, str, op);
            }
            else if (op == PdfContentStreamOperatorType.ShowText2)
            {
                var arr = objectOperands[0] as PdfCosArray;

                rt = context as TextParserContext;

                // Without a decoder for the current font, the whole TJ is skipped: no fragment is
                // made and the text position does not advance.
                if (gs.FontDictionary != null && rt.FontSerializers.ContainsKey(gs.FontDictionary))
                {
                    var glyphs = new List<PdfTextGlyph>();

                    var fs = rt.FontSerializers[gs.FontDictionary];

                    // x sums every kerning number so far and becomes the offset of the next
                    // string's glyphs; xm holds only the numbers after the most recent string. For
                    // [(A) 120 (B) -30 50], A's glyphs get 0, B's get 120, and xm ends at 20.
                    double x = 0, xm = 0;
                    for (var i = 0; i < arr.Length; i++)
                    {
                        var str = arr[i] as PdfCosString;

                        if (str != null)
                        {
                            var probe = fs.Decode(str.BinaryValue);
                            for (var j = 0; j < probe.Count; j++)
                            {
                                // GlyphCorners[0].X temporarily carries the summed TJ kerning
                                // before this string. FillGlyphPositions reads it as an offset and
                                // then overwrites it with a real position.
                                probe[j].GlyphCorners[0].X = x;
                            }

                            xm = 0;
                            glyphs.AddRange(probe);
                        }
                        else
                        {
                            var number = arr[i] as PdfCosNumber;
                            if (number != null)
                            {
                                x += number.Value;
                                xm += number.Value;
                            }
                        }
                    }

                    // Every string of the array goes into one fragment. Its transformed size uses
                    // the vertical scale of CTM times Tm, so size 12 under a scale of 2 gives 24.
                    var m = new PdfMatrix(gs.CTM);

                    m.Multiply(gs.Tm);
                    var point = m.GetScaleFactors();

                    var ti = new PdfTextFragment();

                    ti.FontSize = gs.FontSize;
                    ti.TransformedFontSize = gs.FontSize * point.Y;
                    ti.PostScriptFontName = gs.GetBaseFontName();
                    ti.FontDictionary = gs.FontDictionary;
                    ti.Glyphs = new PdfTextGlyphCollection(glyphs);

                    // The fragment is listed before HandleFragment and FillGlyphPositions run, so
                    // they change the object already held in the list.
                    fragments.Add(ti);

                    HandleFragment(ti, gs);

                    if (rt.FontMetrics.ContainsKey(gs.FontDictionary))
                    {
                        var font = rt.FontMetrics[(PdfCosDictionary)gs.FontDictionary];

                        FillGlyphPositions(ti, gs, font, rt.ExtractionOptions);
                    }

                    // Trailing kerning is not covered by the glyph advance in FillGlyphPositions, so
                    // it is applied to Tlm here. A positive number moves the pen left by number /
                    // 1000 of the font size.
                    if (xm != 0)
                    {
                        gs.Tlm.Translate(-xm * gs.FontSize / 1000 * gs.HorizontalScaling, 0);
                    }
                }
            }
            lastOperator = op;
        }

        #region internal methods
        /// <summary>
        /// Handles text operator.
        /// </summary>
        /// <param name="state">Graphics state of parser</param>
        /// <param name="parserContext">Context of parser</param>
        /// <param name="text">Text to show</param>
        /// <param name="operatorType">Type of text show operator</param>
        protected internal virtual void HandleTextOperator(PdfGraphicsState state, TextParserContext parserContext, PdfCosString text, PdfContentStreamOperatorType operatorType)
        {
            var arr = text.BinaryValue;

            // Works like TJ with a single string and no kerning numbers; a font without a decoder
            // produces no fragment and leaves the text position where it was.
            if (state.FontDictionary != null && parserContext.FontSerializers.ContainsKey(state.FontDictionary))
            {
                var fs = parserContext.FontSerializers[state.FontDictionary];

                var glyphs = fs.Decode(arr);

                var m = new PdfMatrix(state.CTM);

                m.Multiply(state.Tm);

                var point = m.GetScaleFactors();

                var ti = new PdfTextFragment();

                ti.FontSize = state.FontSize;
                ti.TransformedFontSize = state.FontSize * point.Y;
                ti.PostScriptFontName = state.GetBaseFontName();
                ti.FontDictionary = state.FontDictionary;
                ti.Glyphs = new PdfTextGlyphCollection(glyphs);

                fragments.Add(ti);

                HandleFragment(ti, state);

                if (parserContext.FontMetrics.ContainsKey(state.FontDictionary))
                {
                    var font = parserContext.FontMetrics[state.FontDictionary];

                    FillGlyphPositions(ti, state, font, parserContext.ExtractionOptions);
                }
            }
        }
        #endregion

        #region protected methods
        /// <summary>
        /// When overriden in derived class, handles PdfTextFragment extraction and modification.
        /// </summary>
        /// <param name="fragment">PdfTextFragment object to handle.</param>
        /// <param name="state">Graphics state of parser.</param>
        protected virtual void HandleFragment(PdfTextFragment fragment, PdfGraphicsState state)
        {
        }

        /// <summary>
        /// Fills glyph positions and text of a fragment.
        /// </summary>
        /// <param name="fragment">Text fragment</param>
        /// <param name="state">Graphics state</param>
        /// <param name="fontMetrics">Current font metrics</param>
        /// <param name="options">Text extraction options</param>
        protected void FillGlyphPositions(PdfTextFragment fragment, PdfGraphicsState state, PdfFontMetrics fontMetrics, PdfTextExtractionOptions options)
        {
            var gs = fragment.Glyphs;

            double tx = 0, wx = 0;

            // Box height in glyph units is the font's ascent, or 750 when the ascent is 1 or less;
            // at size 12, a height of 750 gives a box 9 units tall.
            var maxy = fontMetrics.Ascent > 1 ? fontMetrics.Ascent : 750;

            // Widths are in thousandths of text space units; fontScale converts them, so size 12
            // gives 0.012 per unit.
            var fontScale = state.FontSize / 1000;

            var widths = new double[gs.Count * 2];

            var m = new PdfMatrix(state.CTM);

            m.Multiply(state.Tlm);
            // Boxes are mapped through CTM times Tlm with a translation by the text rise; the rise
            // moves the boxes but not the advance computed below.
            m.Translate(0, state.TextRise);

            PdfPoint[] points = null;
            for (var i = 0; i < gs.Count; i++)
            {
                points = gs[i].GlyphCorners;

                // The advance in glyph units is the character width plus Tc converted from text
                // space: Tc 0.5 at size 10 adds 50. Tw is added only for a one-byte code 32.
                wx = fontMetrics.GetCharWidth(gs[i].CharCode) + state.CharacterSpacing * 1000 / state.FontSize;
                if (gs[i].CharCode == '\u0020' && gs[i].CharCodeSize == 1)
                {
                    wx += state.WordSpacing * 1000 / state.FontSize;
                }
                // widths holds a pair per glyph: the start offset (the running advance less the
                // kerning carried in corner 0) and the advance.
                widths[2 * i] = (tx - points[0].X);
                widths[2 * i + 1] = wx;

                // Corner 0 was read as kerning above and is overwritten here with the left edge;
                // the four corners form the glyph box in text space until TransformPoints maps
                // them in place.
                points[0].X = (tx - points[0].X) * fontScale * state.HorizontalScaling;
                points[0].Y = 0;
                points[1].X = points[0].X + wx * fontScale * state.HorizontalScaling;
                points[1].Y = 0;
                points[2].X = points[1].X;
                points[2].Y = maxy * fontScale;
                points[3].X = points[0].X;
                points[3].Y = maxy * fontScale;

                tx += wx;
                m.TransformPoints(points);
            }

            var twx = 0.0;

            if (gs.Count > 0)
            {
                // The end of the last glyph is its start plus its advance, so kerning before the
                // last string is included and kerning after it is not.
                twx = widths[widths.Length - 2] + widths[widths.Length - 1];
            }

            // The advance moves Tlm, not Tm, so the next show operator starts after this text.
            state.Tlm.Translate(twx * fontScale * state.HorizontalScaling, 0);

            // Filtering runs after Tlm has moved, so glyphs dropped for lying outside the bounds
            // still count toward the text position.
            if (options != null && options.StandardExtractionBounds != null)
            {
                widths = FilterGlyphsInRectangle(gs, options.StandardExtractionBounds, options.IncludePartialMatches, widths);
            }

            var chars = new StringBuilder();
            var indexes = new List<int>();
            for (int i = 0; i < widths.Length; i += 2)
            {
                // A gap of more than 170 glyph units between a glyph's start and the previous
                // glyph's end adds a space, unless either glyph is a space. A previous glyph
                // starting at 0 with width 500 and a next glyph at 700 leave a gap of 200.
                if (i != 0 && (widths[i] - (widths[i - 2] + widths[i - 1])) > 170 && gs[i / 2].Text != " " && gs[(i - 2) / 2].Text != " ")
                {
                    chars.Append(" ");
                    indexes.Add(i / 2);
                }

                chars.Append(gs[i / 2].Text);
            }

            for (int i = 0; i < indexes.Count; i++)
            {
                // Each earlier insertion shifts later glyphs by one, hence the + i: spaces before
                // glyphs 2 and 5 are inserted at 2 and then 6.
                InsertSpaceGlyph(gs, indexes[i] + i);
            }

            fragment.Text = chars.ToString();
        }
        #endregion

        #region private methos
        private void InsertSpaceGlyph(PdfTextGlyphCollection glyphs, int index)
        {
            var gl = new PdfTextGlyph()
            {
                Text = " ",
                CharCode = 0,
                CharCodeSize = 1,
                GlyphCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() }
            };

            // With no previous glyph, the box starts at x 0 and takes its heights from the first
            // glyph's left edge.
            if (index == 0)
            {
                gl.GlyphCorners[0].X = 0;
                gl.GlyphCorners[0].Y = glyphs[0].GlyphCorners[0].Y;
                gl.GlyphCorners[1].X = glyphs[0].GlyphCorners[0].X;
                gl.GlyphCorners[1].Y = glyphs[0].GlyphCorners[0].Y;
                gl.GlyphCorners[2].X = glyphs[0].GlyphCorners[3].X;
                gl.GlyphCorners[2].Y = glyphs[0].GlyphCorners[3].Y;
                gl.GlyphCorners[3].X = 0;
                gl.GlyphCorners[3].Y = glyphs[0].GlyphCorners[3].Y;
            }
            else
            {
                // The space box spans from the previous glyph's right edge to the next glyph's
                // left edge.
                gl.GlyphCorners[0].X = glyphs[index - 1].GlyphCorners[1].X;
                gl.GlyphCorners[0].Y = glyphs[index - 1].GlyphCorners[1].Y;
                gl.GlyphCorners[1].X = glyphs[index].GlyphCorners[0].X;
                gl.GlyphCorners[1].Y = glyphs[index].GlyphCorners[0].Y;
                gl.GlyphCorners[2].X = glyphs[index].GlyphCorners[3].X;
                gl.GlyphCorners[2].Y = glyphs[index].GlyphCorners[3].Y;
                gl.GlyphCorners[3].X = glyphs[index - 1].GlyphCorners[2].X;
                gl.GlyphCorners[3].Y = glyphs[index - 1].GlyphCorners[2].Y;
            }


            glyphs.InsertGlyph(index, gl);

        }

        private double[] FilterGlyphsInRectangle(PdfTextGlyphCollection glyphs, PdfStandardRectangle rectangle, bool includePartialMatches, double[] widths)
        {
            var count = 0;
            var list = new List<double>(widths.Length);
            // Walks backwards so that removing a glyph does not shift glyphs not yet visited;
            // inserting each kept pair at the front leaves the list in original order.
            for (int i = glyphs.Count - 1; i >= 0; i--)
            {
                count = 0;
                for (int j = 0; j < glyphs[i].GlyphCorners.Length; j++)
                {
                    // Corners are already in page space here. With partial matches, one corner
                    // inside is enough; otherwise all four must be inside.
                    if (rectangle.IsPointInRectangle(glyphs[i].GlyphCorners[j]))
                    {
                        count++;
                        if (includePartialMatches)
                        {
                            break;
                        }
                    }
                }
                if (count == 4 || (count > 0 && includePartialMatches != false))
                {
                    list.Insert(0, widths[2 * i]);
                    list.Insert(1, widths[2 * i + 1]);
                }
                else
                {
                    glyphs.RemoveGlyphAt(i);
                }
            }
            widths = list.ToArray();
            if (widths.Length > 0)
            {
                // Re-bases start offsets on the first kept glyph, so kept starts 600 and 1100
                // become 0 and 500 and the space test compares offsets within the kept text.
                var startOffset = widths[0];

                for (var i = 0; i < widths.Length; i += 2)
                {
                    widths[i] = widths[i] - startOffset;
                }
            }
            return widths;
        }
        #endregion
    }

    /// <summary>
    /// Text extraction parser that also tracks colors, line width, line cap and line join.
    /// </summary>
    internal class StyledTextFragmentParser : TextFragmentParser
    {
        /// <summary>
        /// Initializes a new instance of the StyledTextFragmentParser class.
        /// </summary>
        public StyledTextFragmentParser()
        {
        }

        /// <summary>
        /// Initializes a new instance of the StyledTextFragmentParser class with a start graphics state.
        /// </summary>
        /// <param name="state">Initial graphics state of parser.</param>
        internal StyledTextFragmentParser(PdfGraphicsState state)
            : base(state)
        {
        }

        /// <summary>
        /// Overridden method of PdfContentParser class.
        /// </summary>
        /// <param name="op">PdfContentStreamOperatorType enumeration.</param>
        /// <param name="doubleOperands">Operands.</param>
        /// <param name="objectOperands">Object operands.</param>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Colour, line-style and CTM operators are handled here; everything else goes to the
            // base handler, which checks validity again and handles text and forms.
            if (!IsValidOperator(op, doubleOperands, objectOperands))
            {
                return;
            }

            var rt = context as TextParserContext;
            var gs = graphicsState.Peek();

            if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                // The colour space name resolves against the current resources, which are the
                // form's own while a form is being parsed.
                HandleSetStrokeColorSpace(gs, rt.Resources, objectOperands[0] as PdfCosName);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                HandleSetFillColorSpace(gs, rt.Resources, objectOperands[0] as PdfCosName);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColor ||
               op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // SC and SCN share one handler, as do sc and scn.
                HandleSetStrokeColor(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColor ||
               op == PdfContentStreamOperatorType.SetFillColorN)
            {
                HandleSetFillColor(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                HandleSetRgbStroke(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                HandleSetRgbFill(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                HandleSetCmykStroke(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                HandleSetCmykFill(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                HandleSetGrayStroke(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                HandleSetGrayFill(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                HandleConcatenateMatrix(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                HandleSetLineWidth(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                HandleSetLineCap(gs, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                HandleSetLineJoin(gs, doubleOperands);
            }
            else
            {
                base.HandleOperator(op, doubleOperands, objectOperands);
            }
        }

        /// <summary>
        /// Sets the brush and pen of a text fragment from the graphics state.
        /// </summary>
        /// <param name="fragment">Text to show.</param>
        /// <param name="state">Graphics state of parser.</param>
        protected override void HandleFragment(PdfTextFragment fragment, PdfGraphicsState state)
        {
            // Fill modes set the brush and stroke modes set the pen, so the fill-and-stroke modes
            // set both and the remaining modes set neither. With no colour space or colour, the
            // property is left as it was.
            if (state.TextRenderingMode == PdfTextRenderingMode.FillText ||
                state.TextRenderingMode == PdfTextRenderingMode.FillAndClipText ||
                state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText ||
                state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
            {
                if (state.FillColorSpace != null && state.FillColor != null)
                {
                    if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        // A Pattern colour space gives a pattern brush; the as cast yields null
                        // when the created colour is not a pattern colour.
                        fragment.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
                    }
                    else
                    {
                        fragment.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
                    }
                }
            }

            if (state.TextRenderingMode == PdfTextRenderingMode.StrokeText ||
                state.TextRenderingMode == PdfTextRenderingMode.StrokeAndClipText ||
                state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText ||
                state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)
            {
                if (state.StrokeColorSpace != null && state.StrokeColor != null)
                {
                    if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        fragment.Pen = new PdfPatternPen(state.StrokeColorSpace.CreateColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
                    }
                    else
                    {
                        fragment.Pen = new PdfPen(state.StrokeColorSpace.CreateColor(state.StrokeColor), state.LineWidth);
                    }
                    // The pen takes width, cap and join from the state as it stands when the text
                    // is shown.
                    fragment.Pen.LineCap = state.LineCap;
                    fragment.Pen.LineJoin = state.LineJoin;
                }
            }
        }
    }

    /// <summary>
    /// One context is shared by a parser and every nested form parser, so its resources change
    /// while a form is parsed and its caches, keyed by font dictionary, persist across all of them.
    /// Encodings and ExtractionOptions stay null until assigned; FillGlyphPositions accepts null
    /// options.
    /// </summary>
    internal class TextParserContext
    {
        private PdfCosDictionary resources;
        private Dictionary<PdfCosDictionary, FontTextDecoder> fontSerializers;
        private Dictionary<PdfCosDictionary, PdfFontMetrics> fontMetrics;

        private PdfEncodingCollection encodings;
        private PdfTextExtractionOptions extractionOptions;

        internal TextParserContext(PdfCosDictionary resources)
        {
            this.resources = resources;
            this.fontSerializers = new Dictionary<PdfCosDictionary, FontTextDecoder>();
            this.fontMetrics = new Dictionary<PdfCosDictionary, PdfFontMetrics>();
        }

        internal PdfCosDictionary Resources
        {
            get
            {
                return resources;
            }
            set
            {
                resources = value;
            }
        }

        internal Dictionary<PdfCosDictionary, FontTextDecoder> FontSerializers
        {
            get
            {
                return fontSerializers;
            }
        }

        internal Dictionary<PdfCosDictionary, PdfFontMetrics> FontMetrics
        {
            get
            {
                return fontMetrics;
            }
        }

        internal PdfEncodingCollection Encodings
        {
            get
            {
                return encodings;
            }
            set
            {
                encodings = value;
            }
        }

        internal PdfTextExtractionOptions ExtractionOptions
        {
            get
            {
                return extractionOptions;
            }
            set
            {
                extractionOptions = value;
            }
        }
    }
}
