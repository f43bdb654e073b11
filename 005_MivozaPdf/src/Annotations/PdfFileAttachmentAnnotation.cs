using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    // Placeholder: declared so the library compiles; loaded file attachment annotations are kept as
    // plain annotations and the attachment members are not written yet (listed in the README).
    public class PdfFileAttachmentAnnotation : PdfAnnotation
    {
        internal PdfFileAttachmentAnnotation(PdfCosDictionary annotationDictionary) : base(annotationDictionary)
        {
        }

        public PdfFileAttachmentAnnotation() : base()
        {
        }

        public Mivoza.Pdf.Graphics.PdfPoint Location
        {
            get { throw new System.NotImplementedException("PdfFileAttachmentAnnotation is not written yet."); }
            set { throw new System.NotImplementedException("PdfFileAttachmentAnnotation is not written yet."); }
        }
    }
}
