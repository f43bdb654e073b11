using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the text leading in the graphics state.
    /// </summary>
    public class PdfSetTextLeadingOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Text leading.
        /// </summary>
        private double textLeading;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetTextLeadingOperator class.
        /// </summary>
        public PdfSetTextLeadingOperator() : base(PdfContentStreamOperatorType.SetTextLeading) {}

        /// <summary>
        /// Creates new instance of the PdfSetTextLeadingOperator class.
        /// </summary>
        /// <param name="textLeading">Text leading.</param>
        public PdfSetTextLeadingOperator(double textLeading) : base(PdfContentStreamOperatorType.SetTextLeading)
        {
            // No range check is made. Negative leading is stored and written unchanged.
            this.textLeading = textLeading;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets text leading.
        /// </summary>
        public double TextLeading
        {
            get
            {
                return textLeading;
            }
            set
            {
                textLeading = value;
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
            stream.WriteNumbers(textLeading);
            base.WriteTo(stream);
        }
        #endregion
    }
}
