/*
 * Rasterizes axial, radial and triangle-mesh shadings (shading.Type 0, 1, 2) by reducing each one
 * to triangles. Axial and radial shadings become quads that carry a single 0–255 value along the
 * gradient, while meshes carry values per vertex. Each triangle is clipped to the bounding box and
 * converted to 16.16 fixed point, then scan-converted edge by edge, with DrawSpan interpolating
 * the values across each row. When the shading uses a function, the geometry is first drawn into a
 * two-channel index/coverage surface. FillShading then maps each index through a 256-entry color
 * table into a compatible surface and composites that surface onto the target. The byte buffer
 * made in FillShading serves every fill as per-pixel scratch.
 */
using System;
using System.Linq;

namespace Mivoza.Pdf.Render.Pcl
{
	class ShadingRasterizer
	{
		// Distance (in pixels) used to extend shadings past their defined geometry.
		const int Extent = 32000;

		// Maximum number of polygon vertices after a triangle is clipped to the bounding box.
		const int MaxPolygonPoints = 7;

		// Maximum number of values per vertex: x, y and up to 32 color components.
		const int MaxVertexValues = 34;

		// Clip results

		// The edge lies entirely inside the boundary.
		const int ClipInside = 0;

		// The edge lies entirely outside the boundary.
		const int ClipOutside = 1;

		// The start point of the edge was moved onto the boundary.
		const int ClipStart = 2;

		// The end point of the edge was moved onto the boundary.
		const int ClipEnd = 3;

		/// <summary>
		/// Allocates the given number of rows, each a separate array of the given number of
		/// columns. The vertex and edge tables use it so that each row holds one vertex's values.
		/// </summary>
		internal static T[][] CreateJaggedArray<T>(int rows, int columns)
		{
			T[][] prefill = new T[rows][];
			for (int p = 0; p < rows; p++)
			{
				prefill[p] = new T[columns];
			}
			return prefill;
		}

		/// <summary>
		/// Combines the shading matrix with the given matrix, draws the geometry, and for function
		/// shadings resolves indices to colors afterwards.
		/// </summary>
		internal static void FillShading(Rendering.Core.GraphicShading shading, Graphics.PdfMatrix matrix, Rendering.RenderingSurfaces.PdfRenderingSurface surface, Rendering.Core.BoundingBox bounds)
		{
			int i, j;
			Rendering.RenderingSurfaces.PdfRenderingSurface resultSurface = null;
			Rendering.RenderingSurfaces.PdfRenderingSurface shadingSurface;

			// There are 256 rows, indexed by gradient position; each row holds the converted color
			// bytes followed by one alpha byte.
			byte[][] lookupColors = CreateJaggedArray<byte>(256, 32);
			double[] colorv = new double[32];
			byte[] data = new byte[16384];

			matrix = new Graphics.PdfMatrix(matrix);
			matrix.Multiply(shading.Matrix, false);

			if (shading.UseFunction)
			{
				// After the inner loop, j equals the surface's component count, so the alpha lands
				// right after the colors. For an RGB target, bytes 0–2 hold the color and byte 3
				// the alpha, which is read from the function entry's value that follows the
				// shading's color components.
				for (i = 0; i < 256; i++)
				{
					SurfaceColorConverter.ConvertColor(shading.ColorSpace, shading.Function[i], 0, surface.ColorSpace, colorv, 0);
					for (j = 0; j < surface.ColorSpace.ColorComponentCount; j++)
					{
						lookupColors[i][j] = (byte)(colorv[j] * 255);
					}
					lookupColors[i][j] = (byte)(shading.Function[i][shading.ColorSpace.ColorComponentCount] * 255);
				}
				resultSurface = surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, (bounds.X2 - bounds.X1), (bounds.Y2 - bounds.Y1));

				// Channel 0 receives the interpolated gradient index; channel 1 receives the 0xFF
				// coverage byte that DrawSpan writes.
				shadingSurface = new Rendering.RenderingSurfaces.NChannelRenderingSurface(bounds.X1, bounds.Y1, (bounds.X2 - bounds.X1), (bounds.Y2 - bounds.Y1), 2);
			}
			else
			{
				shadingSurface = surface;
			}

