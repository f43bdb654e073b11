/*
 * Wraps a /ResetForm action: a list of field names under /Fields and the include/exclude bit of
 * /Flags. The list is read once at load. Changes to the returned list reach the dictionary only
 * when a list is assigned to Fields again.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// The class represents PdfResetFormAction action.
    /// </summary>
    public class PdfResetFormAction : PdfAction
    {
        protected List<string> fields;

        /// <summary>
        /// Creates blank PdfResetFormAction.
        /// </summary>
        public PdfResetFormAction()
        {
            CosAction[PdfNames.S] = PdfNames.ResetForm;

            fields = new List<string>();
        }

        internal PdfResetFormAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            fields = new List<string>();

            // Only string elements are read into the list; other elements stay in /Fields until
            // the setter rewrites it.
            PdfCosArray fieldsArray = cosAction.GetArrayValue("/Fields", null);

            if (fieldsArray != null)
            {
                for (int i = 0; i < fieldsArray.Length; i++)
                {
                    PdfCosString field = fieldsArray.GetElement(i) as PdfCosString;
                    if (field != null)
                    {
                        fields.Add(field.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets list of fields to reset.
        /// </summary>
        public List<string> Fields
        {
            get { return fields; }
            set
            {
                if (value == null)
                {
                    // Removes /Fields but keeps the old list, so the getter still returns it.
                    CosAction[PdfNames.Fields] = null;
                }
                else
                {
                    fields = value;

                    PdfCosArray fieldsArray = CosAction[PdfNames.Fields] as PdfCosArray;
                    if (fieldsArray == null)
                    {
                        fieldsArray = new PdfCosArray();
                        CosAction[PdfNames.Fields] = fieldsArray;
                    }

                    // The existing array is cleared and refilled in place, dropping any non-string
                    // entries; ["a", "b"] becomes two string objects.
                    fieldsArray.Clear();

                    for(int i=0; i < fields.Count; i++)
                    {
                        PdfCosString fieldString = new PdfCosString(fields[i]);
                        fieldsArray.Add(fieldString);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to reset field.
        /// </summary>
        public bool ResetFields
        {
            get
            {
                int flags = CosAction.GetIntValue("/Flags", 0);
                // Bit 1 clear means the listed fields are reset; /Flags 3 has bit 1 set, so this
                // reads false.
                return ((flags & 1) != 1);
            }
            set
            {
                // The whole /Flags value is replaced with 0 or 1, so any other bits are lost.
                int flags = value ? 0 : 1;
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }
    }
}
