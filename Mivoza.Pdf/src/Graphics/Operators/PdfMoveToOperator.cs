using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream m (move to) operator.
    /// </summary>
    public class PdfMoveToOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfMoveToOperator class.
        /// </summary>
        public PdfMoveToOperator()
            : base(PdfContentStreamOperatorType.MoveTo)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfMoveToOperator class with the specified values.
        /// </summary>
        /// <param name="x">The x-coordinate of the point.</param>
        /// <param name="y">The y-coordinate of the point.</param>
        public PdfMoveToOperator(double x, double y)
            : base(PdfContentStreamOperatorType.MoveTo)
        {
            this.x = x;
            this.y = y;
        }

        private double x;

        /// <summary>
        /// Gets or sets the x-coordinate of the point.
        /// </summary>
        public double X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        private double y;

        /// <summary>
        /// Gets or sets the y-coordinate of the point.
        /// </summary>
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        /// <summary>
        /// Writes "x y" and then the operator, which starts a new subpath.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { x, y });
            base.WriteTo(stream);
        }
    }
}
