using System.IO;

using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream cs (set color space for non-stroking use) operator.
    /// </summary>
    public class PdfSetFillColorSpaceOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfSetFillColorSpaceOperator class.
        /// </summary>
        public PdfSetFillColorSpaceOperator()
            : base(PdfContentStreamOperatorType.SetFillColorSpace)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfSetFillColorSpaceOperator class with the specified color space ID.
        /// </summary>
        /// <param name="colorSpaceID">The color space ID. This ID is the name of the color space as it appears on the color space subdictionary of the Resources dictionary. 
        /// Color space ID may also represent a device color space.</param>
        public PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID)
            : base(PdfContentStreamOperatorType.SetFillColorSpace)
        {
            this.colorSpaceID = colorSpaceID;
        }

        /// <summary>
        /// Setting the colour space field directly leaves the changed flag false, so no resource
        /// entry is written for it.
        /// </summary>
        internal PdfSetFillColorSpaceOperator(PdfCosName colorSpaceID, PdfColorSpace colorSpace)
            : this(colorSpaceID)
        {
            this.colorSpace = colorSpace;
        }

        private PdfCosName colorSpaceID;

        /// <summary>
        /// Gets or sets the color space ID. This ID is the name of the color space as it appears on the color space subdictionary of the Resources dictionary. Color space ID may also 
        /// represent a device color space.
        /// </summary>
        public PdfCosName ColorSpaceID
        {
            get
            {
                return colorSpaceID;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("ColorSpaceID");
                }

                colorSpaceID = value;
            }
        }

        private bool colorSpaceChanged;

        private PdfColorSpace colorSpace;

        /// <summary>
        /// Gets or sets the instance of PdfColorSpace class associated with this operator.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                // The flag is set once a value differing from the one currently held is assigned.
                // Setting the same value again leaves it as it is.
                colorSpaceChanged = colorSpaceChanged || value != colorSpace;
                colorSpace = value;
            }
        }

        /// <summary>
        /// With a null ID nothing is written. The resource entry is added only after the operator
        /// text.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            if (colorSpaceID != null)
            {
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, colorSpaceID.Value);
                stream.WriteByte((byte)32);
                base.WriteTo(stream);

                // The Resources and ColorSpace dictionaries are created if they are missing. The
                // ID is then mapped to the colour space, replacing any earlier entry with the same
                // ID.
                if (colorSpaceChanged && colorSpace != null && Context != null)
                {
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources == null)
                    {
                        resources = new PdfCosDictionary();
                        Context.ContentStreamContainer[PdfNames.Resources] = resources;
                    }

                    PdfCosDictionary colorspace = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                    if (colorspace == null)
                    {
                        colorspace = new PdfCosDictionary();
                        resources[PdfNames.ColorSpace] = colorspace;
                    }

                    colorspace[colorSpaceID] = colorSpace.ColorSpaceObject;
                }
            }
        }
    }
}
