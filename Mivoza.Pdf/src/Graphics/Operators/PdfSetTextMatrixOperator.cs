using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the text matrix.
    /// </summary>
    public class PdfSetTextMatrixOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// M11 component of the matrix.
        /// </summary>
        private double m11;

        /// <summary>
        /// M12 component of the matrix.
        /// </summary>
        private double m12;

        /// <summary>
        /// M21 component of the matrix.
        /// </summary>
        private double m21;

        /// <summary>
        /// M22 component of the matrix.
        /// </summary>
        private double m22;

        /// <summary>
        /// Dx component of the matrix.
        /// </summary>
        private double dx;

        /// <summary>
        /// Dy component of the matrix.
        /// </summary>
        private double dy;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetTextMatrixOperator class.
        /// </summary>
        public PdfSetTextMatrixOperator() : base(PdfContentStreamOperatorType.SetTextMatrix){}

        /// <summary>
        /// Creates new instance of the PdfSetTextMatrixOperator class.
        /// </summary>
        /// <param name="m11">M11 component of the matrix.</param>
        /// <param name="m12">M12 component of the matrix.</param>
        /// <param name="m21">M21 component of the matrix.</param>
        /// <param name="m22">M22 component of the matrix.</param>
        /// <param name="dx">Dx component of the matrix.</param>
        /// <param name="dy">Dy component of the matrix.</param>
        public PdfSetTextMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy) : base(PdfContentStreamOperatorType.SetTextMatrix)
        {
            // The six values are stored in the operand order used on output: m11, m12, m21, m22,
            // dx, dy.
            this.m11 = m11;
            this.m12 = m12;
            this.m21 = m21;
            this.m22 = m22;
            this.dx = dx;
            this.dy = dy;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets M11 component of the matrix.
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

        /// <summary>
        /// Gets or sets M12 component of the matrix.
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

        /// <summary>
        /// Gets or sets M21 component of the matrix.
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

        /// <summary>
        /// Gets or sets M22 component of the matrix.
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

        /// <summary>
        /// Gets or sets Dx component of the matrix.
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

        /// <summary>
        /// Gets or sets Dy component of the matrix.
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

        #endregion

        #region Overriden method(s)

        /// <summary>
        /// Writes the operator to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        internal override void WriteTo(Stream stream)
        {
            // The order here is the operand order. For example, (1, 0, 0, 1, 72, 700) gives an
            // unscaled matrix translated to (72, 700), while swapping dx and dy would move the
            // text.
            stream.WriteNumbers(m11,m12,m21,m22,dx,dy);
            base.WriteTo(stream);
        }

        #endregion
    }
}
