/*
 * Shrinks an image surface by box averaging: each target pixel is the mean of the source pixels
 * that map onto it. Both Downsample overloads hand only a target size to Reduce; the first takes
 * width and height as given, the second rounds them and keeps at least 1. Reduce works one target
 * row at a time, summing a band of source rows per target column and then dividing.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Reduces an image surface to the size it takes on the device, averaging the source pixels
	/// that fall into each target pixel, so that large images are not sampled pixel by pixel.
	/// </summary>
	internal static class ImageDownsampler
	{
		internal static PdfRenderingSurface Downsample(PdfRenderingSurface source, PdfMatrix matrix, int x, int y, int width, int height, bool average)
		{
			return Reduce(source, width, height);
		}

		internal static PdfRenderingSurface Downsample(PdfRenderingSurface source, double x, double y, double width, double height, bool average)
		{
			return Reduce(source, Math.Max(1, (int)Math.Round(width)), Math.Max(1, (int)Math.Round(height)));
		}

		private static PdfRenderingSurface Reduce(PdfRenderingSurface source, int width, int height)
		{
			int sw = source.Width, sh = source.Height;
			int channels = source.ChannelCount;
			// Returns the source itself unless the target is smaller in both dimensions and the
			// surface has one or four channels.
			if (width <= 0 || height <= 0 || width >= sw || height >= sh || (channels != 1 && channels != 4))
				return source;
			PdfRenderingSurface target = channels == 4
				? (PdfRenderingSurface)new PdfRgbaByteRenderingSurface(width, height)
				: new SingleChannelRenderingSurface(width, height);
			byte[] row = new byte[sw * Math.Max(4, channels)];
			long[] sums = new long[width * channels];
			int[] counts = new int[width];
			byte[] outRow = new byte[width * channels];
			int sy = 0;
			for (int ty = 0; ty < height; ty++)
			{
				// Each target row takes the next band of source rows; with sh 10 and height 4 the
				// bands end at rows 2, 5, 7 and 10. Max keeps at least one row per band, and sy
				// carries over so no row is read twice.
				int syEnd = Math.Max(sy + 1, (int)((long)(ty + 1) * sh / height));
				Array.Clear(sums, 0, sums.Length);
				Array.Clear(counts, 0, counts.Length);
				for (; sy < syEnd && sy < sh; sy++)
				{
					for (int sx = 0; sx < sw; sx++)
					{
						source.GetPixel(sx, sy, row, sx * channels);
					}
					for (int sx = 0; sx < sw; sx++)
					{
						// Maps a source column to its target column; with sw 10 and width 4,
						// columns 0 to 2 go to 0, 3 to 4 to 1, 5 to 7 to 2, and 8 to 9 to 3.
						int tx = (int)((long)sx * width / sw);
						counts[tx]++;
						for (int c = 0; c < channels; c++)
							sums[tx * channels + c] += row[sx * channels + c];
					}
				}
				// Counts cover every source pixel in the band's rows, and integer division
				// truncates the mean.
				for (int tx = 0; tx < width; tx++)
				{
					for (int c = 0; c < channels; c++)
						outRow[tx * channels + c] = (byte)(counts[tx] > 0 ? sums[tx * channels + c] / counts[tx] : 0);
				}
				target.SetSpan(0, ty, width, outRow, 0);
			}
			return target;
		}
	}
}
