/*
 * Turns one PDF page into a list of rendering commands and returns that list's First node. Render
 * builds a page transform from the crop box (or media box) and the page rotation. The page's
 * content streams are then joined and parsed by a RenderingContentParser, and its events are
 * routed to the handlers here; each handler maps the current CTM into page space and appends
 * commands to the shared command list. Form XObjects, annotation appearances, soft masks, tiling
 * patterns and Type3 glyph procedures are parsed by nested parsers that register the same
 * handlers, so all output lands in one list. Stop ends parsing early, and rendering then returns
 * whatever was recorded so far.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// One instance serves one page. The page transform and command list are rebuilt on every
	/// Render call, but the stopped flag is not reset.
	/// </summary>
	internal class PdfPageRenderer
	{
		private PdfPage m_CurrentPage;
		/// <summary>
		/// Page transform that every handler multiplies onto the current CTM to get page-space
		/// coordinates. Render rebuilds it, and RenderGlyphProcedures swaps it out while a Type3
		/// glyph procedure is parsed.
		/// </summary>
		private PdfMatrix m_PreRenderingCTMReverse;
		/// <summary>
		/// Command list that every handler appends to; ProduceRenderNode replaces it on each call,
		/// and its First node is the render result.
		/// </summary>
		private RenderCommandList m_PclRenderer;
		/// <summary>
		/// Parsers currently parsing page or form content, kept so Stop can reach them; each is
		/// added before its parse and removed after.
		/// </summary>
		private List<RenderingContentParser> m_ActiveContentStreamRenderers;
		private PdfFontSubstitution m_FontSubstitutions;
		/// <summary>
		/// Set only by Stop and never cleared, so once stopped, later Render calls return null.
		/// </summary>
		private bool m_stopped;

		internal PdfPageRenderer(PdfPage page)
		{
			this.m_CurrentPage = page;
			this.m_ActiveContentStreamRenderers = new List<RenderingContentParser>();
			this.m_stopped = false;
		}

		/// <summary>
		/// Returns null without rendering when Stop was called earlier; otherwise returns the First
		/// node of the command list that ProduceRenderNode records.
		/// </summary>
		internal PdfRenderNode Render(PdfTileRenderer imageTileRenderer, double offsetX, double offsetY, PdfRendererSettings settings, Dictionary<string, string> properties)
		{
			PdfStandardRectangle pdfRectangle = this.m_CurrentPage.CropBox;

			if (pdfRectangle == null)
			{
				pdfRectangle = this.m_CurrentPage.MediaBox;
			}

			// The crop box is passed through BoundingBox and rebuilt from that box's X1/Y1/X2/Y2,
			// so the transform below uses the BoundingBox corners rather than the raw array
			// values.
			BoundingBox boundingBox = new BoundingBox(pdfRectangle.LLX, pdfRectangle.LLY, pdfRectangle.URX, pdfRectangle.URY);

			pdfRectangle = new PdfStandardRectangle(boundingBox.X1, boundingBox.Y1, boundingBox.X2, boundingBox.Y2);

			this.m_PreRenderingCTMReverse = new PdfMatrix();

			// Both scale factors are fixed at 1, so the only effect of the scaled matrix below is
			// the sign flip of the y axis.
			double scaleX = 1;
			double scaleY = 1;

			// The transform combines, in this order, a translation by (-LLX, -URY), a y-axis flip
			// and the page rotation, mapping PDF user space onto the page's top-left-based output
			// space.
			this.m_PreRenderingCTMReverse.Translate(-pdfRectangle.LLX, -pdfRectangle.URY);
			this.m_PreRenderingCTMReverse.Multiply(PdfMatrix.ScaledMatrix(scaleX, -scaleY), true);
			this.m_PreRenderingCTMReverse.Multiply(PdfMatrix.RotatedMatrix(this.m_CurrentPage.Rotation), true);

			PdfRenderNode node = null;

			if (this.m_stopped == false)
			{
				node = this.ProduceRenderNode(imageTileRenderer, offsetX, offsetY, settings, properties);
			}

			return node;
		}

		/// <summary>
		/// Sets the flag first, so the loops in ProduceRenderNode exit at their next check, then
		/// asks every parser that is parsing right now to stop.
		/// </summary>
		internal void Stop()
		{
			this.m_stopped = true;

			for (int i = 0; i < this.m_ActiveContentStreamRenderers.Count; i++)
			{
				this.m_ActiveContentStreamRenderers[i].Stop();
			}
		}

		/// <summary>
		/// Records page content first and annotations second, so annotation appearances end up
		/// after the page content in the command list. Each stop check returns the partial list
		/// instead of null.
		/// </summary>
		private PdfRenderNode ProduceRenderNode(PdfTileRenderer imageTileRenderer, double offsetX, double offsetY, PdfRendererSettings settings, Dictionary<string, string> properties)
		{
			this.m_FontSubstitutions = settings.FontSubstitution;

			PdfImageDecoderContext imageDecoderContext = null;
			imageDecoderContext = new PdfImageDecoderContext();
			// Only the presence of the property key matters; its value is never read.
			imageDecoderContext.DecodeForRendering = properties.ContainsKey("FastJpegHandling");

			// With a tile renderer, the commands go to a TileRenderList and image decoding is told
			// to use a buffer; without one, a plain RenderCommandList is used.
			if (imageTileRenderer != null)
			{
				imageDecoderContext.UseBuffer = true;
				this.m_PclRenderer = new TileRenderList(imageTileRenderer, settings);
			}
			else
			{
				this.m_PclRenderer = new RenderCommandList();
			}

			PdfStream contentStream = null;
			PdfCosArray contentArray = this.m_CurrentPage.CosDictionary[PdfNames.Contents] as PdfCosArray;

			if (contentArray != null)
			{
				// saving joined content to the stream
				contentStream = new PdfBlockStream();

				// A Contents array is joined into one block stream so the parser sees a single
				// program; non-stream entries are skipped. For two streams A and B, the parser
				// reads "A B".
				for (int i = 0; i < contentArray.Length; i++)
				{
					if (this.m_stopped)
					{
						return this.m_PclRenderer.First;
					}

					PdfCosStream stream = contentArray[i] as PdfCosStream;

					if (stream != null)
					{
						// The position of each stream's internal stream is saved and restored
						// around the copy, so reading the decoded data does not leave it moved.
						long position = stream.InternalStream.Position;

						stream.DecodedStream.WriteTo(contentStream);
						// The space separator keeps the last token of one stream from running into
						// the first token of the next.
						contentStream.WriteByte((byte)' ');
						stream.InternalStream.Position = position;
					}
				}
			}
			else
			{
				PdfCosStream contentCosStream = this.m_CurrentPage.CosDictionary[PdfNames.Contents] as PdfCosStream;

				if (contentCosStream != null)
				{
					contentStream = contentCosStream.DecodedStream;
				}
			}

			if (this.m_stopped)
			{
				return this.m_PclRenderer.First;
			}

			try
			{
				if (contentStream != null)
				{
					// A joined block stream is positioned at its end after the writes, so parsing
					// must start from offset 0.
					contentStream.Position = 0;
					RenderingContentParser contentRenderer = new RenderingContentParser();
					contentRenderer.fontSubstitution = this.m_FontSubstitutions;
					contentRenderer.ImageDecoderContext = imageDecoderContext;
					contentRenderer.Context = this.m_CurrentPage;
					contentRenderer.ErrorHandling = settings.ErrorHandling;

					// The parser is listed before parsing so a Stop during ParseContent can reach
					// it.
					this.m_ActiveContentStreamRenderers.Add(contentRenderer);

					this.RegisterEventHandlers(contentRenderer);
					contentRenderer.ParseContent(contentStream, true, true);
					this.UnregisterEventHandlers(contentRenderer);

					this.m_ActiveContentStreamRenderers.Remove(contentRenderer);
				}

				bool renderText = settings.RenderText;
				bool renderImages = settings.RenderImages;
				bool renderGraphics = settings.RenderGraphics;

				// While annotations render, all three content flags are forced on; the finally
				// block puts back the caller's values even when an annotation throws or a stop
				// returns early.
				settings.RenderText = true;
				settings.RenderImages = true;
				settings.RenderGraphics = true;

				try
				{
				for (int i = 0; i < this.m_CurrentPage.Annotations.Count; i++)
				{
					if (this.m_stopped)
					{
						return this.m_PclRenderer.First;
					}

					// Widgets render only when not hidden and only if RenderFormFields is set;
					// every other annotation type depends on RenderAnnotations alone.
					if (this.m_CurrentPage.Annotations[i].Type == PdfAnnotationType.Widget)
					{
						PdfFieldWidget widget = this.m_CurrentPage.Annotations[i] as PdfFieldWidget;

						if (widget.Visibility == PdfFieldWidgetVisibility.Hidden)
						{
							continue;
						}

						if (settings.RenderFormFields)
						{
							this.RenderAnnotation(this.m_CurrentPage.Annotations[i]);
						}
					}
					else if (settings.RenderAnnotations)
					{
						this.RenderAnnotation(this.m_CurrentPage.Annotations[i]);
					}
				}

				}
				finally
				{
					settings.RenderText = renderText;
					settings.RenderImages = renderImages;
					settings.RenderGraphics = renderGraphics;
				}
			}
			catch (PdfInvalidPageContentException)
			{
				// Content errors are swallowed unless the settings ask for them to be thrown; the
				// commands recorded before the error are still returned.
				if (settings.ErrorHandling == PdfRenderingErrorHandling.ThrowOnPageContentErrors)
				{
					throw;
				}
			}

			return this.m_PclRenderer.First;
		}

		/// <summary>
		/// Picks the annotation's normal appearance stream and draws it fitted to the annotation's
		/// Rect. A check widget uses its checked or unchecked appearance, following Checked.
		/// </summary>
		private void RenderAnnotation(PdfAnnotation annotation)
		{
			PdfCosStream appearanceStream = null;
			PdfCheckWidget checkWidget = annotation as PdfCheckWidget;

			if (checkWidget != null)
			{
				PdfAnnotationAppearance appearance = checkWidget.Checked ? checkWidget.CheckedStateNormalAppearance : checkWidget.UncheckedStateNormalAppearance;

				if (appearance != null)
				{
					appearanceStream = appearance.CosDictionary as PdfCosStream;
				}
			}
			else if (annotation.NormalAppearance != null)
			{
				appearanceStream = annotation.NormalAppearance.CosDictionary as PdfCosStream;
			}

			// Only non-check annotations with a positive-size visual rectangle get a generated
			// appearance. A check widget that has no appearance draws nothing.
			if (appearanceStream == null && checkWidget == null && annotation.VisualRectangle != null)
			{
				PdfVisualRectangle visualRectangle = annotation.VisualRectangle;

				if (visualRectangle.Width > 0 && visualRectangle.Height > 0)
				{
					annotation.CreateAppearance(true);

					if (annotation.NormalAppearance != null)
					{
						appearanceStream = annotation.NormalAppearance.CosDictionary as PdfCosStream;
					}
				}
			}

			if (appearanceStream != null)
			{
				PdfCosArray annotationRectangleArray = annotation.CosDictionary[PdfNames.Rect] as PdfCosArray;

				if (annotationRectangleArray != null)
				{
					double fieldRectX1 = annotationRectangleArray.GetElementAsNumber(0);
					double fieldRectY1 = annotationRectangleArray.GetElementAsNumber(1);
					double fieldRectX2 = annotationRectangleArray.GetElementAsNumber(2);
					double fieldRectY2 = annotationRectangleArray.GetElementAsNumber(3);

					double fieldRectWidth = fieldRectX2 - fieldRectX1;
					double fieldRectHeight = fieldRectY2 - fieldRectY1;

					PdfCosArray appearanceStreamBBoxArray = appearanceStream[PdfNames.BBox] as PdfCosArray;

					// Drawing is skipped when there is no BBox, when the Rect has zero width or
					// height, or when either Rect dimension is 65535 or more.
					if (appearanceStreamBBoxArray != null && fieldRectWidth != 0 && fieldRectHeight != 0 && fieldRectWidth < 65535 && fieldRectHeight < 65535)
					{
						double[] appearanceStreamBBox = new double[4];
						appearanceStreamBBox[0] = appearanceStreamBBoxArray.GetElementAsNumber(0);
						appearanceStreamBBox[1] = appearanceStreamBBoxArray.GetElementAsNumber(1);
						appearanceStreamBBox[2] = appearanceStreamBBoxArray.GetElementAsNumber(2);
						appearanceStreamBBox[3] = appearanceStreamBBoxArray.GetElementAsNumber(3);

						PdfCosArray appearanceStreamMatrixArray = appearanceStream[PdfNames.Matrix] as PdfCosArray;
						PdfMatrix appearanceStreamMatrix = appearanceStreamMatrixArray != null ? MatrixHelper.FromArray(appearanceStreamMatrixArray) : new PdfMatrix();

						// The BBox is transformed by the form /Matrix (identity when absent) and
						// then stretched onto the Rect. Example: Rect [100 200 300 250] and BBox
						// [0 0 100 25] give scale 2 and 2 and a translation of (100, 200). A
						// zero-width BBox gives a scale of 0.
						MatrixHelper.TransformRect(appearanceStreamMatrix, appearanceStreamBBox);

						double scaleX = appearanceStreamBBox[2] == appearanceStreamBBox[0] ? 0 : fieldRectWidth / (appearanceStreamBBox[2] - appearanceStreamBBox[0]);
						double scaleY = appearanceStreamBBox[3] == appearanceStreamBBox[1] ? 0 : fieldRectHeight / (appearanceStreamBBox[3] - appearanceStreamBBox[1]);

						double translateX = fieldRectX1 - appearanceStreamBBox[0] * scaleX;
						double translateY = fieldRectY1 - appearanceStreamBBox[1] * scaleY;

						// The appearance is drawn from a fresh graphics state, so nothing from the
						// page content's state carries over; only this CTM is set.
						PdfRenderingGraphicsState renderingState = new PdfRenderingGraphicsState();
						renderingState.CTM = new PdfMatrix(scaleX, 0, 0, scaleY, translateX, translateY);

						this.RenderFormXObject(appearanceStream, renderingState);
					}
				}
			}
		}

		/// <summary>
		/// Routes all twelve parser events to this renderer. Every nested parser registers the same
		/// set, so its output goes into the same command list.
		/// </summary>
		private void RegisterEventHandlers(RenderingContentParser renderer)
		{
			renderer.strokePathHandler += new StrokePathHandler(this.OnStrokePath);
			renderer.fillPathHandler += new FillPathHandler(this.OnFillPath);
			renderer.clipPathHandler += new PathHandler(this.OnClipPath);
			renderer.restoreClipHandler += new SimpleHandler(this.OnRestoreClip);
			renderer.shadingHandler += new ShadingHandler(this.OnShading);
			renderer.softMaskHandler += new GraphicsStateHandler(this.RenderSoftMask);
			renderer.imageHandler += new ImageHandler(this.OnImage);
			renderer.colorSpaceImageHandler += new ImageHandler(this.OnColorSpaceImage);
			renderer.embeddedImageHandler += new ImageHandler(this.OnEmbeddedImage);
			renderer.formHandler += new FormXObjectHandler(this.RenderFormXObject);
			renderer.tilingPatternHandler += new PatternHandler(this.OnTilingPattern);
			renderer.textHandler += new TextHandler(this.OnText);
		}

		/// <summary>
		/// Must mirror RegisterEventHandlers exactly. A delegate built again from the same instance
		/// and method compares equal, so each -= removes the matching handler.
		/// </summary>
		private void UnregisterEventHandlers(RenderingContentParser renderer)
		{
			renderer.strokePathHandler -= new StrokePathHandler(this.OnStrokePath);
			renderer.fillPathHandler -= new FillPathHandler(this.OnFillPath);
			renderer.clipPathHandler -= new PathHandler(this.OnClipPath);
			renderer.restoreClipHandler -= new SimpleHandler(this.OnRestoreClip);
			renderer.shadingHandler -= new ShadingHandler(this.OnShading);
			renderer.softMaskHandler -= new GraphicsStateHandler(this.RenderSoftMask);
			renderer.imageHandler -= new ImageHandler(this.OnImage);
			renderer.colorSpaceImageHandler -= new ImageHandler(this.OnColorSpaceImage);
			renderer.embeddedImageHandler -= new ImageHandler(this.OnEmbeddedImage);
			renderer.formHandler -= new FormXObjectHandler(this.RenderFormXObject);
			renderer.tilingPatternHandler -= new PatternHandler(this.OnTilingPattern);
			renderer.textHandler -= new TextHandler(this.OnText);
		}

		/// <summary>
		/// Nothing is emitted when the stroke color space is null. A pattern stroke becomes a clip
		/// to the stroke outline plus a paint of the pattern, and any other stroke is a plain
		/// stroke command.
		/// </summary>
		private void OnStrokePath(GraphicPath path, PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			CTMMatrix.Multiply(this.m_PreRenderingCTMReverse, true);

			if (currentState.StrokeColorSpace != null)
			{
				if (currentState.StrokeColorSpace.Type == PdfColorSpaceType.Pattern && currentState.StrokePattern != null)
				{
					if (currentState.StrokePattern.Shading != null)
					{
						double[] clip = this.m_PclRenderer.GetPathBounds(path, currentState, CTMMatrix, true);

						// The shading is drawn only when the stroke bounds have positive width and
						// height; a zero-area stroke emits nothing at all.
						if (clip[2] - clip[0] > 0 && clip[3] - clip[1] > 0)
						{
							// Clip, shading paint, AddEndClip and the ClipDepth decrement run as
							// one sequence here. Keep them together so the clip depth stays
							// balanced.
							this.m_PclRenderer.AddBeginGroup(clip, currentState);
							this.m_PclRenderer.AddClipStrokePath(path, currentState, CTMMatrix);
							// The shading receives the page transform alone, not CTMMatrix.
							this.m_PclRenderer.AddFillShading(currentState.StrokePattern.Shading, currentState, this.m_PreRenderingCTMReverse, false);
							this.m_PclRenderer.AddEndClip();
							currentState.ClipDepth -= 1;
							this.m_PclRenderer.AddEndGroup(currentState);
						}
					}
					else
					{
						this.m_PclRenderer.AddClipStrokePath(path, currentState, CTMMatrix);
						this.m_PclRenderer.AddRenderPattern(path, currentState, this.m_PreRenderingCTMReverse, true);
						this.m_PclRenderer.AddEndClip();
						currentState.ClipDepth -= 1;
					}
				}
				else
				{
					this.m_PclRenderer.AddStrokePath(path, currentState, CTMMatrix);
				}
			}
		}

		/// <summary>
		/// Same structure as OnStrokePath but for fills, with isText passed through to the bounds
		/// and clip. Unlike the stroke case, the shading group is emitted even when the bounds have
		/// zero area.
		/// </summary>
		private void OnFillPath(GraphicPath path, PdfRenderingGraphicsState currentState, PdfFillMode fillMode, bool isText)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			CTMMatrix.Multiply(this.m_PreRenderingCTMReverse, true);

			if (currentState.FillColorSpace != null)
			{
				if (currentState.FillColorSpace.Type == PdfColorSpaceType.Pattern && currentState.FillPattern != null)
				{
					if (currentState.FillPattern.Shading != null)
					{
						double[] clip = this.m_PclRenderer.GetPathBounds(path, currentState, CTMMatrix, isText);
						this.m_PclRenderer.AddBeginGroup(clip, currentState);
						this.m_PclRenderer.AddClipPath(path, currentState, CTMMatrix, fillMode, isText);
						this.m_PclRenderer.AddFillShading(currentState.FillPattern.Shading, currentState, this.m_PreRenderingCTMReverse, isText);
						this.m_PclRenderer.AddEndClip();
						currentState.ClipDepth = currentState.ClipDepth - 1;
						this.m_PclRenderer.AddEndGroup(currentState);
					}
					else
					{
						this.m_PclRenderer.AddClipPath(path, currentState, CTMMatrix, fillMode, isText);
						this.m_PclRenderer.AddRenderPattern(path, currentState, this.m_PreRenderingCTMReverse, isText);
						// AddEndClip and the ClipDepth decrement close the clip opened by
						// AddClipPath above. They must stay paired.
						this.m_PclRenderer.AddEndClip();
						currentState.ClipDepth = currentState.ClipDepth - 1;
					}
				}
				else
				{
					this.m_PclRenderer.AddFillPath(path, currentState, CTMMatrix, fillMode, isText);
				}
			}
		}

		/// <summary>
		/// Adds a clip in page space. The matching AddEndClip comes from OnRestoreClip, which the
		/// parser fires on graphics-state restore and RenderFormXObject calls after form content.
		/// </summary>
		private void OnClipPath(GraphicPath path, PdfRenderingGraphicsState currentState, PdfFillMode fillMode, bool isText)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			CTMMatrix.Multiply(this.m_PreRenderingCTMReverse, true);

			this.m_PclRenderer.AddClipPath(path, currentState, CTMMatrix, fillMode, isText);
		}

		private void OnRestoreClip()
		{
			this.m_PclRenderer.AddEndClip();
		}

		/// <summary>
		/// Handles a shading painted directly, with no path: the fill covers the current clip and
		/// receives the full page-space matrix.
		/// </summary>
		private void OnShading(GraphicShading shading, PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			CTMMatrix.Multiply(this.m_PreRenderingCTMReverse, true);

			this.m_PclRenderer.AddFillShading(shading, currentState, CTMMatrix, true);
		}

		/// <summary>
		/// The copy taken first keeps the CTM before it is combined with the page transform, and
		/// that copy is what AddFillImage receives. Meanwhile currentState.CTM itself is changed in
		/// place for the call's duration.
		/// </summary>
		private void OnImage(GraphicImage image, PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);

			// save original CTM
			PdfMatrix CTM = currentState.CTM;

			double m11 = CTM.M11;
			double m12 = CTM.M12;
			double m21 = CTM.M21;
			double m22 = CTM.M22;
			double tx = CTM.TX;
			double ty = CTM.TY;

			// currentState.CTM is the same object as CTM, so this changes the parser's state. The
			// restore below writes each component back instead of assigning a new matrix, so the
			// state keeps the same instance.
			CTM.Multiply(this.m_PreRenderingCTMReverse, true);

			this.m_PclRenderer.AddFillImage(image, currentState, CTMMatrix);

			// restore CTM
			CTM.M11 = m11;
			CTM.M12 = m12;
			CTM.M21 = m21;
			CTM.M22 = m22;
			CTM.TX = tx;
			CTM.TY = ty;
		}

		/// <summary>
		/// Same save, multiply and restore sequence as OnImage, but the image goes to
		/// AddFillImageWithMask.
		/// </summary>
		private void OnColorSpaceImage(GraphicImage image, PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);

			// save original CTM
			PdfMatrix CTM = currentState.CTM;

			double m11 = CTM.M11;
			double m12 = CTM.M12;
			double m21 = CTM.M21;
			double m22 = CTM.M22;
			double tx = CTM.TX;
			double ty = CTM.TY;

			CTM.Multiply(this.m_PreRenderingCTMReverse, true);

			this.m_PclRenderer.AddFillImageWithMask(image, currentState, CTMMatrix);

			// restore CTM
			CTM.M11 = m11;
			CTM.M12 = m12;
			CTM.M21 = m21;
			CTM.M22 = m22;
			CTM.TX = tx;
			CTM.TY = ty;
		}

		/// <summary>
		/// Same save, multiply and restore sequence as OnImage, but the image goes to
		/// AddFillImageMask.
		/// </summary>
		private void OnEmbeddedImage(GraphicImage image, PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);

			// save original CTM
			PdfMatrix CTM = currentState.CTM;

			double m11 = CTM.M11;
			double m12 = CTM.M12;
			double m21 = CTM.M21;
			double m22 = CTM.M22;
			double tx = CTM.TX;
			double ty = CTM.TY;

			CTM.Multiply(this.m_PreRenderingCTMReverse, true);

			this.m_PclRenderer.AddFillImageMask(image, currentState, CTMMatrix);

			// restore CTM
			CTM.M11 = m11;
			CTM.M12 = m12;
			CTM.M21 = m21;
			CTM.M22 = m22;
			CTM.TX = tx;
			CTM.TY = ty;
		}

		/// <summary>
		/// Renders a form XObject in nested order: begin blend layer, begin transparency group,
		/// clip to BBox, parse content, restore clip, end group, end layer. A form without a BBox
		/// array draws nothing.
		/// </summary>
		private void RenderFormXObject(PdfCosStream formXObjectStream, PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			PdfFormXObject formXObject = new PdfFormXObject(formXObjectStream);

			PdfMatrix formMatrix = formXObject.Matrix;

			if (formMatrix != null)
			{
				// The form /Matrix is combined with the caller's CTM, so form-space coordinates
				// map into the caller's user space.
				CTMMatrix.Multiply(formMatrix, false);
			}

			// new rendering graphics state for Form XObject.
			PdfRenderingGraphicsState newState = new PdfRenderingGraphicsState(currentState);
			newState.ShadingFillAsPattern = true;
			newState.CTM = CTMMatrix;

			PdfCosArray bboxArray = formXObjectStream[PdfNames.BBox] as PdfCosArray;

			if (bboxArray != null)
			{
				double[] bbox = CosArrayConverter.ToDoubleArray(bboxArray);

				// A BBox of exactly 32768 32768 -32768 -32768 (minimum corner above the maximum)
				// returns before anything is emitted.
				if (bbox[0] == 32768 && bbox[1] == 32768 && bbox[2] == -32768 && bbox[3] == -32768)
				{
					return;
				}

				if (bbox.Length >= 4)
				{
					// The clip rectangle is built before any TransformRect call, while bbox is
					// still in form space, because OnClipPath applies newState.CTM and the page
					// transform itself.
					GraphicPath clip = this.CreateRectanglePath(bbox);

					// A blend layer opens only for a non-Normal blend mode or a soft mask.
					// RenderSoftMask clears both on the state it passes in, so mask content gets
					// no layer of its own.
					if (currentState.BlendMode != PdfBlendMode.Normal || currentState.SoftMask != null)
					{
						MatrixHelper.TransformRect(CTMMatrix, bbox);
						this.BeginBlendLayer(bbox, newState);
					}

					PdfTransparencyGroup group = formXObject.TransparencyGroup as PdfTransparencyGroup;

					if (group != null)
					{
						// When the blend mode is not Normal or a soft mask is set, the bbox was
						// already passed through TransformRect for the blend layer above. This
						// guard keeps it from being transformed a second time.
						if (currentState.BlendMode == PdfBlendMode.Normal && currentState.SoftMask == null)
						{
							MatrixHelper.TransformRect(CTMMatrix, bbox);
						}
						this.BeginTransparencyGroup(bbox, newState, group);
					}

					// Clipping to the BBox keeps form content inside it; the OnRestoreClip after
					// parsing closes this clip.
					this.OnClipPath(clip, newState, PdfFillMode.AltenateMode, false);
					RenderingContentParser contentRenderer = new RenderingContentParser(newState);
					contentRenderer.fontSubstitution = this.m_FontSubstitutions;
					contentRenderer.Context = new PdfFormXObject(formXObjectStream);

					this.m_ActiveContentStreamRenderers.Add(contentRenderer);

					this.RegisterEventHandlers(contentRenderer);

					try
					{
						contentRenderer.ParseContent(formXObjectStream.DecodedStream, true, false);
					}
					catch (PdfInvalidPageContentException)
					{
						// error during rendering Form XObject content
					}

					// HandleEndParsing runs even after a swallowed error, before the handlers are
					// detached.
					contentRenderer.HandleEndParsing();
					this.UnregisterEventHandlers(contentRenderer);
					this.m_ActiveContentStreamRenderers.Remove(contentRenderer);

					this.OnRestoreClip();

					if (group != null)
					{
						// Ending the group before the blend layer mirrors the order they were
						// opened in.
						this.EndTransparencyGroup();
					}

					if (currentState.BlendMode != PdfBlendMode.Normal || currentState.SoftMask != null)
					{
						this.EndBlendLayer(currentState);
					}
				}
			}
		}

		/// <summary>
		/// Records the soft mask's form between begin and end mask commands. This is registered as
		/// the parser's soft-mask event handler.
		/// </summary>
		private void RenderSoftMask(PdfRenderingGraphicsState currentState)
		{
			if (currentState.SoftMask != null)
			{
				PdfCosArray bboxArray = currentState.SoftMask.Mask.CosDictionary[PdfNames.BBox] as PdfCosArray;
				double[] bbox = CosArrayConverter.ToDoubleArray(bboxArray);

				PdfMatrix ctmMatrix = new PdfMatrix(currentState.CTM);

				if (currentState.SoftMask.Mask.Matrix != null)
				{
					ctmMatrix.Multiply(currentState.SoftMask.Mask.Matrix, false);
				}

				// The mask BBox goes through the CTM combined with the mask /Matrix, then through
				// the page transform, so AddBeginSoftMask gets page-space bounds.
				MatrixHelper.TransformRect(ctmMatrix, bbox);
				MatrixHelper.TransformRect(this.m_PreRenderingCTMReverse, bbox);

				this.m_PclRenderer.AddBeginSoftMask(bbox, currentState);

				// The mask content is drawn with no soft mask, Normal blending and full opacity,
				// so the state that owns the mask does not affect how the mask itself is painted.
				PdfRenderingGraphicsState renderingState = new PdfRenderingGraphicsState(currentState);
				renderingState.SoftMask = null;
				renderingState.BlendMode = PdfBlendMode.Normal;
				renderingState.FillAlpha = 1;
				renderingState.StrokeAlpha = 1;

				PdfGroupXObject transparencyGroup = currentState.SoftMask.Mask.TransparencyGroup;

				// The mask's transparency group is held aside during the nested render and put
				// back afterwards.
				currentState.SoftMask.Mask.TransparencyGroup = null;
				this.RenderFormXObject(currentState.SoftMask.Mask.CosDictionary as PdfCosStream, renderingState);
				currentState.SoftMask.Mask.TransparencyGroup = transparencyGroup;

				this.m_PclRenderer.AddEndSoftMask(currentState);
			}
		}

		/// <summary>
		/// Builds a closed five-item path over the corners (x1,y1), (x2,y1), (x2,y2), (x1,y2), with
		/// a final item that carries no points. Only indexes 0 to 3 of bbox are read.
		/// </summary>
		private GraphicPath CreateRectanglePath(double[] bbox)
		{
			GraphicPathItem item = new GraphicPathItem { ItemCommand = 1, Points = new double[] { bbox[0], bbox[1] } };
			GraphicPath path = new GraphicPath(item);

			item = new GraphicPathItem { ItemCommand = 2, Points = new double[] { bbox[2], bbox[1] } };
			path.AppendItem(item);

			item = new GraphicPathItem { ItemCommand = 2, Points = new double[] { bbox[2], bbox[3] } };
			path.AppendItem(item);

			item = new GraphicPathItem { ItemCommand = 2, Points = new double[] { bbox[0], bbox[3] } };
			path.AppendItem(item);

			item = new GraphicPathItem { ItemCommand = 6, Points = new double[0] };
			path.AppendItem(item);

			return path;
		}

		/// <summary>
		/// Opens a pattern tile in the command list; everything recorded until EndTilingPattern
		/// belongs to that tile.
		/// </summary>
		private void BeginTilingPattern(GraphicPattern pattern, PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			CTMMatrix.Multiply(this.m_PreRenderingCTMReverse, true);

			this.m_PclRenderer.AddBeginPatternTile(pattern, currentState, CTMMatrix);
		}

		private void EndTilingPattern(GraphicPattern pattern)
		{
			this.m_PclRenderer.AddEndPatternTile(pattern);
		}

		/// <summary>
		/// Records the tile content of a tiling pattern and attaches the pattern to the fill or
		/// stroke slot. A PatternType other than 1 does nothing; a missing PatternType counts as 1.
		/// </summary>
		private void OnTilingPattern(PdfCosDictionary cosDictionary, PdfRenderingGraphicsState currentState, bool isStroke)
		{
			int type = (int)cosDictionary.GetKeyValueAsNumber(PdfNames.PatternType, 1);

			if (type == 1)
			{
				PdfTilingPattern tilingPattern = null;

				// A PaintType of 1 (or none given) makes a colored pattern; any other value makes
				// an uncolored one. The object serves here only to supply PatternContainer as the
				// parse context.
				int paintType = (int)cosDictionary.GetKeyValueAsNumber(PdfNames.PaintType, 1);

				if (paintType == 1)
				{
					tilingPattern = new PdfColoredTilingPattern(1, 1);
				}
				else
				{
					tilingPattern = new PdfUncoloredTilingPattern(1, 1);
				}

				tilingPattern.PatternContainer = new PdfFormXObject(cosDictionary as PdfCosStream);

				GraphicPattern pattern = new GraphicPattern();

				// A missing XStep or YStep becomes 0; a missing /Matrix becomes the identity.
				pattern.XStep = cosDictionary.GetKeyValueAsNumber(PdfNames.XStep, 0);
				pattern.YStep = cosDictionary.GetKeyValueAsNumber(PdfNames.YStep, 0);
				pattern.Matrix = new PdfMatrix();

				double[] matrix = { 1, 0, 0, 1, 0, 0 };
				PdfCosArray transformationMatrix = cosDictionary[PdfNames.Matrix] as PdfCosArray;

				if (transformationMatrix != null)
				{
					matrix = CosArrayConverter.ToDoubleArray(transformationMatrix);
				}

				PdfMatrix PCTM = new PdfMatrix(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]);

				pattern.Matrix.Multiply(PCTM, false);

				// The tile is parsed from a fresh state whose CTM is the pattern matrix alone, not
				// the page CTM, so tile content is recorded in pattern space.
				PdfRenderingGraphicsState renderingState = new PdfRenderingGraphicsState();
				renderingState.CTM = new PdfMatrix(pattern.Matrix);

				PdfCosArray bboxArray = cosDictionary[PdfNames.BBox] as PdfCosArray;

				if (bboxArray != null)
				{
					double[] bbox = CosArrayConverter.ToDoubleArray(bboxArray);
					// Tile content is recorded only when BBox has at least four numbers.
					if (bbox.Length >= 4)
					{
						pattern.Bbox = bbox;

						this.BeginTilingPattern(pattern, renderingState);
						RenderingContentParser contentRenderer = new RenderingContentParser(renderingState);
						contentRenderer.Context = tilingPattern.PatternContainer;
						this.RegisterEventHandlers(contentRenderer);
						contentRenderer.ParseContent((cosDictionary as PdfCosStream).DecodedStream, true, true);
						this.UnregisterEventHandlers(contentRenderer);

						this.EndTilingPattern(pattern);
					}
				}

				// The pattern is attached even when no tile was recorded, so later fills or
				// strokes with this state still take the pattern branch in OnFillPath or
				// OnStrokePath.
				if (isStroke)
				{
					currentState.StrokePattern = pattern;
				}
				else
				{
					currentState.FillPattern = pattern;
				}
			}
		}

		/// <summary>
		/// Text becomes ordinary path commands, except Type3 fonts, whose glyph procedures are
		/// parsed and followed by a Type3 text command.
		/// </summary>
		private void OnText(PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			CTMMatrix.Multiply(this.m_PreRenderingCTMReverse, true);

			if (currentState.Font.Font.Program.FontFormat == FontProgramFormat.Type3)
			{
				this.RenderGlyphProcedures(currentState);
				this.m_PclRenderer.AddRenderType3Text(currentState, CTMMatrix);
			}
			else
			{
				PdfMatrix textRenderingMatrix = null;

				GraphicPath allGlyphsPaths = new GraphicPath();

				for (int i = 0; i < currentState.GlyphDisplayContexts.Count; i++)
				{
					// Each glyph's text matrix keeps the font-size matrix but has its translation
					// replaced by the glyph's position.
					textRenderingMatrix = new PdfMatrix(currentState.PreviousFontSizeMatrix);
					textRenderingMatrix.TX = currentState.GlyphDisplayContexts[i].X;
					textRenderingMatrix.TY = currentState.GlyphDisplayContexts[i].Y;

					// Glyphs without vector outlines contribute nothing to the combined path.
					if (currentState.GlyphDisplayContexts[i].VectorGlyph != null)
					{
						for (int j = 0; j < currentState.GlyphDisplayContexts[i].VectorGlyph.Paths.Count; j++)
						{
							GraphicPath glyphPath = new GraphicPath(currentState.GlyphDisplayContexts[i].VectorGlyph.Paths[j]);

							glyphPath.Transform(textRenderingMatrix);
							// Each subpath starts with a move to the glyph origin and is closed,
							// so glyphs do not join into one another when appended.
							glyphPath.PrependMoveTo(textRenderingMatrix.TX, textRenderingMatrix.TY);
							glyphPath.ClosePath();

							allGlyphsPaths.AppendPath(glyphPath);
						}
					}
				}

				// The first item of the combined path is dropped before it is painted.
				allGlyphsPaths.RemoveFirstItem();

				// Fill, stroke and clip run in the order the mode names. Modes not listed here
				// emit nothing, and every fill uses AltenateMode.
				switch (currentState.TextRenderingMode)
				{
					case PdfTextRenderingMode.FillText:
						this.OnFillPath(allGlyphsPaths, currentState, PdfFillMode.AltenateMode, true);
						break;

					case PdfTextRenderingMode.StrokeText:
						this.OnStrokePath(allGlyphsPaths, currentState);
						break;

					case PdfTextRenderingMode.FillThanStrokeText:
						this.OnFillPath(allGlyphsPaths, currentState, PdfFillMode.AltenateMode, true);
						this.OnStrokePath(allGlyphsPaths, currentState);
						break;

					case PdfTextRenderingMode.FillThanClipText:
						this.OnFillPath(allGlyphsPaths, currentState, PdfFillMode.AltenateMode, true);
						this.OnClipPath(allGlyphsPaths, currentState, PdfFillMode.AltenateMode, true);
						break;

					case PdfTextRenderingMode.StrokeThanClipText:
						this.OnStrokePath(allGlyphsPaths, currentState);
						this.OnClipPath(allGlyphsPaths, currentState, PdfFillMode.AltenateMode, true);
						break;

					case PdfTextRenderingMode.FillThanStrokeThanClipText:
						this.OnFillPath(allGlyphsPaths, currentState, PdfFillMode.AltenateMode, true);
						this.OnStrokePath(allGlyphsPaths, currentState);
						this.OnClipPath(allGlyphsPaths, currentState, PdfFillMode.AltenateMode, true);
						break;

					case PdfTextRenderingMode.ClipText:
						this.OnClipPath(allGlyphsPaths, currentState, PdfFillMode.AltenateMode, true);
						break;
				}
			}
		}

		/// <summary>
		/// Parses each Type3 glyph procedure into the command list, between begin and end glyph
		/// commands. Glyphs with no procedure stream are skipped.
		/// </summary>
		private void RenderGlyphProcedures(PdfRenderingGraphicsState currentState)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			CTMMatrix.Multiply(this.m_PreRenderingCTMReverse, true);

			PdfMatrix textRenderingMatrix = null;
			PdfMatrix lastCTM = null;
			Type3FontProgram font = currentState.Font.Font.Program as Type3FontProgram;
			PdfContentStreamContainer container = new PdfContentStreamContainer(currentState.FontDictionary as PdfCosDictionaryContainer);

			// A font dictionary without Resources gets the page's Resources written into it, so
			// names inside glyph procedures can resolve; this changes the font dictionary itself.
			if (currentState.FontDictionary[PdfNames.Resources] == null)
			{
				currentState.FontDictionary[PdfNames.Resources] = this.m_CurrentPage.CosDictionary[PdfNames.Resources];
			}

			for (int i = 0; i < currentState.GlyphDisplayContexts.Count; i++)
			{
				textRenderingMatrix = new PdfMatrix(currentState.PreviousFontSizeMatrix);
				textRenderingMatrix.TX = currentState.GlyphDisplayContexts[i].X;
				textRenderingMatrix.TY = currentState.GlyphDisplayContexts[i].Y;
				PdfMatrix glyphMatrix = new PdfMatrix(textRenderingMatrix);
				glyphMatrix.Multiply(CTMMatrix, true);

				// Only the fractional part of each translation is kept, snapped down to a multiple
				// of 0.2. Example: TX 12.37 gives (0.371 × 5 = 1.855 → 1) / 5 = 0.2, and TX 5.99
				// gives 4 / 5 = 0.8.
				glyphMatrix.TX = (int)((glyphMatrix.TX - Math.Floor(glyphMatrix.TX) + 0.001) * 5) / 5.0;
				glyphMatrix.TY = (int)((glyphMatrix.TY - Math.Floor(glyphMatrix.TY) + 0.001) * 5) / 5.0;

				glyphMatrix.Multiply(font.Type3FontMatrix);

				PdfStream glyphStream = font.GetGlyphStream(currentState.GlyphDisplayContexts[i].GlyphIndex);

				if (glyphStream != null)
				{
					// The glyph stream is rewound before AddBeginType3Glyph and again before parsing, so
					// each reader starts at offset 0.
					glyphStream.Position = 0;

					this.m_PclRenderer.AddBeginType3Glyph(glyphStream, currentState, this.m_PreRenderingCTMReverse, glyphMatrix);

					// While the glyph is parsed, every handler multiplies by this glyph matrix
					// instead of the page transform, so glyph content is recorded in the glyph's
					// own frame. The page transform is restored right after parsing.
					lastCTM = this.m_PreRenderingCTMReverse;
					this.m_PreRenderingCTMReverse = glyphMatrix;

					RenderingContentParser contentRenderer = new RenderingContentParser();
					contentRenderer.Context = container;
					this.RegisterEventHandlers(contentRenderer);

					glyphStream.Position = 0;
					contentRenderer.ParseContent(glyphStream, true, true);

					this.UnregisterEventHandlers(contentRenderer);

					this.m_PreRenderingCTMReverse = lastCTM;

					this.m_PclRenderer.AddEndType3Glyph(currentState.GlyphDisplayContexts[i]);
				}
			}
		}

		/// <summary>
		/// Opens a transparency group over a bbox the caller has already mapped into user space.
		/// Only the page transform is applied here, on a copy.
		/// </summary>
		private void BeginTransparencyGroup(double[] groupBBox, PdfRenderingGraphicsState currentState, PdfTransparencyGroup group)
		{
			PdfMatrix CTMMatrix = new PdfMatrix(currentState.CTM);
			CTMMatrix.Multiply(this.m_PreRenderingCTMReverse, true);

			// The bbox is copied so the caller's array is left as it was, whatever TransformRect
			// does with it. RenderFormXObject still uses its own bbox afterwards.
			double[] bbox = new double[groupBBox.Length];
			Array.Copy(groupBBox, bbox, groupBBox.Length);

			MatrixHelper.TransformRect(this.m_PreRenderingCTMReverse, bbox);

			this.m_PclRenderer.AddBeginTransparencyGroup(bbox, currentState, CTMMatrix, group);
		}

		private void EndTransparencyGroup()
		{
			this.m_PclRenderer.AddEndTransparencyGroup();
		}

		/// <summary>
		/// Opens a blend group over a copy of the user-space bbox mapped through the page
		/// transform. RenderFormXObject pairs it with EndBlendLayer after the form content.
		/// </summary>
		private void BeginBlendLayer(double[] layerBBox, PdfRenderingGraphicsState currentState)
		{
			double[] bbox = new double[layerBBox.Length];
			Array.Copy(layerBBox, bbox, layerBBox.Length);

			MatrixHelper.TransformRect(this.m_PreRenderingCTMReverse, bbox);

			this.m_PclRenderer.AddBeginGroup(bbox, currentState);
		}

		/// <summary>
		/// Closes the group opened by BeginBlendLayer, using the caller's state rather than the
		/// form's state.
		/// </summary>
		private void EndBlendLayer(PdfRenderingGraphicsState currentState)
		{
			this.m_PclRenderer.AddEndGroup(currentState);
		}
	}
}
