/*
 * Streams a surface of packed int pixels as four bytes per pixel, each byte shifted out of the
 * pixel int by a fixed table. Read derives the pixel and channel from the shared position on each
 * call, so a read may start in the middle of a pixel.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class ArgbIntToRgbaStream : RgbaSurfaceStream
	{
		/// <summary>
		/// Output byte order per pixel: bits 16-23 first, then 8-15, then 0-7, and bits 24-31 last.
		/// </summary>
		private byte[] shifts;

		private int channelIndex;

		private int pixelIndex;

		internal ArgbIntToRgbaStream(PdfArgbIntRenderingSurface surface) : base(surface)
		{
			this.channelIndex = (this.pixelIndex = 0);
			this.shifts = new byte[]
			{
				16,
				8,
				0,
				24
			};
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
				PdfArgbIntRenderingSurface pdfArgbIntRenderingSurface = this.surface as PdfArgbIntRenderingSurface;
				this.pixelIndex = (int)(this.position / 4L);
				this.channelIndex = (int)(this.position % 4L);
				while (count > 0)
				{
					// Example: position 6 gives pixel 1, channel 2, so this byte is bits 0-7 of
					// Bitmap[1].
					buffer[offset] = (byte)(pdfArgbIntRenderingSurface.Bitmap[this.pixelIndex] >> (int)this.shifts[this.channelIndex] & byte.MaxValue);
					this.channelIndex++;
					bool flag2 = this.channelIndex == 4;
					if (flag2)
					{
						this.channelIndex = 0;
						this.pixelIndex++;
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
