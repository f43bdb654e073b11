/*
 * Defines a factory contract whose single method returns an IGraphicRenderer instance.
 */
namespace Mivoza.Pdf.Rendering.Core
{
    public interface IGraphicRendererFactory
    {
        IGraphicRenderer CreateRenderer();
    }
}
