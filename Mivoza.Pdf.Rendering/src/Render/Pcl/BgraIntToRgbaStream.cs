/*
 * Streams packed int pixels as four bytes per pixel, using a shift table in a different order from
 * the ARGB variant. The channelIndex and pixelIndex fields are recomputed from position at the
 * start of every Read.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class BgraIntToRgbaStream : RgbaSurfaceStream
	{
		/// <summary>
		/// Output byte order per pixel: bits 8-15, then 16-23, then 24-31, and bits 0-7 last.
		/// </summary>
		private byte[] shifts;

		private int channelIndex;

		private int pixelIndex;

		internal BgraIntToRgbaStream(PdfBgraIntRenderingSurface surface) : base(surface)
		{
			this.channelIndex = (this.pixelIndex = 0);
			this.shifts = new byte[]
			{
				8,
				16,
				24,
				0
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
				PdfBgraIntRenderingSurface pdfBgraIntRenderingSurface = this.surface as PdfBgraIntRenderingSurface;
				this.pixelIndex = (int)(this.position / 4L);
				this.channelIndex = (int)(this.position % 4L);
				while (count > 0)
				{
					// Example: position 5 gives pixel 1, channel 1, so this byte is bits 16-23 of
					// Bitmap[1].
					buffer[offset] = (byte)(pdfBgraIntRenderingSurface.Bitmap[this.pixelIndex] >> (int)this.shifts[this.channelIndex] & byte.MaxValue);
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
