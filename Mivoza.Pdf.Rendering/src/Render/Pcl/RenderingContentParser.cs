/*
 * Turns the operators of a page or form content stream into drawing calls. The base parser calls
 * HandleOperator once per operator. Each branch either updates the top PdfRenderingGraphicsState
 * of graphicsState, builds currentPath, or hands a path, image, shading, pattern, form or text run
 * to one of the handler delegates. q and Q push and pop states. The clip depth stored in each
 * state decides how often restoreClipHandler runs on Q and in HandleEndParsing. Handlers are
 * invoked without a null check, so each one the content needs must be assigned before parsing
 * starts. Fonts are loaded once per container and resource name and then reused from fontCache.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    using System;
    using System.Collections.Generic;
    using Mivoza.Pdf.Content;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Exceptions;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Graphics.Operators;
    using Mivoza.Pdf.Graphics.Text;
    using Mivoza.Pdf.Imaging;
    using Mivoza.Pdf.Rendering;
    using Mivoza.Pdf.Rendering.Core;
    using Mivoza.Pdf.Rendering.RenderingSurfaces;

    internal partial class RenderingContentParser : PdfContentParser
    {
        /// <summary>
        /// Set to a new GUID string in each constructor, so every parser instance gets its own
        /// value.
        /// </summary>
        private string instanceId;
        /// <summary>
        /// Scratch buffer of 64 doubles that Font.GetWidthRange fills for each glyph in ShowGlyph.
        /// Only index 2, the width, is read afterwards. It is shared by all glyphs of all runs, so
        /// its contents are valid only right after the call.
        /// </summary>
        private double[] glyphMetrics;
        /// <summary>
        /// Path under construction. After ResetPath it always starts with a MoveTo item. Painting
        /// operators and n hand it on or drop it and start a new one. W and W* use it but leave it
        /// in place.
        /// </summary>
        private GraphicPath currentPath;
        /// <summary>
        /// Lowest clip depth this parser restores to. HandleEndParsing undoes only the clip levels
        /// above it, so clips that were active before this parser began stay in force.
        /// </summary>
        private int baseClipDepth;
        /// <summary>
        /// Counts BT operators. Each BT stamps the new count into the state's
        /// TextRenderingModeChanged. The second constructor seeds the count from the state it is
        /// given, so numbering continues from there.
        /// </summary>
        private int textObjectCount;
        /// <summary>
        /// Passed to PdfImageDecoder.Decode when a Do operator names an image XObject.
        /// </summary>
        private PdfImageDecoderContext imageDecoderContext;
        /// <summary>
        /// Chooses between throwing PdfInvalidPageContentException and silently skipping bad
        /// operators or an extra Q. Both constructors default it to ignoring.
        /// </summary>
        private PdfRenderingErrorHandling errorHandling;

        /// <summary>
        /// Given to FontLoader for simple and composite fonts. Type3 fonts load without it.
        /// </summary>
        internal PdfFontSubstitution fontSubstitution;
        /// <summary>
        /// Receives the current path and top state for S, s, b, b*, B and B*.
        /// </summary>
        internal StrokePathHandler strokePathHandler;
        /// <summary>
        /// Receives the path, top state and fill mode: Winding for f, F, b and B, Alternate for f*,
        /// b* and B*. The last argument is always false here.
        /// </summary>
        internal FillPathHandler fillPathHandler;
        /// <summary>
        /// Called by W (Winding) and W* (Alternate) with the current path, which is not reset
        /// afterwards.
        /// </summary>
        internal PathHandler clipPathHandler;
        /// <summary>
        /// Called once per clip level to undo it, from the Q branch and from HandleEndParsing.
        /// </summary>
        internal SimpleHandler restoreClipHandler;
        /// <summary>
        /// Receives the shading resolved for the sh operator. This is null when the name or its
        /// dictionary cannot be resolved.
        /// </summary>
        internal ShadingHandler shadingHandler;
        /// <summary>
        /// Called by an ExtGState after it sets a SoftMask dictionary on the state.
        /// </summary>
        internal GraphicsStateHandler softMaskHandler;
        /// <summary>
        /// Receives decoded images that are neither image masks nor have a Mask.
        /// </summary>
        internal ImageHandler imageHandler;
        /// <summary>
        /// Receives decoded images that carry a Mask. For XObjects this happens only when the mask
        /// has an ImageStream.
        /// </summary>
        internal ImageHandler colorSpaceImageHandler;
        /// <summary>
        /// Receives images whose IsImageMask is set, wrapped in a surface created with true.
        /// </summary>
        internal ImageHandler embeddedImageHandler;
        /// <summary>
        /// Receives a form XObject dictionary while its Parent key points at the current
        /// container's dictionary.
        /// </summary>
        internal FormXObjectHandler formHandler;
        /// <summary>
        /// Receives a PatternType 1 pattern dictionary, with true when it comes from SCN and false
        /// when it comes from scn.
        /// </summary>
        internal PatternHandler tilingPatternHandler;
        /// <summary>
        /// Called once at the end of each Tj, TJ, ' or " operation. The glyphs for that operation
        /// are in state.GlyphDisplayContexts.
        /// </summary>
        internal TextHandler textHandler;

        /// <summary>
        /// Keyed first by content stream container and then by font resource name. The same name in
        /// two containers can map to different fonts and never collides.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, object>> fontCache;
        /// <summary>
        /// The parser starts with a single fresh rendering state, an empty path and a base clip
        /// depth of 0.
        /// </summary>
        internal RenderingContentParser()
        {
            instanceId = Guid.NewGuid().ToString();

            // The state pushed by the base constructor is swapped for a PdfRenderingGraphicsState.
            // The text, pattern and handler calls in this class cast the top state to that type
            // and would get null otherwise.
            PdfGraphicsState initialState = graphicsState.Pop();
            graphicsState.Push(new PdfRenderingGraphicsState());
            ResetPath();

            fontCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, object>>();

            // Sized to hold whatever GetWidthRange writes for one code. ShowGlyph reads only index
            // 2.
            glyphMetrics = new double[64];

            baseClipDepth = 0;
            textObjectCount = 0;
            errorHandling = PdfRenderingErrorHandling.IgnorePageContentErrors;
        }

        /// <summary>
        /// Starts from a new state built from the given one. Its ClipDepth becomes the base, so
        /// HandleEndParsing leaves the caller's clips alone. Its TextRenderingModeChanged seeds the
        /// BT counter.
        /// </summary>
        internal RenderingContentParser(PdfRenderingGraphicsState state)
            : base(state)
        {
            instanceId = Guid.NewGuid().ToString();

            PdfGraphicsState initialState = graphicsState.Pop();
            graphicsState.Push(new PdfRenderingGraphicsState(state));
            ResetPath();

            fontCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, object>>();

            glyphMetrics = new double[64];

            baseClipDepth = state.ClipDepth;
            textObjectCount = state.TextRenderingModeChanged;
            errorHandling = PdfRenderingErrorHandling.IgnorePageContentErrors;
        }

        /// <summary>
        /// Reads and writes baseClipDepth. Changing it moves the floor that HandleEndParsing
        /// restores clips down to.
        /// </summary>
        internal int ClipDepth
        {
            get
            {
                return baseClipDepth;
            }

            set
            {
                baseClipDepth = value;
            }
        }

        /// <summary>
        /// Reads and writes the BT counter. The next BT stores the incremented value in the state.
        /// </summary>
        internal int TextObjectCount
        {
            get
            {
                return textObjectCount;
            }

            set
            {
                textObjectCount = value;
            }
        }

        internal PdfImageDecoderContext ImageDecoderContext
        {
            get
            {
                return imageDecoderContext;
            }

            set
            {
                imageDecoderContext = value;
            }
        }

        internal PdfRenderingErrorHandling ErrorHandling
        {
            get
            {
                return errorHandling;
            }

            set
            {
                errorHandling = value;
            }
        }

        /// <summary>
        /// Replaces currentPath with a path holding one MoveTo at (0, 0). The m and re branches
        /// overwrite that point when the path still ends in a MoveTo, so a lone placeholder never
        /// stays in front of real segments.
        /// </summary>
        private void ResetPath()
        {
            GraphicPathItem movetoItem = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.MoveTo, Points = new double[2] };
            currentPath = new GraphicPath(movetoItem);
        }

        /// <summary>
        /// Dispatches one operator through a chain of comparisons. Numeric operands are read from
        /// index 1 onward: for example, l reads x from doubleOperands[1] and y from
        /// doubleOperands[2]. Names, arrays and strings come from objectOperands. Operators that
        /// are in the enum but have no branch fall through and do nothing.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // An operator whose operands fail validation is skipped, or reported as an exception
            // when ErrorHandling asks for throwing.
            if (!IsValidOperator(op, doubleOperands, objectOperands))
            {
                if (ErrorHandling == PdfRenderingErrorHandling.ThrowOnPageContentErrors)
                {
                    string message = String.Format("Invalid page content. Incorrect operator definition. Op: {0}; Double operands: {1}; Object operands: {2}", op, doubleOperands[0], objectOperands.Count);
                    throw new PdfInvalidPageContentException(message);
                }

                return;
            }

            // q pushes a new state built from the current top. Later changes then stay local until
            // the matching Q.
            if (op == PdfContentStreamOperatorType.q)
            {
                PdfGraphicsState state = graphicsState.Peek();
                graphicsState.Push(new PdfRenderingGraphicsState(state as PdfRenderingGraphicsState));
            }
            else if (op == PdfContentStreamOperatorType.Q)
            {
                // The bottom state is never popped. An extra Q either throws or is ignored,
                // depending on ErrorHandling.
                if (graphicsState.Count > 1)
                {
                    // The clip depth of the state about to be popped is read first. It is compared
                    // with the restored state to count the clip levels that must be undone. For
                    // example, depths 4 and 2 give two restoreClipHandler calls.
                    PdfGraphicsState state = graphicsState.Peek();
                    int clipDepth = state.ClipDepth;
                    graphicsState.Pop();
                    state = graphicsState.Peek();

                    // Each clip level added after the matching q is undone through restoreClipHandler,
                    // one call per level.
                    while (clipDepth > state.ClipDepth)
                    {
                        restoreClipHandler();
                        clipDepth--;
                    }
                }
                else if (ErrorHandling == PdfRenderingErrorHandling.ThrowOnPageContentErrors)
                {
                    throw new PdfInvalidPageContentException("Invalid page content. Too many restore graphics state operations.");
                }
            }
            else if (op == PdfContentStreamOperatorType.gs)
            {
                // Applies the named ExtGState resource to the top state in place.
                PdfCosName gs = objectOperands[0] as PdfCosName;
                ApplyExtGState(gs, graphicsState.Peek());
            }
            else if (op == PdfContentStreamOperatorType.CS)
            {
                PdfCosName cs = objectOperands[0] as PdfCosName;
                SetStrokeColorSpace(cs);
            }
            else if (op == PdfContentStreamOperatorType.cs)
            {
                PdfCosName cs = objectOperands[0] as PdfCosName;
                SetFillColorSpace(cs);
            }
            else if (op == PdfContentStreamOperatorType.SC)
            {
                // Copies exactly ColorComponentCount values, starting at doubleOperands[1]. For a
                // DeviceRGB space that is indices 1 to 3.
                PdfGraphicsState state = graphicsState.Peek();
                double[] color = new double[state.StrokeColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, color, 0, color.Length);
                state.StrokeColor = color;
            }
            else if (op == PdfContentStreamOperatorType.SCN)
            {
                PdfGraphicsState state = graphicsState.Peek();

                // With no stroke space set, SCN changes nothing.
                if (state.StrokeColorSpace != null)
                {
                    if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        // For a Pattern space, the operand's string form is kept as the space ID.
                        // This happens before the pattern lookup, so it is set even when the
                        // pattern is missing.
                        state.StrokeColorSpaceID = objectOperands[0].ToString();
                        // For pattern spaces, the first object operand names the pattern. Type 1
                        // is handed to tilingPatternHandler, type 2 becomes a shading pattern, and other
                        // types are ignored.
                        PdfCosDictionary info = (context as PdfContentStreamContainer).GetPatternResource(objectOperands[0] as PdfCosName);

                        if (info != null)
                        {
                            // A missing PatternType reads as 0 and matches neither branch, so the
                            // pattern is ignored.
                            int type = (int)info.GetKeyValueAsNumber(PdfNames.PatternType, 0);
                            if (type == 1)
                            {
                                tilingPatternHandler(info, state as PdfRenderingGraphicsState, true);
                            }
                            else if (type == 2)
                            {
                                (state as PdfRenderingGraphicsState).StrokePattern = new GraphicPattern();
                                (state as PdfRenderingGraphicsState).StrokePattern.Shading = ResolveShading(info);
                            }
                        }
                    }
                    else
                    {
                        // Any space other than Pattern behaves like SC.
                        double[] color = new double[state.StrokeColorSpace.ColorComponentCount];
                        Array.Copy(doubleOperands, 1, color, 0, color.Length);
                        state.StrokeColor = color;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.sc)
            {
                PdfGraphicsState state = graphicsState.Peek();
                double[] color = new double[state.FillColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, color, 0, color.Length);
                state.FillColor = color;
            }
            else if (op == PdfContentStreamOperatorType.scn)
            {
                PdfGraphicsState state = graphicsState.Peek();

                if (state.FillColorSpace != null)
                {
                    if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        // Same as the SCN branch, but it records the fill space ID and updates
                        // FillPattern.
                        state.FillColorSpaceID = objectOperands[0].ToString();
                        PdfCosDictionary info = (context as PdfContentStreamContainer).GetPatternResource(objectOperands[0] as PdfCosName);

                        if (info != null)
                        {
                            int type = (int)info.GetKeyValueAsNumber(PdfNames.PatternType, 0);
                            if (type == 1)
                            {
                                // false marks the pattern as a fill pattern for
                                // tilingPatternHandler.
                                tilingPatternHandler(info, state as PdfRenderingGraphicsState, false);
                            }
                            else if (type == 2)
                            {
                                (state as PdfRenderingGraphicsState).FillPattern = new GraphicPattern();
                                (state as PdfRenderingGraphicsState).FillPattern.Shading = ResolveShading(info);
                            }
                        }
                    }
                    else
                    {
                        double[] color = new double[state.FillColorSpace.ColorComponentCount];
                        Array.Copy(doubleOperands, 1, color, 0, color.Length);
                        state.FillColor = color;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.RG)
            {
                // The space is set first because the component count is read from it. DeviceRGB
                // gives 3 values copied from indices 1 to 3.
                SetStrokeColorSpace(PdfNames.DeviceRGB);
                PdfGraphicsState state = graphicsState.Peek();
                double[] color = new double[state.StrokeColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, color, 0, color.Length);
                state.StrokeColor = color;
            }
            else if (op == PdfContentStreamOperatorType.rg)
            {
                SetFillColorSpace(PdfNames.DeviceRGB);

                PdfGraphicsState state = graphicsState.Peek();
                double[] color = new double[state.FillColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, color, 0, color.Length);
                state.FillColor = color;
            }
            else if (op == PdfContentStreamOperatorType.K)
            {
                // DeviceCMYK gives 4 components, read from doubleOperands[1] to doubleOperands[4].
                SetStrokeColorSpace(PdfNames.DeviceCMYK);
                PdfGraphicsState state = graphicsState.Peek();
                double[] color = new double[state.StrokeColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, color, 0, color.Length);
                state.StrokeColor = color;
            }
            else if (op == PdfContentStreamOperatorType.k)
            {
                SetFillColorSpace(PdfNames.DeviceCMYK);

                PdfGraphicsState state = graphicsState.Peek();
                double[] color = new double[state.FillColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, color, 0, color.Length);
                state.FillColor = color;
            }
            else if (op == PdfContentStreamOperatorType.G)
            {
                // DeviceGray gives a single component, read from doubleOperands[1].
                SetStrokeColorSpace(PdfNames.DeviceGray);
                PdfGraphicsState state = graphicsState.Peek();
                double[] color = new double[state.StrokeColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, color, 0, color.Length);
                state.StrokeColor = color;
            }
            else if (op == PdfContentStreamOperatorType.g)
            {
                SetFillColorSpace(PdfNames.DeviceGray);

                PdfGraphicsState state = graphicsState.Peek();
                double[] color = new double[state.FillColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, color, 0, color.Length);
                state.FillColor = color;
            }
            else if (op == PdfContentStreamOperatorType.cm)
            {
                // The six operands a to f form a matrix that is multiplied into the top state's
                // CTM. Because the CTM is part of the state, it is undone by Q.
                PdfMatrix m = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
                PdfGraphicsState state = graphicsState.Peek();
                state.CTM.Multiply(m, false);
            }
            else if (op == PdfContentStreamOperatorType.m)
            {
                // When the path already ends in a MoveTo, its point is replaced instead of adding
                // another. For example, "10 10 m 20 20 m" leaves one MoveTo at (20, 20), and the
                // first m after a reset overwrites the (0, 0) placeholder.
                if (currentPath.End.ItemCommand == GraphicPathItemCommand.MoveTo)
                {
                    currentPath.End.Points = new double[2] { doubleOperands[1], doubleOperands[2] };
                    return;
                }

                GraphicPathItem movetoItem = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.MoveTo, Points = new double[2] { doubleOperands[1], doubleOperands[2] } };
                currentPath.AppendItem(movetoItem);
            }
            else if (op == PdfContentStreamOperatorType.l)
            {
                // Appends a straight segment to (x, y).
                GraphicPathItem lineItem = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.Line, Points = new double[2] { doubleOperands[1], doubleOperands[2] } };
                currentPath.AppendItem(lineItem);
            }
            else if (op == PdfContentStreamOperatorType.re)
            {
                // Builds the rectangle as a closed four-corner subpath. For "10 20 30 40 re" the
                // corners are (10, 20), (40, 20), (40, 60) and (10, 60), followed by ClosePath.
                double x = doubleOperands[1];
                double y = doubleOperands[2];
                double width = doubleOperands[3];
                double height = doubleOperands[4];

                GraphicPathItem item = null;

                if (currentPath.End.ItemCommand == GraphicPathItemCommand.MoveTo)
                {
                    currentPath.End.Points = new double[2] { x, y };
                }
                else
                {
                    item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.MoveTo, Points = new double[2] { x, y } };
                    currentPath.AppendItem(item);
                }

                item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.Line, Points = new double[2] { x + width, y } };
                currentPath.AppendItem(item);

                item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.Line, Points = new double[2] { x + width, y + height } };
                currentPath.AppendItem(item);

                item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.Line, Points = new double[2] { x, y + height } };
                currentPath.AppendItem(item);

                item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.ClosePath, Points = new double[0] };
                currentPath.AppendItem(item);

                // A trailing MoveTo back to (x, y) makes the next segment start at the rectangle's
                // origin. It also lets a following m or re overwrite it instead of appending.
                item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.MoveTo, Points = new double[2] { x, y } };
                currentPath.AppendItem(item);
            }
            else if (op == PdfContentStreamOperatorType.c)
            {
                // The six operands are two control points and the end point.
                GraphicPathItem curveItem = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.BezierCurve, Points = new double[6] { doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6] } };
                currentPath.AppendItem(curveItem);
            }
            else if (op == PdfContentStreamOperatorType.v)
            {
                // The four operands are the second control point and the end point, as v defines
                // them.
                GraphicPathItem curveItem = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.BezierCurve2, Points = new double[4] { doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4] } };
                currentPath.AppendItem(curveItem);
            }
            else if (op == PdfContentStreamOperatorType.y)
            {
                // The four operands are the first control point and the end point, as y defines
                // them.
                GraphicPathItem curveItem = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.BezierCurve3, Points = new double[4] { doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4] } };
                currentPath.AppendItem(curveItem);
            }
            else if (op == PdfContentStreamOperatorType.h)
            {
                // Closes the current subpath without painting.
                GraphicPathItem curveItem = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.ClosePath, Points = new double[0] };
                currentPath.AppendItem(curveItem);
            }
            else if (op == PdfContentStreamOperatorType.n)
            {
                // Drops the path unpainted. After W or W*, this is what discards the clipping
                // path.
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.w)
            {
                // The width is stored as given, in user space units.
                PdfGraphicsState state = graphicsState.Peek();
                state.LineWidth = doubleOperands[1];
            }
            else if (op == PdfContentStreamOperatorType.j)
            {
                // The numeric operand is truncated to int and cast straight to PdfLineJoin.
                PdfGraphicsState state = graphicsState.Peek();
                state.LineJoin = (PdfLineJoin)((int)doubleOperands[1]);
            }
            else if (op == PdfContentStreamOperatorType.J)
            {
                PdfGraphicsState state = graphicsState.Peek();
                // The numeric operand is truncated to int and cast straight to PdfLineCap.
                state.LineCap = (PdfLineCap)((int)doubleOperands[1]);
            }
            else if (op == PdfContentStreamOperatorType.d)
            {
                // The phase comes from the numeric operands. The dash array is the first object
                // operand, converted to doubles.
                PdfGraphicsState state = graphicsState.Peek();
                state.DashPhase = doubleOperands[1];
                state.DashPattern = CosArrayConverter.ToDoubleArray(objectOperands[0] as PdfCosArray);
            }
            else if (op == PdfContentStreamOperatorType.S)
            {
                // Strokes the path with the top state, then starts a new path.
                strokePathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState));
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.s)
            {
                // Appends ClosePath before stroking, then resets.
                GraphicPathItem item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.ClosePath, Points = new double[0] };
                currentPath.AppendItem(item);
                strokePathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState));
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.f || op == PdfContentStreamOperatorType.F)
            {
                // f and F are treated alike, both with the nonzero winding rule.
                fillPathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState), PdfFillMode.Winding, false);
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.fStar)
            {
                // f* uses the even-odd rule, passed as Alternate.
                fillPathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState), PdfFillMode.Alternate, false);
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.b)
            {
                // Closes the path and fills it, then strokes the same path. Filling first leaves
                // the stroke drawn on top of the fill.
                GraphicPathItem item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.ClosePath, Points = new double[0] };
                currentPath.AppendItem(item);

                fillPathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState), PdfFillMode.Winding, false);
                strokePathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState));
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.bStar)
            {
                // Same as b, but the fill uses the even-odd rule.
                GraphicPathItem item = new GraphicPathItem() { ItemCommand = GraphicPathItemCommand.ClosePath, Points = new double[0] };
                currentPath.AppendItem(item);

                fillPathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState), PdfFillMode.Alternate, false);
                strokePathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState));
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.B)
            {
                // Fills with the nonzero rule and then strokes, without closing the path first.
                fillPathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState), PdfFillMode.Winding, false);
                strokePathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState));
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.BStar)
            {
                // Fills with the even-odd rule and then strokes, without closing the path first.
                fillPathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState), PdfFillMode.Alternate, false);
                strokePathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState));
                ResetPath();
            }
            else if (op == PdfContentStreamOperatorType.W)
            {
                // When PointCount is 2 and the path starts with a MoveTo, the clip is skipped. The
                // path is kept for the painting operator or n that follows.
                if (currentPath.PointCount == 2)
                {
                    if (currentPath.Start.ItemCommand == GraphicPathItemCommand.MoveTo)
                    {
                        return;
                    }
                }

                clipPathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState), PdfFillMode.Winding, false);
            }
            else if (op == PdfContentStreamOperatorType.WStar)
            {
                // The same guard as W applies before an even-odd clip.
                if (currentPath.PointCount == 2)
                {
                    if (currentPath.Start.ItemCommand == GraphicPathItemCommand.MoveTo)
                    {
                        return;
                    }
                }

                clipPathHandler(currentPath, (graphicsState.Peek() as PdfRenderingGraphicsState), PdfFillMode.Alternate, false);
            }
            else if (op == PdfContentStreamOperatorType.sh)
            {
                // The name is looked up in the shading resources and passed through
                // ResolveShading. The result is handed on as is, including null.
                PdfCosName shadingName = objectOperands[0] as PdfCosName;
                GraphicShading shading = this.ResolveShading(shadingName);
                shadingHandler(shading, graphicsState.Peek() as PdfRenderingGraphicsState);
            }
            else if (op == PdfContentStreamOperatorType.Do)
            {
                // Names that the container cannot resolve, or XObjects without a Subtype name,
                // draw nothing.
                PdfCosName cosName = objectOperands[0] as PdfCosName;
                var xobject = (context as PdfContentStreamContainer).GetXObjectResource(cosName);

                if (xobject != null)
                {
                    PdfCosName subtype = (xobject[PdfNames.Subtype] as PdfCosName);
                    if (subtype != null)
                    {
                        if (subtype.Value == "/Image")
                        {
                            // An image that fails to decode, or that has no ImageStream, is
                            // dropped.
                            PdfVisualImage image = PdfImageDecoder.Decode(xobject, true, true, ImageDecoderContext);
                            if (image != null && image.ImageStream != null)
                            {
                                // Image masks go to embeddedImageHandler with a surface created
                                // with true. All other images use false.
                                if (image.IsImageMask)
                                {
                                    embeddedImageHandler(new GraphicImage(new ImageRenderingSurface(image, true)), graphicsState.Peek() as PdfRenderingGraphicsState);
                                }
                                else
                                {
                                    // An image with no Mask goes to imageHandler. An image whose
                                    // Mask has a stream goes to colorSpaceImageHandler. An image
                                    // whose Mask has no stream is not drawn.
                                    if (image.Mask == null)
                                    {
                                        imageHandler(new GraphicImage(new ImageRenderingSurface(image, false)), graphicsState.Peek() as PdfRenderingGraphicsState);
                                    }
                                    else if (image.Mask.ImageStream != null)
                                    {
                                        colorSpaceImageHandler(new GraphicImage(new ImageRenderingSurface(image, false)), graphicsState.Peek() as PdfRenderingGraphicsState);
                                    }
                                }
                            }
                        }
                        else if (subtype.Value == "/Form")
                        {
                            (xobject as PdfCosDictionary)[PdfNames.Parent] = (context as PdfContentStreamContainer).ContentStreamContainer;
                            // Parent is set to the current container's dictionary only for the
                            // length of this call. It is reset to null immediately after
                            // formHandler returns.
                            formHandler(xobject, graphicsState.Peek() as PdfRenderingGraphicsState);
                            (xobject as PdfCosDictionary)[PdfNames.Parent] = null;
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BI)
            {
                // Inline image data is read by HandleInlineImage. Unlike Do, any image with a Mask
                // goes to colorSpaceImageHandler without checking the mask's stream.
                PdfVisualImage image = HandleInlineImage(context as PdfContentStreamContainer, null, true);
                if (image != null)
                {
                    if (image.IsImageMask)
                    {
                        embeddedImageHandler(new GraphicImage(new ImageRenderingSurface(image, true)), graphicsState.Peek() as PdfRenderingGraphicsState);
                    }
                    else
                    {
                        if (image.Mask == null)
                        {
                            imageHandler(new GraphicImage(new ImageRenderingSurface(image, false)), graphicsState.Peek() as PdfRenderingGraphicsState);
                        }
                        else
                        {
                            colorSpaceImageHandler(new GraphicImage(new ImageRenderingSurface(image, false)), graphicsState.Peek() as PdfRenderingGraphicsState);
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BT)
            {
                // BT increments the counter, stores it on the state, and resets Tm, Tlm and the
                // pen matrix to identity. Tm and Tlm are the same object until a line move
                // replaces Tm with a copy.
                PdfRenderingGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                TextObjectCount++;
                state.TextRenderingModeChanged = TextObjectCount;
                state.Tm = new PdfMatrix();
                state.Tlm = state.Tm;
                state.CurrentFontSizeMatrix = new PdfMatrix();
            }
            else if (op == PdfContentStreamOperatorType.Tm)
            {
                // Tm and Tlm both take the new matrix object. The pen matrix gets a separate copy
                // below.
                PdfMatrix m = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
                PdfRenderingGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                state.Tm = m;
                state.Tlm = m;
                // CurrentFontSizeMatrix is a copy, so advancing the pen leaves Tm and Tlm unchanged.
                state.CurrentFontSizeMatrix = new PdfMatrix(m);
            }
            else if (op == PdfContentStreamOperatorType.Tr)
            {
                PdfGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // The mode operand is truncated to int and cast to PdfTextRenderingMode.
                state.TextRenderingMode = (PdfTextRenderingMode)((int)doubleOperands[1]);
            }
            else if (op == PdfContentStreamOperatorType.Tz)
            {
                PdfGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // The percentage becomes a factor: Tz 100 gives 1.0 and Tz 50 gives 0.5. ShowGlyph
                // and MovePen multiply by this factor.
                state.HorizontalScaling = doubleOperands[1] / 100;
            }
            else if (op == PdfContentStreamOperatorType.Ts)
            {
                PdfGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // The rise becomes the vertical offset in the per-glyph matrix built by ShowGlyph.
                state.TextRise = doubleOperands[1];
            }
            else if (op == PdfContentStreamOperatorType.Tc)
            {
                PdfGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // The character spacing is added to each glyph's advance in ShowGlyph.
                state.CharacterSpacing = doubleOperands[1];
            }
            else if (op == PdfContentStreamOperatorType.Tw)
            {
                PdfGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // The word spacing is added by ShowString after a single-byte code 0x20.
                state.WordSpacing = doubleOperands[1];
            }
            else if (op == PdfContentStreamOperatorType.TL)
            {
                PdfGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // The leading is used by T*, ' and ", which move down by this amount.
                state.TextLeading = doubleOperands[1];
            }
            else if (op == PdfContentStreamOperatorType.Td)
            {
                PdfRenderingGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // Tlm is translated in place. Tm and the pen matrix are then replaced by copies,
                // so later glyph advances never change Tlm.
                state.Tlm.Translate(doubleOperands[1], doubleOperands[2]);
                state.Tm = new PdfMatrix(state.Tlm);
                state.CurrentFontSizeMatrix = new PdfMatrix(state.Tlm);
            }
            else if (op == PdfContentStreamOperatorType.TD)
            {
                PdfRenderingGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // Leading is set to the negated ty before moving. For example, "0 -14 TD" sets
                // TextLeading to 14 and then moves by (0, -14).
                state.TextLeading = -doubleOperands[2];
                state.Tlm.Translate(doubleOperands[1], doubleOperands[2]);
                state.Tm = new PdfMatrix(state.Tlm);
                state.CurrentFontSizeMatrix = new PdfMatrix(state.Tlm);
            }
            else if (op == PdfContentStreamOperatorType.TStar)
            {
                PdfRenderingGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                // Moves to the next line by translating Tlm by (0, -TextLeading). A leading of 14
                // moves down 14 units.
                state.Tlm.Translate(0, -state.TextLeading);
                state.Tm = new PdfMatrix(state.Tlm);
                state.CurrentFontSizeMatrix = new PdfMatrix(state.Tlm);
            }
            else if (op == PdfContentStreamOperatorType.Tf)
            {
                // GetFont may return null. ShowText then returns without drawing.
                PdfCosName fontName = objectOperands[0] as PdfCosName;
                double fontSize = doubleOperands[1];
                PdfRenderingGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                state.Font = GetFont(state, fontName);
                state.FontSize = fontSize;
            }
            else if (op == PdfContentStreamOperatorType.Tj || op == PdfContentStreamOperatorType.TJ)
            {
                // Both forms go to ShowText, which tells a string from an array by the operand
                // type.
                ShowText(objectOperands[0]);
            }
            else if (op == PdfContentStreamOperatorType.Quote)
            {
                // The apostrophe operator performs a T* line move and then shows the string.
                PdfRenderingGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                state.Tlm.Translate(0, -state.TextLeading);
                state.Tm = new PdfMatrix(state.Tlm);
                state.CurrentFontSizeMatrix = new PdfMatrix(state.Tlm);

                ShowText(objectOperands[0]);
            }
            else if (op == PdfContentStreamOperatorType.DoubleQuote)
            {
                // The first operand becomes word spacing and the second character spacing before
                // the line move. For example, "2 1 (x) \"" sets Tw to 2 and Tc to 1.
                PdfRenderingGraphicsState state = (graphicsState.Peek() as PdfRenderingGraphicsState);
                state.WordSpacing = doubleOperands[1];
                state.CharacterSpacing = doubleOperands[2];
                state.Tlm.Translate(0, -state.TextLeading);
                state.Tm = new PdfMatrix(state.Tlm);
                state.CurrentFontSizeMatrix = new PdfMatrix(state.Tlm);

                ShowText(objectOperands[0]);
            }

            else if (!Enum.IsDefined(typeof(PdfContentStreamOperatorType), op))
            {
                // A value outside the operator enum throws whatever ErrorHandling says.
                throw new PdfInvalidPageContentException("Invalid token in page content stream.");
            }
        }

        /// <summary>
        /// Undoes the clip levels of the top state that lie above the base depth. A top depth of 5
        /// with a base of 2 gives three restoreClipHandler calls. The state stack itself is not
        /// popped.
        /// </summary>
        public override void HandleEndParsing()
        {
            PdfGraphicsState state = graphicsState.Peek();
            int clipDepth = state.ClipDepth;

            for (int i = clipDepth; i > baseClipDepth; i--)
            {
                restoreClipHandler();
            }
        }

        /// <summary>
        /// Reads the named ExtGState and updates the given state. Missing ca and CA keys keep the
        /// current alpha values. An SMask dictionary installs a soft mask and calls
        /// softMaskHandler, and the name /None clears the soft mask. Any other SMask value leaves
        /// the mask unchanged.
        /// </summary>
        private void ApplyExtGState(PdfCosName name, PdfGraphicsState state)
        {
            var graph = (context as PdfContentStreamContainer).GetGraphicsStateResource(name);
            if (graph != null)
            {
                state.FillAlpha = graph.GetKeyValueAsNumber(PdfNames.ca, state.FillAlpha);
                state.StrokeAlpha = graph.GetKeyValueAsNumber(PdfNames.CA, state.StrokeAlpha);

                PdfCosDictionary mask = graph[PdfNames.SMask] as PdfCosDictionary;
                if (mask != null)
                {
                    (state as PdfRenderingGraphicsState).SoftMask = GraphicSoftMask.FromDictionary(mask);
                    softMaskHandler(state as PdfRenderingGraphicsState);
                }
                else
                {
                    PdfCosName maskName = graph[PdfNames.SMask] as PdfCosName;
                    if (maskName != null)
                    {
                        if (maskName.Value == "/None")
                        {
                            (state as PdfRenderingGraphicsState).SoftMask = null;
                        }
                    }
                }

                try
                {
                    // The leading slash is stripped and the name parsed case-insensitively, so
                    // "/Multiply" becomes PdfBlendMode.Multiply. A name that does not parse is
                    // swallowed by the empty catch, and the previous blend mode stays.
                    string bm = graph.GetKeyValueAsString(PdfNames.BM, "/Normal");
                    state.BlendMode = (PdfBlendMode)Enum.Parse(typeof(PdfBlendMode), bm.Substring(1), true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Looks up the shading resource by name. A missing resource reaches the overload as null
        /// and yields null.
        /// </summary>
        private GraphicShading ResolveShading(PdfCosName name)
        {
            PdfCosDictionary dict = (context as PdfContentStreamContainer).GetShadingResource(name);
            return ResolveShading(dict);
        }

        /// <summary>
        /// Accepts either a shading dictionary or a pattern dictionary. A pattern, recognised by
        /// its PatternType key, gives up its Matrix and its Shading subdictionary. Plain shadings
        /// get the identity matrix. The result is null when no shading dictionary is reached.
        /// </summary>
        private GraphicShading ResolveShading(PdfCosDictionary dictionary)
        {
            GraphicShading test = null;
            PdfMatrix patternMatrix = new PdfMatrix();

            if (dictionary != null)
            {
                if (dictionary[PdfNames.PatternType] != null)
                {
                    var array = dictionary[PdfNames.Matrix] as PdfCosArray;
                    if (array != null)
                    {
                        // The array must hold at least six numbers, which are read as a to f.
                        double[] m = CosArrayConverter.ToDoubleArray(array);
                        patternMatrix = new PdfMatrix(m[0], m[1], m[2], m[3], m[4], m[5]);
                    }

                    dictionary = dictionary[PdfNames.Shading] as PdfCosDictionary;
                }

                if (dictionary != null)
                {
                    test = GraphicShading.FromDictionary(dictionary);
                }
            }

            if (test != null)
            {
                test.Matrix = patternMatrix;
            }

            return test;
        }

        /// <summary>
        /// Returns the font for a Tf name, loading it once per container and name. The font
        /// dictionary is always written to state.FontDictionary, even on a cache hit. A missing
        /// resource is replaced by a built-in Type1 Helvetica dictionary with WinAnsiEncoding. The
        /// loader is chosen by Subtype. Without a Subtype, CharProcs selects a Type3 load,
        /// DescendantFonts a composite load, and anything else a simple load.
        /// </summary>
        private RenderingFont GetFont(PdfGraphicsState state, PdfCosName name)
        {
            RenderingFont env = null;

            PdfContentStreamContainer container = context as PdfContentStreamContainer;
            // Each container gets its own name table, so a name is resolved against the resources
            // of the stream being parsed.
            if (!fontCache.ContainsKey(container))
            {
                fontCache[container] = new Dictionary<PdfCosName, object>();
            }

            Dictionary<PdfCosName, object> measure = fontCache[container];
            PdfCosDictionary font = (context as PdfContentStreamContainer).GetFontResource(name);

            // The substitute dictionary is built on every lookup of a missing name. After the
            // first load, the cache returns the font built from it.
            if (font == null)
            {
                font = new PdfCosDictionaryContainer();
                font[PdfNames.Type] = PdfNames.Font;
                font[PdfNames.Subtype] = PdfNames.Type1;
                font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                font[PdfNames.BaseFont] = new PdfCosName("/Helvetica");
            }

            state.FontDictionary = font;

            // A cache hit skips loading entirely.
            if (measure.ContainsKey(name))
            {
                env = (RenderingFont)measure[name];
            }
            else
            {
                PdfCosName temp = font[PdfNames.Subtype] as PdfCosName;
                PdfCosObject descFonts = font[PdfNames.DescendantFonts];
                PdfCosObject charProcs = font[PdfNames.CharProcs];

                // A Subtype outside the listed names, such as a CID font subtype, loads nothing
                // and returns null.
                if (temp != null)
                {
                    if (temp.Value == "/Type0")
                    {
                        env = FontLoader.LoadCompositeFont(font, this.fontSubstitution);
                    }
                    else if (temp.Value == "/Type1")
                    {
                        env = FontLoader.LoadSimpleFont(font, this.fontSubstitution);
                    }
                    else if (temp.Value == "/MMType1")
                    {
                        env = FontLoader.LoadSimpleFont(font, this.fontSubstitution);
                    }
                    else if (temp.Value == "/TrueType")
                    {
                        env = FontLoader.LoadSimpleFont(font, this.fontSubstitution);
                    }
                    else if (temp.Value == "/Type3")
                    {
                        env = FontLoader.LoadType3Font(font);
                    }
                }
                else if (charProcs != null)
                {
                    //Issue-> Some PDFs don't have font sub type specified according to PDF standard but charProc are also specified in font dictionary.
                    env = FontLoader.LoadType3Font(font);
                }
                else if (descFonts != null)
                {
                    env = FontLoader.LoadCompositeFont(font, this.fontSubstitution);
                }
                else
                {
                    //Issue here is that some files don't have standard defined font subtype nor descendant font nor charproc objects and
                    //we don't know what is actual font.
                    env = FontLoader.LoadSimpleFont(font, this.fontSubstitution);
                }

                // Null results are not cached, so the same name is loaded again at the next Tf.
                if (env != null)
                {
                    measure[name] = env;
                }
            }

            return env;
        }
    }
}
