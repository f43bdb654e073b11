/*
 * Wraps a rendering surface together with an interpolation flag, a chroma-key mask and a prepared
 * flag, taking the first two from the surface when it is an ImageRenderingSurface.
 * ConvertToColorSpace swaps the wrapped surface in place. TransformImage and ScaleImage downsample
 * into new wrappers that carry over only the interpolation flag. IsPrepared starts false and
 * changes only through its setter.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicImage
	{
		private PdfRenderingSurface surface;
		private bool isPrepared;
		private bool interpolate;
		private int[] chromaKeyMask;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicImage(PdfRenderingSurface image)
		{
			surface = image;
			// Other surface types leave interpolate false and chromaKeyMask null.
			ImageRenderingSurface imageSurface = image as ImageRenderingSurface;
			if (imageSurface != null)
			{
				interpolate = imageSurface.Interpolate;
				chromaKeyMask = imageSurface.PixelProvider.Image.ChromaKeyMask;
			}
			isPrepared = false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderingSurface Image
		{
			get { return surface; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Image");
				}
				surface = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int[] ChromaKeyMask
		{
			get { return chromaKeyMask; }
			set { chromaKeyMask = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Interpolate
		{
			get { return interpolate; }
			set { interpolate = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsPrepared
		{
			get { return isPrepared; }
			set { isPrepared = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ConvertToColorSpace(PdfColorSpace colorSpace)
		{
			// The current surface dimensions are passed along, and the interpolation flag and
			// chroma-key mask are kept unchanged.
			surface = Render.Pcl.SurfaceColorConverter.Convert(surface, surface.surfaceWidth, surface.surfaceHeight, colorSpace);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicImage TransformImage(PdfMatrix m, int x, int y, int dx, int dy)
		{
			PdfRenderingSurface image = Render.Pcl.ImageDownsampler.Downsample(surface, m, x, y, dx, dy, true);
			// The initializer runs after the constructor, so this image's interpolation setting
			// replaces any value read from the new surface.
			GraphicImage transformed = new GraphicImage(image) { Interpolate = interpolate, };
			return transformed;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicImage ScaleImage(double x, double y, double w, double h)
		{
			PdfRenderingSurface image = Render.Pcl.ImageDownsampler.Downsample(surface, x, y, w, h, true);
			// The chroma-key mask comes only from the new surface, as in TransformImage.
			GraphicImage scaled = new GraphicImage(image) { Interpolate = interpolate, };
			return scaled;
		}
	}
}
