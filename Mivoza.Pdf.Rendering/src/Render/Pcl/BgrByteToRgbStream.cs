/*
 * Streams a three-byte-per-pixel surface with the first and third byte of each pixel swapped. Each
 * byte's source index comes from its own stream offset, so reads may start anywhere.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class BgrByteToRgbStream : PackedSurfaceStream
	{
		internal BgrByteToRgbStream(PdfBgrByteRenderingSurface surface) : base(surface)
		{
			this.length = (long)(surface.surfaceWidth * surface.surfaceHeight * 3);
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
				PdfBgrByteRenderingSurface pdfBgrByteRenderingSurface = this.surface as PdfBgrByteRenderingSurface;
				for (int i = 0; i < num; i++)
				{
					long source = this.position + (long)i;
					long channel = source % 3L;
					// Source minus channel is the pixel's first byte, and adding 2 minus channel
					// maps channel 0 to byte 2, 1 to 1 and 2 to 0. For example, position 5 reads
					// Bitmap[3].
					buffer[offset + i] = pdfBgrByteRenderingSurface.Bitmap[source - channel + 2L - channel];
				}
				this.position += (long)num;
				result = num;
			}
			return result;
		}
	}
}
