using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core
{
    public interface IGraphicRenderer
    {
        PdfRenderingSurface CreatePreferredSurface(int x, int y, int width, int height);

        PdfRenderingSurface CreatePreferredSurface(int[] surface, int x, int y, int width, int height);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        Dictionary<string, string> Capabilities
        {
            get;
        }

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void Init(PdfRenderingSurface renderingSurface, BoundingBox pageImageBounds, 
            PdfStandardRectangle pageBox, int rotation, double sx, double sy,
            bool snapRectanglesToGrid);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void Release();

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        double[] ComputePathBounds(GraphicPath path, PdfGraphicsState gs, PdfMatrix renderingMatrix, bool isStroke);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void ApplyClipPath();

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void PrepareImage(GraphicImage img);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix, PdfMatrix maskMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void EndPatternTile(PdfRenderNode node, Dictionary<object,object> renderingCache);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix, Dictionary<object, object> renderingCache);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void BeginSoftMask(PdfRenderNode node, double sx, double sy);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void EndSoftMask(PdfRenderNode node);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void BeginGroup(PdfRenderNode node, double sx, double sy);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode, 
            double sx, double sy);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void EndTransparencyGroup(PdfRenderNode node);

        void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        int BeginType3Glyph(PdfRenderNode node, double sx, double sy);

#if !MIVOZA_PDF_INTERNAL
        [EditorBrowsable(EditorBrowsableState.Never)]
#endif
        void EndType3Glyph(PdfRenderNode node);
    }
}
