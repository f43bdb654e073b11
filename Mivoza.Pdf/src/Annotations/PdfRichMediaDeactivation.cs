/*
 * Wraps the COS dictionary that says when a rich media annotation stops running, mapping its
 * Condition name to and from an enum. The public constructor creates a dictionary with a default
 * condition and a type entry. The internal constructor adopts an existing dictionary as it is. The
 * condition property reads and writes that dictionary directly, and CosDictionary returns the same
 * instance to the owning annotation.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a deactivation attribute of rich media annotation.
    /// </summary>
    public class PdfRichMediaDeactivation
    {
        /// <summary>
        /// This is the only storage for the condition, so setting the property edits the PDF object
        /// in place.
        /// </summary>
        private PdfCosDictionary dictionary;

        #region public PdfRichMediaDeactivation()

        /// <summary>
        /// Initializes a new instance of the PdfRichMediaDeactivation class with default values.
        /// </summary>
        public PdfRichMediaDeactivation()
        {
            dictionary = new PdfCosDictionary();
            // The default matches the getter's fallback, so a new deactivation reads back as
            // ExplicitDeactivation.
            dictionary[PdfNames.Condition] = PdfNames.XD;
            dictionary[PdfNames.Type] = PdfNames.RichMediaDeactivation;
        }

        #endregion public PdfRichMediaDeactivation()

        #region internal PdfRichMediaDeactivation(PdfCosDictionary dictionary)

        /// <summary>
        /// The given dictionary is kept without copying or adding defaults; a missing Condition is
        /// handled by the getter's fallback.
        /// </summary>
        internal PdfRichMediaDeactivation(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        #endregion internal PdfRichMediaDeactivation(PdfCosDictionary dictionary)

        #region internal PdfCosDictionary CosDictionary

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        #endregion internal PdfCosDictionary CosDictionary

        #region public PdfRichMediaDeactivationCondition DeactivationCondition

        /// <summary>
        /// Gets or sets condition for rich media annotation deactivation.
        /// Default value is ExplicitDeactivation.
        /// </summary>
        public PdfRichMediaDeactivationCondition DeactivationCondition
        {
            get
            {
                PdfRichMediaDeactivationCondition condition = PdfRichMediaDeactivationCondition.ExplicitDeactivation;
                // A missing Condition gives "/XD" and maps to ExplicitDeactivation, and any other
                // unknown name keeps that initial value as well.
                string conditionValue = dictionary.GetStringValue("/Condition", "/XD");

                switch (conditionValue)
                {
                    case "/XD":
                        condition = PdfRichMediaDeactivationCondition.ExplicitDeactivation;
                        break;
                    case "/PC":
                        condition = PdfRichMediaDeactivationCondition.PageClose;
                        break;
                    case "/PI":
                        condition = PdfRichMediaDeactivationCondition.PageInvisible;
                        break;
                }

                return condition;
            }
            set
            {
                // Values outside the three handled cases are ignored and the dictionary keeps its
                // previous condition.
                switch (value)
                {
                    case PdfRichMediaDeactivationCondition.ExplicitDeactivation:
                        dictionary[PdfNames.Condition] = PdfNames.XD;
                        break;
                    case PdfRichMediaDeactivationCondition.PageClose:
                        dictionary[PdfNames.Condition] = PdfNames.PC;
                        break;
                    case PdfRichMediaDeactivationCondition.PageInvisible:
                        dictionary[PdfNames.Condition] = PdfNames.PI;
                        break;
                }
            }
        }

        #endregion public PdfRichMediaDeactivationCondition DeactivationCondition
    }
}
