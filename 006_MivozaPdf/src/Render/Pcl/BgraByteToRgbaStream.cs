using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Swaps the first and third byte of each 4-byte pixel, BGRA to RGBA, and keeps alpha in place.
	/// </summary>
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
				// Works 4 bytes at a time, so reads must stay aligned to whole pixels.
				int num = (int)Math.Min(this.length - this.position, (long)count);
				count = num;
				PdfBgraByteRenderingSurface pdfBgraByteRenderingSurface = this.surface as PdfBgraByteRenderingSurface;
				while (count > 0)
				{
					buffer[offset] = pdfBgraByteRenderingSurface.Bitmap[this.position + 2L];
					buffer[offset + 1] = pdfBgraByteRenderingSurface.Bitmap[this.position + 1L];
					buffer[offset + 2] = pdfBgraByteRenderingSurface.Bitmap[this.position];
					buffer[offset + 3] = pdfBgraByteRenderingSurface.Bitmap[this.position + 3L];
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
