namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public abstract class PdfFormattedBlock
    {
        internal virtual double InsertActivity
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
        internal virtual double ReplaceDatabase
        {
            get
            {
                return this.InsertActivity;
            }
        }
        internal virtual double SelectConfig
        {
            get
            {
                return 0;
            }
        }
        internal virtual double HidePage
        {
            get
            {
                return this.SelectConfig;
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
