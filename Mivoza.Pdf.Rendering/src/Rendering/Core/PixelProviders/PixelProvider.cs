/*
 * Base of the per-color-space readers that turn an image's stream into output pixels, with
 * GetPixelProvider choosing the subclass. The factory resolves an ICC-based space to its
 * alternate, or by component count to gray, RGB or CMYK, then maps the result to a subclass.
 * Indexed images go to the gray reader and Pattern to the RGB reader. Subclasses override GetPixel
 * and GetPixels, and Convert turns a flat pixel index into a column and row for GetPixel. The
 * image and the mask flag are protected state that subclasses read on every call.
 */
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core.PixelProviders
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class PixelProvider
    {
        #region Fields

        /// <summary>
        /// Set by the factory after construction. The gray reader uses it to emit one byte per
        /// pixel instead of two.
        /// </summary>
        protected bool isMask;
        protected PdfVisualImage image;

        #endregion

        #region Ctor

        protected PixelProvider(PdfVisualImage image)
        {
            this.image = image;
            this.isMask = false;
        }
        #endregion

        #region Properties
        internal bool IsMask {
            get {
                return this.isMask;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfVisualImage Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }

        #endregion

        #region Methods

        #region Internal Virtual Methods

        /// <summary>
        /// Both readers throw unless a subclass overrides them. In GetPixel, width and height act
        /// as column and row.
        /// </summary>
        internal virtual void GetPixel(int width, int height, byte[] color, int offset)
        {
            throw new NotImplementedException();                
        }

        internal virtual void GetPixels(int x, int y, int w, byte[] output, int offset)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Internal Methods

        internal void Convert(int x, byte[] color, int offset)
        {
            // The index runs row by row: width 100 and index 250 give column 50, row 2.
            int width = x % image.Width;
            int height = x / image.Width;
            GetPixel(width, height, color, offset);
        }

        #endregion

        #region Internal Static Methods

        internal static PixelProvider GetPixelProvider(PdfVisualImage image, bool isMask)
        {
            PixelProvider result = null;
            PdfColorSpaceType csType = PdfColorSpaceType.DeviceGray;
            // A missing color space is read as DeviceGray.
            if (image.ColorSpace != null)
            {
                csType = image.ColorSpace.Type;

                // An ICC space is replaced by its alternate's type. Only when that alternate is
                // itself ICC-based is the component count used, with 1, 3 and 4 giving gray, RGB
                // and CMYK. Any other count keeps the ICC type, reaches the default case and
                // throws.
                if (csType == PdfColorSpaceType.ICCBasedColorSpace)
                {
                    var csICC = image.ColorSpace as PdfIccColorSpace;
                    csType = csICC.AlternateColorSpace.Type;
                    if (csType == PdfColorSpaceType.ICCBasedColorSpace)
                    {
                        switch (csICC.ColorComponents)
                        {
                            case 1:
                                csType = PdfColorSpaceType.DeviceGray;
                                break;
                            case 3:
                                csType = PdfColorSpaceType.DeviceRgb;
                                break;
                            case 4:
                                csType = PdfColorSpaceType.DeviceCmyk;
                                break;
                        }
                    }
                }
            }

            // Each listed type gets a new reader; any type not listed throws
            // NotImplementedException.
            switch (csType)
            {
                case PdfColorSpaceType.DeviceRgb:
                case PdfColorSpaceType.Pattern:
                    result = new Mivoza.Pdf.Render.Pcl.RgbPixelProvider(image);
                    break;

                case PdfColorSpaceType.DeviceCmyk:                
                    result = new Mivoza.Pdf.Render.Pcl.CmykPixelProvider(image);
                    break;
                    
                case PdfColorSpaceType.DeviceGray:
                case PdfColorSpaceType.Indexed:
                    result = new Mivoza.Pdf.Render.Pcl.GrayPixelProvider(image, isMask);
                    break;
                    
                case PdfColorSpaceType.LabColorSpace:
                    result = new Mivoza.Pdf.Render.Pcl.LabPixelProvider(image);
                    break;
                    
                case PdfColorSpaceType.CalGrayColorSpace:
                    result = new Mivoza.Pdf.Render.Pcl.CalGrayPixelProvider(image);
                    break;
                    
                case PdfColorSpaceType.CalRGBColorSpace:
                    result = new Mivoza.Pdf.Render.Pcl.CalRgbPixelProvider(image);
                    break;
                    
                default:
                    throw new NotImplementedException("PixelProvider: ColorSpace not supported");                
            }

            // Applies the flag to every reader, since only the gray reader takes it in its
            // constructor.
            result.isMask = isMask;
            return result;
        }

        #endregion

        #endregion
    }
}
