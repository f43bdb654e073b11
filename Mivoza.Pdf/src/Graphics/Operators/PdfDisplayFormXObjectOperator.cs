using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream Do (display XObject) operator. This operator is used to display PDF Form XObjects only. Please use PdfDisplayImageXObjectOperator to display PDF Image XObjects.
    /// </summary>
    public class PdfDisplayFormXObjectOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfDisplayFormXObjectOperator class.
        /// </summary>
        public PdfDisplayFormXObjectOperator()
            : base(PdfContentStreamOperatorType.DisplayXObject)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfDisplayFormXObjectOperator class with specifed form XObject ID.
        /// </summary>
        /// <param name="formXObjectID">The form XObject ID. This ID is the name of the form XObject as it appears on the XObject subdictionary of the Resources dictionary.</param>
        public PdfDisplayFormXObjectOperator(PdfCosName formXObjectID)
            : base(PdfContentStreamOperatorType.DisplayXObject)
        {
            this.formXObjectID = formXObjectID;
        }

        private PdfCosName formXObjectID;

        /// <summary>
        /// Gets or sets the form XObject ID. This ID is the name of the form XObject as it appears on the XObject subdictionary of the Resources dictionary.
        /// </summary>
        public PdfCosName FormXObjectID
        {
            get
            {
                return formXObjectID;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("FormXObjectID");
                }

                formXObjectID = value;
            }
        }

        private PdfFormXObject formXObject;

        /// <summary>
        /// Gets or sets the instance of PdfFormXObject class with associated with this operator.
        /// </summary>
        public PdfFormXObject FormXObject
        {
            // The form is resolved lazily by this ID through the container's Resources and XObject
            // entries, then cached. The result is null if any link is missing or the entry is not
            // a stream.
            get
            {
                if (formXObject == null)
                {
                    // Context must be set before this is read. Otherwise the lookup cannot run.
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary xobject = resources[PdfNames.XObject] as PdfCosDictionary;
                        if (xobject != null)
                        {
                            PdfCosStream cosStream = xobject[formXObjectID] as PdfCosStream;
                            if (cosStream != null)
                            {
                                formXObject = new PdfFormXObject(cosStream);
                            }
                        }
                    }
                }

                return formXObject;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("FormXObject");
                }

                formXObject = value;
            }
        }

        /// <summary>
        /// When the ID is null nothing is written, not even the operator, so no stray operator is
        /// left without an operand.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            if (formXObjectID != null)
            {
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, formXObjectID.Value);
                stream.WriteByte((byte)32);
                base.WriteTo(stream);
            }
        }
    }
}
