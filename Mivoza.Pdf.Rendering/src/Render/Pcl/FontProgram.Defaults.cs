using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class FontProgram
    {
        /// <summary>
        /// Character map records of the font program. The base program has none, and returns an
        /// empty array so that callers can always read its length.
        /// </summary>
        internal virtual EncodingRecord[] EncodingRecords
        {
            get { return new EncodingRecord[0]; }
        }

        /// <summary>
        /// Builds the outline of one glyph; GetGlyph caches the result. The base program has
        /// no outlines.
        /// </summary>
        protected virtual GlyphDefinition BuildGlyph(int glyphIndex)
        {
            return null;
        }
    }
}
