using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that set the stroke color.
    /// </summary>
    public class PdfSetStrokeColorNOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Color components.
        /// </summary>
        private double[] colorComponents;

        /// <summary>
        /// Pattern ID.
        /// </summary>
        private PdfCosName patternID;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetStrokeColorNOperator class.
        /// </summary>
        public PdfSetStrokeColorNOperator():base(PdfContentStreamOperatorType.SetStrokeColorN) {}

        /// <summary>
        /// Creates new instance of the PdfSetStrokeColorNOperator class.
        /// </summary>
        /// <param name="colorComponents">Color components.</param>
        /// <param name="patternID">Pattern ID.</param>
        public PdfSetStrokeColorNOperator(double[] colorComponents, PdfCosName patternID) : base(PdfContentStreamOperatorType.SetStrokeColorN)
        {
            // Both parts are optional, and the array reference is kept rather than copied.
            this.colorComponents = colorComponents;
            this.patternID = patternID;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets color components.
        /// </summary>
        public double[] ColorComponents
        {
            get
            {
                return colorComponents;
            }
            set
            {
                colorComponents = value;
            }
        }

        /// <summary>
        /// Gets or sets pattern ID.
        /// </summary>
        public PdfCosName PatternID
        {
            get
            {
                return patternID;
            }
            set
            {
                patternID = value;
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
            // The components come before the pattern name, matching the operand order the operator
            // expects.
            if(colorComponents != null)
            {
                stream.WriteNumbers(colorComponents);
            }

            // The pattern name is written only when present, and it gets its own separator after
            // it.
            if(patternID != null)
            {
                stream.WriteText(patternID.Value);
                stream.WriteByte(PdfStrings.ENAVAIL);
            }
            // The operator token is always written, even if both operands are null, which gives
            // the operator with no operands.
            base.WriteTo(stream);
        }

        #endregion
    }
}
