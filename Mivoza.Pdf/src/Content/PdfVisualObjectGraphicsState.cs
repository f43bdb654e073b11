/*
 * A read-only view, from outside the assembly, of a visual object's graphics state: fill and
 * stroke alpha, the clipping path and a soft-clip name. The constructor and all setters are
 * internal, so only library code creates and fills it. No value is checked or clamped. An unset
 * alpha reads as 0, and an unset path or name reads as null.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Content
{
    public class PdfVisualObjectGraphicsState
    {
        private double activeValues;

        private double lastUri;

        private PdfPathVisualObject activeGenerator;

        private string nameCollection;

        internal PdfVisualObjectGraphicsState()
        {
        }

        public double FillAlpha
        {
            get
            {
                return this.activeValues;
            }
            internal set
            {
                this.activeValues = value;
            }
        }

        public double StrokeAlpha
        {
            get
            {
                return this.lastUri;
            }
            internal set
            {
                this.lastUri = value;
            }
        }

        public PdfPathVisualObject ClippingPath
        {
            get
            {
                return this.activeGenerator;
            }
            internal set
            {
                this.activeGenerator = value;
            }
        }

        internal string SoftClipName
        {
            get
            {
                return this.nameCollection;
            }
            set
            {
                this.nameCollection = value;
            }
        }
    }
}
