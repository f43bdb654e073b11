using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream TD (move text position and set leading) operator.
    /// </summary>
    public class PdfMoveTextPositionSetLeadingOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfMoveTextPositionSetLeadingOperator class.
        /// </summary>
        public PdfMoveTextPositionSetLeadingOperator()
            : base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfMoveTextPositionSetLeadingOperator class with specified values.
        /// </summary>
        /// <param name="tx">The horizontal displacement.</param>
        /// <param name="ty">The vertical displacement.</param>
        public PdfMoveTextPositionSetLeadingOperator(double tx, double ty)
            : base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
        {
            this.tx = tx;
            this.ty = ty;
        }

        private double tx;

        /// <summary>
        /// Gets or sets the horizontal displacement.
        /// </summary>
        public double TX
        {
            get
            {
                return tx;
            }
            set
            {
                tx = value;
            }
        }

        private double ty;

        /// <summary>
        /// Gets or sets the vertical displacement.
        /// </summary>
        public double TY
        {
            get
            {
                return ty;
            }
            set
            {
                ty = value;
            }
        }

        /// <summary>
        /// Writes "tx ty" and then the operator. The values are not checked, as with the plain
        /// move.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { tx, ty });
            base.WriteTo(stream);
        }
    }
}
