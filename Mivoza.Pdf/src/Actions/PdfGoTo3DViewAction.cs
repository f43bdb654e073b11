using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Annotations;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// The class represents GoTo3DView action.
    /// </summary>
    public class PdfGoTo3DViewAction : PdfAction
    {
        Pdf3DView view;
        Pdf3DAnnotation targetAnnotation;

        /// <summary>
        /// Creates blank PdfGoTo3DViewAction.
        /// </summary>
        public PdfGoTo3DViewAction()
        {
            // The public constructor sets only /S. The other entries are added by the setters.
            CosAction[PdfNames.S] = PdfNames.GoTo3DView;
        }

        /// <summary>
        /// This constructor rebuilds neither View nor TargetAnnotation from the dictionary, so both
        /// getters return null after loading.
        /// </summary>
        internal PdfGoTo3DViewAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }

        /// <summary>
        /// Gets or sets Pdf3DView object representing view.
        /// </summary>
        public Pdf3DView View
        {
            get { return view; }
            set
            {
                view = value;
                if (value != null)
                {
                    // View, ViewIndex and ViewName all write /V, so whichever is set last wins.
                    // The cached view field is not cleared by the other two setters.
                    CosAction[PdfNames.V] = value.CosDictionary;
                }
                else
                {
                    CosAction[PdfNames.V] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets zero-based view index. When set reset View.
        /// </summary>
        public int ViewIndex
        {
            // Returns -1 when /V is absent or is not a number, for example a name or a string.
            get { return CosAction.GetIntValue("/V", -1); }
            set
            {
                // A negative index removes /V rather than storing it.
                if (value >= 0)
                {
                    CosAction[PdfNames.V] = new PdfCosNumber(value);
                }
                else
                {
                    CosAction[PdfNames.V] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets view name, when set can use one of the standard names - "/F", "/L", "/N", "/P", "/D". Reset View if set.
        /// </summary>
        public string ViewName
        {
            // Returns an empty string when /V is absent.
            get { return CosAction.GetStringValue("/V", ""); }
            set
            {
                if (value != null)
                {
                    // Only these five standard names are written as PDF names. Any other text
                    // becomes a string, for example "/X" is stored as a string.
                    if (value == "/F" || value == "/L" || value == "/N" || value == "/P" || value == "/D")
                    {
                        CosAction[PdfNames.V] = new PdfCosName(value);
                    }
                    else
                    {
                        CosAction[PdfNames.V] = new PdfCosString(value);
                    }
                }
                else
                {
                    CosAction[PdfNames.V] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets 3D annotation. Optional annotation to use. Default is current annotation if any.
        /// </summary>
        public Pdf3DAnnotation TargetAnnotation
        {
            get { return targetAnnotation; }
            set
            {
                targetAnnotation = value;
                if (targetAnnotation != null)
                {
                    // The annotation's own dictionary is stored under /TA, so the action refers to
                    // that annotation object.
                    CosAction[PdfNames.TA] = targetAnnotation.AnnotationDictionary;
                }
                else
                {
                    CosAction[PdfNames.TA] = null;
                }
            }
        }
    }
}