			// Type values other than 0, 1 and 2 draw no geometry, but a function shading still
			// runs the mapping pass below.
			if (shading.Type == 0)
			{
				FillAxial(shading, matrix, shadingSurface, bounds, data);
			}
			else if (shading.Type == 1)
			{
				FillRadial(shading, matrix, shadingSurface, bounds, data);
			}
			else if (shading.Type == 2)
			{
				FillTriangleMesh(shading, matrix, shadingSurface, bounds, data);
			}

			if (shading.UseFunction)
			{
				byte[] sourcePixel = new byte[32];
				byte[] targetPixel = new byte[32];

				int x, y;
				// Each pixel's index selects a lookup row. The coverage in channel 1 is multiplied
				// with the table alpha, and the color bytes are multiplied by that alpha before
				// being stored.
				for (y = bounds.Y1; y < bounds.Y2; y++)
				{
					for (x = bounds.X1; x < bounds.X2; x++)
					{
						i = 0;
						shadingSurface.GetPixel(x - shadingSurface.X, y - shadingSurface.Y, sourcePixel, 0);
						int colorIndex = sourcePixel[0];
						int alpha = BlendMath.Multiply(sourcePixel[1], lookupColors[colorIndex][resultSurface.ChannelCount - 1]);
						for (j = 0; j < resultSurface.ChannelCount - 1; j++)
						{
							targetPixel[i++] = (byte)BlendMath.Multiply(lookupColors[colorIndex][j], alpha);
						}
						targetPixel[i] = (byte)alpha;
						resultSurface.SetPixel(x - resultSurface.Bounds.X1, y - resultSurface.Bounds.Y1, targetPixel, 0);
					}
				}
				SurfaceCompositor.CompositeSurface(surface, resultSurface, 255, data);
			}
		}

		/// <summary>
		/// Builds one very wide band perpendicular to the transformed axis and fills it with a
		/// 0-to-255 ramp, plus optional constant bands before and after it.
		/// </summary>
		internal static void FillAxial(Rendering.Core.GraphicShading shading, Graphics.PdfMatrix matrix, Rendering.RenderingSurfaces.PdfRenderingSurface surface, Rendering.Core.BoundingBox bounds,
			byte[] pixel)
		{
			Graphics.PdfPoint e11 = new Graphics.PdfPoint();
			Graphics.PdfPoint e13 = new Graphics.PdfPoint();
			double nn0;
			Graphics.PdfPoint m0 = matrix.TransformPoint(shading.Mesh[0], shading.Mesh[1]);
			Graphics.PdfPoint m1 = matrix.TransformPoint(shading.Mesh[3], shading.Mesh[4]);
			// The angle of the axis is turned a quarter turn, giving the direction along which the
			// band's ends are spread.
			nn0 = Math.Atan2(m1.Y - m0.Y, m1.X - m0.X);
			nn0 = nn0 + (float)(Math.PI / 2);
			// e0 and e2 lie Extent pixels on either side of the start point, and e1 and e3 do the
			// same at the end point. FillTriangle's clipping trims the excess.
			Graphics.PdfPoint e0 = PointOnCircle(m0, Extent, nn0);
			Graphics.PdfPoint e1 = PointOnCircle(m1, Extent, nn0);
			Graphics.PdfPoint e2 = PointOnCircle(m0, -Extent, nn0);
			Graphics.PdfPoint e3 = PointOnCircle(m1, -Extent, nn0);
			// The value is 0 at e0/e2 and 255 at e1/e3, so it ramps along the axis; valueCount 3
			// means x, y and this one value.
			FillQuad(surface, e0, e1, e2, e3, 0, 255, 0, 255, 3, bounds, pixel);

			if (shading.Extend[0])
			{
				// The offset is the axis vector times Extent, so the band moves back by Extent
				// axis lengths, not pixels; this region keeps the constant value 0.
				e11.X = e0.X - (m1.X - m0.X) * Extent;
				e11.Y = e0.Y - (m1.Y - m0.Y) * Extent;
				e13.X = e2.X - (m1.X - m0.X) * Extent;
				e13.Y = e2.Y - (m1.Y - m0.Y) * Extent;
				FillQuad(surface, e11, e13, e0, e2, 0, 0, 0, 0, 3, bounds, pixel);
			}
			if (shading.Extend[1])
			{
				// The same extension past the end point, filled with the constant value 255.
				e11.X = e1.X + (m1.X - m0.X) * Extent;
				e11.Y = e1.Y + (m1.Y - m0.Y) * Extent;
				e13.X = e3.X + (m1.X - m0.X) * Extent;
				e13.Y = e3.Y + (m1.Y - m0.Y) * Extent;
				FillQuad(surface, e11, e13, e1, e3, 255, 255, 255, 255, 3, bounds, pixel);
			}
		}

