using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.OptionalContent;

#region Mivoza.Pdf.Portable file referencies
//Mivoza.Pdf.Graphics.Operators.PdfContentStreamOperator
#endregion

namespace Mivoza.Pdf.Graphics.Operators
{
	///<summary>
	///Represents the show text (Tj) PDF content stream operator.                                     
	///</summary>
	public class PdfShowTextOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// When null, WriteTo emits nothing, so an operator without text is silently dropped
        /// from the stream.
        /// </summary>
        PdfCosString text;
        /// <summary>
        /// Initializes a new instance of the PdfShowTextOperator class. 
        /// </summary>
        public PdfShowTextOperator() : base(PdfContentStreamOperatorType.ShowText)
        {
        }
        /// <summary>
        /// Initializes a new instance of the PdfShowTextOperator class. 
        /// </summary>
        public PdfShowTextOperator(PdfCosString text) : base(PdfContentStreamOperatorType.ShowText)
        {
            this.text = text;
        }
        /// <summary>
        /// Gets or sets text.
        /// </summary>
        public PdfCosString Text 
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
        /// <summary>
        /// When overridden in derived class saves bytes which represents an operator.
        /// </summary>
        /// <param name="stream">Target stream.</param>
        internal override void WriteTo(Stream stream)
        {
            // Skipping the base call as well keeps the stream free of an operator keyword with no
            // operand.
            if (text != null)
            {
                // Binary content wins over the string value so that bytes read from an existing
                // file are preserved unchanged.
                byte[] textBytes = text.BinaryValue != null ? text.BinaryValue : Mivoza.Pdf.Pcl.PdfStrings.EncodeTextString(text.Value);
                text.WriteLiteralString(stream, textBytes);
				base.WriteTo(stream);
            }
        }
    }
}
