using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Same signature as PathHandler, kept as a separate delegate type.
	/// </summary>
	internal delegate void FillPathHandler(GraphicPath path, PdfRenderingGraphicsState gs, PdfFillMode fillMode, bool isTextPath);
}
