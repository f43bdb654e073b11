using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents base class for different image mask types.
    /// </summary>
    public abstract class PdfImageMask
    {
        /// <summary>
        /// Creates new instance of PdfImageMask class.
        /// </summary>
        public PdfImageMask()
        {

        }

        /// <summary>
        /// Returns the actual PDF object that represents the mask.
        /// </summary>
        internal abstract PdfCosObject GetMaskObject();
    }
}
