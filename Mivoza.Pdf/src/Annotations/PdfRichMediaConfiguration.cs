/*
 * Wraps a RichMedia configuration dictionary, translating its /Subtype name to and from
 * PdfRichMediaType. It also holds an instance collection built from this configuration and an
 * asset collection. That lets instances be matched to assets by their file specification
 * dictionaries. A new configuration starts as a Flash configuration.
 */
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Specifies the configuration of a RichMedia annotation.
    /// </summary>
    public class PdfRichMediaConfiguration
    {
        private PdfCosDictionary dictionary;
        private PdfRichMediaInstanceCollection instances;

        /// <summary>
        /// Creates new instance of PdfRichMediaConfiguration class.
        /// </summary>
        public PdfRichMediaConfiguration()
        {
            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.Type] = PdfNames.RichMediaConfiguration;
            dictionary[PdfNames.Subtype] = PdfNames.Flash;
            // The asset collection given here is new and empty, not one taken from a content
            // object, so new instances have no assets to match against.
            instances = new PdfRichMediaInstanceCollection(this, new PdfRichMediaAssetCollection());
        }

        internal PdfRichMediaConfiguration(PdfCosDictionary dictionary, PdfRichMediaAssetCollection assets)
        {
            this.dictionary = dictionary;
            // The assets passed in go unchanged to the instance collection, which resolves each
            // instance's /Asset entry against them.
            this.instances = new PdfRichMediaInstanceCollection(this, assets);
        }

        internal PdfCosDictionary CosDictionary
        {
            get { return dictionary; }
            set { dictionary = value; }
        }

        public PdfRichMediaType MediaType
        {
            get
            {
                var mtype = PdfRichMediaType.Unknown;
                // Names are compared with their leading slash. A missing, non-name or unmatched
                // subtype gives Unknown, so /Video yields Video but /Foo yields Unknown.
                var nm = dictionary[PdfNames.Subtype] as PdfCosName;
                if (nm != null)
                {
                    switch (nm.Value)
                    {
                        case "/3D":
                            mtype = PdfRichMediaType.ThreeD;
                            break;
                        case "/Flash":
                            mtype = PdfRichMediaType.Flash;
                            break;
                        case "/Sound":
                            mtype = PdfRichMediaType.Sound;
                            break;
                        case "/Video":
                            mtype = PdfRichMediaType.Video;
                            break;
                    }
                }
                return mtype;
            }

            set
            {
                // Unknown assigns null to /Subtype rather than writing any name, so reading it
                // back gives Unknown again.
                if (value == PdfRichMediaType.Unknown)
                {
                    dictionary[PdfNames.Subtype] = null;
                    return;
                }

                // A value matched by no case leaves the current /Subtype as it was.
                switch (value)
                {
                    case PdfRichMediaType.ThreeD :
                        dictionary[PdfNames.Subtype] = PdfNames._3D;
                        break;
                    case PdfRichMediaType.Flash:
                        dictionary[PdfNames.Subtype] = PdfNames.Flash;
                        break;
                    case PdfRichMediaType.Sound:
                        dictionary[PdfNames.Subtype] = PdfNames.Sound;
                        break;
                    case PdfRichMediaType.Video:
                        dictionary[PdfNames.Subtype] = PdfNames.Video;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the collection created in the constructor; it cannot be replaced from outside.
        /// </summary>
        public PdfRichMediaInstanceCollection Instances
        {
            get { return instances; }
        }
    }
}
