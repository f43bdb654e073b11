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
    ///Represents the show text#4 (") PDF content stream operator.                                     
    ///</summary>
	public class PdfShowText4Operator : PdfContentStreamOperator
    {
        /// <summary>
        /// The string operand written before the operator; when it is null WriteTo writes
        /// nothing at all, not even the operator.
        /// </summary>
        PdfCosString text;
        /// <summary>
        /// Written as the first operand, ahead of character spacing, matching the operand order of
        /// the " operator.
        /// </summary>
        double wordSpacing;
        double characterSpacing;
        /// <summary>
        /// Initializes a new instance of the PdfShowText4Operator class. 
        /// </summary>
        public PdfShowText4Operator() : base(PdfContentStreamOperatorType.ShowText4)
        {
        }
        /// <summary>
        /// Initializes a new instance of the PdfShowText4Operator class. 
        /// </summary>
        public PdfShowText4Operator(PdfCosString text, double wordSpacing, double characterSpacing) : base(PdfContentStreamOperatorType.ShowText4)
        {
            this.text = text;
            this.wordSpacing = wordSpacing;
            this.characterSpacing = characterSpacing;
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
		/// Gets or sets the current word spacing.
		/// </summary>
        public double WordSpacing
        {
            get
            {
                return wordSpacing;
            }
            set
            {
                wordSpacing = value;
            }
        }
		/// <summary>
		/// Gets or sets the current character spacing.
		/// </summary>
        public double CharacterSpacing
        {
            get
            {
                return characterSpacing;
            }
            set
            {
                characterSpacing = value;
            }
        }
        /// <summary>
        /// Writes the operands and then the operator through the base call. Order matters: the two
        /// spacing numbers come first, then the string, then the operator itself.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            if (text != null)
            {
                // The spacing values are emitted only when text is present, so a null Text drops
                // the whole operator rather than leaving dangling numbers.
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { wordSpacing, characterSpacing });
                // Raw bytes take precedence over the string value, so a string that was read as
                // binary is written back byte for byte.
                byte[] textBytes = text.BinaryValue != null ? text.BinaryValue : Mivoza.Pdf.Pcl.PdfStrings.EncodeTextString(text.Value);
                text.WriteLiteralString(stream, textBytes);
                // Called last so the operator keyword follows its operands.
                base.WriteTo(stream);
            }
        }
    }
}
