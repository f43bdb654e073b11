using System.Diagnostics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents an abstract base class from which all PDF markup annotation types are derived.
    /// </summary>
    /// <remarks>
    /// Markup annotations may be displayed in a popup window that shows its text. 
    /// Markup annotations may have subordinate annotations, known as replies, that represent 
    /// a dialog between people.
    /// </remarks>
    [DebuggerDisplay("{annotationType}")]
    public class PdfMarkupAnnotation : PdfAnnotation
    {
        // private variables
        private PdfAnnotation variableCache;

        protected PdfMarkupAnnotation()
        {
            // A new markup annotation is stamped with the creation time.
            AnnotationDictionary[PdfNames.CreationDate] = new PdfCosString(PdfStrings.FormatDate(System.DateTime.Now));
            // The default subject is the runtime type name, for example "PdfCircleAnnotation" for
            // a circle.
            Subject = base.GetType().Name;
        }

        internal PdfMarkupAnnotation(PdfCosDictionary annotationDictionary)
            : base(annotationDictionary)
        {
        }

        /// <summary>
        /// Gets or sets the constant opacity value to be used in painting operations, when drawing an annotation. 
        /// Value must be greater than or equal to 0.0 and less than or equal to 1.0.
        /// </summary>
        public virtual double Opacity
        {
            get
            {
                // A missing /CA entry reads as 1.0, fully opaque, and stored values outside 0.0 to
                // 1.0 are clamped on read.
                double value = AnnotationDictionary.GetNumberValue("/CA", 1.0);

                // According to Pdf spec the CA value must lay in the range 0.0 to 1.0.
                if (value > 1.0)
                {
                    value = 1.0;
                }

                if (value < 0.0)
                {
                    value = 0.0;
                }

                return value;
            }
            set
            {
                // The value is compared before clamping, so setting 1.5 when the stored opacity is
                // already 1.0 still rewrites /CA as 1.0 and rebuilds the appearance.
                if (Opacity != value)
                {
                    if (value > 1.0)
                    {
                        value = 1.0;
                    }
                    if (value < 0.0)
                    {
                        value = 0.0;
                    }

                    AnnotationDictionary[PdfNames.CA] = new PdfCosNumber(value);
                    // The appearance stream is rebuilt because the stored opacity decides whether
                    // a graphics state is emitted.
                    CreateAppearanceStream(); 
                }
            }
        }

        /// <summary>
        /// Gets or sets text writer of an annotation.
        /// </summary>
        public string Author
        {
            get
            {
                // A missing /T entry reads as an empty string.
                return AnnotationDictionary.GetStringValue("/T", "");
            }
            set
            {
                // Writing only on change leaves /T untouched when the same author is set again.
                if (value != Author)
                {
                    AnnotationDictionary[PdfNames.T] = new PdfCosString(value); 
                }
            }
        }

        /// <summary>
        /// Gets or sets annotation subject.
        /// </summary>
        public string Subject
        {
            get
            {
                return AnnotationDictionary.GetStringValue("/Subj", "");
            }
            set
            {
                if (value != Subject)
                {
                    AnnotationDictionary[PdfNames.Subj] = new PdfCosString(value); 
                }
            }
        }

        /// <summary>
        /// Gets or sets the annotation reply-to.
        /// </summary>
        /// <remarks>
        /// Explores what annotation 'in-reply-to' is, if any. 
        /// </remarks>
        public PdfAnnotation InReplyTo
        {
            get
            {
                // The reply target is held only in memory; the getter does not read /IRT back, so
                // an annotation loaded from a dictionary reports null here.
                return variableCache;
            }
            set
            {
                if (value != this.InReplyTo)
                {
                    this.variableCache = value;
                    if (value == null)
                    {
                        // Clearing the target also removes /RT, so no reply type is left without a
                        // target.
                        AnnotationDictionary[PdfNames.IRT] = null;
                        AnnotationDictionary[PdfNames.RT] = null;
                        return;
                    }

                    AnnotationDictionary[PdfNames.IRT] = value.AnnotationDictionary;
                    // A reply is hidden, so it does not draw its own appearance on the page.
                    this.Hidden = true;

                    // /R, a plain reply, is set only when no reply type exists, so an existing one
                    // is kept.
                    if (AnnotationDictionary[PdfNames.RT] == null)
                    {
                        AnnotationDictionary[PdfNames.RT] = PdfNames.R;
                    }

                    // A reply without its own rectangle takes the target's, so it has a valid
                    // /Rect.
                    if (AnnotationDictionary[PdfNames.Rect] == null)
                    {
                        AnnotationDictionary[PdfNames.Rect] = this.variableCache.AnnotationDictionary[PdfNames.Rect];
                    }
                }
            }
        }
    }
}
