using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Rendering.Imaging;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
	public class PdfDocumentRenderer
	{
		private PdfFixedDocument document;

		/// <summary>
		/// Initializes a new instance of the PdfDocumentRendering class for the given PdfFixedDocument.
		/// </summary>
		/// <param name="document">The PdfFixedDocument to add to the Document Rendering.</param>
		/// <exception cref="ArgumentNullException">
		/// If the document parameter is null.
		/// </exception>
		public PdfDocumentRenderer(PdfFixedDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			this.document = document;
		}

		/// <summary>
		/// Converts all pages of a fixed document into one multipage image Stream.
		/// </summary>
		/// <param name="settings">Rendering settings.
		/// </param>
		/// <param name="output">Stream in which the image is to be saved.
		/// </param>
		public void ConvertToMultipageImage(PdfRendererSettings settings, Stream output)
		{
			// construct page range string
			string pageRange = "0-" + (this.document.Pages.Count - 1).ToString(CultureInfo.InvariantCulture);
			this.ConvertToMultipageImage(pageRange, settings, output);
		}

		/// <summary>
		/// Converts specified pages of a fixed document into one multipage image Stream.
		/// </summary>
		/// <param name="pageRange">Page range string that specifies pages to convert. Valid syntax is: 
		/// 1,3,5-12
		/// Page indexes start at 0, so passing integral 3 means page #4, not 3.
		/// </param>
		/// <param name="settings">Rendering settings.
		/// </param>
		/// <param name="output">Stream in which the image is to be saved.
		/// </param>
		public void ConvertToMultipageImage(string pageRange, PdfRendererSettings settings, Stream output)
		{
			if (string.IsNullOrEmpty(pageRange))
			{
				throw new ArgumentNullException("pageRange");
			}
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}

			// Page numbers are not checked against the page count here; an index past the last
			// page fails once it is used.
			int[] pages = this.ParsePageRange(pageRange);

			short photometricInterpretation = 2; // RGB
			int bitsPerSample = 8;
			bool indexed = false;
			int renderingType = 0;
			// Bytes per pixel for each surface type, used only to compare the size of the current
			// surface with the next page's.
			int multConsttMem = 3;
			PdfBinarizationFilter binarizationFilter = null;

			if (settings.RenderingSurface != null)
			{
				if (settings.RenderingSurface.HasAlphaChannel)
				{
					renderingType = 1;
					multConsttMem = 4;
				}

				if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.GrayscaleByte)
				{
					photometricInterpretation = 1; // black is zero
					renderingType = 2;
					multConsttMem = 1;
				}

				if (settings.RenderingSurface != null)
				{
					if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhiteByte)
					{
						photometricInterpretation = 1; // black is zero
						bitsPerSample = 1;
						indexed = true;
						renderingType = 2;
						multConsttMem = 1;
						// The black-and-white surface in the settings only supplies its filter;
						// pages are rendered to grayscale and binarized afterwards.
						binarizationFilter = (settings.RenderingSurface as PdfBlackWhiteByteRenderingSurface).BinarizationFilter;
					}
				}
			}

			// Cleared so the first page always creates a new surface of the chosen type; the
			// caller's settings keep the last surface used after the call.
			settings.RenderingSurface = null;

			TiffEncoder tiffEncoder = new TiffEncoder(0, 0, null); // use common parameters only
			PdfRenderingSurface surface = null;
			PdfStream compressedSurface = null;

			int framePos = 0;

			// for every page to render
			for (int p = 0; p < pages.Length; p++)
			{
				// Bit 2 marks the first frame and bit 1 the last; a single page sets both, giving
				// 3.
				framePos = 0;
				// set frame pos: first, middle, last
				if (p == 0)
				{
					framePos |= 2; // first frame
				}
				if (p == pages.Length - 1)
				{
					framePos |= 1; // last frame
				}

				PdfPageRenderer renderer = new PdfPageRenderer(this.document.Pages[pages[p]]);

				#region create/recreate target rendering surface
				if (settings.RenderingSurface == null)
				{
					switch (renderingType)
					{
						case 0: // color
							surface = renderer.CreateRenderingSurface<PdfRgbByteRenderingSurface>(settings.DpiX, settings.DpiY);
							break;
						case 1: // color with alpha
							surface = renderer.CreateRenderingSurface<PdfRgbaByteRenderingSurface>(settings.DpiX, settings.DpiY);
							break;
						case 2: // grayscale
							surface = renderer.CreateRenderingSurface<PdfGrayscaleByteRenderingSurface>(settings.DpiX, settings.DpiY);
							break;
					}
					settings.RenderingSurface = surface;
				}
				else // re-use surface
				{
					surface = settings.RenderingSurface;

					PdfSize pageImageSize = renderer.GetPageImageSize(settings.DpiX, settings.DpiY);

					// Bytes per pixel are on both sides of the comparison, so this is really a
					// pixel-count comparison; the surface is only ever replaced by a larger one.
					int newSurfaceMemory = (int) (pageImageSize.Width * pageImageSize.Height * multConsttMem);
					int sourceSurfaceMemory = settings.RenderingSurface.surfaceWidth * settings.RenderingSurface.surfaceHeight * multConsttMem;

					// if new surface requires more memory than the old one, recreate it new one
					if (newSurfaceMemory > sourceSurfaceMemory)
					{
						switch (renderingType)
						{
							case 0: // color
								surface = renderer.CreateRenderingSurface<PdfRgbByteRenderingSurface>(settings.DpiX, settings.DpiY);
								break;
							case 1: // color with alpha
								surface = renderer.CreateRenderingSurface<PdfRgbaByteRenderingSurface>(settings.DpiX, settings.DpiY);
								break;
							case 2: // grayscale
								surface = renderer.CreateRenderingSurface<PdfGrayscaleByteRenderingSurface>(settings.DpiX, settings.DpiY);
								break;
						}
						settings.RenderingSurface = surface;
					}
				}
				#endregion

				renderer.ConvertPageToImage(settings);
				
				// if binarilzation filter specified, then we create bw bit per pixel surface, perform binarization and use it to encode
				if (indexed)
				{
					PdfBlackWhiteByteRenderingSurface surfaceBW = new PdfBlackWhiteByteRenderingSurface(surface.surfaceWidth, surface.surfaceHeight);
					// The filter writes error values back into the grayscale pixels, so the
					// grayscale surface is not reused as it was rendered.
					binarizationFilter.Apply(surface as PdfGrayscaleByteRenderingSurface, surfaceBW);
					surface = surfaceBW;
					// Bilevel frames are CCITT-compressed; other frames pass the raw surface data
					// to the encoder.
					CcittEncoder ccittEncoder = new CcittEncoder(surfaceBW.surfaceWidth, surfaceBW.surfaceHeight, surfaceBW.OpenImageStream());
					compressedSurface = ccittEncoder.Encode();
				}
				else
				{
					compressedSurface = surface.OpenImageStream();
				}

				tiffEncoder.Input = compressedSurface;
				tiffEncoder.Width = surface.surfaceWidth;
				tiffEncoder.Height = surface.surfaceHeight;
				tiffEncoder.DpiX = (int) settings.DpiX;
				tiffEncoder.DpiY = (int) settings.DpiY;
				tiffEncoder.PhotometricInterpretation = photometricInterpretation;
				tiffEncoder.IncludeAlphaChannel = surface.HasAlphaChannel;
				tiffEncoder.BitsPerComponent = bitsPerSample;

				tiffEncoder.EncodeFrame(output, framePos);
			}
		}

		/// <summary>
		/// Gets page numbers from comma-separated page numbers with hyphen-delimited ranges.
		/// </summary>
		/// <param name="pageRange">Comma-separated page numbers with hyphen-delimited ranges.</param>
		/// <returns>Array of page numbers.</returns>
		private int[] ParsePageRange(string pageRange)
		{
			List<int> pages = new List<int>();
			int pageNumber = 0;

			// Malformed entries, negative numbers and reversed ranges such as "5-2" are skipped
			// silently, and duplicates are kept, so "1,1" renders page 1 twice.
			string[] ranges = pageRange.Split(new char[] { ',' });
			for (int i = 0; i < ranges.Length; i++)
			{
				var rangeIndex = ranges[i].IndexOf('-');
				// A leading hyphen gives index 0, so "-3" is read as a whole number, then rejected
				// as negative.
				if (rangeIndex > 0)
				{
					if (int.TryParse(ranges[i].Substring(0, rangeIndex), NumberStyles.Integer, CultureInfo.InvariantCulture, out pageNumber))
					{
						int testPage = 0;
						if (int.TryParse(ranges[i].Substring(rangeIndex + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out testPage) && pageNumber >= 0 && pageNumber <= testPage)
						{
							for (int p = pageNumber; p <= testPage; p++)
							{
								pages.Add(p);
							}
						}
					}
				}
				else if (int.TryParse(ranges[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out pageNumber) && pageNumber >= 0)
				{
					pages.Add(pageNumber);
				}
			};

			return pages.ToArray();
		}
	}
}
