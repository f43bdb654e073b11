/*
 * Wraps a RichMedia settings dictionary with its activation and deactivation objects, each
 * mirrored under /Activation and /Deactivation. Setting either property writes the wrapped
 * dictionary into the settings dictionary, so the constructors use the setters whenever they
 * create a default. Loading wraps existing entries and fills any missing one with a new default.
 * That default is also written into the loaded dictionary.
 */
using System;
namespace Mivoza.Pdf.Annotations
{
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Specifies the settings of a RichMedia, containing its activation and deactivation.
    /// </summary>
    public class PdfRichMediaSettings
    {
        private PdfCosDictionary dictionary;
        private PdfRichMediaActivation activation;
        private PdfRichMediaDeactivation deactivation;

        /// <summary>
        /// Creates new instance of PdfRichMediaSettings class.
        /// </summary>
        public PdfRichMediaSettings()
        {
            dictionary = new PdfCosDictionaryContainer();

            dictionary[PdfNames.Type] = PdfNames.RichMediaSettings;

            // Both defaults go through the setters, so the new settings dictionary gets both
            // entries at once.
            MediaActivation = new PdfRichMediaActivation();
            MediaDeactivation = new PdfRichMediaDeactivation();

        }

        internal PdfRichMediaSettings(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;

            var act = dictionary[PdfNames.Activation] as PdfCosDictionary;
            if (act != null) {
                // An existing entry is wrapped through the field, as it is already stored in the
                // dictionary.
                activation = new PdfRichMediaActivation(act);
            }
            else
            {
                // A missing or non-dictionary /Activation gets a default object, which is also
                // written into the given dictionary.
                MediaActivation = new PdfRichMediaActivation();
            }

            var deact = dictionary[PdfNames.Deactivation] as PdfCosDictionary;
            if (deact != null) {
                deactivation = new PdfRichMediaDeactivation(deact);
            }
            else
            {
                // A missing or non-dictionary /Deactivation gets a default object in the same way.
                MediaDeactivation = new PdfRichMediaDeactivation();
            }

        }

        internal PdfCosDictionary CosDictionary
        {
            get { return dictionary; }
            set { dictionary = value; }
        }

        public PdfRichMediaActivation MediaActivation
        {
            get { return activation; }
            internal set
            {
                activation = value;
                // Null assigns null to /Activation; otherwise the activation object's own
                // dictionary is stored.
                dictionary[PdfNames.Activation] = activation != null ? activation.CosDictionary : null;
            }
        }

        public PdfRichMediaDeactivation MediaDeactivation
        {
            get { return deactivation; }
            internal set
            {
                deactivation = value;
                // Null assigns null to /Deactivation; otherwise the deactivation object's own
                // dictionary is stored.
                dictionary[PdfNames.Deactivation] = deactivation != null ? deactivation.CosDictionary : null;
            }
        }
    }
}
