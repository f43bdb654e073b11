using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// One level of the SurfaceGraphicRenderer surface stack (clip, group, soft mask, pattern tile): the
	/// mask surface, the frame and surface to restore when the level is popped, and the shared
	/// clip level (parent id plus one, 0 for a private level).
	/// </summary>
	internal class SurfaceStackLevel
	{
		internal PdfRenderingSurface MaskSurface { get; set; }

		internal BoundingBox RestoreFrame { get; set; }

		internal PdfRenderingSurface RestoreSurface { get; set; }

		internal int ClipLevel { get; set; }
	}
}
