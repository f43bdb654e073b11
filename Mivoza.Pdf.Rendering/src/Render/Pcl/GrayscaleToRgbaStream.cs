/*
 * Streams a one-byte-per-pixel gray surface as four bytes per pixel: the gray value three times,
 * then 255.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class GrayscaleToRgbaStream : RgbaSurfaceStream
	{
		internal GrayscaleToRgbaStream(PdfGrayscaleByteRenderingSurface surface) : base(surface)
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			bool flag = this.length == 0L || this.position == this.length;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				int num = (int)Math.Min(this.length - this.position, (long)count);
				count = num;
				PdfGrayscaleByteRenderingSurface pdfGrayscaleByteRenderingSurface = this.surface as PdfGrayscaleByteRenderingSurface;
				while (count > 0)
				{
					// The pixel is position / 4, so position 9 is pixel 2, channel 1, and reads
					// Bitmap[2]; any position with remainder 3 yields 255.
					buffer[offset] = (this.position % 4L == 3L) ? byte.MaxValue : pdfGrayscaleByteRenderingSurface.Bitmap[this.position / 4L];
					this.position += 1L;
					count -= 1;
					offset += 1;
				}
				result = num;
			}
			return result;
		}
	}
}