		/// <summary>
		/// Works with the circles in shading space; FillRadialBand applies the matrix to each point
		/// it generates.
		/// </summary>
		private static void FillRadial(Rendering.Core.GraphicShading shading, Graphics.PdfMatrix matrix, Rendering.RenderingSurfaces.PdfRenderingSurface surface, Rendering.Core.BoundingBox bounds, byte[] pixel)
		{
			Graphics.PdfPoint e11 = new Graphics.PdfPoint();
			double nn0, nn1;

			Graphics.PdfPoint m0 = new Graphics.PdfPoint(shading.Mesh[0], shading.Mesh[1]);
			double r0 = shading.Mesh[2];
			Graphics.PdfPoint m1 = new Graphics.PdfPoint(shading.Mesh[3], shading.Mesh[4]);
			double r1 = shading.Mesh[5];

			if (shading.Extend[0])
			{
				// When the start circle is smaller, nn1 is the parameter at which the radius
				// reaches zero. For r0=10 and r1=30, nn1=-0.5 and the radius is 10+20×(-0.5)=0, a
				// point. Otherwise the extension goes back Extent steps, where the radius grows:
				// for r0=30 and r1=10 it becomes 30+(-20)(-32000)=640030.
				if (r0 < r1)
				{
					nn1 = r0 / (r0 - r1);
				}
				else
				{
					nn1 = -Extent;
				}
				e11.X = m0.X + (m1.X - m0.X) * nn1;
				e11.Y = m0.Y + (m1.Y - m0.Y) * nn1;
				nn0 = r0 + (r1 - r0) * nn1;
				FillRadialBand(surface, matrix, e11, nn0, 0, m0, r0, 0, bounds, pixel);
			}

			// The main band ramps from 0 on the start circle to 255 on the end circle.
			FillRadialBand(surface, matrix, m0, r0, 0, m1, r1, 255.0, bounds, pixel);
			if (shading.Extend[1])
			{
				// Mirrors the start extension with the circles' roles swapped and fills it with
				// 255.
				if (r0 > r1)
				{
					nn1 = r1 / (r1 - r0);
				}
				else
				{
					nn1 = -Extent;
				}
				e11.X = m1.X + (m0.X - m1.X) * nn1;
				e11.Y = m1.Y + (m0.Y - m1.Y) * nn1;
				nn0 = r1 + (r0 - r1) * nn1;
				FillRadialBand(surface, matrix, m1, r1, 255, e11, nn0, 255, bounds, pixel);
			}
		}

		private static void FillTriangleMesh(Rendering.Core.GraphicShading shading, Graphics.PdfMatrix matrix, Rendering.RenderingSurfaces.PdfRenderingSurface surface, Rendering.Core.BoundingBox bounds, byte[] pixel)
		{
			double[][] coord = CreateJaggedArray<double>(3, MaxVertexValues);

			Graphics.PdfPoint point = new Graphics.PdfPoint();
			int input = 0;
			int i, j, n;
			double[] data = shading.Mesh.ToArray();

			// Each triangle has three vertices of x, y and either one function parameter or one
			// value per shading component. RGB without a function takes 15 doubles per triangle;
			// integer division drops any trailing partial triangle.
			n = shading.UseFunction ? data.Length / 9 : data.Length / ((2 + shading.ColorSpace.ColorComponentCount) * 3);
			while (n-- > 0)
			{
				for (i = 0; i < 3; i++)
				{
					point.X = data[input++];
					point.Y = data[input++];
					point = matrix.TransformPoint(point);
					coord[i][0] = point.X;
					coord[i][1] = point.Y;
					if (shading.UseFunction)
					{
						// The parameter is scaled to 0–255 here; DrawSpan's 16.16 stepping later
						// shifts it back into a byte.
						coord[i][2] = data[input++] * 255;
					}
					else
					{
						// The converted components are written from index 2 on, keeping each row
						// as x, y, colors. input advances by the shading's component count,
						// because the source and target counts can differ.
						SurfaceColorConverter.ConvertColor(shading.ColorSpace, data, input, surface.ColorSpace, coord[i], 2);
						for (j = 0; j < surface.ColorSpace.ColorComponentCount; j++)
						{
							coord[i][j + 2] *= 255;
						}
						input += shading.ColorSpace.ColorComponentCount;
					}
				}
				FillTriangle(surface, coord[0], coord[1], coord[2], 2 + surface.ColorSpace.ColorComponentCount, bounds, pixel);
			}
		}

