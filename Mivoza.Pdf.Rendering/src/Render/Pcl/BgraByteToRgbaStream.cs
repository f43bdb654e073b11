/*
 * Streams a four-byte-per-pixel surface with the first and third byte of each pixel swapped, while
 * the second and fourth bytes stay in place.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class BgraByteToRgbaStream : RgbaSurfaceStream
	{
		internal BgraByteToRgbaStream(PdfBgraByteRenderingSurface surface) : base(surface)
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
				PdfBgraByteRenderingSurface pdfBgraByteRenderingSurface = this.surface as PdfBgraByteRenderingSurface;
				while (count > 0)
				{
					// Channel c reads position + 2 - 2c: position 4 reads byte 6, position 5 reads
					// byte 5 and position 6 reads byte 4, while channel 3 reads its own position.
					buffer[offset] = pdfBgraByteRenderingSurface.Bitmap[(this.position % 4L == 3L) ? this.position : this.position + 2L - 2L * (this.position % 4L)];
					count -= 1;
					offset += 1;
					this.position += 1L;
				}
				result = num;
			}
			return result;
		}
	}
}
