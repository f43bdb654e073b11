using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the shape to be used at the corners of paths when they are stroked.
    /// </summary>
    public class PdfSetLineJoinOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Line join.
        /// </summary>
        private PdfLineJoin lineJoin;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetLineJoinOperator class.
        /// </summary>
        public PdfSetLineJoinOperator() : base(PdfContentStreamOperatorType.SetLineJoin) {}

        /// <summary>
        /// Creates new instance of the PdfSetLineJoinOperator class.
        /// </summary>
        /// <param name="lineJoin">Line join.</param>
        public PdfSetLineJoinOperator(PdfLineJoin lineJoin) : base(PdfContentStreamOperatorType.SetLineJoin)
        {
            // The value is stored as given. An enum value outside the defined members is not
            // rejected.
            this.lineJoin = lineJoin;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets line join.
        /// </summary>
        public PdfLineJoin LineJoin
        {
            get
            {
                return lineJoin;
            }
            set
            {
                lineJoin = value;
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
            // The enum is written as its integer value, so reordering or renumbering PdfLineJoin
            // changes the output.
            stream.WriteIntegers((int)lineJoin);
            base.WriteTo(stream);
        }
        #endregion
    }
}
