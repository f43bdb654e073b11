using System.IO;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream BMC (begin marked content) operation.
    /// </summary>
    public class PdfBeginMarkedContentOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfBeginMarkedContentOperator class.
        /// </summary>
        public PdfBeginMarkedContentOperator()
            : base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfBeginMarkedContentOperator class with specified tag value.
        /// </summary>
        /// <param name="tag">The PDF content mark tag COS name.</param>
        public PdfBeginMarkedContentOperator(PdfCosName tag)
            : base(PdfContentStreamOperatorType.BeginMarkedContent)
        {
            this.tag = tag;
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

        /// <summary>
        /// Writes the tag and a space, then the base operator text. If the tag is null, only the
        /// operator is written.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            if (tag != null)
            {
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, tag.Value);
                stream.WriteByte((byte)32);
            }
            base.WriteTo(stream);
        }
    }
}
