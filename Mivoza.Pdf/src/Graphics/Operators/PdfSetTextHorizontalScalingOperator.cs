using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the horizontal scaling in the graphics state.
    /// </summary>
    public class PdfSetTextHorizontalScalingOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Horizontal scaling.
        /// </summary>
        private double horizontalScaling;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetTextHorizontalScalingOperator class.
        /// </summary>
        public PdfSetTextHorizontalScalingOperator() : base(PdfContentStreamOperatorType.SetTextHorizontalScaling) {}

        /// <summary>
        /// Creates new instance of the PdfSetTextHorizontalScalingOperator class.
        /// </summary>
        /// <param name="horizontalScaling">Horizontal scaling.</param>
        public PdfSetTextHorizontalScalingOperator(double horizontalScaling) : base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
        {
            // No range check is made. Any value, including zero or a negative one, is stored and
            // written.
            this.horizontalScaling = horizontalScaling;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets line horizontal scaling.
        /// </summary>
        public double HorizontalScaling
        {
            get
            {
                return horizontalScaling;
            }
            set
            {
                horizontalScaling = value;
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
            stream.WriteNumbers(horizontalScaling);
            base.WriteTo(stream);
        }
        #endregion
    }
}