		/// <summary>
		/// A negative radius yields the point on the opposite side; FillAxial relies on this to
		/// reach both sides of its axis.
		/// </summary>
		private static Graphics.PdfPoint PointOnCircle(Graphics.PdfPoint point, double radius, double angle)
		{
			double px = point.X + Math.Cos(angle) * radius;
			double py = point.Y + Math.Sin(angle) * radius;
			return new Graphics.PdfPoint(px, py);
		}

		/// <summary>
		/// Approximates the band between two circles with 32 quads, each π/16 wide: 16 step one way
		/// and 16 the other way from the center0→center1 direction, together covering the full
		/// turn. Chords stand in for arcs. Points are made before the matrix is applied, so a
		/// skewing transform maps the circles to ellipses.
		/// </summary>
		private static void FillRadialBand(Rendering.RenderingSurfaces.PdfRenderingSurface surface, Graphics.PdfMatrix matrix, Graphics.PdfPoint center0, double radius0, double value0, Graphics.PdfPoint center1, double radius1, double value1, Rendering.Core.BoundingBox bounds, byte[] pixel)
		{
			Graphics.PdfPoint ea, eb, ec, ed;
			Graphics.PdfPoint ee, ef, eg, eh;
			double angle = Math.Atan2(center1.Y - center0.Y, center1.X - center0.X);
			double da = Math.PI / 16;
			int i;

			for (i = 0; i < 16; i++)
			{
				ea = PointOnCircle(center0, radius0, angle + i * da);
				eb = PointOnCircle(center0, radius0, angle + i * da + da);
				ec = PointOnCircle(center1, radius1, angle + i * da);
				ed = PointOnCircle(center1, radius1, angle + i * da + da);
				ee = PointOnCircle(center0, radius0, angle - i * da);
				ef = PointOnCircle(center0, radius0, angle - i * da - da);
				eg = PointOnCircle(center1, radius1, angle - i * da);
				eh = PointOnCircle(center1, radius1, angle - i * da - da);

				ea = matrix.TransformPoint(ea);
				eb = matrix.TransformPoint(eb);
				ec = matrix.TransformPoint(ec);
				ed = matrix.TransformPoint(ed);
				ee = matrix.TransformPoint(ee);
				ef = matrix.TransformPoint(ef);
				eg = matrix.TransformPoint(eg);
				eh = matrix.TransformPoint(eh);

				// Arc points on the first circle take value0 and those on the second take value1;
				// FillQuad splits each quad into (ea,ec,ed) and (ea,ed,eb).
				FillQuad(surface, ea, eb, ec, ed, value0, value0, value1, value1, 3, bounds, pixel);
				FillQuad(surface, ee, ef, eg, eh, value0, value0, value1, value1, 3, bounds, pixel);
			}
		}

		/// <summary>
		/// Splits the quad along the diagonal p0–p3 into (p0,p2,p3) and (p0,p3,p1), so callers pass
		/// p0 opposite p3 and p1 opposite p2. Each row holds only x, y and one value, so valueCount
		/// must be 3.
		/// </summary>
		private static void FillQuad(Rendering.RenderingSurfaces.PdfRenderingSurface surface, Graphics.PdfPoint p0, Graphics.PdfPoint p1, Graphics.PdfPoint p2, Graphics.PdfPoint p3, double v0, double v1, double v2, double v3, int valueCount,
			Rendering.Core.BoundingBox bounds, byte[] pixel)
		{
			double[][] tr = CreateJaggedArray<double>(4, 3);

			tr[0][0] = p0.X;
			tr[0][1] = p0.Y;
			tr[0][2] = v0;
			tr[1][0] = p1.X;
			tr[1][1] = p1.Y;
			tr[1][2] = v1;
			tr[2][0] = p2.X;
			tr[2][1] = p2.Y;
			tr[2][2] = v2;
			tr[3][0] = p3.X;
			tr[3][1] = p3.Y;
			tr[3][2] = v3;
			FillTriangle(surface, tr[0], tr[2], tr[3], valueCount, bounds, pixel);
			FillTriangle(surface, tr[0], tr[3], tr[1], valueCount, bounds, pixel);
		}

