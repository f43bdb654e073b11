using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an ordered pair of floating-point x- and y-coordinates that
    /// defines a point in two-dimensional plane.
    /// </summary>
    public class PdfPoint
    {
        #region Constructors

        #region PdfPoint()

        /// <summary>
        /// Initializes a new instance of the <c>PdfPoint</c> class.
        /// </summary>
        public PdfPoint()
        {
            // PdfPoint is a mutable class, so matrix methods such as ApplyTransform change the
            // instance they are given.
            this.x = 0;
            this.y = 0;
        }

        #endregion PdfPoint()

        #region PdfPoint(double x, double y)

        /// <summary>
        /// Initializes a new instance of the <c>PdfPoint</c> class with specified
        /// coordinate.
        /// </summary>
        /// <param name="x">The x-position of the new <c>PdfPoint</c>.</param>
        /// <param name="y">The y-position of the new <c>PdfPoint</c>.</param>
        public PdfPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        #endregion PdfPoint(double x, double y)

        #region PdfPoint(PdfPoint point)

        /// <summary>
        /// Initializes a copy of a point.
        /// </summary>
        /// <param name="point">The point to copy.</param>
        /// <exception cref="System.ArgumentNullException">If point is null.</exception>
        public PdfPoint(PdfPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }

            x = point.x;
            y = point.y;
        }

        #endregion PdfPoint(PdfPoint point)

        #endregion Constructors

        #region Public

        #region Properties

        #region X

        /// <summary>
        /// Gets or sets x-coordinate of the <c>PdfPoint</c>.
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

        #endregion X

        #region Y

        /// <summary>
        /// Gets or sets y-coordinate of the <c>PdfPoint</c>.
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

        #endregion Y

        #endregion Properties

        #region Methods

        #region ToString()

        /// <summary>
        /// Creates a string representation of this <c>PdfPoint</c>.
        /// </summary>
        /// <returns>Returns a string containing X and Y components separated by ';'.</returns>
        public override string ToString()
        {
            // Uses the invariant culture with up to eight decimals, for example "X: 1.5; Y: 0".
            return string.Format(CultureInfo.InvariantCulture, "X: {0:0.########}; Y: {1:0.########}", x, y);
        }

        #endregion ToString()

        #endregion Methods

        #endregion Public

        #region Internal

        /// <summary>
        /// These fields are internal so that PdfMatrix can read and write coordinates directly,
        /// without going through the properties.
        /// </summary>
        internal double x;
        internal double y;

        #endregion Internal
    }
}
