using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering
{
	/// <summary>
	/// List of rendering nodes.
	/// </summary>
	public class PdfRenderList
	{
		#region ++ Private members ++

		/// <summary>
		/// Render node.
		/// </summary>
		private PdfRenderNode _renderNode;

		/// <summary>
		/// Page rotation.
		/// </summary>
		private int _pageRotation;

		#endregion

		/// <summary>
		/// Creates the pdf render list.
		/// </summary>
		/// <param name="renderNode">Render nodes.</param>
		internal PdfRenderList(PdfRenderNode renderNode)
		{
			// The node is kept without a page, so drawing the list later depends only on this node
			// and the stored rotation.
			_renderNode = renderNode;
		}

		/// <summary>
		/// Gets or sets render node.
		/// </summary>
		internal PdfRenderNode RenderNode
		{
			get
			{
				return _renderNode;
			}
			set
			{
				_renderNode = value;
			}
		}

		/// <summary>
		/// Gets or sets page rotation.
		/// </summary>
		internal int PageRotation
		{
			get
			{
				return _pageRotation;
			}
			set
			{
				// Set from the page when the list is built, so that drawing the list later can
				// rotate the output the same way.
				_pageRotation = value;
			}
		}
	}
}
