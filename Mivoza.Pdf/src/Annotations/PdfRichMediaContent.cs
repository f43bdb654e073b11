/*
 * Wraps a RichMedia content dictionary holding one asset collection, stored under /Assets. It also
 * holds a configuration collection built over this content and those same assets. Both
 * constructors set the assets before the configurations, so the configurations receive a non-null
 * collection.
 */
using System;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Specifies the content of a RichMedia, providing references to resource needed for media presentation.
    /// </summary>
    public class PdfRichMediaContent
    {
        private PdfCosDictionary dictionary;
        private PdfRichMediaConfigurationCollection configurations;
        private PdfRichMediaAssetCollection assets;

        /// <summary>
        /// Creates new instance of PdfRichMediaContent class.
        /// </summary>
        public PdfRichMediaContent()
        {
            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.Type] = PdfNames.RichMediaContent;
            // Set through the property so the new asset dictionary is also written under /Assets.
            Assets = new PdfRichMediaAssetCollection();
            configurations = new PdfRichMediaConfigurationCollection(this, assets);
        }

        internal PdfRichMediaContent(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            PdfCosDictionary assetsDictionary = dictionary[PdfNames.Assets] as PdfCosDictionary;
            if (assetsDictionary != null)
            {
                // An existing /Assets dictionary is wrapped through the field, since it is already
                // stored in the content dictionary.
                assets = new PdfRichMediaAssetCollection(assetsDictionary);
            }
            else
            {
                // Set through the property, so a missing or non-dictionary /Assets entry is
                // replaced in the loaded dictionary by a new, empty one.
                Assets = new PdfRichMediaAssetCollection();
            }
            configurations = new PdfRichMediaConfigurationCollection(this, assets);
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return dictionary; }
            set { dictionary = value; }
        }

        public PdfRichMediaConfigurationCollection Configurations
        {
            get { return configurations; }
        }

        public PdfRichMediaAssetCollection Assets
        {
            get { return assets; }
            internal set
            {
                assets = value;
                // Null assigns null to /Assets, keeping the entry in step with the field.
                if (assets != null)
                {
                    dictionary[PdfNames.Assets] = assets.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.Assets] = null;
                }
            }
        }
    }
}