		private static void FillTriangle(Rendering.RenderingSurfaces.PdfRenderingSurface surface, double[] point1, double[] point2, double[] point3, int valueCount, Rendering.Core.BoundingBox bounds, byte[] pixel)
		{
			double[][] polygon = CreateJaggedArray<double>(MaxPolygonPoints, MaxVertexValues);
			double[][] clipped = CreateJaggedArray<double>(MaxPolygonPoints, MaxVertexValues);

			double bminx, bminy, bmaxx, bmaxy;

			bminx = bounds.X1;
			bminy = bounds.Y1;
			bmaxx = bounds.X2;
			bmaxy = bounds.Y2;

			int[][] xx = CreateJaggedArray<int>(MaxPolygonPoints, MaxVertexValues);

			int[][] edges = CreateJaggedArray<int>(2, MaxVertexValues);
			int[][] steps = CreateJaggedArray<int>(2, MaxVertexValues);

			int y, i, j, minIndex, maxIndex;
			int leftStart = 0;
			int rightStart = 0;
			int leftEnd = 0;
			int rightEnd = 0;
			Array.Copy(point1, polygon[0], valueCount);
			Array.Copy(point2, polygon[1], valueCount);
			Array.Copy(point3, polygon[2], valueCount);
			int count = 3;
			int f;
			// The four clips alternate between the two buffers so that the last result ends in
			// polygon. Each clip adds at most one vertex, so the count goes from 3 to at most 7,
			// matching MaxPolygonPoints. Points exactly on a boundary count as inside.
			f = ClipPolygon(polygon, clipped, count, valueCount, bminx, false, false);
			f = ClipPolygon(clipped, polygon, f, valueCount, bmaxx, false, true);
			f = ClipPolygon(polygon, clipped, f, valueCount, bminy, true, false);
			f = ClipPolygon(clipped, polygon, f, valueCount, bmaxy, true, true);
			count = f;

			// Fewer than three vertices remain when the triangle lies outside the bounds.
			if (count < 3)
			{
				return;
			}

			for (i = 0; i < count; i++)
			{
				// Converts to fixed point: x is rounded to a whole pixel and then shifted to 16.16
				// (10.6 becomes 11, which is 720896). y is rounded to a scanline, and the values
				// are multiplied by 65536 to keep 16 fractional bits for stepping.
				xx[i][0] = (int)(Math.Floor(polygon[i][0] + 0.5) * 65536);
				xx[i][1] = (int)(Math.Floor(polygon[i][1] + 0.5));
				for (j = 2; j < valueCount; j++)
				{
					xx[i][j] = (int)(polygon[i][j] * 65536);
				}
			}

			minIndex = maxIndex = 0;
			for (i = 0; i < count; i++)
			{
				if (xx[i][1] < xx[minIndex][1])
				{
					minIndex = i;
				}

				if (xx[i][1] > xx[maxIndex][1])
				{
					maxIndex = i;
				}
			}

			// A polygon of zero height covers no scanline. Returning here also keeps FindNextEdge
			// from circling forever when every vertex shares one y.
			if (xx[maxIndex][1] - xx[minIndex][1] == 0)
			{
				return;
			}

			y = xx[minIndex][1];

			// The two chains walk from the top vertex in opposite index directions. Which one is
			// on the left depends on the winding, and the span ordering below handles either case.
			if (FindNextEdge(xx, count, minIndex, ref leftStart, ref leftEnd, 1) != 0)
			{
				return;
			}

			if (FindNextEdge(xx, count, minIndex, ref rightStart, ref rightEnd, -1) != 0)
			{
				return;
			}

			SetupEdge(xx, leftStart, leftEnd, edges[0], steps[0], valueCount);
			SetupEdge(xx, rightStart, rightEnd, edges[1], steps[1], valueCount);

			// Each pass draws row y, starting at the minimum y. The loop ends when a chain reaches
			// the bottom vertex and FindNextEdge finds only a rising edge, so the row at the
			// maximum y itself is not drawn.
			while (true)
			{
				int xb0, xb1;
				xb0 = edges[0][0] >> 16;
				xb1 = edges[1][0] >> 16;
				// Ordering by fixed-point x gives DrawSpan x0 ≤ x1; offset 2 skips x and y in the
				// edge arrays.
				if (edges[0][0] < edges[1][0])
				{
					DrawSpan(surface, y, xb0, xb1, edges[0], 2, edges[1], 2, valueCount - 2, pixel);
				}
				else
				{
					DrawSpan(surface, y, xb1, xb0, edges[1], 2, edges[0], 2, valueCount - 2, pixel);
				}
				StepEdge(edges[0], steps[0], valueCount);
				StepEdge(edges[1], steps[1], valueCount);
				y++;

				// Once y reaches a chain's end vertex, that chain switches to the next edge
				// starting there.
				if (y >= xx[leftEnd][1])
				{
					if (FindNextEdge(xx, count, leftEnd, ref leftStart, ref leftEnd, 1) != 0)
					{
						return;
					}

					SetupEdge(xx, leftStart, leftEnd, edges[0], steps[0], valueCount);
				}

				if (y >= xx[rightEnd][1])
				{
					if (FindNextEdge(xx, count, rightEnd, ref rightStart, ref rightEnd, -1) != 0)
					{
						return;
					}

					SetupEdge(xx, rightStart, rightEnd, edges[1], steps[1], valueCount);
				}
			}
		}

