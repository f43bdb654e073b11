using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents stencil image mask.
    /// Stencil masks are images of 1 bit per pixel and 1 channel.
    /// </summary>
    /// <remarks>
    /// Image represented by PdfStencilMask has no information about color and it can be only applied to other images. 
    /// It can be used for transparency masking and image cut-out effects.
    /// </remarks>
    public class PdfStencilMask : PdfImageMask
    {
        /// <summary>
        /// Cos stream of image
        /// </summary>
        protected PdfCosStream maskObject;

        /// <summary>
        /// Creates new instance of PdfStencilMask class, which is inherited by PdfSoftMask class.
        /// </summary>
        protected PdfStencilMask()
        {

        }

        /// <summary>
        /// Creates new instance of PdfStencilMask class.
        /// </summary>
        /// <param name="sourceImage">Base image of the mask.</param>
        public PdfStencilMask(PdfImage sourceImage)
        {
            // The exception's parameter name carries the whole message text.
            if (sourceImage == null)
            {
                throw new ArgumentNullException("Source image cannot be null.");
            }

            if (sourceImage.ColorSpace == null)
            {
                throw new ArgumentNullException("Source image colorspace cannot be null.");
            }

            // Only images whose bits per component times component count equal exactly 1 are
            // accepted, which means one channel at one bit.
            if (sourceImage.BitsPerComponent * sourceImage.ColorSpace.ColorComponentCount != 1)
            {
                throw new ArgumentOutOfRangeException("image", "Stencil masks can be created only from 1bpp images.");
            }

            // The source image's own stream is changed in place and reused as the mask, so the
            // source image itself becomes a stencil image.
            sourceImage.ColorSpace = new PdfGrayColorSpace();
            sourceImage.CosStream[PdfNames.ImageMask] = new PdfCosBoolean(true);

            maskObject = sourceImage.CosStream;
        }

        /// <summary>
        /// Returns mask object.
        /// </summary>
        internal override PdfCosObject GetMaskObject()
        {
            return maskObject;
        }
    }
}
