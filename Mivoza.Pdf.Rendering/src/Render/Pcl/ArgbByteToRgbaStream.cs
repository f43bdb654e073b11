/*
 * Exposes the ARGB surface's bitmap as RGBA bytes, working out each byte's source index from the
 * stream position so a read may start mid-pixel.
 */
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
				int num = (int)Math.Min(this.length - this.position, (long)count);
				count = num;
				PdfArgbByteRenderingSurface pdfArgbByteRenderingSurface = this.surface as PdfArgbByteRenderingSurface;
				while (count > 0)
				{
					// Output channel c reads source byte (c + 1) % 4 of the same pixel, so alpha
					// comes from byte 0. For example, position 5 reads 4 + 2 = 6 and position 7
					// reads 4 + 0 = 4.
					buffer[offset] = pdfArgbByteRenderingSurface.Bitmap[this.position - this.position % 4L + (this.position + 1L) % 4L];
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