		/// <summary>
		/// Clips the polygon against one boundary and returns the vertex count written to target.
		/// Edge prev→i begins with the closing edge from the last vertex to the first.
		/// </summary>
		private static int ClipPolygon(double[][] source, double[][] target, int count, int valueCount, double limit, bool clipY, bool clipMax)
		{
			double[] p0 = new double[MaxVertexValues];
			double[] p1 = new double[MaxVertexValues];
			int prev = count - 1;
			int i;
			int n = 0;

			for (i = 0; i < count; i++)
			{
				Array.Copy(source[prev], p0, valueCount);
				Array.Copy(source[i], p1, valueCount);
				int r;
				if (clipY)
				{
					r = ClipY(limit, clipMax, p0, p1, valueCount);
				}
				else
				{
					r = ClipX(limit, clipMax, p0, p1, valueCount);
				}
				int result = r;
				switch (result)
				{
					// An inside edge emits its end; a clipped end emits the intersection; a
					// clipped start emits the intersection and then the original end; an outside
					// edge emits nothing. Vertex order is preserved.
					case ClipInside:
						Array.Copy(p1, target[n++], valueCount);
						break;
					case ClipEnd:
						Array.Copy(p1, target[n++], valueCount);
						break;
					case ClipStart:
						Array.Copy(p0, target[n++], valueCount);
						Array.Copy(p1, target[n++], valueCount);
						break;
				}
				prev = i;
			}
			return n;
		}

		/// <summary>
		/// With clipMax set, x &gt; limit is outside, and otherwise x &lt; limit is. The outside
		/// endpoint is moved onto the limit in place, and y and the values are interpolated by the
		/// same fraction.
		/// </summary>
		private static int ClipX(double limit, bool clipMax, double[] start, double[] end, int valueCount)
		{
			double s;
			int i;

			bool op0out = clipMax ? start[0] > limit : start[0] < limit;
			bool op1out = clipMax ? end[0] > limit : end[0] < limit;

			if (!op0out && !op1out)
			{
				return ClipInside;
			}

			if (op0out && op1out)
			{
				return ClipOutside;
			}

			if (op1out)
			{
				// For start x=0, end x=20 and a maximum limit of 10, s=0.5, so the end's y and
				// values become midpoints. The denominator is nonzero because one endpoint lies
				// inside and the other outside.
				s = (limit - start[0]) / (end[0] - start[0]); /* >= 0.0, < 1.0 */
				end[0] = limit;
				end[1] = start[1] + s * (end[1] - start[1]);
				for (i = 2; i < valueCount; i++)
				{
					end[i] = start[i] + s * (end[i] - start[i]);
				}
				return ClipEnd;
			}
			else
			{
				s = (limit - end[0]) / (start[0] - end[0]); /* >= 0.0, < 1.0 */
				start[0] = limit;
				start[1] = end[1] + s * (start[1] - end[1]);
				for (i = 2; i < valueCount; i++)
				{
					start[i] = end[i] + s * (start[i] - end[i]);
				}
				return ClipStart;
			}
		}

