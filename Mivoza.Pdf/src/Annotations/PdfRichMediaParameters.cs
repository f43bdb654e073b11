using System;
namespace Mivoza.Pdf.Annotations
{
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Specifies (Optional) the initial runtime settings, such as initial FlashVars, which applies to the instance execution.
    /// </summary>
    public class PdfRichMediaParameters
    {
        private PdfCosDictionary dictionary;

        /// <summary>
        /// Creates new instance of PdfRichMediaParameters class.
        /// </summary>
        public PdfRichMediaParameters()
        {
            dictionary = new PdfCosDictionaryContainer();

            dictionary[PdfNames.Type] = PdfNames.RichMediaParams;
            // New parameters default to background binding and an empty FlashVars string.
            dictionary[PdfNames.Binding] = PdfNames.Background;
            dictionary[PdfNames.FlashVars] = new PdfCosString("");
        }

        internal PdfRichMediaParameters(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return dictionary; }
            set { dictionary = value; }
        }

        public string Variables
        {
            // A missing FlashVars entry reads as an empty string.
            get { return dictionary.GetStringValue("/FlashVars", ""); }
            set
            {
                // Null is stored as an empty string, so the key is never removed by this setter.
                dictionary[PdfNames.FlashVars] = new PdfCosString(value ?? "");
            }
        }
    }
}
