using System.Collections.Generic;
using System.ComponentModel;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

#pragma warning disable 1591

namespace Mivoza.Pdf.Rendering
{
	/// <summary>
	/// Contains rendering graphics state properties.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfRenderingGraphicsState : PdfGraphicsState
	{
		#region ++ Private members ++

		/// <summary>
		/// Stroking color.
		/// </summary>
		private GraphicPattern _strokePattern;

		/// <summary>
		/// Non-stroking color.
		/// </summary>
		private GraphicPattern _fillPattern;

		/// <summary>
		/// Soft mask.
		/// </summary>
		private GraphicSoftMask _softMask;

		/// <summary>
		/// Shading fill color as pattern.
		/// </summary>
		private bool _shFillColorAsPattern;

		/// <summary>
		/// Text rendering mode has been changed.
		/// </summary>
		private int _textRenderingModeChanged;

		/// <summary>
		/// Font.
		/// </summary>
		private RenderingFont _font;

		/// <summary>
		/// Glyph display context.
		/// </summary>
		private List<GlyphDisplayContext> _glyphDisplayContext;

		/// <summary>
		/// Previous font size transformation matrix.
		/// </summary>
		private PdfMatrix _previousFsMatrix;

		/// <summary>
		/// Current font size transformation matrix.
		/// </summary>
		private PdfMatrix _currentFsMatrix;

		#endregion

		/// <summary>
		/// Initializes rendering graphics state.
		/// </summary>
		internal PdfRenderingGraphicsState()
		{
			// Each state owns its own glyph list and matrices, so a copy can change them without
			// affecting the source.
			_glyphDisplayContext = new List<GlyphDisplayContext>();
			_previousFsMatrix = new PdfMatrix();
			_currentFsMatrix = new PdfMatrix();
			_shFillColorAsPattern = false;
			_textRenderingModeChanged = 0;
		}

		/// <summary>
		/// Initializes rendering graphics state with specified settings.
		/// </summary>
		/// <param name="source">Source graphics state.</param>
		internal PdfRenderingGraphicsState(PdfRenderingGraphicsState source) : base(source)
		{
			// Patterns, the soft mask and the font are shared by reference with
			// the source, while the glyph list and the previous matrix are copied.
			_strokePattern = source.StrokePattern;
			_fillPattern = source.FillPattern;
			_font = source._font;
			_glyphDisplayContext = new List<GlyphDisplayContext>();
			_glyphDisplayContext.AddRange(source.GlyphDisplayContexts);
			// The current font size matrix is not copied; a copied state keeps the value the base
			// state gives it until it is set.
			_previousFsMatrix = new PdfMatrix(source.PreviousFontSizeMatrix);
			_shFillColorAsPattern = source._shFillColorAsPattern;
			_softMask = source._softMask;
			_textRenderingModeChanged = source._textRenderingModeChanged;
		}

		/// <summary>
		/// Gets or sets stroking color.
		/// </summary>
		public override double[] StrokeColor
		{
			get
			{
				return base.StrokeColor;
			}
			set
			{
				// A solid color and a stroking pattern exclude each other, so setting a color
				// clears the pattern.
				base.StrokeColor = value;
				_strokePattern = null;
			}
		}

		/// <summary>
		/// Gets or sets non-stroking color.
		/// </summary>
		public override double[] FillColor
		{
			get
			{
				return base.FillColor;
			}
			set
			{
				// A solid fill color clears the fill pattern, for the same reason.
				base.FillColor = value;
				_fillPattern = null;
			}
		}

		/// <summary>
		/// Gets or sets stroking pattern.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPattern StrokePattern
		{
			get
			{
				return _strokePattern;
			}
			set
			{
				// The color is cleared first because that setter nulls the pattern; assigning the
				// pattern afterwards keeps it.
				StrokeColor = null;
				_strokePattern = value;
			}
		}

		/// <summary>
		/// Gets or sets non-stroking pattern.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPattern FillPattern
		{
			get
			{
				return _fillPattern;
			}
			set
			{
				// Same order as the stroke pattern: clear the color, then set the pattern, or the
				// pattern would be lost.
				FillColor = null;
				_fillPattern = value;
			}
		}

		/// <summary>
		/// Gets or sets soft mask.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal GraphicSoftMask SoftMask
		{
			get
			{
				return _softMask;
			}
			set
			{
				_softMask = value;
			}
		}

		/// <summary>
		/// Gets or sets shading fill color type flag.
		/// </summary>
		internal bool ShadingFillAsPattern
		{
			get
			{
				return _shFillColorAsPattern;
			}
			set
			{
				_shFillColorAsPattern = value;
			}
		}

		/// <summary>
		/// Gets or sets text rendering mode has been changed flag.
		/// </summary>
		internal int TextRenderingModeChanged
		{
			get
			{
				return _textRenderingModeChanged;
			}
			set
			{
				_textRenderingModeChanged = value;
			}
		}

		/// <summary>
		/// Gets or sets font.
		/// </summary>
		internal RenderingFont Font
		{
			get
			{
				return _font;
			}
			set
			{
				_font = value;
			}
		}

		/// <summary>
		/// Gets or sets glyph display context.
		/// </summary>
		internal List<GlyphDisplayContext> GlyphDisplayContexts
		{
			get
			{
				return _glyphDisplayContext;
			}
			set
			{
				_glyphDisplayContext = value;
			}
		}

		/// <summary>
		/// Gets or sets previous font size transformation matrix.
		/// </summary>
		internal PdfMatrix PreviousFontSizeMatrix
		{
			get
			{
				return _previousFsMatrix;
			}
			set
			{
				_previousFsMatrix = value;
			}
		}

		/// <summary>
		/// Gets or sets current font size transformation matrix.
		/// </summary>
		internal PdfMatrix CurrentFontSizeMatrix
		{
			get
			{
				return _currentFsMatrix;
			}
			set
			{
				_currentFsMatrix = value;
			}
		}
	}
}

#pragma warning restore 1591
