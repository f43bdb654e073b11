using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Draws an image through its unit-square matrix: every device pixel of the frame is mapped
	/// back into the image and takes the nearest sample. The first image row is the top of the
	/// unit square (v = 1).
	/// </summary>
	internal static class ImageDrawer
	{
		/// <summary>
		/// Without a colour the image pixels are blended in (into a one-channel surface they are
		/// written as mask coverage); with a colour the image is a stencil whose samples are the
		/// coverage of that colour. alpha scales the result.
		/// </summary>
		internal static void Draw(GraphicImage img, PdfRenderingSurface surface, BoundingBox frame, PdfMatrix imageMatrix, byte[] color, int colorOffset, int alpha)
		{
			if (img == null || surface == null || alpha <= 0)
				return;
			PdfRenderingSurface image = img.Image;
			int w = image.Width;
			int h = image.Height;
			if (w <= 0 || h <= 0)
				return;

			double[] box = imageMatrix.TransformRectangle(0, 0, 1, 1);
			BoundingBox bounds = new BoundingBox(box[0], box[1], box[2], box[3]);
			bounds = BoundingBox.Intersect(bounds, frame);
			bounds = BoundingBox.Intersect(bounds, surface.Bounds);
			if (bounds.X1 >= bounds.X2 || bounds.Y1 >= bounds.Y2)
				return;

			PdfMatrix inverse = new PdfMatrix(imageMatrix);
			inverse.Invert();

			int imageChannels = Math.Max(1, image.ChannelCount);
			int surfaceChannels = Math.Max(1, surface.ChannelCount);
			bool isMaskTarget = surface is SingleChannelRenderingSurface;
			byte[] sample = new byte[Math.Max(4, imageChannels)];
			int width = bounds.X2 - bounds.X1;
			byte[] span = new byte[width * Math.Max(4, surfaceChannels)];
			byte[] coverage = new byte[width];

			for (int y = bounds.Y1; y < bounds.Y2; y++)
			{
				if (color == null)
					surface.GetSpan(bounds.X1 - surface.X, y - surface.Y, width, span, 0);
				bool any = false;
				for (int x = bounds.X1; x < bounds.X2; x++)
				{
					int i = x - bounds.X1;
					coverage[i] = 0;
					PdfPoint p = inverse.TransformPoint(x + 0.5, y + 0.5);
					if (p.X < 0 || p.X >= 1 || p.Y <= 0 || p.Y > 1)
						continue;
					int ix = Math.Min(w - 1, (int)(p.X * w));
					int iy = Math.Min(h - 1, (int)((1 - p.Y) * h));
					int count = image.GetPixel(ix, iy, sample, 0);
					if (count <= 0)
						count = imageChannels;
					if (color != null || isMaskTarget)
					{
						// Stencils and masks: the first sample byte is the coverage.
						coverage[i] = (byte)(sample[0] * alpha / 255);
						any |= coverage[i] > 0;
						continue;
					}
					int sourceAlpha = count >= 2 ? sample[count - 1] : 255;
					int a = sourceAlpha * alpha / 255;
					if (a == 0)
						continue;
					any = true;
					int o = i * surfaceChannels;
					if (surfaceChannels >= 3)
					{
						int colorCount = Math.Min(3, count >= 3 ? 3 : 1);
						for (int c = 0; c < 3; c++)
						{
							byte v = colorCount == 3 ? sample[c] : sample[0];
							span[o + c] = (byte)((v * a + span[o + c] * (255 - a)) / 255);
						}
						if (surfaceChannels == 4)
							span[o + 3] = (byte)(a + span[o + 3] * (255 - a) / 255);
					}
					else
					{
						byte v = count >= 4 ? SurfaceColorConverter.RgbToGrayByte(sample, 0) : sample[0];
						span[o] = (byte)((v * a + span[o] * (255 - a)) / 255);
						if (surfaceChannels == 2)
							span[o + 1] = (byte)(a + span[o + 1] * (255 - a) / 255);
					}
				}
				if (!any)
					continue;
				if (isMaskTarget && color == null)
				{
					for (int i = 0; i < width; i++)
					{
						if (coverage[i] > span[i])
							span[i] = coverage[i];
					}
					surface.SetSpan(bounds.X1 - surface.X, y - surface.Y, width, span, 0);
				}
				else if (color != null)
				{
					byte[] paint = color;
					if (colorOffset != 0)
					{
						paint = new byte[color.Length - colorOffset];
						Array.Copy(color, colorOffset, paint, 0, paint.Length);
					}
					if (surfaceChannels == 2 || surfaceChannels == 4)
						SurfaceCompositor.FillSpanWithCoverage(surface, bounds.X1, y, coverage, 0, surfaceChannels, width, paint);
				}
				else
				{
					surface.SetSpan(bounds.X1 - surface.X, y - surface.Y, width, span, 0);
				}
			}
		}
	}
}
