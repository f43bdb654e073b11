/*
 * Holds the settings shared by every piece of flow content: inner and outer margins, an optional
 * background brush, a destination name and a free-form tag. It also defines virtual hooks for
 * alignment, layout reset, layout testing and drawing, which derived content overrides. The base
 * hooks do almost nothing: alignment is Near, the layout test returns 1 without touching
 * usedHeight, and drawing renders nothing. MeasureContentHeight clears widthForContentHeight
 * before it delegates to GetContentHeight.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    public abstract partial class PdfFlowContent
    {
        private PdfFlowContentMargins innerMargins;
        private PdfFlowContentMargins outerMargins;
        private PdfBrush background;
        private string destinationName;
        private object tag;
        protected double contentHeight;
        protected double widthForContentHeight;

        public PdfFlowContent()
        {
            // Both margin objects exist from construction, and the setters reject null, so callers
            // can read InnerMargins and OuterMargins without a null check.
            this.innerMargins = new PdfFlowContentMargins();
            this.outerMargins = new PdfFlowContentMargins();
        }

        public PdfFlowContentMargins InnerMargins
        {
            get
            {
                return this.innerMargins;
            }
            set
            {
                // Null throws ArgumentNullException with the property name, which keeps the
                // non-null rule set by the constructor.
                if (value == null)
                {
                    throw new ArgumentNullException("InnerMargins");
                }
                this.innerMargins = value;
            }
        }

        public PdfFlowContentMargins OuterMargins
        {
            get
            {
                return this.outerMargins;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("OuterMargins");
                }
                this.outerMargins = value;
            }
        }

        public PdfBrush Background
        {
            get
            {
                return this.background;
            }
            set
            {
                // Unlike the margins, null is accepted here and stored as given.
                this.background = value;
            }
        }

        public string DestinationName
        {
            get
            {
                return this.destinationName;
            }
            set
            {
                this.destinationName = value;
            }
        }

        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        internal virtual PdfGraphicAlign GetHorizontalAlign()
        {
            // Content types that do not override this are aligned Near.
            return PdfGraphicAlign.Near;
        }

        internal virtual void ResetLayoutState()
        {
        }

        /// <summary>
        /// The base implementation returns 1 and leaves usedHeight unchanged.
        /// </summary>
        internal virtual int TestLayoutCore(double left, double top, double width, double height, PdfVisualRectangle[] rects, ref double usedHeight)
        {
            return 1;
        }

        internal virtual void Draw(PdfGraphics graphics, double left, double top, double width, double height, double visibleHeight, PdfVisualRectangle[] rects)
        {
        }

        internal double MeasureContentHeight(double width)
        {
            // Zeroing the field first means GetContentHeight never starts from a width left over
            // from an earlier measurement.
            this.widthForContentHeight = 0;
            return this.GetContentHeight(width);
        }
    }
}
