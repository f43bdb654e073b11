/*
 * Wraps the COS dictionary that says when a rich media annotation becomes active. It maps the
 * dictionary's Condition name to and from an enum and keeps a configuration object alongside it.
 * The public constructor builds a new dictionary with defaults, while the internal one adopts an
 * existing dictionary as it is. Every property reads and writes that same dictionary, and
 * CosDictionary returns that dictionary to the owning annotation.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents an activation attribute of rich media annotation.
    /// </summary>
    public class PdfRichMediaActivation
    {
        /// <summary>
        /// The condition, presentation and configuration entries live only here, so every setter
        /// changes the PDF object directly.
        /// </summary>
        private PdfCosDictionary dictionary;
        /// <summary>
        /// Holds the wrapper last passed to the Configuration setter; only that setter assigns this
        /// field.
        /// </summary>
        private PdfRichMediaConfiguration configuration;

        #region public PdfRichMediaActivation()

        /// <summary>
        /// Initializes a new instance of the PdfRichMediaActivation class with default values.
        /// </summary>
        public PdfRichMediaActivation()
        {
            // The presentation sub-dictionary turns off every boolean option and sets the style to
            // embedded.
            PdfCosDictionary presentation = new PdfCosDictionary();
            presentation[PdfNames.NavigationPane] = PdfCosBoolean.False;
            presentation[PdfNames.PassContextClick] = PdfCosBoolean.False;
            presentation[PdfNames.Toolbar] = PdfCosBoolean.False;
            presentation[PdfNames.Transparent] = PdfCosBoolean.False;
            presentation[PdfNames.Style] = PdfNames.Embedded;

            dictionary = new PdfCosDictionary();
            // The default condition is the same value the getter falls back to, so a new
            // activation reads back as ExplicitActivation.
            dictionary[PdfNames.Condition] = PdfNames.XA;
            dictionary[PdfNames.Presentation] = presentation;
            dictionary[PdfNames.Type] = PdfNames.RichMediaActivation;
        }

        #endregion public PdfRichMediaActivation()

        #region internal PdfRichMediaActivation(PdfCosDictionary dictionary)

        /// <summary>
        /// The dictionary is used as is, with no defaults filled in, so absent entries rely on the
        /// getters' fallback values.
        /// </summary>
        internal PdfRichMediaActivation(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        #endregion internal PdfRichMediaActivation(PdfCosDictionary dictionary)

        #region internal PdfCosDictionary CosDictionary

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return dictionary;
            }
        }

        #endregion internal PdfCosDictionary CosDictionary

        #region public PdfRichMediaActivationCondition ActivationCondition

        /// <summary>
        /// Gets or sets condition for rich media annotation activation.
        /// Default value is ExplicitActivation.
        /// </summary>
        public PdfRichMediaActivationCondition ActivationCondition
        {
            get
            {
                PdfRichMediaActivationCondition condition = PdfRichMediaActivationCondition.ExplicitActivation;
                // An absent Condition entry yields "/XA" and reads as ExplicitActivation. Any
                // unrecognised name matches no case and keeps the initial value, so it also reads
                // as ExplicitActivation.
                string conditionValue = dictionary.GetStringValue("/Condition", "/XA");

                switch (conditionValue)
                {
                    case "/XA":
                        condition = PdfRichMediaActivationCondition.ExplicitActivation;
                        break;
                    case "/PO":
                        condition = PdfRichMediaActivationCondition.PageOpen;
                        break;
                    case "/PV":
                        condition = PdfRichMediaActivationCondition.PageVisible;
                        break;
                }

                return condition;
            }
            set
            {
                // An enum value outside these three cases leaves the stored condition unchanged.
                switch (value)
                {
                    case PdfRichMediaActivationCondition.ExplicitActivation:
                        dictionary[PdfNames.Condition] = PdfNames.XA;
                        break;
                    case PdfRichMediaActivationCondition.PageOpen:
                        dictionary[PdfNames.Condition] = PdfNames.PO;
                        break;
                    case PdfRichMediaActivationCondition.PageVisible:
                        dictionary[PdfNames.Condition] = PdfNames.PV;
                        break;
                }
            }
        }

        #endregion public PdfRichMediaActivationCondition ActivationCondition

        #region public PdfRichMediaConfiguration Configuration

        /// <summary>
        /// Gets or sets the configuration of annotation instances for this activation.
        /// </summary>
        public PdfRichMediaConfiguration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                configuration = value;
                // Both the field and the dictionary entry are updated in one step; a null
                // configuration writes null for that key.
                dictionary[PdfNames.Configuration] = configuration != null ? configuration.CosDictionary : null;
            }
        }

        #endregion public PdfRichMediaConfiguration Configuration
    }
}
