using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Reorders each 4-byte ARGB pixel into RGBA by moving the first byte to the end.
	/// </summary>
	internal class ArgbByteToRgbaStream : RgbaSurfaceStream
	{
		internal ArgbByteToRgbaStream(PdfArgbByteRenderingSurface surface) : base(surface)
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
				// Each loop writes 4 bytes at a time, so position and count must stay multiples of
				// 4, or the last bytes run past count.
				int num = (int)Math.Min(this.length - this.position, (long)count);
				count = num;
				PdfArgbByteRenderingSurface pdfArgbByteRenderingSurface = this.surface as PdfArgbByteRenderingSurface;
				while (count > 0)
				{
					buffer[offset] = pdfArgbByteRenderingSurface.Bitmap[this.position + 1L];
					buffer[offset + 1] = pdfArgbByteRenderingSurface.Bitmap[this.position + 2L];
					buffer[offset + 2] = pdfArgbByteRenderingSurface.Bitmap[this.position + 3L];
					buffer[offset + 3] = pdfArgbByteRenderingSurface.Bitmap[this.position];
					count -= 4;
					offset += 4;
					this.position += 4L;
				}
				result = num;
			}
			return result;
		}
	}
}
