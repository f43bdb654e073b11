using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the text rise in the graphics state.
    /// </summary>
    public class PdfSetTextRiseOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Text rise.
        /// </summary>
        private double textRise;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetTextRiseOperator class.
        /// </summary>
        public PdfSetTextRiseOperator() : base(PdfContentStreamOperatorType.SetTextRise) {}

        /// <summary>
        /// Creates new instance of the PdfSetTextRiseOperator class.
        /// </summary>
        /// <param name="textRise">Text rise.</param>
        public PdfSetTextRiseOperator(double textRise) : base(PdfContentStreamOperatorType.SetTextRise)
        {
            // No range check is made. Negative values are stored and written unchanged.
            this.textRise = textRise;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets line text rise.
        /// </summary>
        public double TextRendering
        {
            get
            {
                return textRise;
            }
            set
            {
                textRise = value;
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
            // The operand is written before the base call adds the operator token.
            stream.WriteNumbers(textRise);
            base.WriteTo(stream);
        }

        #endregion
    }
}
