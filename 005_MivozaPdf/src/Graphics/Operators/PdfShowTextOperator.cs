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
	///Represents the show text (Tj) PDF content stream operator.                                     
	///</summary>
	public class PdfShowTextOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// When null, AddSelection emits nothing, so an operator without text is silently dropped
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
        internal override void AddSelection(Stream stream)
        {
            // Skipping the base call as well keeps the stream free of an operator keyword with no
            // operand.
            if (text != null)
            {
                // Binary content wins over the string value so that bytes read from an existing
                // file are preserved unchanged.
                byte[] textBytes = text.BinaryValue != null ? text.BinaryValue : Mivoza.Pdf.Pcl.StreamFactory.Build(text.Value);
                text.OpenProcess(stream, textBytes);
				base.AddSelection(stream);
            }
        }
    }
}
