using System;
using System.Collections.Generic;
using System.IO;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
	/// <summary>
	/// Pdf page renderer.
	/// </summary>
	public class PdfPageRenderer
	{
		#region Private Members

		/// <summary>
		/// Pdf page.
		/// </summary>
		private PdfPage _page;

		/// <summary>
		/// Page transformation matrix.
		/// </summary>
		private PdfMatrix _pageTransform;

		/// <summary>
		/// Page render node list.
		/// </summary>
		private PageRenderNodeBuilder _renderNdoeList;

		/// <summary>
		/// Cancellation variable.
		/// </summary>
		private volatile bool _cancelled;

		/// <summary>
		/// Active pdf graphic renderer.
		/// </summary>
		private IGraphicRenderer _graphicRenderer;

		#endregion

		/// <summary>
		/// Creates pdf page renderer.
		/// </summary>
		/// <param name="page">Pdf page.</param>
		public PdfPageRenderer(PdfPage page)
		{
			_page = page;
		}

		/// <summary>
		/// Gets or sets pdf grapic renderer.
		/// </summary>
		public IGraphicRenderer GraphicRenderer
		{
			get
			{
				return _graphicRenderer;
			}
			set
			{
				_graphicRenderer = value;
			}
		}

		/// <summary>
		/// Creates rendering surface.
		/// </summary>
		/// <param name="dpiX">Horizontal dpi.</param>
		/// <param name="dpiY">Vertical dpi.</param>
		/// <returns></returns>
		public T CreateRenderingSurface<T>(double dpiX, double dpiY) where T : PdfRenderingSurface, new()
		{
			// Size comes from the same bounds the page conversion uses, so a surface made here
			// fits the page at the same dpi; fractional widths are truncated by the int casts.
			var surfaceSize = GetPageImageSize(dpiX, dpiY);

			var surface = new T();

			surface.SetSize((int)surfaceSize.Width, (int)surfaceSize.Height);

			return surface;
		}

		/// <summary>
		/// Gets page image size.
		/// </summary>
		/// <returns></returns>
		public PdfSize GetPageImageSize(double dpi)
		{
			return GetPageImageSize(dpi, dpi);
		}

		/// <summary>
		/// Gets page image size.
		/// </summary>
		/// <returns></returns>
		public PdfSize GetPageImageSize(double dpiX, double dpiY)
		{
			var imageBox = GetPageImageBox(dpiX, dpiY);
			// The box is ordered X1, Y1, X2, Y2, so width is [2] - [0] and height is [3] - [1].
			return new PdfSize(imageBox[2] - imageBox[0], imageBox[3] - imageBox[1]);
		}

		/// <summary>
		/// Gets page image box.
		/// </summary>
		public int[] GetPageImageBox(double dpiX, double dpiY)
		{
			var imageBounds = CalculateImageBounds(dpiX, dpiY);
			return new int[4] { imageBounds.X1, imageBounds.Y1, imageBounds.X2, imageBounds.Y2 };
		}

		/// <summary>
		/// Calculates page image generation bounding box.
		/// </summary>
		/// <returns></returns>
		internal BoundingBox CalculateImageBounds(double dpiX, double dpiY)
		{
			// Falls back to the media box when the page has no crop box, so every conversion maps
			// the same page area.
			var cropBox = _page.CropBox;
			if (cropBox == null)
			{
				cropBox = _page.MediaBox;
			}

			var pageBbox = new BoundingBox(cropBox.LLX, cropBox.LLY, cropBox.URX, cropBox.URY);

			// Rebuilding the rectangle from the bounding box gives the transform below a box with
			// ordered corners whatever order the page stored them in.
			cropBox = new PdfStandardRectangle(pageBbox.X1, pageBbox.Y1, pageBbox.X2, pageBbox.Y2);

			//set page transformation matrix
			_pageTransform = new PdfMatrix();
			// PDF user space has 72 units per inch, so 144 dpi gives a scale of 2 and a 612 x 792
			// point page becomes 1224 x 1584 pixels.
			var kx = dpiX / 72.0;
			var ky = dpiY / 72.0;

			// Moving the top-left corner of the crop box to the origin first means that after the
			// y flip below the page starts at pixel row 0.
			_pageTransform.Translate(-cropBox.LLX, -cropBox.URY);
			// The negative y scale flips PDF's upward y axis into the downward rows of an image.
			_pageTransform.Multiply(PdfMatrix.ScaledMatrix(kx, -ky), true);
			// Rotation is applied last, after scaling, so a rotation of 90 or 270 swaps the width
			// and height of the result.
			_pageTransform.Multiply(PdfMatrix.RotatedMatrix(_page.Rotation), true);

			var transformedBounds = _pageTransform.TransformRectangle(cropBox.LLX, cropBox.LLY, cropBox.URX, cropBox.URY);
			var bbox = new BoundingBox(transformedBounds[0], transformedBounds[1], transformedBounds[2], transformedBounds[3]);

			return bbox;
		}

		/// <summary>
		/// Converts the page to image.
		/// </summary>
		/// <param name="settings">Renderer settings.</param>
		/// <returns></returns>
		public PdfSize ConvertPageToImage(PdfRendererSettings settings)
		{
			// This overload writes no stream and only fills the caller's surface, so both the
			// settings and a surface are required.
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			if (settings.RenderingSurface == null)
			{
				throw new ArgumentNullException("settings.RenderingSurface");
			}

			// A null stream skips encoding, so the format passed here is never used.
			return ConvertPageToImage(null, PdfPageImageFormat.Raw, settings);
		}

		/// <summary>
		/// Converts the page to image.
		/// </summary>
		/// <param name="resolution">Resolution.</param>
		/// <param name="stream">Stream.</param>
		/// <param name="pageImageFormat">Image format.</param>
		/// <returns></returns>
		public PdfSize ConvertPageToImage(double resolution, Stream stream, PdfPageImageFormat pageImageFormat)
		{
			var settings = new PdfRendererSettings();

			settings.DpiX = settings.DpiY = resolution;

			return ConvertPageToImage(stream, pageImageFormat, settings);
		}

		/// <summary>
		/// Converts the page to image.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="pageImageFormat">Image format.</param>
		/// <param name="settings">Rendering settings.</param>
		/// <returns></returns>
		public PdfSize ConvertPageToImage(Stream stream, PdfPageImageFormat pageImageFormat, PdfRendererSettings settings)
		{
			#region ++ Initialize rendering ++

			//get page box
			var cropBox = _page.CropBox;
			if (cropBox == null)
			{
				cropBox = _page.MediaBox;
			}

			// Null settings mean the defaults: 96 dpi, a white background and everything drawn.
			if (settings == null)
			{
				settings = new PdfRendererSettings();
			}

			var imageBounds = CalculateImageBounds(settings.DpiX, settings.DpiY);

			//create scan convertor
			var renderingSurface = settings.RenderingSurface;

			//render to a grayscale surface when black&white output is requested
			if (renderingSurface != null && renderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
			{
				renderingSurface = new PdfGrayscaleByteRenderingSurface(imageBounds.X1, imageBounds.Y1, imageBounds.X2 - imageBounds.X1, imageBounds.Y2 - imageBounds.Y1);
			}
			else if (renderingSurface == null)
			{
				// With no surface given, a fresh ARGB surface the size of the page is used, and it
				// is not reachable after the call unless a stream is written.
				renderingSurface = new PdfArgbIntRenderingSurface(imageBounds.X1, imageBounds.Y1, imageBounds.X2 - imageBounds.X1, imageBounds.Y2 - imageBounds.Y1);
			}

			// Fails before anything is drawn when the surface cannot hold the computed pixel size.
			if (!renderingSurface.CanHoldSize(imageBounds.X2 - imageBounds.X1, imageBounds.Y2 - imageBounds.Y1))
			{
				throw new ArgumentException("Rendering surface is too small for the page.");
			}

			// Bounds and both size fields must be set before drawing, because the encoders take
			// the pixel size from surfaceWidth and surfaceHeight.
			renderingSurface.Bounds = new BoundingBox(imageBounds);
			renderingSurface.surfaceWidth = imageBounds.X2 - imageBounds.X1;
			renderingSurface.surfaceHeight = imageBounds.Y2 - imageBounds.Y1;

			var imageData = new PdfTileRenderer(settings.EnableRenderingCache);
			imageData.GraphicRenderer = _graphicRenderer;
			imageData.Initialize(renderingSurface, imageBounds, cropBox, cropBox, settings, _page.Rotation);

			_renderNdoeList = new PageRenderNodeBuilder(_page);

			//create graphic capabilities dictionary
			var capabilities = _graphicRenderer != null ? _graphicRenderer.Capabilities : new Dictionary<string, string>();

			//parse graphic to list of preprared tasks
			var taskList = _renderNdoeList.Render(imageData, settings.DpiX / 72.0, settings.DpiY / 72.0, settings, capabilities);

			// Must come before the stream is written so that all queued drawing is on the surface
			// when it is read.
			imageData.Release();

			#endregion

			#region ++ Read image ++

			if (stream != null)
			{
				// Any format other than PNG or TIFF falls through to writing the raw surface data.
				switch (pageImageFormat)
				{
					case PdfPageImageFormat.Png:
						WritePngImage(renderingSurface, settings, stream);
						break;
					case PdfPageImageFormat.Tiff:
						WriteTiffImage(renderingSurface, settings, stream);
						break;
					case PdfPageImageFormat.Raw:
					default:
						renderingSurface.WriteBitmap(stream);
						break;
				}
			}

			#endregion

			// Returns the pixel size even when no stream was given.
			return new PdfSize((imageBounds.X2 - imageBounds.X1), (imageBounds.Y2 - imageBounds.Y1));
		}

		/// <summary>
		/// Converts pdf page to render list.
		/// </summary>
		/// <returns></returns>
		public PdfRenderList ConvertPageToRenderList()
		{
			return ConvertPageToRenderList(null);
		}

		/// <summary>
		/// Converts pdf page to render list.
		/// </summary>
		/// <returns></returns>
		public PdfRenderList ConvertPageToRenderList(PdfRendererSettings settings)
		{
			if (settings == null)
			{
				settings = new PdfRendererSettings();
			}

			// A new list is built on every call, so a stop request only reaches the conversion
			// that is running or the next one.
			_renderNdoeList = new PageRenderNodeBuilder(_page);

			// A stop requested before this point cancels this call; the flag is then cleared so
			// later calls on this renderer run normally.
			if (_cancelled)
			{
				_cancelled = false;
				return null;
			}

			var capabilities = _graphicRenderer != null ? _graphicRenderer.Capabilities : new Dictionary<string, string>();
			// No tile renderer and zero scales: the list is built independently of resolution and
			// is scaled when it is drawn later.
			var taskList = _renderNdoeList.Render(null, 0, 0, settings, capabilities);
			_cancelled = false;

			var renderList = new PdfRenderList(taskList);

			// Stores the rotation because drawing the list later needs it without the page.
			renderList.PageRotation = _page.Rotation;

			return renderList;
		}

		/// <summary>
		/// Cancels currently ongoing page to render list convertion.
		/// </summary>
		public void StopPageToRenderListConversion()
		{
			// Set before the queue is touched so a conversion checking the flag sees the stop,
			// even from another thread, since the field is volatile.
			_cancelled = true;

			if (_renderNdoeList != null)
			{
				_renderNdoeList.Stop();
			}
		}

		/// <summary>
		/// Renders PdfRenderList to image.
		/// </summary>
		/// <param name="renderList">Render list.</param>
		/// <param name="stream">Output stream.</param>
		/// <param name="settings">Rendering settibgs.</param>
		/// <returns></returns>
		public PdfSize ConvertRenderListToImage(PdfRenderList renderList, Stream stream, PdfPageImageFormat pageImageFormat, PdfRendererSettings settings)
		{
			//get page box
			var cropBox = _page.CropBox;
			if (cropBox == null)
			{
				cropBox = _page.MediaBox;
			}

			if (settings == null)
			{
				settings = new PdfRendererSettings();
			}

			var imageBounds = CalculateImageBounds(settings.DpiX, settings.DpiY);

			var renderingSurface = settings.RenderingSurface;

			//render to a grayscale surface when black&white output is requested
			if (renderingSurface != null && renderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
			{
				renderingSurface = new PdfGrayscaleByteRenderingSurface(imageBounds.X1, imageBounds.Y1, imageBounds.X2 - imageBounds.X1, imageBounds.Y2 - imageBounds.Y1);
			}
			else if (renderingSurface == null)
			{
				// The default surface here is RGBA bytes, unlike the ARGB int surface used when
				// converting the page directly.
				renderingSurface = new PdfRgbaByteRenderingSurface(imageBounds.X1, imageBounds.Y1, imageBounds.X2 - imageBounds.X1, imageBounds.Y2 - imageBounds.Y1);
			}

			if (!renderingSurface.CanHoldSize(imageBounds.X2 - imageBounds.X1, imageBounds.Y2 - imageBounds.Y1))
			{
				throw new ArgumentException("Rendering surface is too small for the page.");
			}

			renderingSurface.Bounds = new BoundingBox(imageBounds);
			renderingSurface.surfaceWidth = imageBounds.X2 - imageBounds.X1;
			renderingSurface.surfaceHeight = imageBounds.Y2 - imageBounds.Y1;

			// Unlike the page conversion, the rendering cache setting is not passed on here.
			var tileRenderer = new PdfTileRenderer();
			tileRenderer.GraphicRenderer = _graphicRenderer;
			tileRenderer.RenderSurface(renderingSurface, imageBounds, cropBox, cropBox, settings, renderList, _page.Rotation);

			if (stream != null)
			{
				switch (pageImageFormat)
				{
					case PdfPageImageFormat.Png:
						WritePngImage(renderingSurface, settings, stream);
						break;
					case PdfPageImageFormat.Tiff:
						WriteTiffImage(renderingSurface, settings, stream);
						break;
					case PdfPageImageFormat.Raw:
					default:
						renderingSurface.WriteBitmap(stream);
						break;
				}
			}

			return new PdfSize((imageBounds.X2 - imageBounds.X1), (imageBounds.Y2 - imageBounds.Y1));
		}

		/// <summary>
		/// Inserts image to stream.
		/// </summary>
		/// <param name="scanConvertor">Scon convertor.</param>
		/// <param name="settings">Settings.</param>
		/// <param name="stream">Output stream.</param>
		private void WritePngImage(PdfRenderingSurface scanConvertor, PdfRendererSettings settings, Stream stream)
		{
			// Eight bits per component unless black-and-white output was requested.
			var bitsPerComponent = 8;
			if (settings.RenderingSurface != null)
			{
				//change sacn convertor type if bppc has changed
				if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
				{
					bitsPerComponent = 1;

					// The grayscale pixels are binarized into the caller's black-and-white
					// surface, which then becomes the source of the encoded data.
					var blackWhiteScanConvertor = settings.RenderingSurface as PdfBlackWhiteByteRenderingSurface;

					blackWhiteScanConvertor.BinarizationFilter.Apply(scanConvertor as PdfGrayscaleByteRenderingSurface, blackWhiteScanConvertor);

					scanConvertor = blackWhiteScanConvertor;
				}
			}

			var imageEncoder = new PngEncoder(scanConvertor.surfaceWidth, scanConvertor.surfaceHeight, scanConvertor.OpenImageStream());
			imageEncoder.BitsPerComponent = bitsPerComponent;

			imageEncoder.Encode(stream);
		}

		/// <summary>
		/// Inserts image to stream.
		/// </summary>
		/// <param name="scanConvertor">Scon convertor.</param>
		/// <param name="settings">Settings.</param>
		/// <param name="stream">Output stream.</param>
		private void WriteTiffImage(PdfRenderingSurface scanConvertor, PdfRendererSettings settings, Stream stream)
		{
			// TIFF photometric interpretation 2 means RGB and 1 means grayscale with black as
			// zero.
			short photometricInterpretation = 2;
			int bitsPerComponent = 8;

			PdfStream pixelData = scanConvertor.OpenImageStream();

			if (scanConvertor.Type == PdfRenderingSurfaceType.GrayscaleByte)
			{
				photometricInterpretation = 1;
			}

			if (settings.RenderingSurface != null)
			{
				//change sacn convertor type if bppc has changed
				if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
				{
					bitsPerComponent = 1;

					var blackWhiteScanConvertor = settings.RenderingSurface as PdfBlackWhiteByteRenderingSurface;

					blackWhiteScanConvertor.BinarizationFilter.Apply(scanConvertor as PdfGrayscaleByteRenderingSurface, blackWhiteScanConvertor);

					scanConvertor = blackWhiteScanConvertor;

					// Black-and-white data is CCITT-compressed before it is placed in the TIFF.
					var ccittEncoder = new CcittEncoder(blackWhiteScanConvertor.surfaceWidth, blackWhiteScanConvertor.surfaceHeight, (Stream)blackWhiteScanConvertor.OpenImageStream());

					pixelData = ccittEncoder.Encode();
				}
			}

			var imageEncoder = new TiffEncoder(scanConvertor.Width, scanConvertor.Height, pixelData);
			// The dpi is truncated to whole numbers for the TIFF header, so 150.7 is stored as
			// 150.
			imageEncoder.DpiX = (int)settings.DpiX;
			imageEncoder.DpiY = (int)settings.DpiY;
			imageEncoder.PhotometricInterpretation = photometricInterpretation;
			// An alpha channel is written only when the surface reports one.
			imageEncoder.IncludeAlphaChannel = scanConvertor.HasAlphaChannel;
			imageEncoder.BitsPerComponent = bitsPerComponent;

			imageEncoder.Encode(stream);
		}

	}
}
