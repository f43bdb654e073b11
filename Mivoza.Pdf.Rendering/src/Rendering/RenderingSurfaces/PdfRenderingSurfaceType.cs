/*
 * Lists rendering surface kinds; Unknown comes first, so it is the default zero value.
 */
namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public enum PdfRenderingSurfaceType
    {
        Unknown,
        ArgbInt,
        ArgbByte,
        RgbaInt,
        RgbaByte,
        RgbByte,
        BgraInt,
        BgraByte,
        BgrByte,
        GrayscaleByte,
        BlackWhiteByte
    }
}
