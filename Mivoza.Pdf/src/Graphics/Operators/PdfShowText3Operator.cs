using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the word and character spacing, move to the next line and show text operator.
    /// </summary>
    public class PdfShowText3Operator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Text.
        /// </summary>
        private PdfCosString text;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfShowText3Operator class.
        /// </summary>
        public PdfShowText3Operator() : base(PdfContentStreamOperatorType.ShowText3) {}

        /// <summary>
        /// Creates new instance of the PdfShowText3Operator class.
        /// </summary>
        /// <param name="text">Text.</param>
        public PdfShowText3Operator(PdfCosString text) : base(PdfContentStreamOperatorType.ShowText3)
        {
            // The string is stored as given, and a null one makes WriteTo write nothing.
            this.text = text;
        }

        #endregion

        #region Public propertie(s)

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

        #endregion

        #region Overriden method(s)

        /// <summary>
        /// Writes the operator to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        internal override void WriteTo(Stream stream)
        {
            // Without text nothing is written, not even the operator itself.
            if(text !=  null)
            {
                // Raw bytes are preferred when present. Only otherwise is the string value
                // converted.
                byte[] textBytes = text.BinaryValue != null ? text.BinaryValue : PdfStrings.EncodeTextString(text.Value);

                text.WriteLiteralString(stream, textBytes);

                base.WriteTo(stream);
            }
        }

        #endregion
    }
}
