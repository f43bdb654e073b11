using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream C (cubic Bézier curve) operator.
    /// </summary>
    public class PdfCCurveToOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfCCurveToOperator class.
        /// </summary>
        public PdfCCurveToOperator()
            : base(PdfContentStreamOperatorType.CCurveTo)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfCCurveToOperator class with specified values.
        /// </summary>
        /// <param name="x1">The x-coordinate of the first Bézier curve's point.</param>
        /// <param name="y1">The y-coordinate of the first Bézier curve's point.</param>
        /// <param name="x2">The x-coordinate of the second Bézier curve's point.</param>
        /// <param name="y2">The y-coordinate of the second Bézier curve's point.</param>
        /// <param name="x3">The x-coordinate of the third Bézier curve's point.</param>
        /// <param name="y3">The y-coordinate of the third Bézier curve's point.</param>
        public PdfCCurveToOperator(double x1, double y1, double x2, double y2, double x3, double y3)
            : base(PdfContentStreamOperatorType.CCurveTo)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.x3 = x3;
            this.y3 = y3;
        }

        private double x1;

        /// <summary>
        /// Gets or sets the x-coordinate of the first Bézier curve's point.
        /// </summary>
        public double X1
        {
            get
            {
                return x1;
            }
            set
            {
                x1 = value;
            }
        }

        private double y1;

        /// <summary>
        /// Gets or sets the y-coordinate of the first Bézier curve's point.
        /// </summary>
        public double Y1
        {
            get
            {
                return y1;
            }
            set
            {
                y1 = value;
            }
        }

        private double x2;

        /// <summary>
        /// Gets or sets the x-coordinate of the second Bézier curve's point.
        /// </summary>
        public double X2
        {
            get
            {
                return x2;
            }
            set
            {
                x2 = value;
            }
        }

        private double y2;

        /// <summary>
        /// Gets or sets the y-coordinate of the second Bézier curve's point.
        /// </summary>
        public double Y2
        {
            get
            {
                return y2;
            }
            set
            {
                y2 = value;
            }
        }

        private double x3;

        /// <summary>
        /// Gets or sets the x-coordinate of the third Bézier curve's point.
        /// </summary>
        public double X3
        {
            get
            {
                return x3;
            }
            set
            {
                x3 = value;
            }
        }

        private double y3;

        /// <summary>
        /// Gets or sets the y-coordinate of the third Bézier curve's point.
        /// </summary>
        public double Y3
        {
            get
            {
                return y3;
            }
            set
            {
                y3 = value;
            }
        }

        /// <summary>
        /// The six coordinates are written in the order x1 y1 x2 y2 x3 y3, ahead of the operator.
        /// Changing this order moves the control points.
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { x1, y1, x2, y2, x3, y3 });
            base.WriteTo(stream);
        }
    }
}
