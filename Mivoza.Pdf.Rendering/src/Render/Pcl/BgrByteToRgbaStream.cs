/*
 * Streams a three-byte-per-pixel surface as four bytes per pixel: the three source bytes in
 * reverse order, then a constant 255.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class BgrByteToRgbaStream : RgbaSurfaceStream
	{
		internal BgrByteToRgbaStream(PdfBgrByteRenderingSurface surface) : base(surface)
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
				PdfBgrByteRenderingSurface pdfBgrByteRenderingSurface = this.surface as PdfBgrByteRenderingSurface;
				// num2 is the first byte of the source pixel, at three bytes per pixel, and num3
				// is the output channel; position 9 gives num2 = 6 and num3 = 1.
				int num2 = (int)(this.position / 4L) * 3;
				int num3 = (int)(this.position % 4L);
				while (count > 0)
				{
					// Channel 3 has no source byte and is written as 255.
					buffer[offset] = (num3 == 3) ? byte.MaxValue : pdfBgrByteRenderingSurface.Bitmap[num2 + 2 - num3];
					num3++;
					if (num3 == 4)
					{
						num3 = 0;
						num2 += 3;
					}
					count--;
					offset++;
				}
				this.position += (long)num;
				result = num;
			}
			return result;
		}
	}
}
