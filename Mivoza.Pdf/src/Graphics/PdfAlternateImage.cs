using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an alternate representation of an image.
    /// </summary>
    public class PdfAlternateImage
    {
        private PdfCosDictionary mCosDictionary;
        private PdfImage mImage;

        /// <summary>
        /// Creates a new instance of PdfAlternateImage class.
        /// </summary>
        /// <param name="image">The image that is an alternate representation of another image.</param>
        public PdfAlternateImage(PdfImage image)
        {
            // The dictionary is created before the Image setter runs, because the setter writes
            // the image stream into it.
            mCosDictionary = new PdfCosDictionary();

            Image = image;
        }

        internal PdfCosDictionary CosObject
        {
            get { return mCosDictionary; }
        }

        /// <summary>
        /// Gets or sets the image that is an alternate representation of another image.
        /// </summary>
        public PdfImage Image
        {
            get { return mImage; }
            set
            { 
                // A null image is rejected from the constructor as well, because the constructor
                // goes through this setter.
                if(value == null)
                    throw new ArgumentNullException("Image");

                mImage = value;

                mCosDictionary[PdfNames.Image] = mImage.CosStream;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the image should be used in printing.
        /// </summary>
        public bool DefaultForPrinting
        {
            // A missing entry reads as false.
            get { return mCosDictionary.GetBoolValue("/DefaultForPrinting", false); }
            set { mCosDictionary[PdfNames.DefaultForPrinting] = new PdfCosBoolean(value); }
        }
    }
}
