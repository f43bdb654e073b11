/*
 * Base for surface streams of four bytes per pixel, which writes its output row by row.
 */
using System.IO;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal abstract class RgbaSurfaceStream : SurfaceStream
	{
		internal RgbaSurfaceStream(PdfRenderingSurface surface) : base(surface)
		{
			// A 10x3 surface gives 120 bytes.
			this.length = (long)(surface.surfaceWidth * surface.surfaceHeight * 4);
		}

		public override void WriteTo(Stream stream)
		{
			// The row buffer holds width times four bytes; surfaceHeight reads fill the output,
			// and Position is restored afterwards.
			byte[] array = new byte[this.surface.surfaceWidth * 4];
			int num = this.surface.surfaceHeight;
			long position = base.Position;
			while (num-- > 0)
			{
				int num2 = this.Read(array, 0, array.Length);
				stream.Write(array, 0, array.Length);
			}
			base.Position = position;
		}
	}
}
