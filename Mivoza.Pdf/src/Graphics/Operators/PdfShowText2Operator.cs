using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that shows one or more text strings, allowing individual glyph positioning.
    /// </summary>
    public class PdfShowText2Operator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Text represented as array.
        /// </summary>
        private PdfCosArray text;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfShowText2Operator class.
        /// </summary>
        public PdfShowText2Operator() : base(PdfContentStreamOperatorType.ShowText2) {}

        /// <summary>
        /// Creates new instance of the PdfShowText2Operator class.
        /// </summary>
        /// <param name="text">Text represented as array.</param>
        public PdfShowText2Operator(PdfCosArray text) : base(PdfContentStreamOperatorType.ShowText2)
        {
            // The array reference is kept rather than copied, so later changes to it show up in
            // the output.
            this.text = text;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets text represented as array.
        /// </summary>
        public PdfCosArray Text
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
            // A null array writes nothing, not even the brackets or the operator.
            if(text != null)
            {
                stream.WriteByte(PdfStrings.SQOPEN);
                for(int i = 0; i < text.Length; i++)
                {
                    // Only numbers and strings are written. Elements of any other type are skipped
                    // without an error.
                    if(text[i].Type == PdfCosObjectType.Number)
                    {
                        stream.WriteNumbers(((PdfCosNumber)text[i]).Value);
                    }
                    else if(text[i].Type == PdfCosObjectType.String)
                    {
                        PdfCosString textString = text[i] as PdfCosString;

                        // Raw bytes are preferred when present. Only otherwise is the string value
                        // converted.
                        byte[] textBytes = textString.BinaryValue != null ? textString.BinaryValue : PdfStrings.EncodeTextString(textString.Value);
                        
                        textString.WriteLiteralString(stream, textBytes);
                    }
                }
                // The brackets close the array before the operator token is added. An empty array
                // still gives an empty bracket pair.
                stream.WriteByte(PdfStrings.SQCLOSE);
                base.WriteTo(stream);
            }
        }
        #endregion
    }
}
