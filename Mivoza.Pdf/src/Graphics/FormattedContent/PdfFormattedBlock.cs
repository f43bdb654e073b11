/*
 * Abstract base that gives formatted content blocks default layout metrics and behaviour for
 * subclasses to override. By default every width and height is zero, the box height falls back to
 * the line height, and the justified width falls back to the layout width. ToggleDrive and
 * OpenDialog report false, and CleanStub does nothing.
 */
namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public abstract class PdfFormattedBlock
    {
        internal virtual double LineHeight
        {
            get
            {
                return 0;
            }
        }
        internal virtual double MeasuredWidth
        {
            get
            {
                return 0;
            }
        }
        internal virtual double BoxHeight
        {
            get
            {
                return this.LineHeight;
            }
        }
        internal virtual double LayoutWidth
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// The default setter discards the value, so reading back still returns LayoutWidth unless
        /// a subclass overrides both accessors.
        /// </summary>
        internal virtual double JustifiedWidth
        {
            get
            {
                return this.LayoutWidth;
            }
            set
            {
            }
        }
        internal virtual bool ToggleDrive
        {
            get
            {
                return false;
            }
        }
        internal virtual bool OpenDialog(PdfFormattedBlock block)
        {
            return false;
        }
        internal virtual void CleanStub(PdfFormattedBlock block)
        {
        }
    }
}
