using System.Collections.Generic;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Builds the render node list of one page through the content renderer. Kept by the public
	/// page renderer so that a running conversion can be stopped from another call.
	/// </summary>
	internal class PageRenderNodeBuilder
	{
		private PdfPageRenderer renderer;

		internal PageRenderNodeBuilder(PdfPage page)
		{
			this.renderer = new PdfPageRenderer(page);
		}

		/// <summary>
		/// Parses the page content and returns the first node of the list. With a tile renderer
		/// every node is drawn as soon as it is recorded; without one the list is only built.
		/// </summary>
		internal PdfRenderNode Render(PdfTileRenderer tileRenderer, double scaleX, double scaleY, PdfRendererSettings settings, Dictionary<string, string> capabilities)
		{
			return this.renderer.Render(tileRenderer, scaleX, scaleY, settings, capabilities);
		}

		/// <summary>
		/// Stops the conversion; the nodes built so far are kept.
		/// </summary>
		internal void Stop()
		{
			this.renderer.Stop();
		}
	}
}
