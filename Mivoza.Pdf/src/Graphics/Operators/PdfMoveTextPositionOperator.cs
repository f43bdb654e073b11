using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream Td (move text position) operator.
    /// </summary>
    public class PdfMoveTextPositionOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfMoveTextPositionOperator class.
        /// </summary>
        public PdfMoveTextPositionOperator()
            : base(PdfContentStreamOperatorType.MoveTextPosition)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfMoveTextPositionOperator class with specified values.
        /// </summary>
        /// <param name="tx">The horizontal displacement.</param>
        /// <param name="ty">The vertical displacement.</param>
        public PdfMoveTextPositionOperator(double tx, double ty)
            : base(PdfContentStreamOperatorType.MoveTextPosition)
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
        /// Writes "tx ty" and then the operator. The values are written exactly as stored.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { tx, ty });
            base.WriteTo(stream);
        }
    }
}
