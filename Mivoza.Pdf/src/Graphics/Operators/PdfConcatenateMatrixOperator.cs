using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream CM (concatenate matrix to current transformation matrix) operator.
    /// </summary>
    public class PdfConcatenateMatrixOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Initializes a new instance of PdfConcatenateMatrixOperator class.
        /// </summary>
        public PdfConcatenateMatrixOperator()
            : base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfConcatenateMatrixOperator class with the specified values.
        /// </summary>
        /// <param name="m11">Position [1,1] in the 3x3 matrix.</param>
        /// <param name="m12">Position [1,2] in the 3x3 matrix.</param>
        /// <param name="m21">Position [2,1] in the 3x3 matrix.</param>
        /// <param name="m22">Position [2,2] in the 3x3 matrix.</param>
        /// <param name="dx">Position [3,1] in the 3x3 matrix.</param>
        /// <param name="dy">Position [3,2] in the 3x3 matrix.</param>
        public PdfConcatenateMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy)
            : base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
            this.m11 = m11;
            this.m12 = m12;
            this.m21 = m21;
            this.m22 = m22;
            this.dx = dx;
            this.dy = dy;
        }

        private double m11;

        /// <summary>
        /// Gets or sets the [1,1] position in the 3x3 matrix.
        /// </summary>
        public double M11
        {
            get
            {
                return m11;
            }
            set
            {
                m11 = value;
            }
        }

        private double m12;

        /// <summary>
        /// Gets or sets the [1,2] position in the 3x3 matrix.
        /// </summary>
        public double M12
        {
            get
            {
                return m12;
            }
            set
            {
                m12 = value;
            }
        }

        private double m21;

        /// <summary>
        /// Gets or sets the [2,1] position in the 3x3 matrix.
        /// </summary>
        public double M21
        {
            get
            {
                return m21;
            }
            set
            {
                m21 = value;
            }
        }

        private double m22;

        /// <summary>
        /// Gets or sets the [2,2] position in the 3x3 matrix.
        /// </summary>
        public double M22
        {
            get
            {
                return m22;
            }
            set
            {
                m22 = value;
            }
        }

        private double dx;

        /// <summary>
        /// Gets or sets the [3,1] position in the 3x3 matrix.
        /// </summary>
        public double DX
        {
            get
            {
                return dx;
            }
            set
            {
                dx = value;
            }
        }

        private double dy;

        /// <summary>
        /// Gets or sets the [3,2] position in the 3x3 matrix.
        /// </summary>
        public double DY
        {
            get
            {
                return dy;
            }
            set
            {
                dy = value;
            }
        }

        /// <summary>
        /// The matrix is written as "m11 m12 m21 m22 dx dy" before the operator. For example, 1 0 0
        /// 1 10 20 is a pure translation by (10, 20).
        /// </summary>
        internal override void WriteTo(Stream stream)
        {
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(stream, new double[] { m11, m12, m21, m22, dx, dy });
            base.WriteTo(stream);
        }
    }
}
