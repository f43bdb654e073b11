using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Data;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Core.Compression;
using Mivoza.Pdf.Core.Compression.Filters;
using Mivoza.Pdf.Core.FileStructure;
using Mivoza.Pdf.Core.FileStructure.File;
using Mivoza.Pdf.Core.FileStructure.File.Trailer;
using Mivoza.Pdf.Core.FileStructure.File.CrossReference;
using Mivoza.Pdf.Core.Function;
using Mivoza.Pdf.Core.GTS.B;
using Mivoza.Pdf.Core.Images;
using Mivoza.Pdf.Core.IntegratedForms;
using Mivoza.Pdf.Core.IntegratedForms.Fields;
using Mivoza.Pdf.Core.Logging;
using Mivoza.Pdf.Core.OpenType;
using Mivoza.Pdf.Core.PageLabels;
using Mivoza.Pdf.Core.PageTree;
using Mivoza.Pdf.Core.SoftMasks;
using Mivoza.Pdf.Core.Validation;
using Mivoza.Pdf.Core.Validation.PdfA;
using Mivoza.Pdf.Core.Validation.PdfX;
using Mivoza.Pdf.Core.Forms;
using Mivoza.Pdf.Core.Metadata;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Color;
using Mivoza.Pdf.Graphics.Color.C3;
using Mivoza.Pdf.Graphics.Color.C4;
using Mivoza.Pdf.Graphics.Color.Indexed;
using Mivoza.Pdf.Graphics.Color.Separation;
using Mivoza.Pdf.Graphics.Color.ICCBased;
using Mivoza.Pdf.Graphics.Color.PatternColorSpace;
using Mivoza.Pdf.Graphics.Color.DeviceN;
using Mivoza.Pdf.Graphics.Color.Lab;
using Mivoza.Pdf.Graphics.Color.CalRGB;
using Mivoza.Pdf.Graphics.Color.CalGray;
using Mivoza.Pdf.Graphics.Shading;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Security;
using Mivoza.Pdf.Licensing;
using Mivoza.Pdf.Data.Validation;
using Mivoza.Pdf.Graphics.Color.Base;
using Mivoza.Pdf.Tools;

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
        /// The string operand written before the operator; when it is null AddSelection writes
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
        internal override void AddSelection(Stream stream)
        {
            if (text != null)
            {
                // The spacing values are emitted only when text is present, so a null Text drops
                // the whole operator rather than leaving dangling numbers.
                Mivoza.Pdf.Pcl.FileInfo.InsertClient(stream, new double[] { wordSpacing, characterSpacing });
                // Raw bytes take precedence over the string value, so a string that was read as
                // binary is written back byte for byte.
                byte[] textBytes = text.BinaryValue != null ? text.BinaryValue : Mivoza.Pdf.Pcl.StreamFactory.Build(text.Value);
                text.OpenProcess(stream, textBytes);
                // Called last so the operator keyword follows its operands.
                base.AddSelection(stream);
            }
        }
    }
}
