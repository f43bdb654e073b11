/*
 * Wraps a RichMedia instance dictionary, exposing its /Subtype as PdfRichMediaType, its /Params as
 * parameters and its /Asset file dictionary as an asset. On load, the asset is resolved against
 * the asset collection passed in by matching file specification dictionaries. That way the
 * instance shares the object held by that collection. Setting Parameters or Asset writes the
 * matching dictionary entry at once, keeping the wrapper and the dictionary in step.
 */
using System;
namespace Mivoza.Pdf.Annotations
{
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Specifies the instance of a RichMedia, containing its parameters and which Asset needs to be loaded and executed.
    /// </summary>
    public class PdfRichMediaInstance
    {
        private PdfCosDictionary dictionary;
        private PdfRichMediaParameters parameters;
        private PdfRichMediaAsset asset;

        /// <summary>
        /// Creates new instance of PdfRichMediaInstance class.
        /// </summary>
        public PdfRichMediaInstance()
        {
            dictionary = new PdfCosDictionaryContainer();
            dictionary[PdfNames.Type] = PdfNames.RichMediaInstance;
            dictionary[PdfNames.Subtype] = PdfNames.Flash;
            // Set through the property so the new parameters dictionary is also stored under
            // /Params.
            Parameters = new PdfRichMediaParameters();
        }

        internal PdfRichMediaInstance(PdfCosDictionary dictionary, PdfRichMediaAssetCollection assets)
        {
            this.dictionary = dictionary;
            var param = dictionary[PdfNames.Params] as PdfCosDictionary;
            // Without a /Params dictionary, parameters stays null; no default object is created on
            // load.
            if (param != null)
            {
                this.parameters = new PdfRichMediaParameters(param);
            }
            var assetDictionary = dictionary[PdfNames.Asset] as PdfCosDictionary;
            // assets must not be null, as its Count is read. The loop does not stop at a match, so
            // if two entries share the dictionary the last one wins.
            for (int i = 0; i < assets.Count; ++i)
            {
                if (assets[i].FileSpecification.Dictionary == assetDictionary)
                {
                    asset = assets[i];
                }
            }
            // An /Asset dictionary that matches no collection entry gets a new asset named
            // RichMediaAsset. This asset is not added to the collection.
            if (asset == null && assetDictionary != null)
            {
                asset = new PdfRichMediaAsset("RichMediaAsset", assetDictionary);
            }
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
                // Uses the same mapping as the configuration: names with their leading slash, and
                // anything missing or unmatched gives Unknown.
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
                // Unknown assigns null to /Subtype. A value matched by no case leaves /Subtype
                // unchanged.
                if (value == PdfRichMediaType.Unknown)
                {
                    dictionary[PdfNames.Subtype] = null;
                    return;
                }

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

        public PdfRichMediaParameters Parameters
        {
            get { return parameters; }
            set
            {
                parameters = value;
                if (parameters != null)
                {
                    // Null parameters assign null to /Params. Otherwise the parameters' own
                    // dictionary is stored, so later changes to it show in the instance.
                    dictionary[PdfNames.Params] = parameters.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.Params] = null;
                }
            }
        }

        public PdfRichMediaAsset Asset
        {
            get { return asset; }
            set
            {
                asset = value;
                if (asset != null)
                {
                    // Only the file specification dictionary is stored. The asset name is not
                    // written into this dictionary, and the asset need not belong to any
                    // collection.
                    dictionary[PdfNames.Asset] = asset.FileSpecification.Dictionary;
                }
                else
                {
                    dictionary[PdfNames.Asset] = null;
                }
            }
        }
    }
}
