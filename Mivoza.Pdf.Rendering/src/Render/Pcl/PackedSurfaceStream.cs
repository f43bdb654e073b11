/*
 * Copies the bytes that remain to another stream in 64 KiB chunks, then restores the position.
 */
using System.IO;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal abstract class PackedSurfaceStream : SurfaceStream
	{
		internal PackedSurfaceStream(PdfRenderingSurface surface) : base(surface)
		{
		}

		public override void WriteTo(Stream stream)
		{
			byte[] array = new byte[65536];
			int num = array.Length;
			long position = base.Position;
			// A read shorter than the buffer ends the loop; a remainder that is an exact multiple
			// of 65536 ends on a zero-byte read.
			while (num == array.Length)
			{
				num = this.Read(array, 0, array.Length);
				stream.Write(array, 0, num);
			}
			base.Position = position;
		}
	}
}
