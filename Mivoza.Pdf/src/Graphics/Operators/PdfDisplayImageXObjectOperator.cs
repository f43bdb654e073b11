using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream Do (display XObject) operator. This operator is used to display PDF Image XObjects only. Please use PdfDisplayFormXObjectOperator to display PDF Form XObjects.
    /// </summary>
    public class PdfDisplayImageXObjectOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfDisplayImageXObjectOperator class.
        /// </summary>
        public PdfDisplayImageXObjectOperator()
            : base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfDisplayImageXObjectOperator class with specifed image XObject ID.
        /// </summary>
        /// <param name="imageID">The image XObject ID. This ID is the name of the image XObject as it appears on the XObject subdictionary of the Resources dictionary.</param>
        public PdfDisplayImageXObjectOperator(PdfCosName imageID)
            : this(imageID, null)
        {
        }

        /// <summary>
        /// The stream is used only to decode the image. When the public constructor is used, it
        /// stays null.
        /// </summary>
        internal PdfDisplayImageXObjectOperator(PdfCosName imageID, PdfCosStream imageStream)
            : base(PdfContentStreamOperatorType.DisplayXObject)
        {
            this.imageID = imageID;
            this.imageStream = imageStream;
        }

        private PdfCosStream imageStream;

        private PdfCosName imageID;

        /// <summary>
        /// Gets or sets the image XObject ID. This ID is the name of the image XObject as it appears on the XObject subdictionary of the Resources dictionary.
        /// </summary>
        public PdfCosName ImageID
        {
            get
            {
                return imageID;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("ImageID");
                }

                imageID = value;
            }
        }

        private PdfVisualImage image;

        /// <summary>
        /// Gets the instance of PdfVisualImage class associated with this operator.
        /// </summary>
        public PdfVisualImage Image
        {
            get
            {
                if (image == null)
                {
                    // The decoded image is cached after the first read, so later changes to the
                    // stream are not seen.
                    image = PdfImageDecoder.Decode(imageStream, false);
                }
                return image;
            }
        }

        /// <summary>
        /// Nothing is written when the ID is null, so the operator is never left without its
        /// operand.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            if (imageID != null)
            {
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, imageID.Value);
                stream.WriteByte((byte)32);
                base.WriteTo(stream);
            }
        }
    }
}
