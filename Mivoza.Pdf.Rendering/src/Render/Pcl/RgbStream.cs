/*
 * Reads the RGB surface's bitmap as a byte stream, copying from the current position and advancing
 * it by the number of bytes copied.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Surface is already packed RGB, 3 bytes per pixel, so bytes are copied unchanged.
	/// </summary>
	internal class RgbStream : PackedSurfaceStream
	{
		internal RgbStream(PdfRgbByteRenderingSurface surface) : base(surface)
		{
			// For a 100 by 50 surface this is 15000 bytes.
			this.length = (long)(surface.surfaceWidth * surface.surfaceHeight * 3);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Read returns 0 at the end of the data or on an empty surface.
			bool flag = this.length == 0L || this.position == this.length;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				// Caps the copy at the bytes left: with 10 left and count 4096, 10 bytes are
				// copied.
				int num = (int)Math.Min(this.length - this.position, (long)count);
				PdfRgbByteRenderingSurface pdfRgbByteRenderingSurface = this.surface as PdfRgbByteRenderingSurface;
				Array.Copy(pdfRgbByteRenderingSurface.Bitmap, (int)this.position, buffer, offset, num);
				this.position += (long)num;
				result = num;
			}
			return result;
		}
	}
}
