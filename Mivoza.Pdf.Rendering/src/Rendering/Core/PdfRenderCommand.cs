using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{

#if !MIVOZA_PDF_INTERNAL
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public enum PdfRenderCommand
    {
        None,
        StrokePath,
        FillPath,
        ClipPath,
        ClipStrokePath,
        EndClip,
        FillShading,
        FillImage,
        FillImageMask,
        FillImageWithMask,
        ClipImageMask,
        BeginPatternTile,
        EndPatternTile,
        RenderPattern,
        BeginSoftMask,
        EndSoftMask,
        BeginTransparencyGroup,
        EndTransparencyGroup,
        BeginType3Glyph,
        EndType3Glyph,
        RenderType3Text,
        BeginGroup,
        EndGroup
    }
}
