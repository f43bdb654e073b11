using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that set the colors for stroking operations.
    /// </summary>
    public class PdfSetGrayStrokeOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Gray color.
        /// </summary>
        private double g;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetGrayStrokeOperator class.
        /// </summary>
        public PdfSetGrayStrokeOperator() : base(PdfContentStreamOperatorType.SetGrayStroke) {}

        /// <summary>
        /// Creates new instance of the PdfSetGrayStrokeOperator class.
        /// </summary>
        /// <param name="g">Gray color from range from 0 to 1.</param>
        public PdfSetGrayStrokeOperator(double g):base(PdfContentStreamOperatorType.SetGrayStroke)
        {
            // This assigns through the property rather than the field, so constructor input is
            // clamped the same way as later assignments.
            this.G = g;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets gray color.
        /// </summary>
        public double G
        {
            get
            {
                return g;
            }
            set
            {
                // Clamps to the range 0 to 1, for example -0.2 becomes 0 and 1.5 becomes 1. NaN
                // fails both comparisons and is stored unchanged.
                g = value < 0 ? 0 : (value > 1 ? 1 : value);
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
            stream.WriteNumbers(g);
            base.WriteTo(stream);
        }

        #endregion
    }
}
