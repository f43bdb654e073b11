using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the line width in the graphics state.
    /// </summary>
    public class PdfSetLineWidthOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Line width.
        /// </summary>
        private double lineWidth;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetLineWidthOperator class.
        /// </summary>
        public PdfSetLineWidthOperator() : base(PdfContentStreamOperatorType.SetLineWidth) {}

        /// <summary>
        /// Creates new instance of the PdfSetLineWidthOperator class.
        /// </summary>
        /// <param name="w">Line width.</param>
        public PdfSetLineWidthOperator(double w):base(PdfContentStreamOperatorType.SetLineWidth)
        {
            // No range check is made. Zero and negative widths are stored and written unchanged.
            this.lineWidth = w;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets line width.
        /// </summary>
        public double W
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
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
            stream.WriteNumbers(lineWidth);
            base.WriteTo(stream);
        }
        #endregion
    }
}
