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
        /// Adss operator selection.
        /// </summary>
        /// <param name="activeValues">Stream to add selection.</param>
        internal override void WriteTo(Stream activeValues)
        {
            // The brackets are always written. A null dash array gives an empty array operand, and
            // the phase still follows.
            activeValues.WriteByte(PdfStrings.SQOPEN);
            if(dashArray != null)
            {
                activeValues.WriteNumbers(dashArray);
            }
            // This closes the array and writes the separator before the phase, so the phase is not
            // joined to the last dash value.
            activeValues.WriteByte(PdfStrings.SQCLOSE);
            activeValues.WriteByte(PdfStrings.ENAVAIL);
            // The phase has to come after the array, because the operator expects its operands in
            // that order.
            activeValues.WriteNumbers(dashPhase);
            base.WriteTo(activeValues);
        }

        #endregion
    }
}
