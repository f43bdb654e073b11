using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// The class represents PdfHideAction action.
    /// </summary>
    public class PdfHideAction : PdfAction
    {
        /// <summary>
        /// Creates blank PdfHideAction.
        /// </summary>
        public PdfHideAction()
        {
            CosAction[PdfNames.S] = PdfNames.Hide;
        }

        internal PdfHideAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {

        }

        /// <summary>
        /// Field name to hide.
        /// </summary>
        public string FieldName
        {
            // Returns an empty string when /T is absent. The setter stores only one name, although
            // the key can hold several forms.
            get { return CosAction.GetStringValue("/T", ""); }
            set
            {
                // Passing null still writes an entry.
                CosAction[PdfNames.T] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// true to hide the field; false to show it.
        /// </summary>
        public bool Hide
        {
            // A missing /H means hide, so the default is true.
            get { return CosAction.GetBoolValue("/H", true); }
            set
            {
                CosAction[PdfNames.H] = new PdfCosBoolean(value);
            }
        }
    }
}
