using System;
using System.Linq;

using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents soft image mask.
    /// </summary>
    /// <remarks>
    /// Soft masks are images of 8 bits per pixel and 1 channel.
    /// Image represented by PdfSoftMask has no information about color and it can be only applied to other images.
    /// It can be used for blending and transparency masking.
    /// </remarks>
    public class PdfSoftMask : PdfStencilMask
    {
        /// <summary>
        /// Creates new instance of PdfSoftMask class.
        /// </summary>
        /// <param name="sourceImage">Base image of the mask.</param>
        public PdfSoftMask(PdfImage sourceImage)
        {
            // The base constructor called is the protected one, which does no checks, so every
            // check is repeated here.
            if (sourceImage == null)
            {
                throw new ArgumentNullException("Source image cannot be null.");
            }

            if (sourceImage.ColorSpace == null)
            {
                throw new ArgumentNullException("Source image colorspace cannot be null.");
            }

            // One 8-bit channel is required. Unlike the stencil mask, no ImageMask flag is set, so
            // the stream stays an ordinary grey image.
            if (sourceImage.BitsPerComponent != 8 || sourceImage.ColorSpace.ColorComponentCount != 1)
            {
                throw new ArgumentOutOfRangeException("sourceImage", "Soft masks can be created only from 8bpp images.");
            }

            sourceImage.ColorSpace = new PdfGrayColorSpace();
            
            // The mask is the source image's own stream, not a copy.
            maskObject = sourceImage.CosStream;
        }
    }
}
