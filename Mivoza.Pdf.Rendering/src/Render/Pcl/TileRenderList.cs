/*
 * Forwards drawing steps to a PdfTileRenderer one step at a time. Each override first lets the
 * base RenderCommandList record the step. It then passes the renderer the node held in lastNode,
 * together with the stored settings, and then copies firstNode into lastNode. lastNode therefore
 * works as a cursor that every override shares, and the value one step leaves there is the value
 * the next step hands over. The soft-mask overrides do nothing when the graphics state has no soft
 * mask. The plain group overrides forward only when the base call left firstNode different from
 * lastNode.
 */
using Mivoza.Pdf.Rendering;
using System.ComponentModel;

namespace Mivoza.Pdf.Render.Pcl

{

	/// <summary>
	/// Render list that hands each drawing step to the tile renderer as soon as the base list has
	/// recorded it. Every override below follows the same three steps, and they must stay in that
	/// order.
	/// </summary>
	internal class TileRenderList : RenderCommandList

	{

		/// <summary>
		/// Set once in the constructor and passed unchanged on every RenderNodes call.
		/// </summary>
		private PdfRendererSettings settings;
		/// <summary>
		/// Receives every recorded step. Nothing here checks it for null, so a null renderer fails
		/// on the first drawing step, after the base list has already recorded that step.
		/// </summary>
		private PdfTileRenderer renderer;

		/// <summary>
		/// Initializes a new instance of the TileRenderList class.
		/// </summary>
		/// <param name="renderer">The tile renderer.</param>
		/// <param name="settings">The renderer settings.</param>
		internal TileRenderList(PdfTileRenderer renderer, PdfRendererSettings settings)

		{
			// Both references are kept as given for the life of the list; neither is checked here.
			this.renderer = renderer;
			this.settings = settings;
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddStrokePath(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			// The base call runs first so the step is already recorded when the renderer is
			// called.
			base.AddStrokePath(path, state, matrix);
			// The renderer receives lastNode as it stood before this step, together with the
			// settings given at construction.
			renderer.RenderNodes(this.lastNode, this.settings);
			// lastNode moves only after the renderer call, so the next step starts from the value
			// firstNode holds now.
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddFillPath(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool flag)
		{
			// fillMode and flag go only to the base call. The renderer sees nothing but the node
			// cursor and the settings.
			base.AddFillPath(path, state, matrix, fillMode, flag);
			this.renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddClipPath(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool flag)
		{
			// A clip step is forwarded in the same way as a drawing step, so the renderer gets it
			// before any step added after it.
			base.AddClipPath(path, state, matrix, fillMode, flag);
			this.renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddClipStrokePath(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.AddClipStrokePath(path, state, matrix);
			renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddEndClip()
		{
			// End-clip takes no arguments but still moves the cursor, so the renderer sees the
			// closing step in sequence with the steps before it.
			base.AddEndClip();
			this.renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddFillShading(Mivoza.Pdf.Rendering.Core.GraphicShading shading, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, bool flag)
		{
			// Shading fills follow the same record, forward, advance order as path fills.
			base.AddFillShading(shading, state, matrix, flag);
			this.renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddFillImage(Mivoza.Pdf.Rendering.Core.GraphicImage image, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.AddFillImage(image, state, matrix);
			renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddClipImageMask(Mivoza.Pdf.Rendering.Core.GraphicImage image, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.AddClipImageMask(image, state, matrix);
			renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddFillImageWithMask(Mivoza.Pdf.Rendering.Core.GraphicImage image, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.AddFillImageWithMask(image, state, matrix);
			renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddFillImageMask(Mivoza.Pdf.Rendering.Core.GraphicImage image, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.AddFillImageMask(image, state, matrix);
			renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddBeginPatternTile(Mivoza.Pdf.Rendering.Core.GraphicPattern pattern, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			// Begin and end of a pattern tile are forwarded separately, so any steps added between
			// them reach the renderer in between.
			base.AddBeginPatternTile(pattern, state, matrix);
			renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddEndPatternTile(Mivoza.Pdf.Rendering.Core.GraphicPattern pattern)
		{
			base.AddEndPatternTile(pattern);
			renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddRenderPattern(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, bool flag)
		{
			base.AddRenderPattern(path, state, matrix, flag);
			this.renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddBeginSoftMask(double[] values, PdfRenderingGraphicsState state)
		{

			// Without a SoftMask nothing is recorded, the renderer is not called and lastNode
			// stays unchanged.
			if (state.SoftMask != null)
			{
				// AddEndSoftMask makes the same SoftMask test. A begin and an end called with
				// states that agree on SoftMask are therefore either both forwarded or both
				// dropped.
				base.AddBeginSoftMask(values, state);
				this.renderer.RenderNodes(this.lastNode, this.settings);
				this.lastNode = this.firstNode;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddEndSoftMask(PdfRenderingGraphicsState state)

		{
			if (state.SoftMask != null)
			{
				base.AddEndSoftMask(state);
				renderer.RenderNodes(this.lastNode, this.settings);
				this.lastNode = this.firstNode;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddBeginGroup(double[] values, PdfRenderingGraphicsState state)
		{
			base.AddBeginGroup(values, state);

			// The base call does not always change firstNode. Forwarding only on a new
			// reference keeps the same value from reaching the renderer twice.
			if (!ReferenceEquals(this.lastNode, this.firstNode))
			{
				renderer.RenderNodes(this.lastNode, this.settings);
				this.lastNode = this.firstNode;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddEndGroup(PdfRenderingGraphicsState state)
		{
			// Same guard as AddBeginGroup: when the base call leaves firstNode equal to lastNode,
			// the renderer is not called and the cursor stays where it is.
			base.AddEndGroup(state);

			if (!ReferenceEquals(this.lastNode, this.firstNode))
			{
				this.renderer.RenderNodes(this.lastNode, this.settings);
				lastNode = this.firstNode;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddBeginTransparencyGroup(double[] values, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfTransparencyGroup group)
		{
            // Unlike the plain group overrides, transparency groups are forwarded without the
            // reference check. If the base call left firstNode unchanged, the renderer receives
            // the same node again.
            base.AddBeginTransparencyGroup(values, state, matrix, group);
			this.renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddEndTransparencyGroup()
		{
			// Closing a transparency group is forwarded unconditionally, matching its begin
			// override.
			base.AddEndTransparencyGroup();
			renderer.RenderNodes(lastNode, settings);
			lastNode = this.firstNode;
		}

		internal override void AddRenderType3Text(PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
            // Type 3 text is forwarded like any drawing step. This is the only override here
            // without the EditorBrowsable attribute.
            base.AddRenderType3Text(state, matrix);
			renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override int AddBeginType3Glyph(Mivoza.Pdf.Core.PdfStream stream, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfMatrix otherMatrix)
		{
            // The base result is kept, the renderer is given the step, and only then is the result
            // returned.
            var result = base.AddBeginType3Glyph(stream, state, matrix, otherMatrix);
			this.renderer.RenderNodes(this.lastNode, this.settings);
			this.lastNode = this.firstNode;

			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void AddEndType3Glyph(Mivoza.Pdf.Rendering.Core.Fonts.GlyphDisplayContext context)
		{
			// Closes the glyph opened by AddBeginType3Glyph. Any steps recorded in between through
			// these overrides have already reached the renderer by this point.
			base.AddEndType3Glyph(context);
			renderer.RenderNodes(lastNode, settings);
			lastNode = this.firstNode;
		}

	}

}
