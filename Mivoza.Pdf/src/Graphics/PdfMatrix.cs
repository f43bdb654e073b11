using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a 3x3 affine transformation matrix.
    /// </summary>
    public class PdfMatrix
    {
        #region Static Methods

        /// <summary>
        /// Returns a translated matrix.
        /// </summary>
        /// <param name="tx">The x component of translation vector.</param>
        /// <param name="ty">The y component of translation vector.</param>
        public static PdfMatrix TranslatedMatrix(double tx, double ty)
        {
            // Points are row vectors, so x' = m11*x + m21*y + tx and y' = m12*x + m22*y + ty. For
            // example, tx=5 and ty=1 map (2,3) to (7,4).
            return new PdfMatrix(1, 0, 0, 1, tx, ty);
        }

        /// <summary>
        /// Returns a rotated matrix.
        /// </summary>
        /// <param name="angle">Clockwise rotation angle.</param>
        public static PdfMatrix RotatedMatrix(double angle)
        {
            // The angle is in degrees. At 90, cos is about 6e-17 rather than exactly zero, so
            // results are close to the ideal values but not exact.
            double cos = Math.Cos(Math.PI * angle / 180);
            double sin = Math.Sin(Math.PI * angle / 180);

            // Under the row-vector convention, 90 degrees gives (0,1,-1,0), which maps (1,0) to
            // (0,1).
            return new PdfMatrix(cos, sin, -sin, cos, 0, 0);
        }

        /// <summary>
        /// Returns a scaled matrix.
        /// </summary>
        /// <param name="sx">The x component scale factor.</param>
        /// <param name="sy">The y component scale factor.</param>
        public static PdfMatrix ScaledMatrix(double sx, double sy)
        {
            return new PdfMatrix(sx, 0, 0, sy, 0, 0);
        }

        /// <summary>
        /// Transforms a rectangle defined by points.
        /// </summary>
        /// <param name="x1">The X coordinate of the first point.</param>
        /// <param name="y1">The Y coordinate of the first point.</param>
        /// <param name="x2">The X coordinate of the second point.</param>
        /// <param name="y2">The Y coordinate of the second point.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public double[] TransformRectangle(double x1, double y1, double x2, double y2)
        {
            // The result is ordered as minimum x, minimum y, maximum x, maximum y. When x1 > x2
            // the input is returned unchanged and untransformed.
            var transformedRectangle = new double[] { x1, y1, x2, y2 };

            if (x1 > x2)
            {
                return transformedRectangle;
            }

            // All four corners are transformed because rotation or shear can make any corner the
            // extreme. For example, rotating (0,0)-(2,1) by 90 degrees gives x from -1 to 0 and y
            // from 0 to 2.
            var p1 = TransformPoint(x1, y1);
            var p2 = TransformPoint(x1, y2);
            var p3 = TransformPoint(x2, y2);
            var p4 = TransformPoint(x2, y1);

            transformedRectangle[0] = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            transformedRectangle[1] = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            transformedRectangle[2] = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
            transformedRectangle[3] = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));

            return transformedRectangle;
        }

        #endregion Static Methods

        #region Constructors

        #region PdfMatrix()

        /// <summary>
        /// Initializes a new instance of the <c>PdfMatrix</c> class as identity matrix.
        /// </summary>
        public PdfMatrix()
        {
            // The identity matrix leaves every point unchanged.
            this.m11 = 1;
            this.m12 = 0;
            this.m21 = 0;
            this.m22 = 1;
            this.dx = 0;
            this.dy = 0;
        }

        #endregion PdfMatrix()

        #region PdfMatrix(double m11, double m12, double m21, double m22, double tx, double ty)

        /// <summary>
        /// Initializes a new instance of the <c>PdfMatrix</c> class.
        /// </summary>
        /// <param name="m11">Specifies the value in the first row and first column of the <c>PdfMatrix</c>.</param>
        /// <param name="m12">Specifies the value in the first row and second column of the <c>PdfMatrix</c>.</param>
        /// <param name="m21">Specifies the value in the second row and first column of the <c>PdfMatrix</c>.</param>
        /// <param name="m22">Specifies the value in the second row and second column of the <c>PdfMatrix</c>.</param>
        /// <param name="tx">Specifies the value in the third row and first column of the <c>PdfMatrix</c>.</param>
        /// <param name="ty">Specifies the value in the third row and second column of the <c>PdfMatrix</c>.</param>
        public PdfMatrix(double m11, double m12, double m21, double m22, double tx, double ty)
        {
            this.m11 = m11;
            this.m12 = m12;
            this.m21 = m21;
            this.m22 = m22;
            this.dx = tx;
            this.dy = ty;
        }

        #endregion PdfMatrix(double m11, double m12, double m21, double m22, double tx, double ty)

        #region PdfMatrix(double[] elements)

        /// <summary>
        /// The array needs at least six elements, in the order m11, m12, m21, m22, tx, ty. A
        /// shorter array throws IndexOutOfRangeException.
        /// </summary>
        internal PdfMatrix(double[] elements)
        {
            this.m11 = elements[0];
            this.m12 = elements[1];
            this.m21 = elements[2];
            this.m22 = elements[3];
            this.dx = elements[4];
            this.dy = elements[5];
        }

        #endregion PdfMatrix(double[] elements)

        #region PdfMatrix(PdfMatrix matrix)

        /// <summary>
        /// Initializes a new copy of <c>PdfMatrix</c> object.
        /// </summary>
        /// <param name="matrix"><c>PdfMatrix</c> to copy.</param>
        public PdfMatrix(PdfMatrix matrix)
            : this()
        {
            // A null source leaves the identity set by this().
            if (matrix != null)
            {
                m11 = matrix.M11;
                m12 = matrix.M12;
                m21 = matrix.M21;
                m22 = matrix.M22;
                dx = matrix.TX;
                dy = matrix.TY;
            }
        }

        #endregion PdfMatrix(PdfMatrix matrix)

        #endregion Constructors

        #region Public

        #region Properties

        #region M11

        /// <summary>
        /// Gets or sets the value at the first row and first column of this <c>PdfMatrix</c>.
        /// </summary>
        public double M11
        {
            get { return m11; }
            set { m11 = value; }
        }

        #endregion M11

        #region M12

        /// <summary>
        /// Gets or sets the value at the first row and second column of this <c>PdfMatrix</c>.
        /// </summary>
        public double M12
        {
            get { return m12; }
            set { m12 = value; }
        }

        #endregion M12

        #region M21

        /// <summary>
        /// Gets or sets the value at the second row and first column of this <c>PdfMatrix</c>.
        /// </summary>
        public double M21
        {
            get { return m21; }
            set { m21 = value; }
        }

        #endregion M21

        #region M22

        /// <summary>
        /// Gets or sets the value at the second row and second column of this <c>PdfMatrix</c>.
        /// </summary>
        public double M22
        {
            get { return m22; }
            set { m22 = value; }
        }

        #endregion M22

        #region TX

        /// <summary>
        /// Gets or sets the value at the third row and first column of this <c>PdfMatrix</c>.
        /// </summary>
        public double TX
        {
            get { return dx; }
            set { dx = value; }
        }

        #endregion TX

        #region TY

        /// <summary>
        /// Gets or sets the value at the third row and second column of this <c>PdfMatrix</c>.
        /// </summary>
        public double TY
        {
            get { return dy; }
            set { dy = value; }
        }

        #endregion TY

        #region XScale

        /// <summary>
        /// Gets first column horizontal scale factor of the matrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public double XScale
        {
            get
            {
                // When one component is zero the square root is skipped. Either way the result is
                // the length of the first row, so (3,4) gives 5.
                if (m12 == 0)
                {
                    return m11 > 0 ? m11 : -m11;
                }
                else if (m11 == 0)
                {
                    return m12 > 0 ? m12 : -m12;
                }

                return Math.Sqrt(m11 * m11 + m12 * m12);
            }
        }

        #endregion XScale

        #region YScale

        /// <summary>
        /// Gets the second column vertical scale factor of the matrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public double YScale
        {
            get
            {
                // This is the length of the second row, computed the same way as XScale.
                if (m21 == 0)
                {
                    return m22 > 0 ? m22 : -m22;
                }
                else if (m22 == 0)
                {
                    return m21 > 0 ? m21 : -m21;
                }

                return Math.Sqrt(m21 * m21 + m22 * m22);
            }
        }

        #endregion YScale

        #endregion Properties

        #region Methods

        #region Invert()

        /// <summary>
        /// Inverts the matrix.
        /// </summary>
        public void Invert()
        {
            // The matrix must be invertible. With a zero determinant, double division yields
            // infinities instead of throwing.
            double denominator = 1 / (m11 * m22 - m12 * m21);

            double im11 = m22 * denominator;
            double im12 = -m12 * denominator;
            double im21 = -m21 * denominator;
            double im22 = m11 * denominator;

            // The inverse translation is the negated translation passed through the inverted
            // linear part. It reads dx and dy before they are overwritten.
            double itx = -dx * im11 - dy * im21;
            double ity = -dx * im12 - dy * im22;

            m11 = im11;
            m12 = im12;
            m21 = im21;
            m22 = im22;

            dx = itx;
            dy = ity;
        }

        #endregion Invert()

        #region Multiply(PdfMatrix matrix)

        /// <summary>
        /// Multiplies this matrix with another matrix.
        /// </summary>
        /// <param name="matrix">Matrix to multiply with.</param>
        public void Multiply(PdfMatrix matrix)
        {
            Multiply(matrix, false);
        }

        #endregion Multiply(PdfMatrix matrix)

        #region Multiply(PdfMatrix matrix, bool append)

        /// <summary>
        /// Multiplies this matrix with another matrix.
        /// </summary>
        /// <param name="matrix">Matrix to multiply with.</param>
        /// <param name="append">Appends to the end of existing matrix in matrix chain.
        /// This is actually multiplication in reverse order.</param>
        public void Multiply(PdfMatrix matrix, bool append)
        {
            double m11_;
            double m12_;
            double m21_;
            double m22_;
            double dx_;
            double dy_;

            // Without append the result is matrix × this, so the new matrix acts on points first
            // and this one acts after. Translate, Rotate and Scale rely on this prepend order.
            if (!append)
            {
                m11_ = m11 * matrix.m11 + m21 * matrix.m12;
                m12_ = m12 * matrix.m11 + m22 * matrix.m12;

                dx_ = m11 * matrix.dx + m21 * matrix.dy + dx;

                m21_ = m11 * matrix.m21 + m21 * matrix.m22;
                m22_ = m12 * matrix.m21 + m22 * matrix.m22;

                dy_ = m12 * matrix.dx + m22 * matrix.dy + dy;
            }
            else
            {
                // With append the result is this × matrix, so the existing transform acts first
                // and the given matrix acts after it.
                m11_ = m11 * matrix.m11 + m12 * matrix.m21;
                m12_ = m11 * matrix.m12 + m12 * matrix.m22;

                m21_ = m21 * matrix.m11 + m22 * matrix.m21;
                m22_ = m21 * matrix.m12 + m22 * matrix.m22;

                dx_ = dx * matrix.m11 + dy * matrix.m21 + matrix.dx;
                dy_ = dx * matrix.m12 + dy * matrix.m22 + matrix.dy;
            }

            // All results are computed into temporaries first, because every formula reads the old
            // field values.
            m11 = m11_;
            m12 = m12_;
            m21 = m21_;
            m22 = m22_;

            dx = dx_;
            dy = dy_;
        }

        #endregion Multiply(PdfMatrix matrix, bool append)

        #region Translate(double tx, double ty)

        /// <summary>
        /// Translates by specified amount.
        /// </summary>
        /// <param name="tx">Translation in X direction.</param>
        /// <param name="ty">Translation in Y direction.</param>
        public void Translate(double tx, double ty)
        {
            var matrix = new PdfMatrix(1, 0, 0, 1, tx, ty);
            Multiply(matrix);
        }

        #endregion Translate(double tx, double ty)

        #region Rotate(double angle)

        /// <summary>
        /// Rotates by specified angle.
        /// Sign of angle determines clockwise or anticlockwise rotation.
        /// </summary>
        /// <param name="angle">Rotation angle in degrees.</param>
        public void Rotate(double angle)
        {
            double cos = Math.Cos(Math.PI * angle / 180);
            double sin = Math.Sin(Math.PI * angle / 180);

            var matrix = new PdfMatrix(cos, sin, -sin, cos, 0, 0);
            Multiply(matrix);
        }

        #endregion Rotate(double angle)

        #region Scale(double sx, double sy)

        /// <summary>
        /// Scales by specified amount.
        /// </summary>
        /// <param name="sx">Scale in X direction.</param>
        /// <param name="sy">Scale in Y direction.</param>
        public void Scale(double sx, double sy)
        {
            var matrix = new PdfMatrix(sx, 0, 0, sy, 0, 0);
            Multiply(matrix);
        }

        #endregion Scale(double sx, double sy)

        #region TransformPoints(PdfPoint[] points)

        /// <summary>
        /// Transforms an array of <c>PdfPoint</c> objects.
        /// </summary>
        /// <param name="points">Points to transform.</param>
        public void TransformPoints(PdfPoint[] points)
        {
            // PdfPoint is a reference type, so the points are modified in place and the array
            // keeps the same objects.
            for (int i = 0; i < points.Length; i++)
            {
                ApplyTransform(points[i]);
            }
        }

        #endregion TransformPoints(PdfPoint[] points)

        #region TransformPoints(double[] points)

        /// <summary>
        /// Transforms an array of points.
        /// </summary>
        /// <param name="points">Points to transform.</param>
        public void TransformPoints(double[] points)
        {
            double x;
            double y;

            // The array holds interleaved x,y pairs. An odd trailing element is left unchanged.
            for (int i = 0; i < points.Length - 1; i += 2)
            {
                x = points[i] * m11 + points[i + 1] * m21 + dx;
                y = points[i] * m12 + points[i + 1] * m22 + dy;

                points[i] = x;
                points[i + 1] = y;
            }
        }

        #endregion TransformPoints(double[] points)

        #region TransformVectors(PdfPoint[] points)

        /// <summary>
        /// Transforms an array of <c>PdfPoint</c> objects.
        /// </summary>
        /// <param name="points">Points to transform.</param>
        public void TransformVectors(PdfPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // Vectors ignore the translation. Each array entry is replaced with a new
                // PdfPoint.
                points[i] = TransformVector(points[i]);
            }
        }

        #endregion TransformVectors(PdfPoint[] points)

        #region TransformPoint(double x, double y)

        /// <summary>
        /// Transforms point.
        /// </summary>
        /// <param name="x">X coordinate of the point.</param>
        /// <param name="y">Y coordinate of the point.</param>
        public PdfPoint TransformPoint(double x, double y)
        {
            var point = new PdfPoint(x, y);
            ApplyTransform(point);

            return point;
        }

        #endregion TransformPoint(double x, double y)

        #region TransformPoint(ref float x, ref float y)

        /// <summary>
        /// Transforms point.
        /// </summary>
        /// <param name="x">X coordinate of the point.</param>
        /// <param name="y">Y coordinate of the point.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void TransformPoint(ref float x, ref float y)
        {
            // The arithmetic is done in double and narrowed to float only on assignment.
            double _x = x * m11 + y * m21 + dx;
            double _y = x * m12 + y * m22 + dy;

            x = (float)_x;
            y = (float)_y;
        }

        #endregion TransformPoint(ref float x, ref float y)

        #region TransformPoint(PdfPoint point)

        /// <summary>
        /// Transforms single point.
        /// </summary>
        /// <param name="point">Point to transform.</param>
        public PdfPoint TransformPoint(PdfPoint point)
        {
            return TransformPoint(point.x, point.y);
        }

        #endregion TransformPoint(PdfPoint point)

        #region TransformVector(double x, double y)

        /// <summary>
        /// Transforms vector.
        /// </summary>
        /// <param name="x">X coordinate of the vector.</param>
        /// <param name="y">Y coordinate of the vector.</param>
        public PdfPoint TransformVector(double x, double y)
        {
            var point = new PdfPoint();

            point.X = x * m11 + y * m21;
            point.Y = x * m12 + y * m22;

            return point;
        }

        #endregion TransformVector(double x, double y)

        #region TransformVector(PdfPoint point)

        /// <summary>
        /// Transforms vector.
        /// </summary>
        /// <param name="point">Vector to transform.</param>
        public PdfPoint TransformVector(PdfPoint point)
        {
            return TransformVector(point.X, point.Y);
        }

        #endregion TransformVector(PdfPoint point)

        #region InverseTransformPoint(PdfPoint point)

        /// <summary>
        /// Transforms single point inverted by this matrix.
        /// </summary>
        /// <param name="point">Point to transform.</param>
        public PdfPoint InverseTransformPoint(PdfPoint point)
        {
            return InverseTransformPoint(point.X, point.Y);
        }

        #endregion InverseTransformPoint(PdfPoint point)

        #region InverseTransformPoint(double x, double y)

        /// <summary>
        /// Transforms single point inverted by this matrix.
        /// </summary>
        /// <param name="x">X coordinate of the point.</param>
        /// <param name="y">Y coordinate of the point.</param>
        public PdfPoint InverseTransformPoint(double x, double y)
        {
            var point = new PdfPoint();

            // X is solved with Cramer's rule, without inverting this matrix in place.
            point.X = (m22 * (x - dx) - m21 * (y - dy)) / (m22 * m11 - m21 * m12);

            // Y is recovered from the first equation when m21 is nonzero, and otherwise from the
            // second, so the division is never by m21 = 0.
            if (m21 != 0)
            {
                point.Y = (x - dx - m11 * point.X) / m21;
            }
            else
            {
                point.Y = (y - dy - m12 * point.X) / m22;
            }

            return point;
        }

        #endregion InverseTransformPoint(double x, double y)

        #region InverseTransformPoints(PdfPoint[] points)

        /// <summary>
        /// Transforms a array of points inverted by this matrix.
        /// </summary>
        /// <param name="points">Points to transform.</param>
        public void InverseTransformPoints(PdfPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = InverseTransformPoint(points[i]);
            }
        }

        #endregion InverseTransformPoints(PdfPoint[] points)

        #endregion Methods

        #endregion Public

        #region Internal

        private double m11;
        private double m12;
        private double m21;
        private double m22;
        private double dx;
        private double dy;

        internal double AverageScale
        {
            // This is the square root of |det|, the geometric mean of the axis scales. Scale(2,8)
            // gives 4.
            get { return Math.Sqrt(Math.Abs(m11 * m22 - m12 * m21)); }
        }

        internal bool IsAxisAligned
        {
            get
            {
                // The threshold equals double epsilon. The result is true for pure scale or
                // translate, and for 90-degree style axis swaps.
                return (Math.Abs(m12) < 2.220446049250313e-16 && Math.Abs(m21) < 2.220446049250313e-16) ||
                       (Math.Abs(m11) < 2.220446049250313e-16 && Math.Abs(m22) < 2.220446049250313e-16);
            }
        }

        internal double GetRotationAngle()
        {
            // Returns radians, measured as the direction of the transformed x axis.
            return Math.Atan2(m12, m11);
        }

        #region BoundingBoxToRotationAngle

        internal PdfPoint BoundingBoxToRotationAngle()
        {
            // (1,1) is transformed both by a pure rotation of the same angle and by this full
            // matrix. The per-axis ratios of the two results give the box scale factors.
            var sourceVector = new[] { new PdfPoint(1, 1) };
            var transformedVector = new[] { new PdfPoint(1, 1) };

            double rotation = GetRotationAngle() * 180 / Math.PI;

            var rotatingMatrix = new PdfMatrix();
            // Casting to float drops some precision from the angle.
            rotatingMatrix.Rotate((float)rotation);
            rotatingMatrix.TransformVectors(sourceVector);

            TransformVectors(transformedVector);

            var boundingBoxDimensions = new PdfPoint(1, 1);

            // A zero source component falls back to 1. A zero ratio takes the value of the other
            // axis.
            boundingBoxDimensions.X = sourceVector[0].X != 0 ? Math.Abs(transformedVector[0].X / sourceVector[0].X) : 1;
            boundingBoxDimensions.Y = sourceVector[0].Y != 0 ? Math.Abs(transformedVector[0].Y / sourceVector[0].Y) : 1;

            if (boundingBoxDimensions.Y == 0)
            {
                boundingBoxDimensions.Y = boundingBoxDimensions.X;
            }

            if (boundingBoxDimensions.X == 0)
            {
                boundingBoxDimensions.X = boundingBoxDimensions.Y;
            }

            return boundingBoxDimensions;
        }

        #endregion BoundingBoxToRotationAngle

        #region GetScaleFactors

        internal PdfPoint GetScaleFactors()
        {
            double xnorm;
            double ynorm;

            var xvect = new[] { new PdfPoint(1, 0) };
            TransformVectors(xvect);

            // These are the lengths of the transformed unit vectors. Lengths within 1e-7 of 1 are
            // snapped to exactly 1.
            xnorm = Math.Sqrt(xvect[0].X * xvect[0].X + xvect[0].Y * xvect[0].Y);
            xnorm = Math.Abs(1 - xnorm) < 0.0000001 ? 1 : xnorm;

            var yvect = new[] { new PdfPoint(0, 1) };
            TransformVectors(yvect);

            ynorm = Math.Sqrt(yvect[0].X * yvect[0].X + yvect[0].Y * yvect[0].Y);
            ynorm = Math.Abs(1 - ynorm) < 0.0000001 ? 1 : ynorm;

            return new PdfPoint(xnorm, ynorm);
        }

        #endregion GetScaleFactors

        #region ApplyTransform(PdfPoint point)

        internal void ApplyTransform(PdfPoint point)
        {
            // Locals are used so that y is computed from the original x.
            double x = m11 * point.x + m21 * point.y + dx;
            double y = m12 * point.x + m22 * point.y + dy;

            point.x = x;
            point.y = y;
        }

        #endregion ApplyTransform(PdfPoint point)

        #endregion Internal
    }
}
