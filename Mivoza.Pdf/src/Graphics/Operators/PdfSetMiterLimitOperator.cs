using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the miter limit in the graphics state.
    /// </summary>
    public class PdfSetMiterLimitOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Miter limit.
        /// </summary>
        private double m;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetMiterLimitOperator class.
        /// </summary>
        public PdfSetMiterLimitOperator() : base(PdfContentStreamOperatorType.SetMiterLimit) {}

        /// <summary>
        /// Creates new instance of the PdfSetMiterLimitOperator class.
        /// </summary>
        /// <param name="m">Miter limit.</param>
        public PdfSetMiterLimitOperator(double m):base(PdfContentStreamOperatorType.SetMiterLimit)
        {
            // This goes through the property, which has no range check, so any value, including
            // zero or a negative one, is kept.
            this.M = m;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets miter limit.
        /// </summary>
        public double M
        {
            get
            {
                return m;
            }
            set
            {
                m = value;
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
            stream.WriteNumbers(m);
            base.WriteTo(stream);
        }
        #endregion
    }
}
