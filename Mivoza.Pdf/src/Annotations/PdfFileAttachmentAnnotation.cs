using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// File attachment annotation: an icon on the page (the reader draws its push pin) standing
    /// for an attached file.
    /// </summary>
    public class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
    {
        internal PdfFileAttachmentAnnotation(PdfCosDictionary annotationDictionary) : base(annotationDictionary)
        {
            this.annotationType = PdfAnnotationType.FileAttachment;
        }

        public PdfFileAttachmentAnnotation()
        {
            this.AnnotationDictionary[PdfNames.Subtype] = new PdfCosName("/FileAttachment");
            this.AnnotationDictionary[PdfNames.Name] = new PdfCosName("/PushPin");
            this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
            this.annotationType = PdfAnnotationType.FileAttachment;
            this.Print = true;
        }

        /// <summary>
        /// Top-left corner of the icon; the icon is 20 by 20 points.
        /// </summary>
        public PdfPoint Location
        {
            get
            {
                PdfVisualRectangle rectangle = this.VisualRectangle;
                return rectangle == null ? null : new PdfPoint(rectangle.Left, rectangle.Top);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Location");
                }
                this.VisualRectangle = new PdfVisualRectangle(value.X, value.Y, 20, 20);
            }
        }
    }
}
