using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the line dash pattern in the graphics state.
    /// </summary>
    public class PdfSetLineDashPatternOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Dash array.
        /// </summary>
        private double[] dashArray;

        /// <summary>
        /// Dash phase.
        /// </summary>
        private double dashPhase;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetLineDashPatternOperator class.
        /// </summary>
        public PdfSetLineDashPatternOperator() : base(PdfContentStreamOperatorType.SetLineDashPattern) {}

        /// <summary>
        /// Creates new instance of the PdfSetLineDashPatternOperator class.
        /// </summary>
        /// <param name="dashArray">Dash array.</param>
        /// <param name="dashPhase">Dash phase.</param>
        public PdfSetLineDashPatternOperator(double[] dashArray, double dashPhase) : base(PdfContentStreamOperatorType.SetLineDashPattern)
        {
            // The array reference is kept rather than copied, so later changes to the caller's
            // array show up in the output.
            this.dashArray = dashArray;
            this.dashPhase = dashPhase;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets dash array.
        /// </summary>
        public double[] DashArray
        {
            get
            {
                return dashArray;
            }
            set
            {
                dashArray = value;
            }
        }

        /// <summary>
        /// Gets or sets dash phase.
        /// </summary>
        public double DashPhase
        {
            get
            {
                return dashPhase;
            }
            set
            {
                dashPhase = value;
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
            // The brackets are always written. A null dash array gives an empty array operand, and
            // the phase still follows.
            stream.WriteByte(PdfStrings.SQOPEN);
            if(dashArray != null)
            {
                stream.WriteNumbers(dashArray);
            }
            // This closes the array and writes the separator before the phase, so the phase is not
            // joined to the last dash value.
            stream.WriteByte(PdfStrings.SQCLOSE);
            stream.WriteByte(PdfStrings.ENAVAIL);
            // The phase has to come after the array, because the operator expects its operands in
            // that order.
            stream.WriteNumbers(dashPhase);
            base.WriteTo(stream);
        }

        #endregion
    }
}
