/*
 * Presents an RGB surface as RGBA bytes, building each output byte from the stream position
 * instead of converting the whole bitmap.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Adds an opaque alpha byte, 255, after every 3-byte RGB pixel.
	/// </summary>
	internal class RgbToRgbaStream : RgbaSurfaceStream
	{
		internal RgbToRgbaStream(PdfRgbByteRenderingSurface surface) : base(surface)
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
				// Length counts RGBA bytes, so the cap on count is in output bytes.
				int num = (int)Math.Min(this.length - this.position, (long)count);
				count = num;
				// Output byte 8 (pixel 2) maps to source byte 6.
				int num2 = (int)(this.position / 4L) * 3;
				PdfRgbByteRenderingSurface pdfRgbByteRenderingSurface = this.surface as PdfRgbByteRenderingSurface;
				// num3 is the channel within the current pixel, so a read can begin mid-pixel.
				// Position 10 starts at the blue byte of pixel 2, which is source byte 8.
				int num3 = (int)(this.position % 4L);
				while (count > 0)
				{
					// Channel 3 is the alpha byte, so the bitmap is never read for it.
					buffer[offset] = (num3 == 3) ? byte.MaxValue : pdfRgbByteRenderingSurface.Bitmap[num2 + num3];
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
