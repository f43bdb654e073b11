using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
	/// <summary>
	/// Pdf renderer settings.
	/// </summary>
	public class PdfRendererSettings
	{
		#region ++ Private members ++

		/// <summary>
		/// Background color.
		/// </summary>
		private int _backgroundColor;

		/// <summary>
		/// Horizontal dpi value.
		/// </summary>
		private double _dpiX;

		/// <summary>
		/// Vertical dpi value.
		/// </summary>
		private double _dpiY;

		/// <summary>
		/// Rendering surface.
		/// </summary>
		private PdfRenderingSurface _renderingSurface;

		/// <summary>
		/// Snap rectangles to grid if true.
		/// </summary>
		private bool _snapRectanglesToGrid;

		/// <summary>
		/// Enables rendering cache.
		/// </summary>
		private bool _enableRenderingCache;

		/// <summary>
		/// Font substitution.
		/// </summary>
		private PdfFontSubstitution _fontSubstitution;

		/// <summary>
		/// Render text.
		/// </summary>
		private bool _renderText;

		/// <summary>
		/// Render images.
		/// </summary>
		private bool _renderImages;

		/// <summary>
		/// Render graphics.
		/// </summary>
		private bool _renderGraphics;

		/// <summary>
		/// Render annotations.
		/// </summary>
		private bool _renderAnnotations;

		/// <summary>
		/// Render form fields.
		/// </summary>
		private bool _renderFormFields;

		/// <summary>
		/// Error handling mode.
		/// </summary>
		private PdfRenderingErrorHandling _errorHandling;

		#endregion

		/// <summary>
		/// Constructs renderer settings.
		/// </summary>
		public PdfRendererSettings() : this(96, 96)
		{
		}

		/// <summary>
		/// Constructs renderer settings.
		/// </summary>
		/// <param name="dpiX">Horizontal dpi value.</param>
		/// <param name="dpiY">Vertical dpi value.</param>
		public PdfRendererSettings(double dpiX, double dpiY) : this(dpiX, dpiY, null)
		{
		}

		/// <summary>
		/// Constructs renderer settings.
		/// </summary>
		/// <param name="dpiX">Horizontal dpi value.</param>
		/// <param name="dpiY">Vertical dpi value.</param>
		/// <param name="renderingSurface">Rendering surface.</param>
		public PdfRendererSettings(double dpiX, double dpiY, PdfRenderingSurface renderingSurface)
		{
			_dpiX = dpiX;
			_dpiY = dpiY;
			_renderingSurface = renderingSurface;

			// -1 has every bit set, which as a packed ARGB value is opaque white.
			_backgroundColor = -1; // white
			_snapRectanglesToGrid = true;
			// Caching is off unless enabled; only direct page conversion passes this setting to
			// the tile renderer.
			_enableRenderingCache = false;

			_renderText = true;
			_renderImages = true;
			_renderGraphics = true;
			_renderAnnotations = true;
			_renderFormFields = true;

			// By default, errors in page content are ignored so that the rest of the page can
			// still be drawn.
			_errorHandling = PdfRenderingErrorHandling.IgnorePageContentErrors;
		}

		/// <summary>
		/// Gets or sets background color.
		/// </summary>
		public int BackgroundColor
		{
			get
			{
				return _backgroundColor;
			}
			set
			{
				_backgroundColor = value;
			}
		}

		/// <summary>
		/// Gets or sets horizontal dpi value.
		/// </summary>
		public double DpiX
		{
			get
			{
				return _dpiX;
			}
			set
			{
				_dpiX = value;
			}
		}

		/// <summary>
		/// Gets or sets vertical dpi value.
		/// </summary>
		public double DpiY
		{
			get
			{
				return _dpiY;
			}
			set
			{
				_dpiY = value;
			}
		}

		/// <summary>
		/// Gets or sets rendering surface.
		/// </summary>
		public PdfRenderingSurface RenderingSurface
		{
			// A black-and-white surface here is never drawn on directly; it receives binarized
			// pixels from a temporary grayscale surface.
			get
			{
				return _renderingSurface;
			}
			set
			{
				_renderingSurface = value;
			}
		}

		/// <summary>
		/// Gets or sets boolean value indicating whether rectangles are aligned to grid.
		/// </summary>
		public bool SnapRectanglesToGrid
		{
			get
			{
				return _snapRectanglesToGrid;
			}
			set
			{
				_snapRectanglesToGrid = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether rendering cache is used.
		/// </summary>
		public bool EnableRenderingCache
		{
			get
			{
				return _enableRenderingCache;
			}
			set
			{
				_enableRenderingCache = value;
			}
		}

		/// <summary>
		/// Gets or sets font substitution setting.
		/// </summary>
		public PdfFontSubstitution FontSubstitution
		{
			get
			{
				return _fontSubstitution;
			}
			set
			{
				_fontSubstitution = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether text will be rendered.
		/// </summary>
		public bool RenderText
		{
			get
			{
				return _renderText;
			}
			set
			{
				_renderText = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether images will be rendered.
		/// </summary>
		public bool RenderImages
		{
			get
			{
				return _renderImages;
			}
			set
			{
				_renderImages = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether vector graphics will be rendered.
		/// </summary>
		public bool RenderGraphics
		{
			get
			{
				return _renderGraphics;
			}
			set
			{
				_renderGraphics = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether annotations will be rendered.
		/// </summary>
		public bool RenderAnnotations
		{
			get
			{
				return _renderAnnotations;
			}
			set
			{
				_renderAnnotations = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether form fields will be rendered.
		/// </summary>
		public bool RenderFormFields
		{
			get
			{
				return _renderFormFields;
			}
			set
			{
				_renderFormFields = value;
			}
		}

		/// <summary>
		/// Gets or sets how errors will be handled.
		/// </summary>
		public PdfRenderingErrorHandling ErrorHandling
		{
			get
			{
				return _errorHandling;
			}
			set
			{
				_errorHandling = value;
			}
		}
	}
}
