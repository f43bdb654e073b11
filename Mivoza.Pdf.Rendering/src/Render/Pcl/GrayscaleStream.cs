/*
 * Exposes a grayscale surface's bitmap as a readable byte stream, one byte per pixel, copying
 * straight from the bitmap at the current position and advancing it.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// One byte per pixel, copied as is; length equals width times height.
	/// </summary>
	internal class GrayscaleStream : PackedSurfaceStream
	{
		internal GrayscaleStream(PdfGrayscaleByteRenderingSurface surface) : base(surface)
		{
			this.length = (long)(surface.surfaceWidth * surface.surfaceHeight);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// An empty surface or a position at the end yields 0, which readers take as end of
			// stream.
			bool flag = this.length == 0L || this.position == this.length;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				// Never copies past the end: with length 100, position 90 and count 32, only 10
				// bytes are copied and returned.
				int num = (int)Math.Min(this.length - this.position, (long)count);
				PdfGrayscaleByteRenderingSurface pdfGrayscaleByteRenderingSurface = this.surface as PdfGrayscaleByteRenderingSurface;
				Array.Copy(pdfGrayscaleByteRenderingSurface.Bitmap, (int)this.position, buffer, offset, num);
				this.position += (long)num;
				result = num;
			}
			return result;
		}
	}
}
