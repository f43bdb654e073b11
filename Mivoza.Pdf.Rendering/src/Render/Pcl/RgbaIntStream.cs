using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Streams packed int pixels as four bytes per pixel, extracting the bytes of each int in
	/// ascending bit order.
	/// </summary>
	internal class RgbaIntStream : RgbaSurfaceStream
	{
		/// <summary>
		/// Shifts 0, 8, 16 and 24 emit each int least significant byte first.
		/// </summary>
		private byte[] shifts;

		private int channelIndex;

		private int pixelIndex;

		internal RgbaIntStream(PdfRgbaIntRenderingSurface surface) : base(surface)
		{
			this.channelIndex = (this.pixelIndex = 0);
			this.shifts = new byte[]
			{
				0,
				8,
				16,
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
				PdfRgbaIntRenderingSurface pdfRgbaIntRenderingSurface = this.surface as PdfRgbaIntRenderingSurface;
				this.pixelIndex = (int)(this.position / 4L);
				this.channelIndex = (int)(this.position % 4L);
				while (count > 0)
				{
					// Example: position 7 gives pixel 1, channel 3, so this byte is bits 24-31 of
					// Bitmap[1]; the channel then wraps to 0 and the pixel moves to 2.
					buffer[offset] = (byte)(pdfRgbaIntRenderingSurface.Bitmap[this.pixelIndex] >> (int)this.shifts[this.channelIndex] & byte.MaxValue);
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