		/// <summary>
		/// Same as ClipX, with the roles of x and y exchanged.
		/// </summary>
		private static int ClipY(double limit, bool clipMax, double[] start, double[] end, int valueCount)
		{
			double s;
			int i;
			bool op0out = clipMax ? start[1] > limit : start[1] < limit;
			bool op1out = clipMax ? end[1] > limit : end[1] < limit;
			if (!op0out && !op1out)
			{
				return ClipInside;
			}

			if (op0out && op1out)
			{
				return ClipOutside;
			}

			if (op1out)
			{
				s = (limit - start[1]) / (end[1] - start[1]); /* >= 0.0, < 1.0 */
				end[0] = start[0] + s * (end[0] - start[0]);
				end[1] = limit;
				for (i = 2; i < valueCount; i++)
				{
					end[i] = start[i] + s * (end[i] - start[i]);
				}
				return ClipEnd;
			}
			else
			{
				s = (limit - end[1]) / (start[1] - end[1]); /* >= 0.0, < 1.0 */
				start[0] = end[0] + s * (start[0] - end[0]);
				start[1] = limit;
				for (i = 2; i < valueCount; i++)
				{
					start[i] = end[i] + s * (start[i] - end[i]);
				}
				return ClipStart;
			}
		}

		/// <summary>
		/// Steps from index in the given direction with wraparound, skipping vertices at the same
		/// y. It returns 0 and sets the edge when the next vertex lies lower (greater y), and 1
		/// when it rises.
		/// </summary>
		private static int FindNextEdge(int[][] points, int count, int index, ref int edgeStart, ref int edgeEnd, int direction)
		{
			int next;
			while (true)
			{
				next = index + direction;
				if (next == count)
				{
					next = 0;
				}
				if (next == -1)
				{
					next = count - 1;
				}
				if (points[next][1] != points[index][1])
				{
					break;
				}
				index = next;
			}
			if (points[next][1] > points[index][1])
			{
				edgeStart = index;
				edgeEnd = next;
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Orders the endpoints top to bottom; FindNextEdge ensures the height is positive. Deltas
		/// are divided per row: x from 10 to 20 pixels over 5 rows gives a step of 131072, which is
		/// 2 pixels per row. Index 1 of edge and step stays unused.
		/// </summary>
		private static void SetupEdge(int[][] points, int start, int end, int[] edge, int[] step, int valueCount)
		{
			int t;
			if (points[start][1] > points[end][1])
			{
				t = start;
				start = end;
				end = t;
			}

			int height, i;
			height = points[end][1] - points[start][1];
			edge[0] = points[start][0];
			step[0] = (points[end][0] - points[start][0]) / height;
			for (i = 2; i < valueCount; i++)
			{
				edge[i] = points[start][i];
				step[i] = (points[end][i] - points[start][i]) / height;
			}
		}

		/// <summary>
		/// Advances x and every value by one scanline, skipping index 1.
		/// </summary>
		private static void StepEdge(int[] edge, int[] step, int valueCount)
		{
			edge[0] += step[0];
			for (int i = 2; i < valueCount; i++)
			{
				edge[i] += step[i];
			}
		}

		/// <summary>
		/// Fills pixels x0 up to x1 (excluded) on row y, interpolating count channels. It writes
		/// 0xFF after them and converts to surface-local coordinates by subtracting surface.X and
		/// surface.Y. A value going from 0 to 255·65536 over 255 pixels gives dr=65536, producing
		/// bytes 0 through 254.
		/// </summary>
		private static void DrawSpan(Rendering.RenderingSurfaces.PdfRenderingSurface surface, int y, int x0, int x1, int[] startValues, int startOffset, int[] endValues, int endOffset, int count, byte[] pixel)
		{
			int[] vr = new int[32];
			int[] dr = new int[32];
			int w = x1 - x0;
			if (w == 0)
			{
				return;
			}

			int i = 0;
			for (; i < count; i++)
			{
				vr[i] = startValues[startOffset + i];
				dr[i] = (endValues[endOffset + i] - startValues[startOffset + i]) / w;
			}
			while (w-- > 0)
			{
				i = 0;
				for (; i < count; i++)
				{
					pixel[i] = (byte)(vr[i] >> 16);
					vr[i] += dr[i];
				}
				pixel[i] = 0xFF;
				surface.SetPixel(x0 - surface.X, y - surface.Y, pixel, 0);
				x0++;
			}
		}
	}
}
