using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core.Fonts
{
    /// <summary>
    /// Represents vector glyph definition.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GlyphDefinition
    {
        /// <summary>
        /// Filled by callers through Paths; a new definition starts with no paths.
        /// </summary>
        private List<GraphicPath> paths;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GlyphDefinition()
        {
            paths = new List<GraphicPath>();
        }

        internal List<GraphicPath> Paths
        {
            get { return paths; }
        }
    }
}
