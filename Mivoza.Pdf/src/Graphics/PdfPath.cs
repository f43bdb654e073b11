using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents path.
	/// </summary>
	public class PdfPath
	{
		double minX;
		double minY;
		double maxX;
		double maxY;

		PdfBlockStream m_pathStream;

		PdfPoint m_startPoint;
		PdfPoint m_currentPoint;

		PdfPoint m_lastControlPoint;

		/// <summary>
		/// Initializes a new instance of the PdfPath class.
		/// </summary>
		public PdfPath()
		{
			this.m_pathStream = new PdfBlockStream();
			this.m_currentPoint = new PdfPoint();
			this.m_startPoint = new PdfPoint();

			this.m_lastControlPoint = null;

			// for calculating BBox.
			minX = minY = double.MaxValue;
			// The min and max fields start at opposite extremes, so the first point added sets all
			// four. An empty path therefore produces a meaningless BoundingBox.
			maxX = maxY = double.MinValue;
		}

		internal PdfBlockStream PathStream
		{
			get
			{
				return this.m_pathStream;
			}
		}

		internal PdfPoint CurrentPoint
		{
			get
			{
				return this.m_currentPoint;
			}
		}

		internal PdfVisualRectangle BoundingBox
		{
			get
			{
				// The box is built from control points as well as end points, so it encloses the
				// curves but may be larger than the area they actually cover.
				return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
			}
		}

		void AdjustBoundingBox(double x1, double y1)
		{
			if (x1 < this.minX)
			{
				this.minX = x1;
			}
			if (y1 < this.minY)
			{
				this.minY = y1;
			}
			if (x1 > maxX)
			{
				this.maxX = x1;
			}
			if (y1 > this.maxY)
			{
				this.maxY = y1;
			}
		}

		/// <summary>
		/// Starts a new subpath.
		/// </summary>
		/// <param name="x">The absolute x-coordinate to start a new subpath.</param>
		/// <param name="y">The absolute y-coordinate to start a new subpath.</param>
		public void StartSubpath(double x, double y)
		{
			this.m_currentPoint.X = x;
			this.m_currentPoint.Y = y;

			this.m_startPoint.X = x;
			this.m_startPoint.Y = y;

			PathStreamWriter.MoveTo(this.m_pathStream, x, y);

			this.m_lastControlPoint = null;

			AdjustBoundingBox(x, y);
		}

		/// <summary>
		/// The start point follows the moved current point, so a later CloseSubpath returns to this
		/// position.
		/// </summary>
		internal void RelativeStartSubpath(double dx, double dy)
		{
			this.m_currentPoint.X += dx;
			this.m_currentPoint.Y += dy;

			this.m_startPoint.X = this.m_currentPoint.X;
			this.m_startPoint.Y = this.m_currentPoint.Y;

			PathStreamWriter.MoveTo(this.m_pathStream, this.m_currentPoint.X, this.m_currentPoint.Y);

			this.m_lastControlPoint = null;

			AdjustBoundingBox(this.m_currentPoint.X, this.m_currentPoint.Y);
		}

		/// <summary>
		/// Creates a line from the end of the current segment to the specified point.
		/// </summary>
		/// <param name="x">The absolute x-coordinate of the line.</param>
		/// <param name="y">The absolute y-coordinate of the line.</param>
		public void AddLineTo(double x, double y)
		{
			this.m_currentPoint.X = x;
			this.m_currentPoint.Y = y;

			PathStreamWriter.LineTo(this.m_pathStream, x, y);

			this.m_lastControlPoint = null;

			AdjustBoundingBox(this.m_currentPoint.X, this.m_currentPoint.Y);
		}

		internal void RelativeLineTo(double relX, double relY)
		{
			this.m_currentPoint.X += relX;
			this.m_currentPoint.Y += relY;

			PathStreamWriter.LineTo(this.m_pathStream, this.m_currentPoint.X, this.m_currentPoint.Y);

			this.m_lastControlPoint = null;

			AdjustBoundingBox(this.m_currentPoint.X, this.m_currentPoint.Y);
		}

		/// <summary>
		/// Creates lines from the end of the current segment to every point in the specified array of PdfPoint objects.
		/// </summary>
		/// <param name="points">An array of PdfPoint objects defining the line points.</param>
		public void AddPolyLineTo(PdfPoint[] points)
		{
			if (points == null)
			{
				throw new System.ArgumentNullException("points", "points cannot be null.");
			}

			for (int i = 0; i < points.Length; i++)
			{
				PathStreamWriter.LineTo(this.m_pathStream, points[i].X, points[i].Y);
				this.AdjustBoundingBox(points[i].X, points[i].Y);
			}

			// An empty array writes nothing, but the next line then reads index -1 and throws
			// IndexOutOfRangeException.
			this.m_currentPoint.X = points[points.Length - 1].X;
			this.m_currentPoint.Y = points[points.Length - 1].Y;

			this.m_lastControlPoint = null;
		}

		/// <summary>
		/// Creates a series of lines based on a specified array of PdfPoint objects and closes the subpath.
		/// </summary>
		/// <param name="points">An array of PdfPoint objects defining the line points.</param>
		public void AddPolygon(PdfPoint[] points)
		{
			if(points == null || points.Length == 0)
			{
				throw new System.ArgumentNullException("points", "points cannot be null or empty.");
			}

			// The polygon starts its own subpath at points[0] but leaves m_startPoint unchanged.
			// The current point ends at the last vertex, not at the first.
			PathStreamWriter.MoveTo(this.m_pathStream, points[0].X, points[0].Y);
			this.AdjustBoundingBox(points[0].X, points[0].Y);
			for (int i = 1; i < points.Length; i++)
			{
				PathStreamWriter.LineTo(this.m_pathStream, points[i].X, points[i].Y);
				this.AdjustBoundingBox(points[i].X, points[i].Y);
			}
			PathStreamWriter.ClosePath(this.m_pathStream);

			this.m_currentPoint.X = points[points.Length - 1].X;
			this.m_currentPoint.Y = points[points.Length - 1].Y;

			this.m_lastControlPoint = null;
		}

		/// <summary>
		/// Adds a rectangle.
		/// </summary>
		/// <param name="left">The left coordinate of the rectangle.</param>
		/// <param name="top">The top coordinate of the rectangle.</param>
		/// <param name="width">The width of the rectangle.</param>
		/// <param name="height">The height of the rectangle.</param>
		public void AddRectangle(double left, double top, double width, double height)
		{
			// Rectangles, round rectangles and ellipses change only the bounding box. The current
			// point and the last control point stay as they were.
			PathStreamWriter.Rectangle(this.m_pathStream, left, top, width, height, 0);
			AdjustBoundingBox(left, top);
			// A negative width or height still grows the box correctly, because each corner is
			// compared on its own.
			AdjustBoundingBox(left + width, top + height);
		}

		/// <summary>
		/// Adds a round rectangle.
		/// </summary>
		/// <param name="left">The left coordinate of the round rectangle.</param>
		/// <param name="top">The top coordinate of the round rectangle.</param>
		/// <param name="width">The width of the round rectangle.</param>
		/// <param name="height">The height of the round rectangle.</param>
		/// <param name="ellipseWidth">The width of ellipse to construct the corners of the rounded rectangle.</param>
		/// <param name="ellipseHeight">The height of ellipse to construct the corners of the rounded rectangle.</param>
		public void AddRoundRectangle(double left, double top, double width, double height, double ellipseWidth, double ellipseHeight)
		{
			PathStreamWriter.RoundRectangle(this.m_pathStream, left, top, width, height, ellipseWidth, ellipseHeight, 0);
			AdjustBoundingBox(left, top);
			AdjustBoundingBox(left + width, top + height);
		}

		/// <summary>
		/// Creates a Bezier from the current position to the specified location.
		/// </summary>
		/// <param name="x1">The horizontal coordinate for the first control point.</param>
		/// <param name="y1">The vertical coordinate for the first control point.</param>
		/// <param name="x2">The horizontal coordinate for the second control point.</param>
		/// <param name="y2">The vertical coordinate for the second control point.</param>
		/// <param name="x3">The horizontal coordinate for the the end point of the Bezier.</param>
		/// <param name="y3">The vertical coordinate for the the end point of the Bezier.</param>
		public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			PathStreamWriter.CurveTo(this.m_pathStream, x1, y1, x2, y2, x3, y3);
			this.m_currentPoint.X = x3;
			this.m_currentPoint.Y = y3;

			// The last control point is the reflection of the second control point about the end
			// point. For example, with (x2,y2)=(4,4) and (x3,y3)=(6,5), it is (8,6). BezierTo and
			// SmoothCurve use it to continue the curve smoothly.
			this.m_lastControlPoint = new PdfPoint(x3 + (x3 - x2), y3 + (y3 - y2));

			this.AdjustBoundingBox(x1, y1);
			this.AdjustBoundingBox(x2, y2);
			this.AdjustBoundingBox(x3, y3);
		}

		internal void RelativeBezierTo(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
		{
			this.AddBezierTo(this.m_currentPoint.X + dx1, this.m_currentPoint.Y + dy1, this.m_currentPoint.X + dx2, this.m_currentPoint.Y + dy2, this.m_currentPoint.X + dx3, this.m_currentPoint.Y + dy3);
		}

		internal void BezierTo(double x, double y, double x3, double y3)
		{
			if (this.m_lastControlPoint != null)
			{
				// The reflected control point becomes the first control point, which keeps the
				// join with the previous curve smooth.
				PathStreamWriter.CurveTo(this.m_pathStream, this.m_lastControlPoint.X, this.m_lastControlPoint.Y, x, y, x3, y3);
				this.AdjustBoundingBox(this.m_lastControlPoint.X, this.m_lastControlPoint.Y);
			}
			else
			{
				// With no previous curve, the first control point falls back to the current point.
				PathStreamWriter.CurveTo(this.m_pathStream, this.m_currentPoint.X, this.m_currentPoint.Y, x, y, x3, y3);
				this.AdjustBoundingBox(this.m_currentPoint.X, this.m_currentPoint.Y);
			}

			AdjustBoundingBox(x, y);
			AdjustBoundingBox(x3, y3);

			this.m_currentPoint.X = x3;
			this.m_currentPoint.Y = y3;

			this.m_lastControlPoint = new PdfPoint(x3 + (x3 - x), y3 + (y3 - y));
		}

		internal void RelativeBezierTo(double dx, double dy, double dx3, double dy3)
		{
			this.BezierTo(this.m_currentPoint.X + dx, this.m_currentPoint.Y + dy, this.m_currentPoint.X + dx3, this.m_currentPoint.Y + dy3);
		}

		internal void Curve(double x, double y, double x3, double y3)
		{
			// This converts a quadratic curve into a cubic one: each cubic control point lies two
			// thirds of the way toward the quadratic control point. For example, with current
			// point 0, control 3 and end 6, the cubic controls are 2 and 4.
			double bezierX1 = this.m_currentPoint.X * 1 / 3 + x * 2 / 3;
			double bezierY1 = this.m_currentPoint.Y * 1 / 3 + y * 2 / 3;

			double bezierX2 = x * 2 / 3 + x3 * 1 / 3;
			double bezierY2 = y * 2 / 3 + y3 * 1 / 3;

			PathStreamWriter.CurveTo(this.m_pathStream, bezierX1, bezierY1, bezierX2, bezierY2, x3, y3);
			this.AdjustBoundingBox(bezierX1, bezierY1);
			this.AdjustBoundingBox(bezierX2, bezierY2);

			this.m_currentPoint.X = x3;
			this.m_currentPoint.Y = y3;

			// The reflection uses the quadratic control point, not the cubic ones, so that
			// SmoothCurve chains correctly.
			this.m_lastControlPoint = new PdfPoint(x3 + (x3 - x), y3 + (y3 - y));
			this.AdjustBoundingBox(x3, y3);
		}

		internal void RelativeCurve(double dx, double dy, double dx3, double dy3)
		{
			this.Curve(this.m_currentPoint.X + dx, this.m_currentPoint.Y + dy, this.m_currentPoint.X + dx3, this.m_currentPoint.Y + dy3);
		}

		internal void SmoothCurve(double x3, double y3)
		{
			if (this.m_lastControlPoint != null)
			{
				this.Curve(this.m_lastControlPoint.X, this.m_lastControlPoint.Y, x3, y3);
			}
			else
			{
				this.Curve(this.m_currentPoint.X, this.m_currentPoint.Y, x3, y3);
			}
		}

		internal void RelativeSmoothCurve(double dx3, double dy3)
		{
			this.SmoothCurve(this.m_currentPoint.X + dx3, this.m_currentPoint.Y + dy3);
		}

		/// <summary>
		/// Create a series of Bezier curves from the specified array of PdfPoint objects.
		/// </summary>
		/// <param name="points">An array of PdfPoint objects defining the line points.</param>
		public void AddPolyBezierTo(PdfPoint[] points)
		{
			if (points == null)
			{
				throw new System.ArgumentNullException("points", "points cannot be null.");
			}
			if(points.Length < 3)
			{
				throw new System.ArgumentException("points array must have at least 3 elements.", "points");
			}

			// Points are consumed in groups of three. A length that is not a multiple of 3 throws
			// IndexOutOfRangeException only after the earlier curves have been written.
			for (int i = 0; i < points.Length; i+= 3)
			{
				this.AddBezierTo(points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y, points[i + 2].X, points[i + 2].Y);
			}
		}

		/// <summary>
		/// Adds an ellipse.
		/// </summary>
		/// <param name="left">The left coordinate of the ellipse.</param>
		/// <param name="top">The top coordinate of the ellipse.</param>
		/// <param name="width">The width of the ellipse.</param>
		/// <param name="height">The height of the ellipse.</param>
		public void AddEllipse(double left, double top, double width, double height)
		{
			PathStreamWriter.Ellipse(this.m_pathStream, left, top, width, height, 0);
			AdjustBoundingBox(left, top);
			AdjustBoundingBox(left + width, top + height);
		}

		/// <summary>
		/// Closes the current subpath.
		/// </summary>
		public void CloseSubpath()
		{
			// The current point returns to the start of the subpath, matching what the close
			// operator does.
			this.m_currentPoint.X = this.m_startPoint.X;
			this.m_currentPoint.Y = this.m_startPoint.Y;
			PathStreamWriter.ClosePath(this.m_pathStream);
		}
	}
}
