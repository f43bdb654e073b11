/*
 * Represents one path construction step, such as a move, line, Bezier curve, rectangle or subpath
 * close, as a kind plus the points that kind needs. ToOperator turns a step back into PDF content
 * stream syntax, and ToString turns it into a readable line. Both print numbers with invariant
 * culture, so the decimal separator is always a dot. The copy constructor gives the copy its own
 * point array.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfPathItem
	{
		#region Fields


		private PdfPathItemType _type;

		/// <summary>
		/// The point count depends on the kind: one for MoveTo and LineTo, two for Rectangle,
		/// VCurveTo and YCurveTo, and three for CCurveTo, while CloseSubpath reads none. The format
		/// methods index these points without checking the length.
		/// </summary>
		private PdfPoint[] _points;

		

		#endregion

		#region Constructors

		internal PdfPathItem(PdfPathItemType type)
		{
			_type = type;
		}

		/// <summary>
		/// Deep-copies the points into a new array with a new PdfPoint for each entry, so moving a
		/// point in the copy leaves the original untouched. A null point array stays null.
		/// </summary>
		internal PdfPathItem(PdfPathItem original)
		{
			_type = original.Type;

			if(original.Points != null)
			{
				_points = new PdfPoint[original.Points.Length];

				for(int i = 0; i < _points.Length;i++)
				{
					_points[i] = new PdfPoint(original.Points[i].X, original.Points[i].Y);
				}
			}	
		}

		#endregion

		#region Properties

		public PdfPathItemType Type
		{
			get { return _type; }
		}

		public PdfPoint[] Points
		{
			get { return _points; }
			internal set { _points = value; }
		}	

		#endregion

		#region Methods

		public override string ToString()
		{
			string command = null;

			switch (_type)
			{
				case PdfPathItemType.MoveTo:
					command = string.Format(CultureInfo.InvariantCulture, "Move to X: {0:0.######} Y: {1:0.######}", _points[0].X, _points[0].Y);
					break;
				case PdfPathItemType.LineTo:
					command = string.Format(CultureInfo.InvariantCulture, "Line to X: {0:0.######} Y: {1:0.######}", _points[0].X, _points[0].Y);
					break;
				case PdfPathItemType.Rectangle:
					command = string.Format(CultureInfo.InvariantCulture, "Rectangle to X: {0:0.######} Y: {1:0.######} W: {2:0.######} H: {3:0.######}", _points[0].X, _points[0].Y, _points[1].X - _points[0].X, _points[1].Y - _points[0].Y);
					break;
				case PdfPathItemType.CCurveTo:
					command = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X2: {2:0.######} Y2: {3:0.######} X3: {4:0.######} Y3: {5:0.######}", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y, _points[2].X, _points[2].Y);
					break;
				case PdfPathItemType.VCurveTo:
					command = string.Format(CultureInfo.InvariantCulture, "Curve to X2: {0:0.######} Y2: {1:0.######} X3: {2:0.######} Y3: {3:0.######}", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y);
					break;
				case PdfPathItemType.YCurveTo:
					command = string.Format(CultureInfo.InvariantCulture, "Curve to X1: {0:0.######} Y1: {1:0.######} X3: {2:0.######} Y3: {3:0.######}", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y);
					break;
				case PdfPathItemType.CloseSubpath:
					command = "Close subpath";
					break;
			}

			return command;
		}

		/// <summary>
		/// The format 0.###### rounds to six decimals and drops trailing zeros, so 12.0 prints as
		/// 12 and 0.1234567 as 0.123457. A kind not listed in the switch returns null.
		/// </summary>
		internal string ToOperator()
		{
			string command = null;

			switch (_type)
			{
				case PdfPathItemType.MoveTo:
					command = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} m", _points[0].X, _points[0].Y);
					break;
				case PdfPathItemType.LineTo:
					command = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} l", _points[0].X, _points[0].Y);
					break;
				case PdfPathItemType.Rectangle:
					// The re operator takes x y width height, so corners (10,20) and (110,70)
					// produce "10 20 100 50 re". A second corner to the left of or below the first
					// gives a negative size.
					command = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} re", _points[0].X, _points[0].Y, _points[1].X - _points[0].X, _points[1].Y - _points[0].Y);
					break;
				case PdfPathItemType.CCurveTo:
					command = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} {4:0.######} {5:0.######} c", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y, _points[2].X, _points[2].Y);
					break;
				case PdfPathItemType.VCurveTo:
					// The v and y curves carry only two points. In PDF the missing control point
					// is the current point for v and the end point for y.
					command = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} v", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y);
					break;
				case PdfPathItemType.YCurveTo:
					command = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} y", _points[0].X, _points[0].Y, _points[1].X, _points[1].Y);
					break;
				case PdfPathItemType.CloseSubpath:
					command = "h";
					break;
			}

			return command;
		}

		#endregion

	}
}
