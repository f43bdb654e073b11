/*
 * Rasterises PDF drawing commands (paths, clips, shadings, images, image masks, tiling patterns,
 * soft masks, blend and transparency groups, and Type 3 glyphs) onto pixel surfaces for the
 * renderer that calls it through IGraphicRenderer. Drawing always goes to a current surface and is
 * limited to a current frame, a device-pixel box. Clips, groups, soft masks, pattern tiles and
 * glyphs each push a SurfaceStackLevel that saves the frame and surface and usually redirects
 * drawing to a new compatible surface. The matching end call, or ApplyClipPath, pops that level,
 * restores the saved frame and surface, and composites the temporary result back. Path operations
 * share one EdgeList (Begin, add outlines, Finish, read Bounds) followed by ScanConverter.Fill
 * with a colour held in a shared scratch byte buffer. Because every begin and end call shares the
 * one stack, calls must be paired and nested in last-in, first-out order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
    // provides callback functions for the PdfRenderer.
    internal class SurfaceGraphicRenderer : IGraphicRenderer
    {
        /// <summary>
        /// Device-pixel box that drawing is currently limited to. Each method that pushes a stack
        /// level replaces it with a smaller or different box and saves the old one in RestoreFrame,
        /// so it always describes the top level.
        /// </summary>
        private BoundingBox m_currentFrame;
        /// <summary>
        /// One edge list reused by every path-based method. Each use runs Begin with a limiting
        /// box, then Add calls, then Finish, before Bounds or IsRectangle is read, so two path
        /// operations must never be interleaved.
        /// </summary>
        private EdgeList m_edgeList;

        /// <summary>
        /// Surface that fill, image and compositing calls write to. It is the page surface at the
        /// bottom of the stack and a temporary surface owned by the top stack level whenever a
        /// level redirected drawing.
        /// </summary>
        private PdfRenderingSurface m_currentSurface;

        /// <summary>
        /// Save stack shared by clips, groups, soft masks, pattern tiles and Type 3 glyphs. A level
        /// holds RestoreFrame and RestoreSurface to return to, an optional MaskSurface used when
        /// compositing back, and a ClipLevel that ClipPath uses to merge shared clips.
        /// </summary>
        private Stack<SurfaceStackLevel> m_renderingSurfaceStack;

        /// <summary>
        /// Scratch colour buffer reused by every draw call and passed to the compositors.
        /// ConvertToRgb writes RGB into bytes 0 to 2 and alpha goes in byte 3; for gray or
        /// two-channel targets bytes 0 and 1 are overwritten with gray and alpha. Its contents are
        /// only valid right after the method that filled it.
        /// </summary>
        private byte[] m_argbByteColor;

        /// <summary>
        /// Set only by Init and read only by FillPath when it decides whether to anti-alias a fill.
        /// </summary>
        private bool m_snapToGrid;

        /// <summary>
        /// Dictionary exposed through Capabilities; this class never adds entries, so it stays
        /// empty unless a caller fills it through the returned reference.
        /// </summary>
        private Dictionary<string, string> m_externalCapabilities;

        /// <summary>
        /// Takes the page surface as the initial current surface and the page image box as the
        /// initial frame, with an empty save stack.
        /// </summary>
        internal SurfaceGraphicRenderer(PdfRenderingSurface renderingSurface, BoundingBox pageImageBox)
        {
            m_edgeList = new EdgeList();
            m_currentSurface = renderingSurface;
            // The frame is a new BoundingBox built from the page box coordinates, so changes made
            // to m_currentFrame never touch the caller's pageImageBox object.
            m_currentFrame = new BoundingBox(pageImageBox.X1, pageImageBox.Y1, pageImageBox.X2, pageImageBox.Y2);
            m_renderingSurfaceStack = new Stack<SurfaceStackLevel>();
            m_argbByteColor = new byte[65536];
            m_externalCapabilities = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns the live dictionary, not a snapshot, so callers see and share any entries added
        /// to it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, string> Capabilities
        {
            get
            {
                return m_externalCapabilities;
            }
        }

        /// <summary>
        /// Allocates one int per pixel, width times height, and delegates to the overload that
        /// wraps an existing buffer. A zero width or height gives an empty buffer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface CreatePreferredSurface(int x, int y, int width, int height)
        {
            int[] pixels = new int[width * height];
            return CreatePreferredSurface(pixels, x, y, width, height);
        }

        /// <summary>
        /// Hands the caller's int array to a new PdfArgbIntRenderingSurface at the given origin and
        /// size; the array length must match width times height for the surface to be usable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface CreatePreferredSurface(int[] surface, int x, int y, int width, int height)
        {
            return new PdfArgbIntRenderingSurface(surface, x, y, width, height);
        }

        /// <summary>
        /// Only the snap-to-grid flag is kept. The surface, page box, rotation and scales passed
        /// here are ignored; the current surface and frame come from the constructor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Init(PdfRenderingSurface renderingSurface, BoundingBox pageImageBox, PdfStandardRectangle pageBox,
            int rotation, double sx, double sy, bool snapRectanglesToGrid)
        {
            m_snapToGrid = snapRectanglesToGrid;
        }

        /// <summary>
        /// No resources are held beyond managed objects, so release does nothing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Release()
        {

        }

        /// <summary>
        /// Traces the path through the edge list the same way StrokePath or FillPath would, but
        /// paints nothing and returns the resulting device bounds as an array. It uses the graphics
        /// state directly instead of a node's stroke context.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] ComputePathBounds(GraphicPath path, PdfGraphicsState gs, PdfMatrix renderingMatrix, bool isStroke)
        {
            BoundingBox result = null;

            // Mean scale of the rendering matrix, used both for the flattening tolerance and the
            // thin-line test below.
            double ctmScaleFactor = MatrixHelper.MeanScale(renderingMatrix);
            // Flattening tolerance is 0.3 device pixels expressed in user units. For example, a
            // scale of 2 gives 0.15.
            double flatness = 0.3 / ctmScaleFactor;

            // Tracing is done against the current frame, so the bounds reflect the edge list as it
            // is set up for that frame.
            m_edgeList.Begin(m_currentFrame);

            if (isStroke)
            {
                double lineWidth = gs.LineWidth;

                // A line narrower than 0.3 device pixels is widened to exactly one device pixel.
                // For example, at scale 4 a width of 0.05 (0.2 device pixels) becomes 0.25.
                if (lineWidth * ctmScaleFactor < 0.3)
                    lineWidth = 1 / ctmScaleFactor;

                // A non-empty dash array selects the dashed stroker; a null or empty array draws a
                // solid stroke.
                if (gs.DashPattern != null && gs.DashPattern.Length > 0)
                    m_edgeList.AddDashedStroke(path.Start, gs, renderingMatrix, flatness, lineWidth);
                else
                    m_edgeList.AddStroke(path.Start, gs, renderingMatrix, flatness, lineWidth);
            }
            else
            {
                // Fills pass no line width; only the outline geometry matters.
                m_edgeList.AddFill(path.Start, renderingMatrix, flatness);
            }

            m_edgeList.Finish();

            // Bounds is read only after Finish so it covers every edge added above.
            result = m_edgeList.Bounds;

            return result.ToArray();
        }

        /// <summary>
        /// Traces the stroke outline in device space, opens any soft-mask or blend group sized to
        /// that outline, fills the outline with the node colour, then closes the group. BeginGroup
        /// and EndGroup are always called as a pair, even when nothing is painted.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            double ctmScaleFactor = MatrixHelper.MeanScale(renderingMatrix);
            double flatness = 0.3 / ctmScaleFactor;
            double lineWidth = node.StrokeCtx.LineWidth;
            if (lineWidth * ctmScaleFactor < 0.3)
                lineWidth = 1 / ctmScaleFactor;

            // Flatness and the CTM are written into node.StrokeCtx before the copy below, so the
            // StrokeContext the stroker receives carries them. This changes the node's own stroke
            // context as a side effect.
            node.StrokeCtx.Flatness = flatness;

            m_edgeList.Begin(m_currentFrame);

            node.StrokeCtx.Ctm = renderingMatrix;

            // The stroker gets a StrokeContext built from node.StrokeCtx rather than
            // node.StrokeCtx itself.
            StrokeContext stroke = new StrokeContext(node.StrokeCtx);

            if (node.StrokeCtx.DashPattern != null && node.StrokeCtx.DashPattern.Length > 0)
            {
                m_edgeList.AddContextDashedStroke(((GraphicPath)node.DisplayItem).Start, stroke,
                    renderingMatrix, flatness, lineWidth);
            }
            else
            {
                m_edgeList.AddContextStroke(((GraphicPath)node.DisplayItem).Start, stroke,
                    renderingMatrix, flatness, lineWidth);
            }


            m_edgeList.Finish();
            // Device bounds of the whole stroke outline; this box sizes any group surface opened
            // below.
            BoundingBox drawingRegion = m_edgeList.Bounds;

            // BeginGroup pushes levels only when the node has a soft mask or a blend mode other
            // than Normal or Compatible; for plain nodes it changes nothing.
            BeginGroup(drawingRegion.ToArray(), node.SoftMask, node.BlendMode);

            // The intersection is taken after BeginGroup because BeginGroup may have replaced
            // m_currentFrame with the soft mask bounds or the blend region, and painting must stay
            // inside that new frame.
            BoundingBox devRegion = BoundingBox.Intersect(drawingRegion, m_currentFrame);

            // When the intersection is empty or inverted, nothing is painted, but EndGroup below
            // still runs to pop whatever BeginGroup pushed.
            if (devRegion.X1 < devRegion.X2)
            {
                node.ColorSpace.ConvertToRgb(node.Color, 0, m_argbByteColor, 0);
                // Alpha is truncated, not rounded: an alpha of 0.5 gives 127.
                m_argbByteColor[3] = (byte)(node.Alpha * 255d);

                // Single-channel targets need gray and alpha in bytes 0 and 1 instead of RGBA.
                // Bytes 0 to 2 hold the RGB result and byte 3 holds alpha.
                if (m_currentSurface.Type == PdfRenderingSurfaceType.GrayscaleByte ||
                    m_currentSurface.ChannelCount == 2)
                {
                    m_argbByteColor[0] = SurfaceColorConverter.RgbToGrayByte(m_argbByteColor, 0);
                    m_argbByteColor[1] = (byte)(node.Alpha * 255d);
                }

                // Stroke outlines are always filled with the nonzero rule and without
                // anti-aliasing, whatever fill-rule flag the node carries.
                ScanConverter.Fill(m_edgeList, PdfFillMode.NotZero, devRegion, m_currentSurface,
                    m_argbByteColor, false);
            }

            EndGroup(node.SoftMask, node.BlendMode);

        }

        /// <summary>
        /// Turns a stroke outline into a clip. It traces the stroke as StrokePath does, pushes a
        /// stack level whose MaskSurface holds the outline coverage, and redirects drawing to a new
        /// surface over the clipped area. Later drawing lands on that surface until ApplyClipPath
        /// composites it onto the saved surface through the mask.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            double ctmScaleFactor = MatrixHelper.MeanScale(renderingMatrix);
            double flatness = 0.3 / ctmScaleFactor;
            double lineWidth = node.StrokeCtx.LineWidth;
            if (lineWidth * ctmScaleFactor < 0.3)
                lineWidth = 1 / ctmScaleFactor;

            // As in StrokePath, the node's stroke context is updated before it is copied for the
            // stroker.
            node.StrokeCtx.Flatness = flatness;

            m_edgeList.Begin(m_currentFrame);

            node.StrokeCtx.Ctm = renderingMatrix;

            StrokeContext stroke = new StrokeContext(node.StrokeCtx);

            if (node.StrokeCtx.DashPattern != null && node.StrokeCtx.DashPattern.Length > 0)
            {
                m_edgeList.AddContextDashedStroke(((GraphicPath)node.DisplayItem).Start, stroke,
                    renderingMatrix, flatness, lineWidth);
            }
            else
            {
                m_edgeList.AddContextStroke(((GraphicPath)node.DisplayItem).Start, stroke,
                    renderingMatrix, flatness, lineWidth);
            }


            m_edgeList.Finish();

            // The level is pushed before the mask is built; the frame and surface it restores are
            // filled in after the mask is rasterised.
            SurfaceStackLevel newState = new SurfaceStackLevel();
            m_renderingSurfaceStack.Push(newState);
            BoundingBox drawingRegion = m_edgeList.Bounds;

            // Both the mask and the redirected surface cover only the part of the stroke inside
            // the current frame, so a clip can only shrink the drawable area.
            drawingRegion = BoundingBox.Intersect(drawingRegion, m_currentFrame);

            newState.MaskSurface = new SingleChannelRenderingSurface(drawingRegion.X1, drawingRegion.Y1, drawingRegion.X2 - drawingRegion.X1, drawingRegion.Y2 - drawingRegion.Y1);

            PdfRenderingSurface nextSurface = m_currentSurface.CreateCompatibleSurface(drawingRegion.X1, drawingRegion.Y1,
                drawingRegion.X2 - drawingRegion.X1, drawingRegion.Y2 - drawingRegion.Y1);

            // A null colour makes the fill write coverage into the single-channel mask rather than
            // a painted colour.
            ScanConverter.Fill(m_edgeList, PdfFillMode.NotZero,
                drawingRegion, newState.MaskSurface, null, false);

            newState.RestoreFrame = m_currentFrame;
            newState.RestoreSurface = m_currentSurface;

            // From here on all drawing is limited to the stroke's clipped bounds and goes to
            // nextSurface.
            m_currentFrame = drawingRegion;

            m_currentSurface = nextSurface;
        }

        /// <summary>
        /// Fills a path with the node colour. It traces the outline into the edge list, opens any
        /// soft-mask or blend group sized to it, fills inside the current frame with the rule
        /// chosen by the node flags, and closes the group.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            double ctmScaleFactor = MatrixHelper.MeanScale(renderingMatrix);
            double flatness = 0.3 / ctmScaleFactor;


            m_edgeList.Begin(m_currentFrame);

            m_edgeList.AddFill(((GraphicPath)node.DisplayItem).Start,
                renderingMatrix, flatness);

            m_edgeList.Finish();
            // Bounds of the traced outline. Because tracing used the current frame, these bounds
            // come from the edge list set up for that frame.
            BoundingBox drawingRegion = m_edgeList.Bounds;

            BeginGroup(drawingRegion.ToArray(), node.SoftMask, node.BlendMode);

            BoundingBox devRegion = BoundingBox.Intersect(drawingRegion, m_currentFrame);


            // An empty or inverted intersection skips painting, but EndGroup still runs to undo
            // BeginGroup.
            if (devRegion.X1 < devRegion.X2)
            {
                bool isText = ((node.Flags & 1) == 1);
                // Flag bit 1 marks text (isText). Anti-aliasing is used only when grid
                // snapping is on and the edge list reports IsRectangle.
                bool useAntialiasing = m_edgeList.IsRectangle && m_snapToGrid && !isText;

                node.ColorSpace.ConvertToRgb(node.Color, 0, m_argbByteColor, 0);
                // Same truncation as in StrokePath: alpha 0.5 gives byte 127.
                m_argbByteColor[3] = (byte)(node.Alpha * 255d);

                if (m_currentSurface.Type == PdfRenderingSurfaceType.GrayscaleByte ||
                    m_currentSurface.ChannelCount == 2)
                {
                    m_argbByteColor[0] = SurfaceColorConverter.RgbToGrayByte(m_argbByteColor, 0);
                    m_argbByteColor[1] = (byte)(node.Alpha * 255d);
                }

                // Flag bit 2 selects the nonzero rule; without it the fill uses even-odd.
                PdfFillMode fillMode = ((node.Flags & 2) == 2)
? PdfFillMode.NotZero : PdfFillMode.EvenOdd;

                // Only this fill may be anti-aliased; strokes and clip masks always pass false.
                ScanConverter.Fill(m_edgeList, fillMode, devRegion, m_currentSurface,
                    m_argbByteColor, useAntialiasing);
            }

            EndGroup(node.SoftMask, node.BlendMode);

        }

        /// <summary>
        /// Builds a clip from a filled path. A private clip (flag bit 1 clear) always pushes its
        /// own level and narrows the frame to the path. A shared clip (flag bit 1 set) either opens
        /// a shared level or merges into the shared level on top, unioning its area into that
        /// level's mask. Each level is later closed by one ApplyClipPath call.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            double ctmScaleFactor = MatrixHelper.MeanScale(renderingMatrix);
            // Flattening tolerance matches the one used for drawing, so the clip edge lines up
            // with filled edges.
            double flatness = 0.3 / ctmScaleFactor;

            bool isSharedClip = ((node.Flags & 1) == 1);

            // A shared clip is traced against a huge fixed box instead of the current frame. Its
            // coverage is later unioned into the frame, so it must not be cut to the frame before
            // that.
            if (isSharedClip)
                m_edgeList.Begin(new BoundingBox(-65536, -65536, 65536, 65536));
            else
                m_edgeList.Begin(m_currentFrame);

            m_edgeList.AddFill(((GraphicPath)node.DisplayItem).Start,
                renderingMatrix, flatness);

            m_edgeList.Finish();

            // Device bounds of the clip path as traced above; shared clips are not cut to the
            // frame at this point.
            BoundingBox drawingRegion = m_edgeList.Bounds;

            SurfaceStackLevel newState = null;

            // A clip with flag bit 1 set can merge into the clip level on top of the stack instead
            // of opening its own. This is only allowed when that level was itself opened as a
            // shared clip, that is, its ClipLevel is non-zero.
            if (isSharedClip)
            {
                if (m_renderingSurfaceStack.Count > 0)
                {
                    newState = m_renderingSurfaceStack.Peek();
                    if (newState.ClipLevel == 0)
                        newState = null;
                }
            }
            // Bits 24 to 31 of the flags carry a parent id; the level stored is that id plus one,
            // so a level of 0 can mean "not a shared clip" and 0 is never a valid shared level.
            int parentId = ((int)node.Flags >> 24) & 255;

            // This branch handles every private clip, and a shared clip when the top of the stack
            // is not a shared level (or the stack is empty). Such a shared clip opens a level with
            // ClipLevel set to parentId + 1 so that its siblings can merge into it.
            if (!isSharedClip || newState == null)
            {
                newState = new SurfaceStackLevel();

                m_renderingSurfaceStack.Push(newState);

                newState.ClipLevel = isSharedClip ? parentId + 1 : 0;

                // The frame saved here is what ApplyClipPath restores, so the clip stays in force
                // until that call.
                newState.RestoreFrame = m_currentFrame;

                // Even a shared clip traced against the large box is cut to the current frame when
                // it opens its own level.
                drawingRegion = BoundingBox.Intersect(drawingRegion, m_currentFrame);
                m_currentFrame = drawingRegion;

                // An empty or degenerate private clip still pushed its level, with RestoreSurface
                // and MaskSurface left null. ApplyClipPath will then only restore the frame and will
                // not composite anything.
                if (drawingRegion.X1 == drawingRegion.X2 || m_edgeList.IsRectangle)
                {
                    if (!isSharedClip)
                        return;
                }

                newState.RestoreSurface = m_currentSurface;

                // Mask and redirected surface both cover exactly the narrowed frame, so
                // ApplyClipPath can composite them pixel for pixel.
                newState.MaskSurface = new SingleChannelRenderingSurface(drawingRegion.X1, drawingRegion.Y1,
                    drawingRegion.X2 - drawingRegion.X1, drawingRegion.Y2 - drawingRegion.Y1);

                m_currentSurface = m_currentSurface.CreateCompatibleSurface(drawingRegion.X1, drawingRegion.Y1,
                    drawingRegion.X2 - drawingRegion.X1, drawingRegion.Y2 - drawingRegion.Y1, true);
            }
            else
            {
                // A new shared level is opened when the top of the stack belongs to a different
                // parent id. The frame and surface saved at that point are what ApplyClipPath
                // later restores.
                if (newState == null || newState.ClipLevel != parentId + 1)
                {
                    // A shared level's RestoreSurface is always set, so ApplyClipPath composites
                    // through its mask once the mask exists.
                    newState = new SurfaceStackLevel();
                    m_renderingSurfaceStack.Push(newState);

                    newState.ClipLevel = parentId + 1;

                    newState.RestoreSurface = m_currentSurface;

                    newState.RestoreFrame = m_currentFrame;
                }

                // Shared clips grow the frame by union, so several paths under the same parent add
                // up to one clip area. The mask and the drawing surface are then resized to the
                // union instead of being recreated.
                drawingRegion = BoundingBox.Union(drawingRegion, m_currentFrame);
                m_currentFrame = drawingRegion;

                // The first sibling under a shared level creates the mask and drawing surface;
                // later siblings grow the existing ones so coverage already in the mask is kept.
                if (newState.MaskSurface == null)
                {
                    newState.MaskSurface = new SingleChannelRenderingSurface(drawingRegion.X1, drawingRegion.Y1, drawingRegion.X2 - drawingRegion.X1, drawingRegion.Y2 - drawingRegion.Y1);
                    m_currentSurface = m_currentSurface.CreateCompatibleSurface(drawingRegion.X1, drawingRegion.Y1,
                        drawingRegion.X2 - drawingRegion.X1, drawingRegion.Y2 - drawingRegion.Y1, true);
                }
                else
                {
                    newState.MaskSurface.GrowToInclude(drawingRegion);
                    m_currentSurface.GrowToInclude(drawingRegion);
                }

                // The coverage is rasterised only inside the frame that was saved when the shared
                // level was opened, so a union can never paint mask pixels outside the original
                // clip.
                drawingRegion = BoundingBox.Intersect(m_edgeList.Bounds, newState.RestoreFrame);
            }

            // Same flag rule as FillPath: bit 2 selects nonzero, otherwise even-odd.
            PdfFillMode fillMode = ((node.Flags & 2) == 2) ? PdfFillMode.NotZero : PdfFillMode.EvenOdd;

            // Coverage is written with a null colour into the level's mask. For a merged shared
            // clip this adds to the coverage already there from earlier siblings.
            ScanConverter.Fill(m_edgeList, fillMode, drawingRegion, newState.MaskSurface, null, false);
        }

        /// <summary>
        /// Closes one clip or soft-mask level. It pops the top level, restores the saved frame,
        /// and, when the level has both a mask and a saved surface, composites the current
        /// temporary surface onto the saved one through the mask and makes the saved surface
        /// current again. With an empty stack it does nothing.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ApplyClipPath()
        {
            if (m_renderingSurfaceStack.Count > 0)
            {
                SurfaceStackLevel state = m_renderingSurfaceStack.Pop();
                if (state.RestoreFrame != null)
                {
                    // Levels with no RestoreFrame are popped without any change to frame or
                    // surface.
                    m_currentFrame = state.RestoreFrame;
                    PdfRenderingSurface childSurface = state.MaskSurface;
                    PdfRenderingSurface mainSurface = state.RestoreSurface;

                    // If the mask or the saved surface is null, for example a rectangular private
                    // clip or a null clip image mask, only the frame is restored and the current
                    // surface stays as it is.
                    if (childSurface != null && mainSurface != null)
                    {
                        PdfRenderingSurface memSurface = m_currentSurface;
                        // Pixels drawn while the level was open reach mainSurface only where
                        // childSurface has coverage.
                        SurfaceCompositor.CompositeSurfaceWithMask(mainSurface, memSurface, childSurface);
                        m_currentSurface = mainSurface;
                    }
                }
            }
        }

        /// <summary>
        /// Paints a shading over its device bounds within the current frame. It optionally opens a
        /// group (flag bit 4), paints into a helper surface when alpha is below 1, fills the
        /// background colour if the shading has one, rasterises the shading, and blends the helper
        /// back with the node alpha.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            GraphicShading shading = node.DisplayItem as GraphicShading;
            // The shading item supplies its own device bounds under the rendering matrix; a
            // DisplayItem that is not a GraphicShading makes shading null here.
            BoundingBox box = shading.GetBounds(renderingMatrix);

            BoundingBox drawingRegion = BoundingBox.Intersect(box, m_currentFrame);

            // The shading is skipped when it lies entirely outside the current frame.
            if (drawingRegion.X1 == drawingRegion.X2)
                return;

            bool isGroup = ((node.Flags & 4) == 4);

            if (isGroup)
            {
                BeginGroup(drawingRegion.ToArray(), node.SoftMask, node.BlendMode);
            }

            // With full alpha the shading is drawn straight into the current surface, with no
            // extra buffer.
            PdfRenderingSurface helper = m_currentSurface;
            // With partial alpha, a separate surface is created as the helper. The background and
            // the shading are painted into it and it is blended in afterwards with the alpha
            // scaled to 0 to 255.
            if (node.Alpha < 1)
            {
                helper = m_currentSurface.CreateCompatibleSurface(drawingRegion.X1, drawingRegion.Y1,
                    drawingRegion.X2 - drawingRegion.X1, drawingRegion.Y2 - drawingRegion.Y1);
            }

            if (shading.UseBackground)
            {
                shading.ColorSpace.ConvertToRgb(shading.Background, 0, m_argbByteColor, 0);
                // Alpha is written to byte 3, after the RGB result in bytes 0 to 2, whatever the
                // component count of the colour space.
                m_argbByteColor[3] = 255;

                if (helper.Type == PdfRenderingSurfaceType.GrayscaleByte ||
                    helper.ChannelCount == 2)
                {
                    m_argbByteColor[0] = SurfaceColorConverter.RgbToGrayByte(m_argbByteColor, 0);
                    m_argbByteColor[1] = 255;
                }

                // The background is written for every pixel of the current frame, with coordinates
                // made relative to the frame's top-left corner, at full alpha.
                for (int j = m_currentFrame.Y1; j < m_currentFrame.Y2; j++)
                {
                    for (int i = m_currentFrame.X1; i < m_currentFrame.X2; i++)
                    {
                        helper.SetPixel(i - m_currentFrame.X1, j - m_currentFrame.Y1, m_argbByteColor, 0);
                    }
                }
            }

            // The rasteriser is limited to drawingRegion, the part of the shading bounds inside
            // the frame.
            ShadingRasterizer.FillShading(shading, renderingMatrix, helper, drawingRegion);

            if (node.Alpha < 1)
            {
                // The helper is blended with alpha truncated to a byte, so alpha 0.5 blends at
                // 127.
                SurfaceCompositor.CompositeSurface(m_currentSurface, helper, (int)(node.Alpha * 255d), m_argbByteColor);
            }

            // The group, if one was opened, is closed only after the helper has been composited,
            // so the shading ends up inside the group.
            if (isGroup)
                EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// Prepares an image for drawing. It works on a new GraphicImage built from Copy() of the
        /// source surface, converts its colour space to the surface's when they differ (indexed
        /// images are excepted at first), and resamples it to its device size when that size is
        /// smaller in both dimensions. It returns null for an image with zero width or height.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {

            GraphicImage img = node.DisplayItem as GraphicImage;

            if (img.Image.Width == 0 || img.Image.Height == 0)
                return null;

            img = new GraphicImage((img.Image as ImageRenderingSurface).Copy());

            PdfMatrix invM = imageMatrix;

            // colorSpace follows the working image; it is refreshed after each conversion so the
            // final check sees the current space.
            PdfColorSpace colorSpace = img.Image.ColorSpace;
            bool isIndexed = false;
            if (colorSpace.Type == PdfColorSpaceType.Indexed)
            {
                isIndexed = true;
            }

            // Non-indexed images are converted before resampling, so resampling works in the
            // target colour space.
            if (m_currentSurface.ColorSpace.Type != colorSpace.Type && !isIndexed)
            {
                img.ConvertToColorSpace(m_currentSurface.ColorSpace);
                colorSpace = img.Image.ColorSpace;
            }


            // The device width and height are the lengths of the matrix column vectors. For
            // example, M11=3 and M12=4 give wx=5.
            int wx = (int)System.Math.Sqrt(invM.M11 * invM.M11 + invM.M12 * invM.M12);
            int hy = (int)System.Math.Sqrt(invM.M21 * invM.M21 + invM.M22 * invM.M22);

            // Resampling happens only when both device dimensions are smaller than the source. For
            // a 100 by 100 image, wx 40 and hy 30 trigger it; wx 200 and hy 30 do not, and the
            // image is passed on at full size.
            if (wx < img.Image.Width && hy < img.Image.Height)
            {

                // Truncation can give 0 for a very thin image, so each dimension is at least one
                // pixel.
                if (wx < 1)
                    wx = 1;

                if (hy < 1)
                    hy = 1;
                BoundingBox bounds = m_currentSurface.Bounds;

                // The current surface's top-left corner is passed as the origin for the
                // transformed image.
                img = img.TransformImage(invM, bounds.X1, bounds.Y1, wx, hy);
            }

            // An indexed image drawn to a gray surface is left indexed; any other mismatch is
            // converted.
            if (colorSpace.Type != m_currentSurface.ColorSpace.Type)
            {
                if (colorSpace.Type != PdfColorSpaceType.Indexed ||
                    m_currentSurface.ColorSpace.Type != PdfColorSpaceType.DeviceGray)
                {
                    // An indexed image drawn to a non-gray surface is converted here, after any
                    // resampling, so the palette lookup runs on the smaller image.
                    img.ConvertToColorSpace(m_currentSurface.ColorSpace);
                }
            }
            return img;
        }

        /// <summary>
        /// No per-image preparation is needed for these surfaces.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void PrepareImage(GraphicImage img)
        {
        }

        /// <summary>
        /// Draws a prepared image through imageMatrix into the current frame with the node alpha.
        /// The unit square mapped through renderingMatrix gives the device box used to size any
        /// soft-mask or blend group.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            double[] box = renderingMatrix.TransformRectangle(0, 0, 1, 1);

            BeginGroup(box, node.SoftMask, node.BlendMode);

            // A null colour draws the image's own pixels; alpha is truncated, so 0.5 gives 127.
            ImageDrawer.Draw(img, m_currentSurface, m_currentFrame, imageMatrix, null, 0, (int)(node.Alpha * 255d));

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// Prepares a clip image mask with the same rules as ScaleImage: a zero-sized source
        /// returns null, and resampling happens only when the device size is smaller in both
        /// dimensions. No colour conversion is applied, since a mask only supplies coverage.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            GraphicImage img = node.DisplayItem as GraphicImage;

            if (img.Image.Width == 0 || img.Image.Height == 0)
                return null;

            img = new GraphicImage((img.Image as ImageRenderingSurface).Copy());

            PdfMatrix invM = imageMatrix;
            double[] bounds3 = invM.TransformRectangle(0, 0, 1, 1);

            BoundingBox bounds = new BoundingBox(bounds3[0], bounds3[1], bounds3[2], bounds3[3]);
            bounds = BoundingBox.Intersect(bounds, m_currentFrame);

            int wx = (int)System.Math.Sqrt(invM.M11 * invM.M11 + invM.M12 * invM.M12);
            int hy = (int)System.Math.Sqrt(invM.M21 * invM.M21 + invM.M22 * invM.M22);

            // As in ScaleImage, a mask that would be enlarged keeps its source resolution.
            if ( wx < img.Image.Width && hy < img.Image.Height)
            {
                BoundingBox bounds2 = m_currentSurface.Bounds;

                if (wx < 1)
                    wx = 1;

                if (hy < 1)
                    hy = 1;

                img = img.TransformImage(invM, bounds2.X1, bounds2.Y1, wx, hy);
            }
            return img;
        }

        /// <summary>
        /// Uses an image mask as a clip. It pushes a level whose MaskSurface receives the mask
        /// drawn at full alpha, and redirects drawing to a compatible surface over the mask's
        /// device bounds inside the frame. ApplyClipPath must close the level.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix,
            PdfMatrix imageMatrix)
        {
            SurfaceStackLevel newState = new SurfaceStackLevel();

            m_renderingSurfaceStack.Push(newState);

            // A null mask, as ScaleClipImageMask returns for an empty image, clips everything: the
            // frame becomes an empty box, and ApplyClipPath later only restores the frame because
            // both surfaces are null.
            if (imgMask == null)
            {
                newState.RestoreFrame = m_currentFrame;
                newState.MaskSurface = null;
                newState.RestoreSurface = null;
                m_currentFrame = new BoundingBox(0, 0, 0, 0);
                return;
            }

            // calculate new device region with clip image mask

            double[] bounds3 = imageMatrix.TransformRectangle(0, 0, 1, 1);
            // Image space is the unit square, so mapping (0,0)-(1,1) through the image matrix
            // gives the mask's device rectangle.
            BoundingBox bounds = new BoundingBox(bounds3[0], bounds3[1], bounds3[2], bounds3[3]);
            bounds = BoundingBox.Intersect(bounds, m_currentFrame);

            newState.MaskSurface = new SingleChannelRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            PdfRenderingSurface toSurface = m_currentSurface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);

            // The mask is drawn into its own surface, limited to that surface's bounds, at alpha
            // 255, so its coverage is kept unchanged.
            ImageDrawer.Draw(imgMask, newState.MaskSurface,
                newState.MaskSurface.Bounds, imageMatrix, null, 0, 255);

            newState.RestoreFrame = m_currentFrame;
            newState.RestoreSurface = m_currentSurface;

            // Later drawing is limited to the mask's bounds inside the previous frame.
            m_currentFrame = bounds;

            m_currentSurface = toSurface;
        }

        /// <summary>
        /// Draws an image clipped by a separate mask image. The order is fixed: open any group,
        /// push the mask as a clip level, draw the image into the redirected surface, pop and
        /// composite through the mask with ApplyClipPath, then close the group. ApplyClipPath must
        /// come before EndGroup because the clip level sits above any group level on the stack.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask,
            PdfMatrix renderingMatrix, PdfMatrix imageMatrix, PdfMatrix maskMatrix)
        {
            double[] bounds3 = renderingMatrix.TransformRectangle(0, 0, 1, 1);

            BeginGroup(bounds3, node.SoftMask, node.BlendMode);

            // A copy of the node is retargeted to the mask so the clip call sees a ClipImageMask
            // command with the mask as its item, leaving the original node for the image draw.
            PdfRenderNode renderNode = new PdfRenderNode(node);
            renderNode.Command = PdfRenderCommand.ClipImageMask;
            renderNode.DisplayItem = mask;
            
            RenderClipImageMask(renderNode, mask, renderingMatrix, maskMatrix);
            RenderImage(node, image, renderingMatrix, imageMatrix);

            ApplyClipPath();

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// Prepares a stencil image mask: same empty-image check and shrink-only resampling as
        /// ScaleImage, without colour conversion, because the mask is later painted with the node
        /// colour.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix,
            PdfMatrix imageMatrix)
        {


            GraphicImage img = node.DisplayItem as GraphicImage;

            if (img.Image.Width == 0 || img.Image.Height == 0)
                return null;

            img = new GraphicImage((img.Image as ImageRenderingSurface).Copy());

            PdfMatrix invM = imageMatrix;
            double[] bounds = invM.TransformRectangle(0, 0, 1, 1);

            int wx = (int)System.Math.Sqrt(invM.M11 * invM.M11 + invM.M12 * invM.M12);
            int hy = (int)System.Math.Sqrt(invM.M21 * invM.M21 + invM.M22 * invM.M22);

            if (wx < img.Image.Width)
            {
                if (hy < img.Image.Height)
                {
                    BoundingBox clipBounds = m_currentSurface.Bounds;

                    if (wx < 1)
                        wx = 1;

                    if (hy < 1)
                        hy = 1;

                    img = img.TransformImage(invM, clipBounds.X1, clipBounds.Y1, wx, hy);
                }
            }
            return img;
        }

        /// <summary>
        /// Paints a stencil mask with the node colour and alpha. A null image, as produced for an
        /// empty source, returns before any group is opened, so no stack level is left behind.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            if (img == null)
                return;

            // Group bounds come from the unit square mapped through imageMatrix, not
            // renderingMatrix as in RenderImage.
            double[] box = imageMatrix.TransformRectangle(0, 0, 1, 1);

            BeginGroup(box, node.SoftMask, node.BlendMode);

            node.ColorSpace.ConvertToRgb(node.Color, 0, m_argbByteColor, 0);
            m_argbByteColor[3] = (byte)(node.Alpha * 255d);

            // Gray-byte and indexed surfaces receive gray and alpha in bytes 0 and 1.
            if (m_currentSurface.Type == PdfRenderingSurfaceType.GrayscaleByte ||
                m_currentSurface.ColorSpace.Type == PdfColorSpaceType.Indexed)
            {
                m_argbByteColor[0] = SurfaceColorConverter.RgbToGrayByte(m_argbByteColor, 0);
                m_argbByteColor[1] = (byte)(node.Alpha * 255d);
            }

            // Drawing is limited to the current surface bounds rather than the current frame.
            ImageDrawer.Draw(img, m_currentSurface, m_currentSurface.Bounds, imageMatrix, m_argbByteColor, 0, (int)(node.Alpha * 255d));

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// Resamples and paints a stencil mask in one step, using a copy of parentRendering as the
        /// image matrix. It applies the shrink-only resampling of ScaleImageMask to the node's
        /// image directly, paints it with the node colour inside any soft-mask or blend group, and
        /// returns early, before opening a group, for a zero-sized image.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ScaleAndRenderImageMask(PdfRenderNode node, PdfMatrix parentRendering)
        {
            GraphicImage img = node.DisplayItem as GraphicImage;
            if (img.Image.Width == 0 || img.Image.Height == 0)
                return;

            // A new matrix is built from parentRendering, and it serves both as the resampling
            // matrix and as the drawing matrix below.
            PdfMatrix invM = new PdfMatrix(parentRendering);

            double[] bounds = invM.TransformRectangle(0, 0, 1, 1);

            BeginGroup(bounds, node.SoftMask, node.BlendMode);

            int wx = (int)System.Math.Sqrt(invM.M11 * invM.M11 + invM.M12 * invM.M12);
            int hy = (int)System.Math.Sqrt(invM.M21 * invM.M21 + invM.M22 * invM.M22);

            if (wx < img.Image.Width)
            {
                if (hy < img.Image.Height)
                {
                    BoundingBox clipBounds = m_currentSurface.Bounds;

                    if (wx < 1)
                        wx = 1;

                    if (hy < 1)
                        hy = 1;

                    img = img.TransformImage(invM, clipBounds.X1, clipBounds.Y1, wx, hy);
                }
            }

            node.ColorSpace.ConvertToRgb(node.Color, 0, m_argbByteColor, 0);
            // Alpha is truncated to a byte here and again for the Draw call, so both use the same
            // value.
            m_argbByteColor[3] = (byte)(node.Alpha * 255d);


            if (m_currentSurface.Type == PdfRenderingSurfaceType.GrayscaleByte ||
                m_currentSurface.ColorSpace.Type == PdfColorSpaceType.Indexed)
            {
                m_argbByteColor[0] = SurfaceColorConverter.RgbToGrayByte(m_argbByteColor, 0);
                m_argbByteColor[1] = (byte)(node.Alpha * 255d);
            }



            ImageDrawer.Draw(img, m_currentSurface, m_currentSurface.Bounds, invM, m_argbByteColor, 0, (int)(node.Alpha * 255d));

            EndGroup(node.SoftMask, node.BlendMode);

        }

        /// <summary>
        /// Starts rendering one pattern tile. The pattern Bbox is mapped to device space, a level
        /// is pushed that saves the frame and surface, and drawing is redirected to a new surface
        /// covering that box. Later draws fill the tile until EndPatternTile.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            GraphicPattern pattern = node.DisplayItem as GraphicPattern;
            double[] bounds = pattern.Bbox;

            bounds = renderingMatrix.TransformRectangle(bounds[0], bounds[1],
                bounds[2], bounds[3]);

            SurfaceStackLevel newState = new SurfaceStackLevel();

            m_renderingSurfaceStack.Push(newState);

            // The tile box is not cut to the current frame, so the whole cell is rendered even
            // where it lies outside the page.
            BoundingBox tileArea = new BoundingBox(bounds[0], bounds[1],
                bounds[2], bounds[3]);

            PdfRenderingSurface imageSurface = m_currentSurface.CreateCompatibleSurface(tileArea.X1,
                tileArea.Y1, tileArea.X2 - tileArea.X1, tileArea.Y2 - tileArea.Y1);

            newState.RestoreFrame = m_currentFrame;
            newState.RestoreSurface = m_currentSurface;

            m_currentFrame = tileArea;
            m_currentSurface = imageSurface;
        }

        /// <summary>
        /// Closes the tile level. It pops the level, restores the saved frame and surface, and
        /// stores the surface the tile was drawn into both on the pattern and in the rendering
        /// cache keyed by the pattern object.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndPatternTile(PdfRenderNode node, Dictionary<object, object> renderingCache)
        {
            GraphicPattern pattern = node.DisplayItem as GraphicPattern;
            PdfRenderingSurface surface = null;
            if (m_renderingSurfaceStack.Count > 0)
            {
                SurfaceStackLevel newState = m_renderingSurfaceStack.Pop();
                m_currentFrame = newState.RestoreFrame;
                // The tile surface is taken before the current surface is switched back.
                surface = m_currentSurface;
                if (newState.RestoreSurface != null)
                    m_currentSurface = newState.RestoreSurface;
            }

            // If the stack was empty, the tile and the cache entry are set to null, and
            // RenderPattern will then skip this pattern.
            pattern.Tile = surface;
            renderingCache[pattern] = surface;
        }

        /// <summary>
        /// Fills a path area with copies of a previously rendered tile. It finds the path's device
        /// bounds, maps them into pattern space, works out which tile cells cover them, and
        /// composites the tile at each cell position that overlaps the current frame.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix,
            Dictionary<object, object> renderingCache)
        {
            // The item holds the path at index 0 and the pattern at index 1.
            object[] item = node.DisplayItem as object[];

            GraphicPath path = item[0] as GraphicPath;
            GraphicPattern pattern = item[1] as GraphicPattern;

            // A pattern with no rendered tile, as EndPatternTile leaves after an empty stack, is
            // skipped.
            if (pattern == null || pattern.Tile == null)
                return;

            PdfRenderingSurface heleperImage = pattern.Tile;

            // prepare a slice of plane to draw a tile
            bool useRepeat = ((node.Flags & 8) == 8);

            // Device bounds of the path, built from the node's CTM and stroke width and miter
            // limit.
            double[] surface = PathDeviceBounds.Build(path.Start, node.CTM,
                node.StrokeCtx.LineWidth, node.StrokeCtx.MiterLimit, useRepeat, true);

            // set surface to base coordinates
            PdfMatrix temp1 = new PdfMatrix(pattern.Matrix);
            // Inverting the pattern matrix maps device bounds back to pattern space, where tiles
            // sit on a grid of XStep by YStep.
            temp1.Invert();

            surface = temp1.TransformRectangle(surface[0], surface[1], surface[2], surface[3]);

            // find a range of tiling iterations.
            int leftMostTileIndex = (int)Math.Floor((surface[0]) / pattern.XStep);
            int topMostTileIndex = (int)Math.Floor((surface[1]) / pattern.YStep);

            int rightMostTileIndex = (int)Math.Ceiling((surface[2]) / pattern.XStep);
            int bottomMostTileIndex = (int)Math.Ceiling((surface[3]) / pattern.YStep);

            PdfMatrix toCurrentSurface = new PdfMatrix(renderingMatrix);
            toCurrentSurface.Multiply(pattern.Matrix);

            // The translation is replaced by the tile surface origin, so each tile position below
            // is offset from where the tile was rendered.
            toCurrentSurface.TX = heleperImage.X;
            toCurrentSurface.TY = heleperImage.Y;

            // main loop for drawing tiling pattern
            BoundingBox bounds = new BoundingBox(m_currentFrame);

            // Positions are set on a clone rather than on pattern.Tile, so the stored tile keeps
            // its own location for later calls.
            PdfRenderingSurface shallow = heleperImage.ShallowClone();
            // Loops are half-open; the ceiling index itself is not drawn, because the previous
            // cell already reaches that edge.
            for (int j = topMostTileIndex; j < bottomMostTileIndex; j++)
            {
                for (int i = leftMostTileIndex; i < rightMostTileIndex; i++)
                {
                    // The clip bounds are reset on every iteration in case the blending call
                    // narrows them.
                    bounds.X1 = m_currentFrame.X1;
                    bounds.Y1 = m_currentFrame.Y1;
                    bounds.X2 = m_currentFrame.X2;
                    bounds.Y2 = m_currentFrame.Y2;
                    
                    PdfMatrix temp = PdfMatrix.TranslatedMatrix(i * pattern.XStep, j * pattern.YStep);
                    // The cell offset is combined with the pattern-to-surface matrix to give that
                    // cell's device translation.
                    temp.Multiply(toCurrentSurface, true);

                    // The translation is truncated to whole pixels; 12.7 places the tile at 12.
                    shallow.SetLocation((int)temp.TX, (int)temp.TY);

                    // Tiles that lie entirely outside the frame are skipped.
                    if (shallow.Bounds.Y2 < bounds.Y1 || shallow.Bounds.Y1 > bounds.Y2 ||
                        shallow.Bounds.X2 < bounds.X1 || shallow.Bounds.X1 > bounds.X2)
                        continue;

                    // Each tile is composited at full alpha and clipped to the current frame.
                    SurfaceCompositor.CompositeSurfaceInRect(m_currentSurface, shallow,
                        255, bounds, m_argbByteColor);
                }
            }
        }

        /// <summary>
        /// Starts rendering the content of a soft mask. The mask bounds from the item are scaled by
        /// sx and sy, cut to the current frame, and backed by a two-channel surface that becomes
        /// the current surface; a level saving the previous frame and surface is pushed.
        /// EndSoftMask turns the result into the mask.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginSoftMask(PdfRenderNode node, double sx, double sy)
        {
            object[] item = node.DisplayItem as object[];


            GraphicSoftMask softMask = item[0] as GraphicSoftMask;
            // The item holds the soft mask at index 0 and its bounds at index 1.
            double[] softMaskBounds = item[1] as double[];


            double[] newBounds = new double[]
            {
                softMaskBounds[0] *sx, 
                softMaskBounds[1] * sy, 
                softMaskBounds[2] * sx, 
                softMaskBounds[3] * sy
            };
            softMaskBounds = newBounds;

            BoundingBox drawingRegion = new BoundingBox(softMaskBounds[0],
                softMaskBounds[1], softMaskBounds[2], softMaskBounds[3]);

            drawingRegion = BoundingBox.Intersect(drawingRegion, m_currentFrame);
            PdfRenderingSurface toSurface = new NChannelRenderingSurface(drawingRegion.X1,
                drawingRegion.Y1, drawingRegion.X2 - drawingRegion.X1,
                drawingRegion.Y2 - drawingRegion.Y1, 2);

            // A luminosity mask starts from its backdrop colour converted to gray; an alpha mask
            // keeps the new surface as created.
            if (softMask.Luminosity)
            {
                PdfColorSpace colorSpace = (softMask.Mask.TransparencyGroup as PdfTransparencyGroup).ColorSpace;

                if (colorSpace == null)
                    colorSpace = new PdfGrayColorSpace();

                double[] golor = new double[1];
                SurfaceColorConverter.ConvertColor(colorSpace, softMask.BackdropColor, 0, new PdfGrayColorSpace(),
                    golor, 0);
                // The gray value is rounded to a byte: a backdrop gray of 0.5 clears the surface
                // to 128.
                toSurface.Clear((int)(golor[0] * 255d + 0.5));
            }

            SurfaceStackLevel newState = new SurfaceStackLevel();

            m_renderingSurfaceStack.Push(newState);

            newState.RestoreFrame = m_currentFrame;
            newState.RestoreSurface = m_currentSurface;

            m_currentFrame = drawingRegion;
            m_currentSurface = toSurface;
        }

        /// <summary>
        /// Finishes a soft mask. It pops the level, keeps one channel of the two-channel surface as
        /// a single-channel mask, applies the transfer function if there is one, stores the result
        /// as the mask's SoftMaskSurface for BeginGroup to use, and restores the saved frame and
        /// surface.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndSoftMask(PdfRenderNode node)
        {
            GraphicSoftMask softMask = node.DisplayItem as GraphicSoftMask;


            NChannelRenderingSurface softMaskSurface = null;
            if (m_renderingSurfaceStack.Count > 0)
            {

                SurfaceStackLevel newState = m_renderingSurfaceStack.Pop();


                // The current surface is expected to be the two-channel surface BeginSoftMask
                // created; the cast relies on that pairing.
                softMaskSurface = m_currentSurface as NChannelRenderingSurface;


                SingleChannelRenderingSurface resSoftMaskSurface = new SingleChannelRenderingSurface
                    (softMaskSurface.X, softMaskSurface.Y, softMaskSurface.Width, softMaskSurface.Height);

                // The luminosity mask keeps channel 0 of each pixel pair, and the alpha mask keeps
                // channel 1.
                int dif = softMask.Luminosity ? 0 : 1;

                for (int j = 0; j < resSoftMaskSurface.Bitmap.Length; j++)
                {
                    // Pixel j sits at bytes 2j and 2j+1 of the two-channel bitmap; for example
                    // pixel 3 reads byte 6 for luminosity or byte 7 for alpha.
                    resSoftMaskSurface.Bitmap[j] =
                        softMaskSurface.Bitmap[j * 2 + dif];
                }


                if (softMask.TransferFunction != null)
                {
                    // The transfer function is evaluated once for each distinct byte value; later
                    // pixels reuse the cached result.
                    Dictionary<byte, byte> caching = new Dictionary<byte, byte>();
                    byte prev = 0;
                    for (int i = 0; i < resSoftMaskSurface.Bitmap.Length; i++)
                    {
                        if (caching.ContainsKey(resSoftMaskSurface.Bitmap[i]))
                        {
                            resSoftMaskSurface.Bitmap[i] = caching[resSoftMaskSurface.Bitmap[i]];
                        }
                        else
                        {
                            prev = resSoftMaskSurface.Bitmap[i];
                            double[] curT = softMask.TransferFunction.Calculate(new double[] { resSoftMaskSurface.Bitmap[i] / 255d });

                            // The output is rounded to a byte: a result of 0.5 stores 128.
                            resSoftMaskSurface.Bitmap[i] = (byte)(curT[0] * 255d + 0.5);
                            caching[prev] = resSoftMaskSurface.Bitmap[i];
                        }
                    }
                }

                // Storing the surface on the mask object lets later BeginGroup calls with this
                // mask composite through it.
                softMask.SoftMaskSurface = resSoftMaskSurface;
                m_currentFrame = newState.RestoreFrame;
                m_currentSurface = newState.RestoreSurface;
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginGroup(PdfRenderNode node, double sx, double sy)
        {
            // The node's item is the group bounding box.
            double[] bbox = node.DisplayItem as double[];

            BeginGroup(bbox, node.SoftMask, node.BlendMode, sx, sy);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode)
        {
            // Bounds are used as given, with a scale of 1.
            BeginGroup(bbox, softMask, blendMode, 1, 1);
        }

        /// <summary>
        /// Opens up to two levels. A soft mask pushes a level whose mask is the soft mask surface
        /// and redirects drawing to a surface of the mask's bounds. A blend mode other than Normal
        /// or Compatible then pushes a second level over the scaled bbox inside the frame. EndGroup
        /// closes them in reverse order, so both calls must receive the same soft mask and blend
        /// mode.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode, double sx, double sy)
        {
            if (softMask != null)
            {

                SurfaceStackLevel newState = new SurfaceStackLevel();

                m_renderingSurfaceStack.Push(newState);

                newState.RestoreFrame = m_currentFrame;
                newState.MaskSurface = softMask.SoftMaskSurface;
                newState.RestoreSurface = m_currentSurface;

                // The soft-mask level's frame is the mask surface's bounds, not the bbox, so
                // drawing in the group is limited to where the mask exists.
                BoundingBox toNewSurface = softMask.SoftMaskSurface.Bounds;

                PdfRenderingSurface newSurface = m_currentSurface.CreateCompatibleSurface(toNewSurface.X1, toNewSurface.Y1, toNewSurface.X2 - toNewSurface.X1,
                        toNewSurface.Y2 - toNewSurface.Y1);

                m_currentFrame = toNewSurface;

                m_currentSurface = newSurface;
            }
            if (blendMode != PdfBlendMode.Normal && blendMode != PdfBlendMode.Compatible)
            {
                // Only the blend level uses the bbox, scaled by sx and sy; the soft-mask level
                // above ignores it.
                double[] newBounds = new double[]
                {
                    bbox[0] *sx, 
                    bbox[1] * sy, 
                    bbox[2] * sx, 
                    bbox[3] * sy
                };
                bbox = newBounds;

                BoundingBox drawingRegion = new BoundingBox(bbox[0], bbox[1], bbox[2], bbox[3]);

                SurfaceStackLevel newState = new SurfaceStackLevel();

                m_renderingSurfaceStack.Push(newState);

                // The blend region is cut to the frame, which may already be the soft mask bounds
                // set above.
                drawingRegion = BoundingBox.Intersect(drawingRegion, m_currentFrame);

                PdfRenderingSurface toSurface = m_currentSurface.CreateCompatibleSurface(drawingRegion.X1,
                    drawingRegion.Y1, drawingRegion.X2 - drawingRegion.X1, drawingRegion.Y2 - drawingRegion.Y1);

                newState.RestoreFrame = m_currentFrame;
                newState.RestoreSurface = m_currentSurface;
                m_currentFrame = drawingRegion;
                m_currentSurface = toSurface;

            }
        }

        /// <summary>
        /// Closes what BeginGroup opened: for a blend mode other than Normal or Compatible it pops
        /// the blend level and composites the group surface back with that blend mode, then for a
        /// soft mask it calls ApplyClipPath to composite through the mask. The blend level is
        /// popped first because it was pushed last.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode)
        {
            if (blendMode != PdfBlendMode.Normal)
            {
                if (blendMode != PdfBlendMode.Compatible)
                {
                    PdfRenderingSurface child = null;
                    if (m_renderingSurfaceStack.Count > 0)
                    {
                        SurfaceStackLevel newState = m_renderingSurfaceStack.Pop();

                        // The group surface is taken before the saved surface becomes current
                        // again.
                        child = m_currentSurface;
                        if (newState.RestoreSurface != null)
                        {
                            m_currentFrame = newState.RestoreFrame;
                            m_currentSurface = newState.RestoreSurface;

                            // The group surface's Alpha is rounded to a byte, so 1.0 gives 255 and
                            // 0.4 gives 102.
                            SurfaceCompositor.CompositeSurfaceWithBlendMode(m_currentSurface, child,
                                (int)(child.Alpha * 255d + 0.5),
                        m_argbByteColor, blendMode);
                        }
                    }
                }
            }



            if (softMask != null)
            {
                // ApplyClipPath composites the soft-mask level's temporary surface onto the saved
                // surface through the soft mask.
                ApplyClipPath();
            }
        }

        /// <remarks>Always call together with the EndTransparencyGroup method</remarks>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy)
        {
            // The item holds the transparency group at index 0 and its bounds at index 1; the
            // bounds are scaled by sx and sy before use.
            object[] item = node.DisplayItem as object[];

            PdfTransparencyGroup transGroup = item[0] as PdfTransparencyGroup;

            double[] type3Bounds = item[1] as double[];

            double[] newBounds = new double[]
            {
                type3Bounds[0] *sx, 
                type3Bounds[1] * sy
                , type3Bounds[2] * sx
                , type3Bounds[3] * sy
            };
            type3Bounds = newBounds;

            SurfaceStackLevel newState = new SurfaceStackLevel();
            // The level is pushed before the empty check so EndTransparencyGroup always has one
            // level to pop.
            m_renderingSurfaceStack.Push(newState);
            BoundingBox drawingRegion = new BoundingBox(type3Bounds[0], type3Bounds[1], type3Bounds[2], type3Bounds[3]);

            drawingRegion = BoundingBox.Intersect(drawingRegion, m_currentFrame);

            // An empty region still leaves its pushed level with null surfaces.
            // EndTransparencyGroup will pop it without compositing.
            if (drawingRegion.X1 == drawingRegion.X2)
                return;

            PdfRenderingSurface toSurface = m_currentSurface.CreateCompatibleSurface(
                drawingRegion.X1,
                drawingRegion.Y1,
                drawingRegion.X2 - drawingRegion.X1,
                drawingRegion.Y2 - drawingRegion.Y1);



            // Isolation, knockout and the node alpha are kept on the group surface;
            // EndTransparencyGroup reads Alpha back from it when compositing.
            toSurface.IsIsolated = transGroup.Isolated;
            toSurface.IsKnockout = transGroup.Knockout;
            toSurface.Alpha = node.Alpha;

            newState.RestoreFrame = m_currentFrame;
            newState.RestoreSurface = m_currentSurface;

            m_currentFrame = drawingRegion;

            m_currentSurface = toSurface;
        }

        /// <remarks>Always call together with the BeginTransparencyGroup method</remarks>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndTransparencyGroup(PdfRenderNode node)
        {
            // Pops the level pushed by BeginTransparencyGroup. When that level has a saved
            // surface, it restores the frame and surface and composites the group surface onto it
            // with the group's alpha. For an empty group, nothing was redirected, so nothing is
            // restored or drawn.
            PdfRenderingSurface child = null;
            if (m_renderingSurfaceStack.Count > 0)
            {
                SurfaceStackLevel newState = m_renderingSurfaceStack.Pop();

                child = m_currentSurface;
                if (newState.RestoreSurface != null)
                {
                    m_currentFrame = newState.RestoreFrame;
                    m_currentSurface = newState.RestoreSurface;

                    // Alpha is rounded to a byte: 0.4 gives 102.
                    SurfaceCompositor.CompositeSurface(m_currentSurface, child,
                        (int)(child.Alpha * 255d + 0.5),
            m_argbByteColor);
                }
            }
        }

        /// <summary>
        /// Draws a run of Type 3 glyphs whose bitmaps were made by BeginType3Glyph and
        /// EndType3Glyph. For each glyph, the text matrix from the item gets the glyph's position
        /// as its translation and is combined with the rendering matrix; the floored device
        /// position places the glyph bitmap, composited with the node colour. Nothing is drawn when
        /// the node has no colour space.
        /// </summary>
        public void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            PdfMatrix matrixTranslate = null;
            PdfMatrix translatedRenderingMatrix = null;

            object[] item = node.DisplayItem as object[];
            // The item holds the glyph list at index 1 and the text matrix at index 2.
            List<GlyphDisplayContext> glyphQueue = item[1] as List<GlyphDisplayContext>;

            PdfMatrix orgMatrix = item[2] as PdfMatrix;

            if (node.ColorSpace != null)
            {
                node.ColorSpace.ConvertToRgb(node.Color, 0, m_argbByteColor, 0);
                m_argbByteColor[3] = (byte)(node.Alpha * 255d);

                // Only gray-byte surfaces get gray and alpha in bytes 0 and 1 here.
                if (m_currentSurface.Type == PdfRenderingSurfaceType.GrayscaleByte)
                {
                    m_argbByteColor[0] = SurfaceColorConverter.RgbToGrayByte(m_argbByteColor, 0);
                    m_argbByteColor[1] = (byte)(node.Alpha * 255d);
                }

                for (int j = 0; j < glyphQueue.Count; j++)
                {
                    // A new matrix is built for each glyph so orgMatrix itself is never changed.
                    matrixTranslate = new PdfMatrix(orgMatrix);

                    matrixTranslate.TX = glyphQueue[j].X;
                    matrixTranslate.TY = glyphQueue[j].Y;

                    translatedRenderingMatrix = new PdfMatrix(matrixTranslate);
                    translatedRenderingMatrix.Multiply(renderingMatrix, true);

                    // The integer part places the bitmap. The fraction is quantised to steps of
                    // 0.2 pixels, for example 0.47 becomes 0.4.
                    int valx = (int)Math.Floor(translatedRenderingMatrix.TX);
                    int valy = (int)Math.Floor(translatedRenderingMatrix.TY);
                    translatedRenderingMatrix.TX = (int)((translatedRenderingMatrix.TX - valx) * 5) / 5.0;
                    translatedRenderingMatrix.TY = (int)((translatedRenderingMatrix.TY - valy) * 5) / 5.0;

                    // Glyphs with no bitmap, such as those never rendered through EndType3Glyph,
                    // are skipped.
                    if (glyphQueue[j].BitmapGlyph != null)
                    {
                        SurfaceCompositor.CompositeSurfaceAt(m_currentSurface, glyphQueue[j].BitmapGlyph,
                            valx, valy, m_argbByteColor);
                    }
                }
            }
        }

        /// <summary>
        /// Starts rendering one Type 3 glyph. It measures the glyph content's painted bounds,
        /// scales them to device pixels (or uses a default box when no bounds are found), adds a
        /// one-pixel margin, pushes a level and redirects drawing to a two-channel surface of that
        /// size. EndType3Glyph must close it.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int BeginType3Glyph(PdfRenderNode node, double sx, double sy)
        {
            object[] item = node.DisplayItem as object[];

            // The item holds the glyph content stream at index 0, the font resources at index 1
            // and the glyph matrix at index 2.
            PdfStream type3GlyphContent = item[0] as PdfStream;
            PdfCosDictionaryContainer fontResources = item[1] as PdfCosDictionaryContainer;
            PdfMatrix glyphMatrix = item[2] as PdfMatrix;

            PdfContentStreamContainer container = new PdfContentStreamContainer(fontResources);
            // The stream is rewound to 0 before it is cloned and parsed.
            type3GlyphContent.Position = 0;

            BoundingBox glyphBounds = ComputeContentBounds(container, type3GlyphContent.Clone(), glyphMatrix);
            // An all-zero box is treated as unknown bounds. In that case a box of ±22 glyph units
            // is mapped through the rendering matrix and used instead.
            if (glyphBounds.X1 == 0 && glyphBounds.Y1 == 0 && glyphBounds.X2 == 0 && glyphBounds.Y2 == 0)
            {

                PdfPoint[] unboundPoint = new PdfPoint[]
                {
                    new PdfPoint(-22, -22), new PdfPoint(22, 22)                    
                };

                node.RenderingMatrix.TransformVectors(unboundPoint);

                // The mapped corners are then scaled by sx and sy, like the measured bounds in the
                // other branch.
                unboundPoint[0].X *= sx;
                unboundPoint[0].Y *= sy;

                unboundPoint[1].X *= sx;
                unboundPoint[1].Y *= sy;

                glyphBounds.X1 = (int)Math.Min(unboundPoint[0].X, unboundPoint[1].X);
                glyphBounds.Y1 = (int)Math.Min(unboundPoint[0].Y, unboundPoint[1].Y);
                glyphBounds.X2 = (int)Math.Max(unboundPoint[0].X, unboundPoint[1].X);
                glyphBounds.Y2 = (int)Math.Max(unboundPoint[0].Y, unboundPoint[1].Y);
            }
            else
            {

                // Measured bounds are pushed outward by half a pixel before truncation: X1 10 and
                // X2 30 with sx 2 give 19 and 60.
                glyphBounds.X1 = (int)(glyphBounds.X1 * sx - 0.5);
                glyphBounds.Y1 = (int)(glyphBounds.Y1 * sy - 0.5);
                glyphBounds.X2 = (int)(glyphBounds.X2 * sx + 0.5);
                glyphBounds.Y2 = (int)(glyphBounds.Y2 * sy + 0.5);
            }
            // A margin of one pixel on every side keeps edge pixels from being lost to rounding.
            glyphBounds.X1 -= 1;
            glyphBounds.Y1 -= 1;
            glyphBounds.X2 += 1;
            glyphBounds.Y2 += 1;

            SurfaceStackLevel newState = new SurfaceStackLevel();

            m_renderingSurfaceStack.Push(newState);


            // Two channels are used; EndType3Glyph keeps only the second as the glyph bitmap.
            PdfRenderingSurface gliphSurface = new NChannelRenderingSurface(glyphBounds.X1,
                glyphBounds.Y1, glyphBounds.X2 - glyphBounds.X1, glyphBounds.Y2 - glyphBounds.Y1, 2);

            newState.RestoreFrame = m_currentFrame;
            newState.RestoreSurface = m_currentSurface;

            m_currentFrame = glyphBounds;
            m_currentSurface = gliphSurface;



            // Returns the pixel height of the glyph surface.
            return glyphBounds.Y2 - glyphBounds.Y1;
        }

        /// <summary>
        /// Closes a glyph level. It pops the level, restores the saved frame and surface, copies
        /// the alpha channel of the glyph surface into a single-channel bitmap, and stores it on
        /// the node's GlyphDisplayContext for RenderType3Text.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndType3Glyph(PdfRenderNode node)
        {
            NChannelRenderingSurface gliphSurface = null;
            if (m_renderingSurfaceStack.Count > 0)
            {
                SurfaceStackLevel newState = m_renderingSurfaceStack.Pop();
                m_currentFrame = newState.RestoreFrame;

                // The current surface is expected to be the two-channel glyph surface created by
                // BeginType3Glyph.
                gliphSurface = m_currentSurface as NChannelRenderingSurface;
                if (newState.RestoreSurface != null)
                {
                    m_currentSurface = newState.RestoreSurface;
                }

                SingleChannelRenderingSurface resGliphSurface = new SingleChannelRenderingSurface(gliphSurface.X, gliphSurface.Y, gliphSurface.Width, gliphSurface.Height);

                for (int j = 0; j < resGliphSurface.Bitmap.Length; j++)
                {
                    // Only channel 1, the alpha, of each pixel pair is kept as the glyph bitmap.
                    resGliphSurface.Bitmap[j] = gliphSurface.Bitmap[j * 2 + 1];
                }

                GlyphDisplayContext ctx = node.DisplayItem as GlyphDisplayContext;
                // The node item must be a GlyphDisplayContext; its bitmap replaces any earlier
                // one.
                ctx.BitmapGlyph = resGliphSurface;
            }
        }

        /// <summary>
        /// Measures the painted area of a content stream without drawing it. A
        /// PaintedBoundsCollector starting from initMatrix is subscribed to the parser's drawing,
        /// clip, shading, image, form, pattern and text events; the stream is parsed in the given
        /// resource context, every handler is removed again, and the collector's accumulated bounds
        /// are returned.
        /// </summary>
        private BoundingBox ComputeContentBounds(PdfContentStreamContainer nextSite, PdfStream site, PdfMatrix initMatrix)
        {
            PaintedBoundsCollector maker = new PaintedBoundsCollector(initMatrix);

            RenderingContentParser invoker = new RenderingContentParser();

            // The container supplies the resources the stream refers to while it is parsed.
            invoker.Context = nextSite;

            invoker.strokePathHandler += maker.OnStrokePath;


            invoker.fillPathHandler += maker.OnFillPath;
            invoker.clipPathHandler += maker.OnClipPath;
            invoker.restoreClipHandler += maker.OnRestoreClip;



            invoker.shadingHandler += maker.OnShading;






            invoker.imageHandler += maker.OnImage;
            invoker.colorSpaceImageHandler += maker.OnColorSpaceImage;

            invoker.embeddedImageHandler += maker.OnEmbeddedImage;
            invoker.formHandler += maker.OnFormXObject;
            invoker.tilingPatternHandler += maker.OnTilingPattern;
            invoker.textHandler += maker.OnText;
            // All handlers are attached before parsing, so every painting operator in the stream
            // adds to the bounds.
            invoker.ParseContent(site, true, true);

            // Each handler is removed after parsing, leaving the parser with no references to the
            // collector.
            invoker.strokePathHandler -= maker.OnStrokePath;


            invoker.fillPathHandler -= maker.OnFillPath;
            invoker.clipPathHandler -= maker.OnClipPath;
            invoker.restoreClipHandler -= maker.OnRestoreClip;



            invoker.shadingHandler -= maker.OnShading;






            invoker.imageHandler -= maker.OnImage;
            invoker.colorSpaceImageHandler -= maker.OnColorSpaceImage;

            invoker.embeddedImageHandler -= maker.OnEmbeddedImage;
            invoker.formHandler -= maker.OnFormXObject;
            invoker.tilingPatternHandler -= maker.OnTilingPattern;
            invoker.textHandler -= maker.OnText;


            return maker.Bounds;
        }
    }
}
