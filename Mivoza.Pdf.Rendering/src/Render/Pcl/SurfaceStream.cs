/*
 * Base read-only stream over a rendering surface that holds the surface, a byte length and a read
 * position; the shown subclasses set the length and advance the position in their Read methods.
 * Writes, length changes and flushes do nothing, and ReadByte and Peek return -1.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	internal abstract class SurfaceStream : PdfStream
	{
		protected PdfRenderingSurface surface;

		protected long length = 0L;

		protected long position = 0L;

		internal SurfaceStream(PdfRenderingSurface surface)
		{
			this.surface = surface;
			this.position = 0L;
		}

		public override long Length
		{
			get
			{
				return this.length;
			}
		}

		public override long Position
		{
			get
			{
				return this.position;
			}
			set
			{
				// With zero length the setter is ignored; otherwise a value past the end is
				// clamped to the length.
				if (this.length > 0L)
				{
					this.position = ((value > this.length) ? this.length : value);
				}
			}
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return true;
			}
		}

		public override int ReadByte()
		{
			return -1;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
		}

		public override void WriteByte(byte value)
		{
		}

		public override void SetLength(long value)
		{
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
			case SeekOrigin.Begin:
				this.position = offset;
				break;
			case SeekOrigin.Current:
				this.position += offset;
				break;
			case SeekOrigin.End:
				// From End the offset is subtracted, so Seek(16, SeekOrigin.End) on a 100-byte
				// stream lands at 84.
				this.position = this.length - offset;
				break;
			}
			// Every result is then clamped to the range 0 to length, so Seek(150,
			// SeekOrigin.Begin) on 100 bytes returns 100.
			bool flag = this.position < 0L;
			if (flag)
			{
				this.position = 0L;
			}
			bool flag2 = this.position > this.length;
			if (flag2)
			{
				this.position = this.length;
			}
			return this.position;
		}

		public override int Peek()
		{
			return -1;
		}
	}
}
