using System.IO;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream BDC (begin marked content with property list) operation.
    /// </summary>
    public class PdfBeginMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfBeginMarkedContentPropertyListOperator class.
        /// </summary>
        public PdfBeginMarkedContentPropertyListOperator()
            : base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfBeginMarkedContentPropertyListOperator class with specified tag and properties values.
        /// </summary>
        /// <param name="tag">The PDF content mark tag COS name.</param>
        /// <param name="properties">The PDF content mark properties represented as either COS name or COS dictionary.</param>
        public PdfBeginMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
            : base(PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
        {
            this.tag = tag;
            this.properties = properties;
        }

        private PdfCosName tag;

        /// <summary>
        /// Gets or sets the PDF content mark tag COS name.
        /// </summary>
        public PdfCosName Tag
        {
            get
            {
                return tag;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Tag");
                }

                tag = value;
            }
        }

        private PdfCosObject properties;

        /// <summary>
        /// Gets or sets the PDF content mark properties represented as either COS name or COS dictionary.
        /// </summary>
        public PdfCosObject Properties
        {
            get
            {
                return properties;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Properties");
                }

                // Only names and dictionaries pass this check. The constructor does not run it, so
                // other types can still reach the writer through the constructor.
                if (value.Type != PdfCosObjectType.Name && value.Type != PdfCosObjectType.Dictionary)
                {
                    throw new System.ArgumentOutOfRangeException("Properties", "Properties must be either a COS name or a COS dictionary.");
                }

                properties = value;
            }
        }

        /// <summary>
        /// The order is the tag, then the properties, then the operator, each followed by a space.
        /// A null part is skipped and the rest is still written.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            if (tag != null)
            {
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, tag.Value);
                stream.WriteByte((byte)32);
            }

            if (properties != null)
            {
                // The writer wraps the same stream, so a dictionary's properties are written
                // inline in the content.
                Mivoza.Pdf.Pcl.SaveContext writer = new Mivoza.Pdf.Pcl.SaveContext(0, stream, new Mivoza.Pdf.Pcl.NullSecurityHandler(), false);
                properties.WriteObject(writer, 0);
                stream.WriteByte((byte)32);
            }

            base.WriteTo(stream);
        }
    }
}
