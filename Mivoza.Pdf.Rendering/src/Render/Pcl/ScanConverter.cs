using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Scan converter: fills the edge list of an EdgeList inside a device region. With a colour
	/// the coverage is blended into the surface; without one the coverage is written into a
	/// one-channel mask surface.
	/// </summary>
	internal static class ScanConverter
	{
		private const int SubScanLines = 4;

		/// <summary>
		/// snapToGrid fills pixels whose centres are inside the path, with no partial coverage;
		/// otherwise each pixel gets its covered area from four sub-scan lines.
		/// </summary>
		internal static void Fill(EdgeList token, PdfFillMode fillMode, BoundingBox region, PdfRenderingSurface surface, byte[] color, bool snapToGrid)
		{
			if (token.EdgeCount == 0 || surface == null || region == null)
				return;
			BoundingBox area = BoundingBox.Intersect(region, surface.Bounds);
			if (area.X1 >= area.X2 || area.Y1 >= area.Y2)
				return;

			bool evenOdd = fillMode == PdfFillMode.EvenOdd;
			int width = area.X2 - area.X1;
			int subLines = snapToGrid ? 1 : SubScanLines;
			double[] edges = token.Edges;
			int edgeCount = token.EdgeCount;

			// Edges sorted by their upper end, so the active set grows as the scan moves down.
			int[] order = new int[edgeCount];
			for (int i = 0; i < edgeCount; i++)
				order[i] = i;
			Array.Sort(order, (a, b) => edges[5 * a + 1].CompareTo(edges[5 * b + 1]));

			float[] accumulator = new float[width + 1];
			byte[] coverage = new byte[width];
			List<int> active = new List<int>();
			List<double> crossingX = new List<double>();
			List<double> crossingDir = new List<double>();
			int nextEdge = 0;
			int channels = surface.ChannelCount;

			for (int y = area.Y1; y < area.Y2; y++)
			{
				Array.Clear(accumulator, 0, accumulator.Length);
				bool any = false;
				for (int s = 0; s < subLines; s++)
				{
					double sy = y + (s + 0.5) / subLines;
					while (nextEdge < edgeCount && edges[5 * order[nextEdge] + 1] <= sy)
					{
						active.Add(order[nextEdge]);
						nextEdge++;
					}
					crossingX.Clear();
					crossingDir.Clear();
					for (int i = active.Count - 1; i >= 0; i--)
					{
						int k = 5 * active[i];
						if (edges[k + 3] <= sy)
						{
							active.RemoveAt(i);
							continue;
						}
						if (edges[k + 1] > sy)
							continue;
						double t = (sy - edges[k + 1]) / (edges[k + 3] - edges[k + 1]);
						crossingX.Add(edges[k] + (edges[k + 2] - edges[k]) * t);
						crossingDir.Add(edges[k + 4]);
					}
					if (crossingX.Count < 2)
						continue;
					SortCrossings(crossingX, crossingDir);
					int winding = 0;
					for (int i = 0; i < crossingX.Count - 1; i++)
					{
						winding += (int)crossingDir[i];
						bool inside = evenOdd ? (winding & 1) != 0 : winding != 0;
						if (!inside)
							continue;
						double xa = Math.Max(crossingX[i], area.X1);
						double xb = Math.Min(crossingX[i + 1], area.X2);
						if (xb <= xa)
							continue;
						any = true;
						if (snapToGrid)
						{
							int p0 = (int)Math.Ceiling(xa - 0.5);
							int p1 = (int)Math.Ceiling(xb - 0.5);
							for (int p = p0; p < p1; p++)
								accumulator[p - area.X1] = 1;
						}
						else
						{
							AddSpan(accumulator, xa - area.X1, xb - area.X1, 1f / subLines);
						}
					}
				}
				if (!any)
					continue;

				int first = -1, last = -1;
				for (int i = 0; i < width; i++)
				{
					float a = accumulator[i];
					int c = a >= 1f ? 255 : (int)(a * 255f + 0.5f);
					coverage[i] = (byte)c;
					if (c > 0)
					{
						if (first < 0)
							first = i;
						last = i;
					}
				}
				if (first < 0)
					continue;
				int count = last - first + 1;

				if (color == null)
				{
					// Mask surfaces keep the larger of the stored and the new coverage, so several
					// paths drawn into one clip mask add up to their union.
					byte[] stored = new byte[count];
					surface.GetSpan(area.X1 + first - surface.X, y - surface.Y, count, stored, 0);
					for (int i = 0; i < count; i++)
					{
						if (coverage[first + i] > stored[i])
							stored[i] = coverage[first + i];
					}
					surface.SetSpan(area.X1 + first - surface.X, y - surface.Y, count, stored, 0);
				}
				else if (channels == 2 || channels == 4)
				{
					SurfaceCompositor.FillSpanWithCoverage(surface, area.X1 + first, y, coverage, first, channels, count, color);
				}
				else
				{
					BlendSpan(surface, area.X1 + first, y, coverage, first, count, color);
				}
			}
		}

		/// <summary>
		/// Adds the part of each pixel covered by [xa, xb), weighted by the sub-scan line share.
		/// </summary>
		private static void AddSpan(float[] accumulator, double xa, double xb, float weight)
		{
			int p0 = (int)Math.Floor(xa);
			int p1 = (int)Math.Floor(xb);
			if (p0 == p1)
			{
				accumulator[p0] += (float)(xb - xa) * weight;
				return;
			}
			accumulator[p0] += (float)(p0 + 1 - xa) * weight;
			for (int p = p0 + 1; p < p1; p++)
				accumulator[p] += weight;
			if (p1 < accumulator.Length)
				accumulator[p1] += (float)(xb - p1) * weight;
		}

		private static void SortCrossings(List<double> xs, List<double> dirs)
		{
			// Insertion sort: the lists are short and mostly ordered from the previous line.
			for (int i = 1; i < xs.Count; i++)
			{
				double x = xs[i], d = dirs[i];
				int j = i - 1;
				while (j >= 0 && xs[j] > x)
				{
					xs[j + 1] = xs[j];
					dirs[j + 1] = dirs[j];
					j--;
				}
				xs[j + 1] = x;
				dirs[j + 1] = d;
			}
		}

		/// <summary>
		/// Blends a solid colour into surfaces with other channel counts through their pixels.
		/// </summary>
		private static void BlendSpan(PdfRenderingSurface surface, int x, int y, byte[] coverage, int offset, int count, byte[] color)
		{
			byte[] pixel = new byte[Math.Max(4, color.Length)];
			int channels = Math.Max(1, surface.ChannelCount);
			int alphaIndex = channels - 1;
			for (int i = 0; i < count; i++)
			{
				int a = coverage[offset + i] * color[alphaIndex < color.Length ? alphaIndex : 3] / 255;
				if (a == 0)
					continue;
				surface.GetPixel(x + i - surface.X, y - surface.Y, pixel, 0);
				for (int c = 0; c < channels; c++)
				{
					pixel[c] = (byte)((color[c] * a + pixel[c] * (255 - a)) / 255);
				}
				surface.SetPixel(x + i - surface.X, y - surface.Y, pixel, 0);
			}
		}
	}
}
