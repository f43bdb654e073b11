namespace Mivoza.Pdf.Render.Pcl
{
    using Mivoza.Pdf.Core.Cos;

    internal partial class RenderingContentParser
    {
        /// <summary>
        /// CS and the colour operators that imply a space (RG, K, G): sets the stroke colour space,
        /// looked up in the resources of the current content container.
        /// </summary>
        internal void SetStrokeColorSpace(PdfCosName colorSpaceID)
        {
            if (colorSpaceID == null)
                return;
            this.HandleSetStrokeColorSpace(graphicsState.Peek(), this.ResourceContainer(), colorSpaceID);
        }

        /// <summary>
        /// cs and the colour operators that imply a space (rg, k, g): sets the fill colour space.
        /// </summary>
        internal void SetFillColorSpace(PdfCosName colorSpaceID)
        {
            if (colorSpaceID == null)
                return;
            this.HandleSetFillColorSpace(graphicsState.Peek(), this.ResourceContainer(), colorSpaceID);
        }

        private PdfCosDictionary ResourceContainer()
        {
            PdfContentStreamContainer container = context as PdfContentStreamContainer;
            return container != null ? container.ContentStreamContainer : null;
        }
    }
}
