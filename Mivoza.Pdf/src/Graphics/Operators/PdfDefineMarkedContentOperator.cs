using System.IO;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream MP (define marked content point) operator.
    /// </summary>
    public class PdfDefineMarkedContentOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfDefineMarkedContentOperator class.
        /// </summary>
        public PdfDefineMarkedContentOperator()
            : base(PdfContentStreamOperatorType.DefineMarkedContent)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfDefineMarkedContentOperator class with specified PDF content mark tag value.
        /// </summary>
        /// <param name="tag">The PDF content mark tag COS name.</param>
        public PdfDefineMarkedContentOperator(PdfCosName tag)
            : base(PdfContentStreamOperatorType.DefineMarkedContent)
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
        /// Writes the tag and a space, then the operator. With a null tag only the operator is
        /// written.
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
