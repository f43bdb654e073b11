using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    public abstract partial class PdfFlowContent
    {
        /// <summary>
        /// Gets the height of the content when it is laid out at the given width.
        /// </summary>
        public abstract double GetContentHeight(double width);

        /// <summary>
        /// Splits the content so that the first part fits in the given width and height.
        /// </summary>
        internal abstract PdfFlowContent[] Split(double width, double height);

        /// <summary>
        /// Draws the content in the given area; the whole height is visible.
        /// </summary>
        internal virtual void Draw(PdfGraphics graphics, double left, double top, double width, double height, PdfVisualRectangle[] rects)
        {
            this.Draw(graphics, left, top, width, height, height, rects);
        }

        internal void ResetLayout()
        {
            this.ResetLayoutState();
        }

        internal int TestLayout(double left, double top, double width, double height, PdfVisualRectangle[] rects, ref double usedHeight)
        {
            return this.TestLayoutCore(left, top, width, height, rects, ref usedHeight);
        }

        internal void DrawContent(PdfGraphics graphics, double left, double top, double width, double height, PdfVisualRectangle[] rects)
        {
            this.Draw(graphics, left, top, width, height, rects);
        }
    }
}
