/*
 * Draws a page's render list onto a pixel surface. It walks a linked list of render nodes,
 * starting at renderList.RenderNode and following each node's Next, and hands each recognised
 * command to an IGraphicRenderer engine. RenderSurface runs Initialize, RenderNodes and Release in
 * that order on a caller's surface; RenderTile does the same work for a tile held in an int array
 * and builds that surface itself. Before each node is dispatched, its matrix is scaled by dpi/72,
 * and the settings flags can skip text, graphics or image commands. Scaled images and their
 * matrices are kept in a dictionary that the pattern commands also receive, and a volatile flag
 * lets another thread stop the walk between nodes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfTileRenderer
    {
        int m_tileId;
        /// <summary>
        /// When false, every cached image command empties the whole cache right after using it, so
        /// nothing survives to the next node or render; only the bool constructor can set it true.
        /// </summary>
        bool m_enableRenderingCache = false;
        /// <summary>
        /// Volatile so that a CancelRendering call from another thread is seen by the loop in
        /// RenderNodes without further locking.
        /// </summary>
        volatile bool m_cancelRendering;


        /// <summary>
        /// Visible box stored as LLX, LLY, URX, URY, rewritten on each RenderTile or Initialize
        /// call.
        /// </summary>
        double[] m_visibleBox;

        // rendering cache
        Dictionary<object, object> m_renderingCache = new Dictionary<object, object>();

        /// <summary>
        /// Engine that receives every drawing command. When it is null, RenderTile or Initialize
        /// creates a SurfaceGraphicRenderer and keeps it here. Each later render rebinds the kept
        /// engine to its surface through Init.
        /// </summary>
        IGraphicRenderer m_renderer;

        /// <summary>
        /// Caching stays off, and the instance owns a new, empty cache dictionary.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] public PdfTileRenderer() { }

        /// <summary>
        /// Passing true keeps scaled images in the cache between nodes and renders instead of
        /// clearing it after each image command.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfTileRenderer(bool enableRenderingCache) : this()
        {
            m_enableRenderingCache = enableRenderingCache;
        }

        /// <summary>
        /// Uses the caller's dictionary, which several renderers can share, hence the locking in
        /// RenderNodes. This constructor leaves caching off, so the dictionary is emptied after
        /// each image command, along with anything else it holds.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfTileRenderer(Dictionary<object, object> renderingCache)
        {
            m_renderingCache = renderingCache;
        }



        /// <summary>
        /// Set this before rendering to supply a custom engine. If it stays null, the first render
        /// creates a SurfaceGraphicRenderer for the surface it is given, and that engine is kept
        /// for every later render.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IGraphicRenderer GraphicRenderer
        {
            get
            {
                return m_renderer;
            }
            set
            {
                m_renderer = value;
            }
        }

        /// <summary>
        /// Order matters: Initialize clears the surface and binds the engine, RenderNodes draws,
        /// and Release frees engine resources. A cancelled walk returns normally, so Release still
        /// runs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderSurface(PdfRenderingSurface rs,
            BoundingBox pageImageBounds, PdfStandardRectangle pageBox, PdfStandardRectangle visibleBox,
            PdfRendererSettings settings, PdfRenderList renderList, int rotation)

        {
            this.Initialize(rs, pageImageBounds, pageBox, visibleBox, settings, rotation);
            this.RenderNodes(renderList.RenderNode, settings);
            this.Release();
        }

        /// <summary>
        /// tileSurface is the pixel buffer for the tile rectangle x, y, width, height. Rotation
        /// comes from renderList.PageRotation, and grid snapping is always passed as true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenderTile(int tileID, int[] tileSurface, BoundingBox pageImageBounds, PdfStandardRectangle pageBox,
            PdfStandardRectangle visibleBox, int x, int y, int width, int height, double scale, PdfRenderList renderList)
        {
            this.m_tileId = tileID;

            this.m_visibleBox = new double[] { visibleBox.LLX, visibleBox.LLY, visibleBox.URX, visibleBox.URY };

            // Used only when the engine is created in this call.
            BoundingBox surfaceBounds = new BoundingBox(x, y, x + width, y + height);
            PdfRenderingSurface pbmSurface = null;
            // Only a render with no engine yet takes this branch and wraps the buffer in a
            // PdfArgbIntRenderingSurface. After that m_renderer is set, so later tiles ask the
            // kept engine for its preferred surface over the buffer instead.
            if (m_renderer == null)
            {
                pbmSurface = new PdfArgbIntRenderingSurface(tileSurface, x, y, width, height);
                m_renderer = new SurfaceGraphicRenderer(pbmSurface, surfaceBounds);
            }
            else
            {
                pbmSurface = m_renderer.CreatePreferredSurface(tileSurface, x, y, width, height);
            }
            pbmSurface.Clear(-1);

            // Both axis factors are the single tile scale, whereas Initialize derives separate
            // factors from DpiX and DpiY.
            m_renderer.Init(pbmSurface, pageImageBounds, pageBox, renderList.PageRotation, scale,
                scale, true);
            // The tile scale is turned back into dpi here, and RenderNodes divides by 72 again;
            // scale 1.5 gives 108 dpi and factor 1.5.
            this.RenderNodes(renderList.RenderNode, new PdfRendererSettings(scale * 72, scale * 72));

            // release rendering sources
            m_renderer.Release();
        }

        /// <summary>
        /// Only sets the flag. RenderNodes checks it before each node, so the command being drawn
        /// finishes before the walk returns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CancelRendering()
        {
            m_cancelRendering = true;
        }

        /// <summary>
        /// Clears rs with the settings' background colour before the engine is bound. It creates a
        /// SurfaceGraphicRenderer only when none was supplied. It then passes the per-axis factor
        /// dpi/72; for example, DpiX 144 and DpiY 96 give 2 and about 1.333. The rotation comes
        /// from the caller rather than from the render list.
        /// </summary>
        internal void Initialize(PdfRenderingSurface rs, BoundingBox pageImageBounds,
            PdfStandardRectangle pageBox, PdfStandardRectangle visibleBox, PdfRendererSettings settings, int rotation)
        {
            this.m_visibleBox = new double[] { visibleBox.LLX, visibleBox.LLY, visibleBox.URX, visibleBox.URY };

            // fill background and initialize renderer
            rs.Clear(settings.BackgroundColor);
            // Read from rs only for the case where a new SurfaceGraphicRenderer is created below.
            BoundingBox surfaceBounds = rs.Bounds;


            if (m_renderer == null)
                m_renderer = new SurfaceGraphicRenderer(rs, surfaceBounds);


            m_renderer.Init(rs, pageImageBounds, pageBox, rotation, settings.DpiX / 72, settings.DpiY / 72,
                settings.SnapRectanglesToGrid);


        }

        /// <summary>
        /// Releases engine resources once a render has finished; needs an engine, which
        /// Initialize always sets.
        /// </summary>
        internal void Release()
        {
            // release rendering sources
            m_renderer.Release();
        }

        /// <summary>
        /// Walks the list from node to its end, or until cancelled. Each command gets a matrix m
        /// built from the node's matrix and scaled by sx and sy. The begin commands for groups,
        /// soft masks and Type 3 glyphs get sx and sy themselves. Commands that no case names are
        /// passed over without effect.
        /// </summary>
        internal void RenderNodes(PdfRenderNode node, PdfRendererSettings settings)
        {
            PdfMatrix m;
            // Declared outside the loop, but every branch that reads m1 or m2 first sets it,
            // either from a fresh scale or from the cache.
            PdfMatrix m1 = null, m2 = null; // used when rendering cache is used, stores 1st and 2nd parent transf.

            // At 144 dpi sx is 2, so a node matrix with TX 36 gets TX 72 in m. At 72 dpi both
            // factors are 1 and m keeps the node matrix values.
            double sx = settings.DpiX / 72;
            double sy = settings.DpiY / 72;

            while (node != null)
            {
                // Checked once per node, so cancelling takes effect between commands. Returning
                // here leaves Release to the caller, which still runs it.
                if (m_cancelRendering)
                    return;

                // create new matrix to scale node transformation
                m = new PdfMatrix(node.RenderingMatrix);
                // When DpiX equals DpiY, these six products multiply the whole matrix by one
                // factor; with factor 2, M11 of 0.5 becomes 1.
                m.M11 *= sx;
                m.M12 *= sx;
                m.M21 *= sy;
                m.M22 *= sy;
                m.TX *= sx;
                m.TY *= sy;


                // handle each renderind command
                switch (node.Command)
                {
                    case PdfRenderCommand.StrokePath:
                        // Bit 0x1 of Flags marks a path that belongs to text. Such paths follow
                        // RenderText and all others follow RenderGraphics; for example, Flags 3
                        // counts as text and Flags 2 as graphics.
                        bool _strokeText = (node.Flags & 0x1) == 0x1;
                        if (_strokeText)
                        {
                            if (!settings.RenderText)
                            {
                                // The node is advanced before continue because continue skips the
                                // advance at the end of the loop. Without this line the same node
                                // would be tested forever.
                                node = node.Next;
                                continue;
                            }
                        }
                        else
                        {
                            if (!settings.RenderGraphics)
                            {
                                node = node.Next;
                                continue;
                            }
                        }

                        this.m_renderer.StrokePath(node, m);
                        break;

                    case PdfRenderCommand.FillPath:
                        // Same text or graphics split as for stroked paths.
                        bool _fillText = (node.Flags & 0x1) == 0x1;
                        if (_fillText)
                        {
                            if (!settings.RenderText)
                            {
                                node = node.Next;
                                continue;
                            }
                        }
                        else
                        {
                            if (!settings.RenderGraphics)
                            {
                                node = node.Next;
                                continue;
                            }
                        }

                        this.m_renderer.FillPath(node, m);
                        break;

                    // Clip commands are never filtered by the settings, so clipping is still set
                    // up even when the content it bounds is skipped.
                    case PdfRenderCommand.ClipPath:
                        this.m_renderer.ClipPath(node, m);
                        break;

                    case PdfRenderCommand.ClipStrokePath:
                        this.m_renderer.ClipStrokePath(node, m);
                        break;

                    case PdfRenderCommand.EndClip:
                        this.m_renderer.ApplyClipPath();
                        break;

                    // Shadings follow the RenderGraphics flag.
                    case PdfRenderCommand.FillShading:
                        if (!settings.RenderGraphics)
                        {
                            node = node.Next;
                            continue;
                        }

                        this.m_renderer.FillShading(node, m);
                        break;

                    case PdfRenderCommand.FillImage:
                        if (!settings.RenderImages)
                        {
                            node = node.Next;
                            continue;
                        }

                        // The cache holds two entries per image: the node maps to the scaled
                        // image, and the scaled image maps to the matrix m1 made while scaling. A
                        // hit needs both lookups to succeed; otherwise the image is scaled again.
                        object scaledImageKey = null;
                        object cachedImageMatrix = null;
                        bool imageCached;
                        // Locking on the node keeps two renders sharing one cache from scaling the
                        // same image twice; the cache itself is locked again for each access.
                        lock (node)
                        {
                            // In all four image branches the locks are taken node first and cache
                            // second. Keeping that order stops two renders from each holding the
                            // lock the other waits for.
                            lock (m_renderingCache)
                            {
                                imageCached = m_renderingCache.TryGetValue(node, out scaledImageKey)
                                    && m_renderingCache.TryGetValue(scaledImageKey, out cachedImageMatrix);
                            }
                            // On a miss, m1 starts from m and is handed to ScaleImage together
                            // with m. Whatever m1 holds afterwards is stored as the image's matrix
                            // and used to draw it.
                            if (!imageCached)
                            {
                                // compute object transformation
                                m1 = new PdfMatrix(m);

                                // scale image
                                scaledImageKey = m_renderer.ScaleImage(node, m, m1);

                                lock (m_renderingCache)
                                {
                                    // Written under the cache lock but still inside the node lock,
                                    // so another render of the same node waits and then finds both
                                    // entries.
                                    m_renderingCache[node] = scaledImageKey;
                                    m_renderingCache[scaledImageKey] = m1;
                                }
                            }

                            // retrieve scaled, prepare and pass to rendering engine
                            if (imageCached)
                                m1 = (PdfMatrix)cachedImageMatrix;

                            // With caching off the entries are still written, then dropped, so
                            // each render scales its images again.
                            if (m_enableRenderingCache == false)
                            {
                                // clear rendering cache on each render
                                lock (m_renderingCache)
                                {
                                    // Clear empties the whole dictionary, including entries for
                                    // other nodes and from the pattern commands that receive it.
                                    // The locals scaledImageKey and m1 still hold what the drawing
                                    // below needs.
                                    m_renderingCache.Clear();
                                }
                            }

                            // Preparation runs while the node is still locked; the drawing below
                            // happens after the lock is released.
                            m_renderer.PrepareImage((GraphicImage)scaledImageKey);
                        }

                        // The engine gets both the scaled node matrix m and the matrix m1 stored
                        // with the scaled image.
                        m_renderer.RenderImage(node, (GraphicImage)scaledImageKey, m, m1);

                        break;

                    // Stencil masks use the same two-entry cache and lock order as FillImage.
                    // Unlike FillImage, they are not filtered by RenderImages and are not passed
                    // to PrepareImage.
                    case PdfRenderCommand.ClipImageMask:
                        object scaledImageStencil = null;
                        object cachedStencilMatrix = null;
                        bool stencilCached;
                        lock (node)
                        {
                            lock (m_renderingCache)
                            {
                                stencilCached = m_renderingCache.TryGetValue(node, out scaledImageStencil)
                                    && m_renderingCache.TryGetValue(scaledImageStencil, out cachedStencilMatrix);
                            }
                            if (!stencilCached)
                            {
                                // compute object transformation
                                m1 = new PdfMatrix(m);

                                // scale image
                                scaledImageStencil = m_renderer.ScaleClipImageMask(node, m, m1);

                                lock (m_renderingCache)
                                {
                                    m_renderingCache[node] = scaledImageStencil;
                                    m_renderingCache[scaledImageStencil] = m1;
                                }
                            }

                            // retrieve scaled, prepare and pass to rendering engine
                            if (stencilCached)
                                m1 = (PdfMatrix)cachedStencilMatrix;

                            if (m_enableRenderingCache == false)
                            {
                                // clear rendering cache on each render
                                lock (m_renderingCache)
                                {
                                    m_renderingCache.Clear();
                                }
                            }
                        }

                        m_renderer.RenderClipImageMask(node, (GraphicImage)scaledImageStencil, m, m1);
                        break;

                    // Image and mask are scaled separately but cached under one pair: the node
                    // maps to the scaled image, and the scaled image maps to an array holding
                    // image matrix m1, mask matrix m2 and the scaled mask.
                    case PdfRenderCommand.FillImageWithMask:
                        if (!settings.RenderImages)
                        {
                            node = node.Next;
                            continue;
                        }

                        object imageWithMaskInfo = null;
                        object cachedMaskInfo = null;
                        bool maskInfoCached;
                        object tempObject = null;
                        lock (node)
                        {
                            lock (m_renderingCache)
                            {
                                maskInfoCached = m_renderingCache.TryGetValue(node, out imageWithMaskInfo)
                                    && m_renderingCache.TryGetValue(imageWithMaskInfo, out cachedMaskInfo);
                            }
                            if (!maskInfoCached)
                            {
                                // DisplayItem must be an object array with the image at index 0
                                // and the mask at index 1. Any other item leaves info null, and
                                // the indexing below throws.
                                object[] info = node.DisplayItem as object[];
                                GraphicImage i1 = info[0] as GraphicImage;
                                GraphicImage i2 = info[1] as GraphicImage;

                                // compute object 1 transformation
                                m1 = new PdfMatrix(m);

                                // scale image 1
                                PdfRenderNode img1 = new PdfRenderNode(node);
                                // Each part is scaled through a copy of the node, given the
                                // command and display item of that part, and passed to ScaleImage
                                // or ScaleClipImageMask with its own matrix copy.
                                img1.Command = PdfRenderCommand.FillImage;
                                img1.DisplayItem = i1;
                                imageWithMaskInfo = m_renderer.ScaleImage(img1, m, m1);

                                // compute object 2 transformation
                                m2 = new PdfMatrix(m);

                                // scale image 2
                                PdfRenderNode img2 = new PdfRenderNode(node);
                                img2.Command = PdfRenderCommand.ClipImageMask;
                                img2.DisplayItem = i2;
                                tempObject = m_renderer.ScaleClipImageMask(img2, m, m2);

                                lock (m_renderingCache)
                                {
                                    m_renderingCache[node] = imageWithMaskInfo;
                                    m_renderingCache[imageWithMaskInfo] = new object[] { m1, m2, tempObject };
                                }
                            }

                            // retrieve scaled, prepare and pass to rendering engine

                            if (maskInfoCached)
                            {
                                // Unpacks the array in the order it was stored: m1, m2, then the
                                // scaled mask.
                                object[] info_ = (object[])cachedMaskInfo;
                                m1 = (PdfMatrix)info_[0];
                                m2 = (PdfMatrix)info_[1];
                                tempObject = info_[2];
                            }

                            if (m_enableRenderingCache == false)
                            {
                                // clear rendering cache on each render
                                lock (m_renderingCache)
                                {
                                    m_renderingCache.Clear();
                                }
                            }

                            m_renderer.PrepareImage((GraphicImage)imageWithMaskInfo);
                        }

                        m_renderer.RenderImageWithMask(node, (GraphicImage)imageWithMaskInfo, (GraphicImage)tempObject, m,
                            m1, m2);
                        break;

                    // Image masks follow RenderImages and the same cache scheme, using
                    // ScaleImageMask. Like stencil masks, they skip PrepareImage.
                    case PdfRenderCommand.FillImageMask:
                        if (!settings.RenderImages)
                        {
                            node = node.Next;
                            continue;
                        }

                        object imageMaskInfo = null;
                        object cachedImageMaskMatrix = null;
                        bool imageMaskCached;
                        lock (node)
                        {
                            lock (m_renderingCache)
                            {
                                imageMaskCached = m_renderingCache.TryGetValue(node, out imageMaskInfo)
                                    && m_renderingCache.TryGetValue(imageMaskInfo, out cachedImageMaskMatrix);
                            }
                            if (!imageMaskCached)
                            {
                                // compute object transformation
                                m1 = new PdfMatrix(m);

                                // scale image
                                imageMaskInfo = m_renderer.ScaleImageMask(node, m, m1);

                                lock (m_renderingCache)
                                {
                                    m_renderingCache[node] = imageMaskInfo;
                                    m_renderingCache[imageMaskInfo] = m1;
                                }
                            }

                            // retrieve scaled, prepare and pass to rendering engine
                            if (imageMaskCached)
                                m1 = (PdfMatrix)cachedImageMaskMatrix;

                            if (m_enableRenderingCache == false)
                            {
                                // clear rendering cache on each render
                                lock (m_renderingCache)
                                {
                                    m_renderingCache.Clear();
                                }
                            }
                        }

                        m_renderer.RenderImageMask(node, (GraphicImage)imageMaskInfo, m, m1);
                        break;

                    // Pattern commands receive the cache dictionary itself, so when caching is off
                    // their entries are wiped by the next image command.
                    case PdfRenderCommand.BeginPatternTile:
                        this.m_renderer.BeginPatternTile(node, m);
                        break;

                    case PdfRenderCommand.EndPatternTile:
                        this.m_renderer.EndPatternTile(node, m_renderingCache);
                        break;

                    case PdfRenderCommand.RenderPattern:
                        this.m_renderer.RenderPattern(node, m, m_renderingCache);
                        break;


                    // These begin commands receive the raw factors sx and sy rather than a matrix.
                    // The matching end commands get only the node, and EndGroup gets only its soft
                    // mask and blend mode.
                    case PdfRenderCommand.BeginSoftMask:
                        this.m_renderer.BeginSoftMask(node, sx, sy);
                        break;

                    case PdfRenderCommand.EndSoftMask:
                        this.m_renderer.EndSoftMask(node);
                        break;

                    case PdfRenderCommand.BeginTransparencyGroup:
                        this.m_renderer.BeginTransparencyGroup(node, sx, sy);
                        break;

                    case PdfRenderCommand.EndTransparencyGroup:
                        this.m_renderer.EndTransparencyGroup(node);
                        break;

                    case PdfRenderCommand.BeginGroup:
                        this.m_renderer.BeginGroup(node, sx, sy);
                        break;

                    case PdfRenderCommand.EndGroup:
                        this.m_renderer.EndGroup(node.SoftMask, node.BlendMode);
                        break;

                    case PdfRenderCommand.BeginType3Glyph:
                        int c = this.m_renderer.BeginType3Glyph(node, sx, sy);
                        break;

                    case PdfRenderCommand.EndType3Glyph:
                        this.m_renderer.EndType3Glyph(node);
                        break;

                    case PdfRenderCommand.RenderType3Text:
                        this.m_renderer.RenderType3Text(node, m);
                        break;
                }
                // Drawn and unrecognised commands advance here; skipped commands have already
                // advanced before continue.
                node = node.Next;
            }
        }


    }
}
