/*
 * Streams a one-bit-per-pixel surface byte for byte, with no conversion.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class BlackWhiteStream : PackedSurfaceStream
	{
		internal BlackWhiteStream(PdfBlackWhiteByteRenderingSurface surface) : base(surface)
		{
			// Each row takes the width rounded up to whole bytes, so width 10 gives 2 bytes per
			// row and a 10x5 surface is 10 bytes long.
			this.length = (long)((surface.surfaceWidth + 7) / 8 * surface.surfaceHeight);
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
				PdfBlackWhiteByteRenderingSurface pdfBlackWhiteByteRenderingSurface = this.surface as PdfBlackWhiteByteRenderingSurface;
				// Copies straight from the bitmap at the current position, capped at the bytes
				// left.
				Array.Copy(pdfBlackWhiteByteRenderingSurface.Bitmap, (int)this.position, buffer, offset, num);
				this.position += (long)num;
				result = num;
			}
			return result;
		}
	}
}
