using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Device bounds of a path, as [x1, y1, x2, y2].
	/// </summary>
	internal static class PathDeviceBounds
	{
		/// <summary>
		/// The path is flattened and transformed. A stroked path grows by half the line width,
		/// and by the miter limit as well unless exact is set, since miters can reach that far.
		/// </summary>
		internal static double[] Build(GraphicPathItem start, PdfMatrix matrix, double lineWidth, double miterLimit, bool isStroke, bool exact)
		{
			List<double[]> subpaths = new List<double[]>();
			List<bool> closed = new List<bool>();
			double scale = MatrixHelper.MeanScale(matrix);
			EdgeList.Flatten(start, scale > 0 ? 0.3 / scale : 0.3, subpaths, closed);
			double x1 = double.MaxValue, y1 = double.MaxValue, x2 = double.MinValue, y2 = double.MinValue;
			for (int i = 0; i < subpaths.Count; i++)
			{
				double[] pts = subpaths[i];
				matrix.TransformPoints(pts);
				for (int j = 0; j < pts.Length; j += 2)
				{
					x1 = Math.Min(x1, pts[j]);
					x2 = Math.Max(x2, pts[j]);
					y1 = Math.Min(y1, pts[j + 1]);
					y2 = Math.Max(y2, pts[j + 1]);
				}
			}
			if (x1 > x2)
				return new double[] { 0, 0, 0, 0 };
			if (isStroke)
			{
				double grow = lineWidth / 2 * scale;
				if (!exact && miterLimit > 1)
					grow *= miterLimit;
				if (grow < 0.5)
					grow = 0.5;
				x1 -= grow;
				y1 -= grow;
				x2 += grow;
				y2 += grow;
			}
			return new double[] { x1, y1, x2, y2 };
		}
	}
}
