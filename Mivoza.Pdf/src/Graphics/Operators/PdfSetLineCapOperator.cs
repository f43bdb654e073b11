using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the shape to be used at the ends of open subpaths when they are stroked.
    /// </summary>
    public class PdfSetLineCapOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Line cap.
        /// </summary>
        private PdfLineCap lineCap;

        #endregion

        #region Public constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetLineCapOperator class.
        /// </summary>
        public PdfSetLineCapOperator() : base(PdfContentStreamOperatorType.SetLineCap) {}

        /// <summary>
        /// Creates new instance of the PdfSetLineCapOperator class.
        /// </summary>
        /// <param name="lineCap">Line cap.</param>
        public PdfSetLineCapOperator(PdfLineCap lineCap) : base(PdfContentStreamOperatorType.SetLineCap)
        {
            // The value is stored as given. An enum value outside the defined members is not
            // rejected.
            this.lineCap = lineCap;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets line cap.
        /// </summary>
        public PdfLineCap LineCap
        {
            get
            {
                return lineCap;
            }
            set
            {
                lineCap = value;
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
            // The enum is written as its integer value, so reordering or renumbering PdfLineCap
            // changes the output.
            stream.WriteIntegers((int)lineCap);
            base.WriteTo(stream);
        }

        #endregion
    }
}
