/*
 * Carries one glyph's drawing inputs: either a vector outline (a GlyphDefinition holding paths) or
 * a bitmap surface, a position X, Y, and a glyph index. The properties are plain get/set with no
 * checks, so nothing enforces which form is set or keeps the two consistent.
 */
using System.ComponentModel;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core.Fonts
{
    /// <summary>
    /// Represents glyph drawing context.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GlyphDisplayContext
    {
        /// <summary>
        /// Both glyph fields start null, because the constructor assigns nothing. Readers have to
        /// check which one a producer filled.
        /// </summary>
        private GlyphDefinition vectorGlyph;
        private PdfRenderingSurface bitmapGlyph;
        private double x;
        private double y;
        private int glyphIndex;

        public GlyphDisplayContext()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GlyphDefinition VectorGlyph
        {
            get { return vectorGlyph; }
            set { vectorGlyph = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface BitmapGlyph
        {
            get { return bitmapGlyph; }
            set { bitmapGlyph = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double X
        {
            get { return x; }
            set { x = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GlyphIndex
        {
            get { return glyphIndex; }
            set { glyphIndex = value; }
        }
    }
}
