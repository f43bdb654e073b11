using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the word spacing in the graphics state.
    /// </summary>
    public class PdfSetWordSpacingOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Word spacing.
        /// </summary>
        private double wordSpacing;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetWordSpacingOperator class.
        /// </summary>
        public PdfSetWordSpacingOperator() : base(PdfContentStreamOperatorType.SetWordSpacing) {}

        /// <summary>
        /// Creates new instance of the PdfSetWordSpacingOperator class.
        /// </summary>
        /// <param name="wordSpacing">Word spacing.</param>
        public PdfSetWordSpacingOperator(double wordSpacing) : base(PdfContentStreamOperatorType.SetWordSpacing)
        {
            // No range check is made. Negative spacing is stored and written unchanged.
            this.wordSpacing = wordSpacing;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets word spacing.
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

        #endregion

        #region Overriden method(s)

        /// <summary>
        /// Writes the operator to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        internal override void WriteTo(Stream stream)
        {
            // The operand is written before the base call adds the operator token.
            stream.WriteNumbers(wordSpacing);
            base.WriteTo(stream);
        }
        #endregion
    }
}
