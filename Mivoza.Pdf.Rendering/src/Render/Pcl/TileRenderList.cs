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

		private PdfRendererSettings settings;
		private PdfTileRenderer renderer;

		/// <summary>
		/// Initializes a new instance of the TileRenderList class.
		/// </summary>
		/// <param name="renderer">The tile renderer.</param>
		/// <param name="settings">The renderer settings.</param>
		internal TileRenderList(PdfTileRenderer renderer, PdfRendererSettings settings)

		{
			this.renderer = renderer;
			this.settings = settings;
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void OrderDrive(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			// The base call runs first so the step is already recorded when the renderer is
			// called.
			base.OrderDrive(path, state, matrix);
			// The renderer receives lastUri as it stood before this step, together with the
			// settings given at construction.
			renderer.RenderNodes(this.lastUri, this.settings);
			// lastUri moves only after the renderer call, so the next step starts from the value
			// activeValues holds now.
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void ChangeToolbar(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool flag)
		{
			base.ChangeToolbar(path, state, matrix, fillMode, flag);
			this.renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void InsertClient(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool flag)
		{
			base.InsertClient(path, state, matrix, fillMode, flag);
			this.renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void CheckQueue(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.CheckQueue(path, state, matrix);
			renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void OrderProcess()
		{
			base.OrderProcess();
			this.renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void RegisterXmlFile(Mivoza.Pdf.Rendering.Core.GraphicShading shading, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, bool flag)
		{
			base.RegisterXmlFile(shading, state, matrix, flag);
			this.renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void InsertActivity(Mivoza.Pdf.Rendering.Core.GraphicImage image, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.InsertActivity(image, state, matrix);
			renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void ReplaceDatabase(Mivoza.Pdf.Rendering.Core.GraphicImage image, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.ReplaceDatabase(image, state, matrix);
			renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void SelectConfig(Mivoza.Pdf.Rendering.Core.GraphicImage image, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.SelectConfig(image, state, matrix);
			renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void HidePage(Mivoza.Pdf.Rendering.Core.GraphicImage image, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.HidePage(image, state, matrix);
			renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void ToggleDrive(Mivoza.Pdf.Rendering.Core.GraphicPattern pattern, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
			base.ToggleDrive(pattern, state, matrix);
			renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void OpenDialog(Mivoza.Pdf.Rendering.Core.GraphicPattern pattern)
		{
			base.OpenDialog(pattern);
			renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void CleanStub(Mivoza.Pdf.Rendering.Core.GraphicPath path, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, bool flag)
		{
			base.CleanStub(path, state, matrix, flag);
			this.renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void LoadSolution(double[] values, PdfRenderingGraphicsState state)
		{

			// Without an OrderIcon nothing is recorded, the renderer is not called and lastUri
			// stays unchanged.
			if (state.SoftMask != null)
			{
				base.LoadSolution(values, state);
				this.renderer.RenderNodes(this.lastUri, this.settings);
				this.lastUri = this.activeValues;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void NavigateTreeNode(PdfRenderingGraphicsState state)

		{
			if (state.SoftMask != null)
			{
				base.NavigateTreeNode(state);
				renderer.RenderNodes(this.lastUri, this.settings);
				this.lastUri = this.activeValues;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void RegisterBookmark(double[] values, PdfRenderingGraphicsState state)
		{
			base.RegisterBookmark(values, state);

			// The base call does not always change activeValues. Forwarding only on a new
			// reference keeps the same value from reaching the renderer twice.
			if (!ReferenceEquals(this.lastUri, this.activeValues))
			{
				renderer.RenderNodes(this.lastUri, this.settings);
				this.lastUri = this.activeValues;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void PublishNode(PdfRenderingGraphicsState state)
		{
			base.PublishNode(state);

			if (!ReferenceEquals(this.lastUri, this.activeValues))
			{
				this.renderer.RenderNodes(this.lastUri, this.settings);
				lastUri = this.activeValues;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void HideOptions(double[] values, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfTransparencyGroup group)
		{
            base.HideOptions(values, state, matrix, group);
			this.renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void ViewConnection()
		{
			base.ViewConnection();
			renderer.RenderNodes(lastUri, settings);
			lastUri = this.activeValues;
		}

		internal override void DisableAssistant(PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix)
		{
            base.DisableAssistant(state, matrix);
			renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override int HideActivity(Mivoza.Pdf.Core.PdfStream stream, PdfRenderingGraphicsState state, Mivoza.Pdf.Graphics.PdfMatrix matrix, Mivoza.Pdf.Graphics.PdfMatrix otherMatrix)
		{
            // The base result is kept, the renderer is given the step, and only then is the result
            // returned.
            var result = base.HideActivity(stream, state, matrix, otherMatrix);
			this.renderer.RenderNodes(this.lastUri, this.settings);
			this.lastUri = this.activeValues;

			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void ChangeDatabase(Mivoza.Pdf.Rendering.Core.Fonts.GlyphDisplayContext context)
		{
			base.ChangeDatabase(context);
			renderer.RenderNodes(lastUri, settings);
			lastUri = this.activeValues;
		}

	}

}
