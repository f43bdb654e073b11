using System.IO;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream DP (define marked content point with property list) operator.
    /// </summary>
    public class PdfDefineMarkedContentPropertyListOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfDefineMarkedContentPropertyListOperator class.
        /// </summary>
        public PdfDefineMarkedContentPropertyListOperator()
            : base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfDefineMarkedContentPropertyListOperator class with specified PDF content mark tag and properties values.
        /// </summary>
        /// <param name="tag">The PDF content mark tag COS name.</param>
        /// <param name="properties">The PDF content mark properties represented as either COS name or dictionary.</param>
        public PdfDefineMarkedContentPropertyListOperator(PdfCosName tag, PdfCosObject properties)
            : base(PdfContentStreamOperatorType.DefineMarkedContentPropertyList)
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
        /// Gets or sets the PDF content mark properties represented as either COS name or dictionary.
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

                // The same name-or-dictionary rule as the setter applies; the constructor skips
                // it.
                if (value.Type != PdfCosObjectType.Name && value.Type != PdfCosObjectType.Dictionary)
                {
                    throw new System.ArgumentOutOfRangeException("Properties", "Properties must be either a COS name or a COS dictionary.");
                }

                properties = value;
            }
        }

        /// <summary>
        /// The order is the tag, then the properties, then the operator. A null part is left out.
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
                Mivoza.Pdf.Pcl.SaveContext writer = new Mivoza.Pdf.Pcl.SaveContext(0, stream, new Mivoza.Pdf.Pcl.NullSecurityHandler(), false);
                properties.WriteObject(writer, 0);
                stream.WriteByte((byte)32);
            }

            base.WriteTo(stream);
        }
    }
}
