using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Edge list of the path being rasterised. A fill adds the flattened path as it is; a stroke
	/// adds one polygon per segment, join and cap, all turned the same way, so that the nonzero
	/// rule fills their union. Edges are kept in device coordinates; ScanConverter scans them.
	/// </summary>
	internal class EdgeList
	{
		// Five values per edge: x and y of the upper end, x and y of the lower end, direction.
		private double[] edges = new double[5 * 256];
		private int edgeCount;
		private BoundingBox frame;
		private double minX, minY, maxX, maxY;

		internal EdgeList()
		{
			this.Begin(new BoundingBox(0, 0, 0, 0));
		}

		/// <summary>
		/// Device bounds of the edges, rounded outwards and cut to the frame; set by Finish.
		/// </summary>
		internal BoundingBox Bounds { get; set; }

		/// <summary>
		/// True when the last fill was a single axis-aligned rectangle in device space, which a
		/// frame alone can clip and which can be snapped to the pixel grid.
		/// </summary>
		internal bool IsRectangle { get; set; }

		internal int EdgeCount
		{
			get { return this.edgeCount; }
		}

		internal double[] Edges
		{
			get { return this.edges; }
		}

		/// <summary>
		/// Starts a new edge list limited to the given frame.
		/// </summary>
		internal void Begin(BoundingBox frame)
		{
			this.frame = frame;
			this.edgeCount = 0;
			this.minX = this.minY = double.MaxValue;
			this.maxX = this.maxY = double.MinValue;
			this.IsRectangle = false;
			this.Bounds = new BoundingBox(0, 0, 0, 0);
		}

		/// <summary>
		/// Adds the outline of a path for filling.
		/// </summary>
		internal void AddFill(GraphicPathItem start, PdfMatrix matrix, double flatness)
		{
			List<double[]> subpaths = new List<double[]>();
			List<bool> closed = new List<bool>();
			Flatten(start, flatness, subpaths, closed);
			for (int i = 0; i < subpaths.Count; i++)
			{
				double[] pts = subpaths[i];
				matrix.TransformPoints(pts);
				this.AddPolygon(pts, pts.Length / 2);
			}
			// A rectangle is one subpath of four corners, or five with the first repeated.
			this.IsRectangle = subpaths.Count == 1 && IsAxisAlignedRectangle(subpaths[0]);
		}

		/// <summary>
		/// Adds a solid stroke with the join, cap and miter limit of the graphics state.
		/// </summary>
		internal void AddStroke(GraphicPathItem start, PdfGraphicsState gs, PdfMatrix matrix, double flatness, double lineWidth)
		{
			this.Stroke(start, matrix, flatness, lineWidth, gs.LineJoin, gs.LineCap, gs.MiterLimit, null, 0);
		}

		/// <summary>
		/// Adds a dashed stroke with the dash pattern of the graphics state.
		/// </summary>
		internal void AddDashedStroke(GraphicPathItem start, PdfGraphicsState gs, PdfMatrix matrix, double flatness, double lineWidth)
		{
			this.Stroke(start, matrix, flatness, lineWidth, gs.LineJoin, gs.LineCap, gs.MiterLimit, gs.DashPattern, gs.DashPhase);
		}

		/// <summary>
		/// Adds a solid stroke described by a stroke context.
		/// </summary>
		internal void AddContextStroke(GraphicPathItem start, StrokeContext stroke, PdfMatrix matrix, double flatness, double lineWidth)
		{
			this.Stroke(start, matrix, flatness, lineWidth, stroke.LineJoin, stroke.LineCap, stroke.MiterLimit, null, 0);
		}

		/// <summary>
		/// Adds a dashed stroke described by a stroke context.
		/// </summary>
		internal void AddContextDashedStroke(GraphicPathItem start, StrokeContext stroke, PdfMatrix matrix, double flatness, double lineWidth)
		{
			this.Stroke(start, matrix, flatness, lineWidth, stroke.LineJoin, stroke.LineCap, stroke.MiterLimit, stroke.DashPattern, stroke.DashPhase);
		}

		/// <summary>
		/// Ends the edge list and computes its device bounds.
		/// </summary>
		internal void Finish()
		{
			if (this.edgeCount == 0 || this.minX > this.maxX)
			{
				this.Bounds = new BoundingBox(0, 0, 0, 0);
				return;
			}
			int x1 = (int)Math.Floor(this.minX);
			int y1 = (int)Math.Floor(this.minY);
			int x2 = (int)Math.Ceiling(this.maxX);
			int y2 = (int)Math.Ceiling(this.maxY);
			if (x2 == x1)
				x2++;
			if (y2 == y1)
				y2++;
			BoundingBox box = new BoundingBox(x1, y1, x2, y2);
			if (this.frame != null && this.frame.X1 < this.frame.X2)
			{
				box = BoundingBox.Intersect(box, this.frame);
			}
			this.Bounds = box;
		}

		#region Flattening

		/// <summary>
		/// Turns the path items into polylines in user space, one per subpath.
		/// </summary>
		internal static void Flatten(GraphicPathItem start, double flatness, List<double[]> subpaths, List<bool> closed)
		{
			List<double> current = null;
			// A subpath made of a MoveTo alone paints nothing and is dropped.
			bool drawn = false;
			double cx = 0, cy = 0, sx = 0, sy = 0;
			if (flatness <= 0)
				flatness = 0.1;
			GraphicPathItem item = start;
			while (item != null)
			{
				double[] p = item.Points;
				switch (item.ItemCommand & GraphicPathItem.CmdMask)
				{
					case GraphicPathItem.CmdMoveTo:
						if (current != null && drawn)
						{
							subpaths.Add(current.ToArray());
							closed.Add(false);
						}
						drawn = false;
						current = new List<double>();
						cx = sx = p[0];
						cy = sy = p[1];
						current.Add(cx);
						current.Add(cy);
						break;
					case GraphicPathItem.CmdLineTo:
						if (current == null)
						{
							current = new List<double>();
							current.Add(cx);
							current.Add(cy);
							sx = cx;
							sy = cy;
						}
						cx = p[0];
						cy = p[1];
						current.Add(cx);
						current.Add(cy);
						drawn = true;
						break;
					case GraphicPathItem.CmdCCurve:
					case GraphicPathItem.CmdVCurve:
					case GraphicPathItem.CmdYCurve:
						if (current == null)
						{
							current = new List<double>();
							current.Add(cx);
							current.Add(cy);
							sx = cx;
							sy = cy;
						}
						double x1, y1, x2, y2, x3, y3;
						int cmd = item.ItemCommand & GraphicPathItem.CmdMask;
						if (cmd == GraphicPathItem.CmdCCurve)
						{
							x1 = p[0]; y1 = p[1]; x2 = p[2]; y2 = p[3]; x3 = p[4]; y3 = p[5];
						}
						else if (cmd == GraphicPathItem.CmdVCurve)
						{
							// v: the first control point is the current point.
							x1 = cx; y1 = cy; x2 = p[0]; y2 = p[1]; x3 = p[2]; y3 = p[3];
						}
						else
						{
							// y: the second control point is the end point.
							x1 = p[0]; y1 = p[1]; x2 = p[2]; y2 = p[3]; x3 = p[2]; y3 = p[3];
						}
						AddCurve(current, cx, cy, x1, y1, x2, y2, x3, y3, flatness);
						cx = x3;
						cy = y3;
						drawn = true;
						break;
					case GraphicPathItem.CmdClose:
						if (current != null && current.Count >= 2)
						{
							subpaths.Add(current.ToArray());
							closed.Add(true);
						}
						current = null;
						drawn = false;
						cx = sx;
						cy = sy;
						break;
				}
				item = item.Next;
			}
			if (current != null && drawn)
			{
				subpaths.Add(current.ToArray());
				closed.Add(false);
			}
		}

		private static void AddCurve(List<double> points, double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3, double flatness)
		{
			// The number of steps grows with the square root of the control polygon's deviation
			// divided by the tolerance.
			double dd = Math.Max(Math.Abs(x0 - 2 * x1 + x2) + Math.Abs(y0 - 2 * y1 + y2), Math.Abs(x1 - 2 * x2 + x3) + Math.Abs(y1 - 2 * y2 + y3));
			int n = (int)Math.Ceiling(Math.Sqrt(0.75 * dd / flatness));
			if (n < 1)
				n = 1;
			if (n > 256)
				n = 256;
			for (int i = 1; i <= n; i++)
			{
				double t = (double)i / n;
				double mt = 1 - t;
				double a = mt * mt * mt, b = 3 * mt * mt * t, c = 3 * mt * t * t, d = t * t * t;
				points.Add(a * x0 + b * x1 + c * x2 + d * x3);
				points.Add(a * y0 + b * y1 + c * y2 + d * y3);
			}
		}

		private static bool IsAxisAlignedRectangle(double[] pts)
		{
			int n = pts.Length / 2;
			if (n == 5 && Math.Abs(pts[0] - pts[8]) < 1e-6 && Math.Abs(pts[1] - pts[9]) < 1e-6)
				n = 4;
			if (n != 4)
				return false;
			for (int i = 0; i < 4; i++)
			{
				int j = (i + 1) % 4;
				double dx = Math.Abs(pts[2 * i] - pts[2 * j]);
				double dy = Math.Abs(pts[2 * i + 1] - pts[2 * j + 1]);
				if (dx > 1e-6 && dy > 1e-6)
					return false;
			}
			return true;
		}

		#endregion

		#region Edges

		/// <summary>
		/// Adds a closed polygon of count points (device space).
		/// </summary>
		internal void AddPolygon(double[] pts, int count)
		{
			if (count < 2)
				return;
			for (int i = 0; i < count; i++)
			{
				int j = (i + 1) % count;
				this.AddEdge(pts[2 * i], pts[2 * i + 1], pts[2 * j], pts[2 * j + 1]);
			}
		}

		private void AddEdge(double x0, double y0, double x1, double y1)
		{
			if (double.IsNaN(x0) || double.IsNaN(y0) || double.IsNaN(x1) || double.IsNaN(y1))
				return;
			this.minX = Math.Min(this.minX, Math.Min(x0, x1));
			this.maxX = Math.Max(this.maxX, Math.Max(x0, x1));
			this.minY = Math.Min(this.minY, Math.Min(y0, y1));
			this.maxY = Math.Max(this.maxY, Math.Max(y0, y1));
			// Horizontal edges cross no scan line.
			if (y0 == y1)
				return;
			double dir = 1;
			if (y0 > y1)
			{
				double t = x0; x0 = x1; x1 = t;
				t = y0; y0 = y1; y1 = t;
				dir = -1;
			}
			if (5 * (this.edgeCount + 1) > this.edges.Length)
			{
				double[] grown = new double[this.edges.Length * 2];
				Array.Copy(this.edges, grown, this.edges.Length);
				this.edges = grown;
			}
			int k = 5 * this.edgeCount;
			this.edges[k] = x0;
			this.edges[k + 1] = y0;
			this.edges[k + 2] = x1;
			this.edges[k + 3] = y1;
			this.edges[k + 4] = dir;
			this.edgeCount++;
		}

		#endregion

		#region Stroking

		private void Stroke(GraphicPathItem start, PdfMatrix matrix, double flatness, double lineWidth,
			PdfLineJoin join, PdfLineCap cap, double miterLimit, double[] dashPattern, double dashPhase)
		{
			List<double[]> subpaths = new List<double[]>();
			List<bool> closed = new List<bool>();
			Flatten(start, flatness, subpaths, closed);
			double hw = lineWidth / 2;
			if (hw <= 0)
				hw = 0.5;
			bool dashed = dashPattern != null && dashPattern.Length > 0 && HasDashLength(dashPattern);
			for (int i = 0; i < subpaths.Count; i++)
			{
				double[] pts = RemoveDuplicates(subpaths[i]);
				bool isClosed = closed[i];
				if (dashed)
				{
					List<double[]> dashes = Dash(pts, isClosed, dashPattern, dashPhase);
					for (int d = 0; d < dashes.Count; d++)
					{
						this.StrokePolyline(dashes[d], false, hw, join, cap, miterLimit, matrix, flatness);
					}
				}
				else
				{
					this.StrokePolyline(pts, isClosed, hw, join, cap, miterLimit, matrix, flatness);
				}
			}
		}

		private static bool HasDashLength(double[] pattern)
		{
			double sum = 0;
			for (int i = 0; i < pattern.Length; i++)
			{
				if (pattern[i] < 0)
					return false;
				sum += pattern[i];
			}
			return sum > 0;
		}

		private static double[] RemoveDuplicates(double[] pts)
		{
			List<double> result = new List<double>(pts.Length);
			for (int i = 0; i < pts.Length; i += 2)
			{
				int n = result.Count;
				if (n >= 2 && Math.Abs(result[n - 2] - pts[i]) < 1e-9 && Math.Abs(result[n - 1] - pts[i + 1]) < 1e-9)
					continue;
				result.Add(pts[i]);
				result.Add(pts[i + 1]);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Cuts a polyline into its "on" dashes; the phase is the distance into the pattern at the
		/// start of the subpath.
		/// </summary>
		private static List<double[]> Dash(double[] pts, bool isClosed, double[] pattern, double phase)
		{
			List<double[]> result = new List<double[]>();
			List<double> line = new List<double>(pts);
			if (isClosed && pts.Length >= 4)
			{
				line.Add(pts[0]);
				line.Add(pts[1]);
			}
			double total = 0;
			for (int i = 0; i < pattern.Length; i++)
				total += pattern[i];
			// An odd-length pattern repeats itself, so on and off swap on each repetition.
			if (pattern.Length % 2 == 1)
				total *= 2;
			int index = 0;
			bool on = true;
			double left = PatternValue(pattern, 0);
			phase = phase % total;
			if (phase < 0)
				phase += total;
			while (phase > 0)
			{
				if (phase >= left)
				{
					phase -= left;
					index++;
					on = !on;
					left = PatternValue(pattern, index);
				}
				else
				{
					left -= phase;
					phase = 0;
				}
			}
			List<double> currentDash = on ? new List<double> { line[0], line[1] } : null;
			for (int i = 2; i < line.Count; i += 2)
			{
				double x0 = line[i - 2], y0 = line[i - 1], x1 = line[i], y1 = line[i + 1];
				double len = Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
				double pos = 0;
				while (len - pos > left)
				{
					pos += left;
					double t = pos / len;
					double px = x0 + (x1 - x0) * t, py = y0 + (y1 - y0) * t;
					if (on)
					{
						currentDash.Add(px);
						currentDash.Add(py);
						result.Add(currentDash.ToArray());
						currentDash = null;
					}
					else
					{
						currentDash = new List<double> { px, py };
					}
					on = !on;
					index++;
					left = PatternValue(pattern, index);
					if (left <= 0)
						left = 1e-9;
				}
				left -= len - pos;
				if (on)
				{
					currentDash.Add(x1);
					currentDash.Add(y1);
				}
			}
			if (on && currentDash != null && currentDash.Count >= 4)
				result.Add(currentDash.ToArray());
			return result;
		}

		private static double PatternValue(double[] pattern, int index)
		{
			return pattern[index % pattern.Length];
		}

		private void StrokePolyline(double[] pts, bool isClosed, double hw, PdfLineJoin join, PdfLineCap cap, double miterLimit, PdfMatrix matrix, double flatness)
		{
			int n = pts.Length / 2;
			if (n == 0)
				return;
			if (n == 1)
			{
				// A zero-length subpath paints only with round or square caps.
				if (cap == PdfLineCap.Round)
					this.AddUserPolygon(Circle(pts[0], pts[1], hw, flatness), matrix);
				else if (cap == PdfLineCap.Square)
					this.AddUserPolygon(new double[] { pts[0] - hw, pts[1] - hw, pts[0] + hw, pts[1] - hw, pts[0] + hw, pts[1] + hw, pts[0] - hw, pts[1] + hw }, matrix);
				return;
			}
			int segments = isClosed ? n : n - 1;
			for (int i = 0; i < segments; i++)
			{
				int j = (i + 1) % n;
				double x0 = pts[2 * i], y0 = pts[2 * i + 1], x1 = pts[2 * j], y1 = pts[2 * j + 1];
				double dx = x1 - x0, dy = y1 - y0;
				double len = Math.Sqrt(dx * dx + dy * dy);
				if (len == 0)
					continue;
				double ux = dx / len, uy = dy / len;
				double ex0 = 0, ex1 = 0;
				if (!isClosed && cap == PdfLineCap.Square)
				{
					if (i == 0)
						ex0 = hw;
					if (i == segments - 1)
						ex1 = hw;
				}
				double ax = x0 - ux * ex0, ay = y0 - uy * ex0;
				double bx = x1 + ux * ex1, by = y1 + uy * ex1;
				double nx = -uy * hw, ny = ux * hw;
				this.AddUserPolygon(new double[] { ax + nx, ay + ny, bx + nx, by + ny, bx - nx, by - ny, ax - nx, ay - ny }, matrix);
			}
			// Joins at the inner vertices, and at the first vertex of a closed subpath.
			int firstJoin = isClosed ? 0 : 1;
			int lastJoin = isClosed ? n - 1 : n - 2;
			for (int i = firstJoin; i <= lastJoin; i++)
			{
				int prev = (i - 1 + n) % n;
				int next = (i + 1) % n;
				this.AddJoin(pts[2 * prev], pts[2 * prev + 1], pts[2 * i], pts[2 * i + 1], pts[2 * next], pts[2 * next + 1], hw, join, miterLimit, matrix, flatness);
			}
			if (!isClosed && cap == PdfLineCap.Round)
			{
				this.AddUserPolygon(Circle(pts[0], pts[1], hw, flatness), matrix);
				this.AddUserPolygon(Circle(pts[2 * (n - 1)], pts[2 * (n - 1) + 1], hw, flatness), matrix);
			}
		}

		private void AddJoin(double x0, double y0, double x1, double y1, double x2, double y2, double hw, PdfLineJoin join, double miterLimit, PdfMatrix matrix, double flatness)
		{
			double d0x = x1 - x0, d0y = y1 - y0, d1x = x2 - x1, d1y = y2 - y1;
			double l0 = Math.Sqrt(d0x * d0x + d0y * d0y), l1 = Math.Sqrt(d1x * d1x + d1y * d1y);
			if (l0 == 0 || l1 == 0)
				return;
			d0x /= l0; d0y /= l0; d1x /= l1; d1y /= l1;
			double cross = d0x * d1y - d0y * d1x;
			if (Math.Abs(cross) < 1e-12 && d0x * d1x + d0y * d1y > 0)
				return;
			if (join == PdfLineJoin.Round)
			{
				this.AddUserPolygon(Circle(x1, y1, hw, flatness), matrix);
				return;
			}
			// The outer side is the one the path turns away from.
			double side = cross > 0 ? -1 : 1;
			double p0x = x1 - d0y * hw * side, p0y = y1 + d0x * hw * side;
			double p1x = x1 - d1y * hw * side, p1y = y1 + d1x * hw * side;
			if (join == PdfLineJoin.Miter)
			{
				double cosTheta = -(d0x * d1x + d0y * d1y);
				double sinHalf = Math.Sqrt(Math.Max(0, (1 - cosTheta) / 2));
				if (sinHalf > 1e-9 && 1 / sinHalf <= miterLimit)
				{
					double bx = (-d0y + -d1y) * side, by = (d0x + d1x) * side;
					double bl = Math.Sqrt(bx * bx + by * by);
					if (bl > 1e-12)
					{
						double miterLength = hw / sinHalf;
						double mx = x1 + bx / bl * miterLength, my = y1 + by / bl * miterLength;
						this.AddUserPolygon(new double[] { x1, y1, p0x, p0y, mx, my, p1x, p1y }, matrix);
						return;
					}
				}
			}
			this.AddUserPolygon(new double[] { x1, y1, p0x, p0y, p1x, p1y }, matrix);
		}

		private static double[] Circle(double cx, double cy, double r, double flatness)
		{
			int n = (int)Math.Ceiling(Math.PI / Math.Acos(Math.Max(-1, Math.Min(1, 1 - flatness / Math.Max(r, 1e-9)))));
			if (n < 8)
				n = 8;
			if (n > 128)
				n = 128;
			double[] pts = new double[2 * n];
			for (int i = 0; i < n; i++)
			{
				double a = 2 * Math.PI * i / n;
				pts[2 * i] = cx + r * Math.Cos(a);
				pts[2 * i + 1] = cy + r * Math.Sin(a);
			}
			return pts;
		}

		/// <summary>
		/// Adds a user-space polygon turned counter-clockwise, so overlapping stroke pieces add up
		/// under the nonzero rule instead of cancelling.
		/// </summary>
		private void AddUserPolygon(double[] pts, PdfMatrix matrix)
		{
			int n = pts.Length / 2;
			double area = 0;
			for (int i = 0; i < n; i++)
			{
				int j = (i + 1) % n;
				area += pts[2 * i] * pts[2 * j + 1] - pts[2 * j] * pts[2 * i + 1];
			}
			if (area < 0)
			{
				for (int i = 0; i < n / 2; i++)
				{
					int j = n - 1 - i;
					double tx = pts[2 * i], ty = pts[2 * i + 1];
					pts[2 * i] = pts[2 * j];
					pts[2 * i + 1] = pts[2 * j + 1];
					pts[2 * j] = tx;
					pts[2 * j + 1] = ty;
				}
			}
			matrix.TransformPoints(pts);
			this.AddPolygon(pts, n);
		}

		#endregion
	}
}
