/*
 * Streams a four-byte-per-pixel byte surface unchanged, copying straight from its bitmap.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class RgbaByteStream : RgbaSurfaceStream
	{
		internal RgbaByteStream(PdfRgbaByteRenderingSurface surface) : base(surface)
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Returns 0 at the end of the stream or for an empty surface.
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
				PdfRgbaByteRenderingSurface pdfRgbaByteRenderingSurface = this.surface as PdfRgbaByteRenderingSurface;
				// Copies from the current position, capped at the bytes that remain; for example,
				// length 40, position 36 and count 10 copy 4 bytes.
				Array.Copy(pdfRgbaByteRenderingSurface.Bitmap, (int)this.position, buffer, offset, count);
				this.position += (long)num;
				result = num;
			}
			return result;
		}
	}
}
