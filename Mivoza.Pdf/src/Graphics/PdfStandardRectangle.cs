using System;
using System.Globalization;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a standard rectangle.
    /// </summary>
    /// <remarks>
    /// Lower-left point's x coordinate is always less than upper right point's x coordinate.
    /// Lower-left point's y coordinate is always less than upper right point's y coordinate.
    /// </remarks>
    public class PdfStandardRectangle
    {
        #region Constructors

        #region PdfStandardRectangle()

        /// <summary>
        /// Initializes a new instance of the <c>PdfStandardRectangle</c> class.
        /// </summary>
        public PdfStandardRectangle()
        {
            // All four values start at zero, and IsEmpty treats an all-zero rectangle as empty.
            this.rectangle = new PdfCosArray(new double[4]);
        }

        #endregion PdfStandardRectangle()

        #region PdfStandardRectangle(double llx, double lly, double urx, double ury)

        /// <summary>
        /// Initializes a new instance of the <c>PdfStandardRectangle</c> class.
        /// </summary>
        ///
        /// <param name="llx">The x-coordinate of the lower-left point.</param>
        /// <param name="lly">The y-coordinate of the lower-left point.</param>
        /// <param name="urx">The x-coordinate of the upper-right point.</param>
        /// <param name="ury">The y-coordinate of the upper-right point.</param>
        public PdfStandardRectangle(double llx, double lly, double urx, double ury)
            : this(new[] {llx, lly, urx, ury})
        {
        }

        #endregion PdfStandardRectangle(double llx, double lly, double urx, double ury)

        #region PdfStandardRectangle(PdfPoint ll, PdfPoint ur)

        /// <summary>
        /// Initializes a new instance of the <c>PdfStandardRectangle</c> class.
        /// </summary>
        /// <param name="ll">The lower-left point.</param>
        /// <param name="ur">The upper-right point.</param>
        public PdfStandardRectangle(PdfPoint ll, PdfPoint ur)
            : this()
        {
            // These setters do not reorder values, so the lower-left below upper-right rule holds
            // only if the caller passes the points in order.
            LL = ll;
            UR = ur;
        }

        #endregion PdfStandardRectangle(PdfPoint ll, PdfPoint ur)

        #region PdfStandardRectangle(PdfCosArray rectangle)

        internal PdfStandardRectangle(PdfCosArray rectangle)
        {
            // The swaps are done on the passed COS array itself, and that same array is kept, so
            // the caller's object is modified and shared.
            double[] elements = rectangle.ToDoubleArray();

            // Ensure that llx < urx and lly < ury.
            if (elements[0] > elements[2])
            {
                // For example, [10 0 2 5] becomes [2 0 10 5].
                PdfCosObject temp = rectangle[0];
                rectangle[0] = rectangle[2];
                rectangle[2] = temp;
            }

            if (elements[1] > elements[3])
            {
                PdfCosObject temp = rectangle[1];
                rectangle[1] = rectangle[3];
                rectangle[3] = temp;
            }

            this.rectangle = rectangle;
        }

        #endregion PdfStandardRectangle(PdfCosArray rectangle)

        #region PdfStandardRectangle(double[] rectangle)

        internal PdfStandardRectangle(double[] rectangle)
        {
            // Ensure that llx < urx and lly < ury.
            if (rectangle[0] > rectangle[2])
            {
                // The caller's double array is reordered in place before it is wrapped.
                double temp = rectangle[0];
                rectangle[0] = rectangle[2];
                rectangle[2] = temp;
            }

            if (rectangle[1] > rectangle[3])
            {
                double temp = rectangle[1];
                rectangle[1] = rectangle[3];
                rectangle[3] = temp;
            }

            this.rectangle = new PdfCosArray(rectangle);
        }

        #endregion PdfStandardRectangle(double[] rectangle)

        #endregion Constructors

        #region Public

        #region Properties

        #region LLX

        ///<summary>
        ///Gets or sets x coordinate of the rectangle's lower-left point.
        /// </summary>
        public double LLX
        {
            get
            {
                return rectangle.GetElementAsNumber(0);
            }
            internal set
            {
                // Setting the value directly does not reorder the coordinates.
                rectangle[0] = new PdfCosNumber(value);
            }
        }

        #endregion LLX

        #region LLY

        ///<summary>
        ///Gets or sets y coordinate of the rectangle's lower-left point.
        /// </summary>
        public double LLY
        {
            get
            {
                return rectangle.GetElementAsNumber(1);
            }
            internal set
            {
                rectangle[1] = new PdfCosNumber(value);
            }
        }

        #endregion LLY

        #region LL

        ///<summary>
        ///Gets or sets the rectangle's lower-left point.
        /// </summary>
        ///<exception cref="ArgumentNullException">If set value is null.</exception>
        public PdfPoint LL
        {
            get
            {
                return new PdfPoint(rectangle.GetElementAsNumber(0), rectangle.GetElementAsNumber(1));
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("LL");
                }

                rectangle[0] = new PdfCosNumber(value.X);
                rectangle[1] = new PdfCosNumber(value.Y);
            }
        }

        #endregion LL

        #region URX

        ///<summary>
        ///Gets or sets x coordinate of the rectangle's upper-right point.
        /// </summary>
        public double URX
        {
            get
            {
                return rectangle.GetElementAsNumber(2);
            }
            internal set
            {
                rectangle[2] = new PdfCosNumber(value);
            }
        }

        #endregion URX

        #region URY

        ///<summary>
        ///Gets or sets y coordinate of the rectangle's upper-right point.
        /// </summary>
        public double URY
        {
            get
            {
                return rectangle.GetElementAsNumber(3);
            }
            internal set
            {
                rectangle[3] = new PdfCosNumber(value);
            }
        }

        #endregion URY

        #region UR

        ///<summary>
        ///Gets or sets rectangle's upper-right point.
        /// </summary>
        ///<exception cref="ArgumentNullException">If set value is null.</exception>
        public PdfPoint UR
        {
            get
            {
                return new PdfPoint(rectangle.GetElementAsNumber(2), rectangle.GetElementAsNumber(3));
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("UR");
                }

                rectangle[2] = new PdfCosNumber(value.X);
                rectangle[3] = new PdfCosNumber(value.Y);
            }
        }

        #endregion UR

        #region Width

        ///<summary>
        ///Gets or sets rectangle's width.
        /// </summary>
        ///<exception cref="ArgumentOutOfRangeException">If width is less than zero.</exception>
        public double Width
        {
            get
            {
                return URX - LLX;
            }
            internal set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
                }

                // Width is applied relative to the current LLX. For example, LLX 10 with width 5
                // sets URX to 15.
                URX = LLX + value;
            }
        }

        #endregion Width

        #region Height

        ///<summary>
        ///Gets or sets rectangle's height.
        /// </summary>
        ///<exception cref="ArgumentOutOfRangeException">If height is less than zero.</exception>
        public double Height
        {
            get
            {
                return URY - LLY;
            }
            internal set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
                }

                // Height is applied relative to the current LLY.
                URY = LLY + value;
            }
        }

        #endregion Height

        #endregion Properties

        #region Methods

        #region ToString()

        /// <summary>
        /// Creates a string representation of this <c>PdfStandardRectangle</c>.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "[LLX:{0:0.######} LLY:{1:0.######} URX:{2:0.######} URY:{3:0.######} W:{4:0.######} H:{5:0.######} ]",
                LLX, LLY, URX, URY, Width, Height);
        }

        #endregion ToString()

        #region IsPointInRectangle(PdfPoint point)

        /// <summary>
        /// Returns a value which indicates whether
        /// specified <c>PdfPoint</c> is within this <c>PdfStandardRectangle</c>.
        /// </summary>
        /// <param name="point">A point to evaluate.</param>
        public bool IsPointInRectangle(PdfPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }

            return IsPointInRectangle(point.X, point.Y);
        }

        #endregion IsPointInRectangle(PdfPoint point)

        #region IsPointInRectangle(double x, double y)

        /// <summary>
        /// Returns a value which indicates whether specified coordinates are
        /// within this <c>PdfStandardRectangle</c>.
        /// </summary>
        /// <param name="x">X coordinate of the point to evaluate.</param>
        /// <param name="y">Y coordinate of the point to evaluate.</param>
        public bool IsPointInRectangle(double x, double y)
        {
            // The edges count as inside the rectangle.
            return x >= LLX && x <= URX && y >= LLY && y <= URY;
        }

        #endregion IsPointInRectangle(double x, double y)

        #endregion Methods

        #endregion Public

        #region Internal

        private PdfCosArray rectangle;

        internal PdfCosArray CosArray
        {
            get { return rectangle; }
            set { rectangle = value; }
        }

        internal double[] ToDoubleArray()
        {
            return rectangle.ToDoubleArray();
        }

        internal bool IsEmpty
        {
            // A null array, or one whose four coordinates are all zero, counts as empty.
            get { return rectangle == null || (LLX == 0 && LLY == 0 && URX == 0 && URY == 0); }
        }

        internal PdfPoint[] IntersectPath(PdfPoint[] points)
        {
            // Only the lower-left and upper-right corners are passed along with the points.
            var corners = new[] { new PdfPoint(LLX, LLY), new PdfPoint(URX, URY) };
            return ContentStreamWriter.IntersectRectangle(corners, points);
        }

        #endregion Internal
    }
}
