using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents an output device on which a document may be rendering.
    /// </summary>
    public class PdfOutputIntent
    {
        private PdfCosDictionary cosDictionary;
        private PdfIccColorSpace destOutputProfile;

        /// <summary>
        /// Initializes a new instance of the PdfOutputIntent class.
        /// </summary>
        public PdfOutputIntent() : this(new PdfCosDictionaryContainer())
        {
            // A new intent gets its Type entry and a default identifier, since the identifier
            // setter rejects null or empty values.
            cosDictionary[PdfNames.Type] = PdfNames.OutputIntent;
            OutputConditionIdentifier = "Custom";
        }

        /// <summary>
        /// Initializes a new instance of the PdfOutputIntent class.
        /// </summary>
        /// <param name="cosDictionary">The COS dictionary.</param>
        internal PdfOutputIntent(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
            // A DestOutputProfile stream is wrapped as an ICCBased colour space array, [/ICCBased
            // profile], so it can be exposed as a PdfIccColorSpace.
            PdfCosDictionary destOutputProfileDictionary = cosDictionary[PdfNames.DestOutputProfile] as PdfCosDictionary;

            if (destOutputProfileDictionary != null)
            {
                PdfCosArray iccBasedArray = new PdfCosArray();
                iccBasedArray.Add(PdfNames.ICCBased);
                iccBasedArray.Add(destOutputProfileDictionary);
                destOutputProfile = new PdfIccColorSpace(iccBasedArray);
            }
        }

        /// <summary>
        /// Gets a output intent COS dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDictionary;
            }
            set
            {
                cosDictionary = value;
            }
        }

        /// <summary>
        /// Gets or sets type of the output intent
        /// </summary>
        public PdfOutputIntentType Type
        {
            get
            {
                PdfOutputIntentType type = PdfOutputIntentType.Unknown;
                // An S entry that is missing or unrecognised yields Unknown.
                string typeName = cosDictionary.GetStringValue("/S", "");

                switch (typeName)
                {
                    case "/GTS_PDFA1":
                        type = PdfOutputIntentType.PdfA1;
                        break;

                    case "/GTS_PDFX":
                        type = PdfOutputIntentType.PdfX;
                        break;
                }
                return type;
            }
            set
            {
                // Unknown cannot be written; other values outside the two known cases leave S
                // unchanged.
                if (value == PdfOutputIntentType.Unknown)
                {
                    throw new ArgumentOutOfRangeException("Type", "Output intent type cannot be unknown.");
                }

                PdfOutputIntentType type = value;

                switch (type)
                {
                    case PdfOutputIntentType.PdfA1:
                        cosDictionary[PdfNames.S] = PdfNames.GTS_PDFA1;
                        break;

                    case PdfOutputIntentType.PdfX:
                        cosDictionary[PdfNames.S] = PdfNames.GTS_PDFX;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets a human-readable description of the characterized printing condition.
        /// </summary>
        public string OutputCondition
        {
            get
            {
                return cosDictionary.GetStringValue("/OutputCondition", null);
            }
            set
            {
                if (value == null)
                {
                    cosDictionary[PdfNames.OutputCondition] = null;
                }
                else
                {
                    cosDictionary[PdfNames.OutputCondition] = new PdfCosString(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the identifier of the target output condition to
        /// be used for the specified and integration with PDF/A process.
        /// </summary>
        public string OutputConditionIdentifier
        {
            get
            {
                return cosDictionary.GetStringValue("/OutputConditionIdentifier", null);
            }
            set
            {
                // Null and empty strings are both rejected, so once set the identifier always
                // holds a value.
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("OutputConditionIdentified");
                }
                cosDictionary[PdfNames.OutputConditionIdentifier] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the URL where a registry with the output condition or the ICC profile may be found.
        /// </summary>
        public string RegistryName
        {
            get
            {
                return cosDictionary.GetStringValue("/RegistryName", null);
            }
            set
            {
                if (value == null)
                {
                    cosDictionary[PdfNames.RegistryName] = null;
                }
                else
                {
                    cosDictionary[PdfNames.RegistryName] = new PdfCosString(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a human-readable string providing information about the output intent.
        /// </summary>
        public string Info
        {
            get
            {
                return cosDictionary.GetStringValue("/Info", null);
            }
            set
            {
                if (value == null)
                {
                    cosDictionary[PdfNames.Info] = null;
                }
                else
                {
                    cosDictionary[PdfNames.Info] = new PdfCosString(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination output profile.
        /// </summary>
        public PdfIccColorSpace DestinationOutputProfile
        {
            get
            {
                return destOutputProfile;
            }
            set
            {
                destOutputProfile = value;

                if (destOutputProfile == null)
                {
                    cosDictionary[PdfNames.DestOutputProfile] = null;
                }
                else
                {
                    // Element 1 of the colour-space array is the profile itself, matching the
                    // [/ICCBased profile] layout built in the constructor.
                    cosDictionary[PdfNames.DestOutputProfile] = destOutputProfile.ColorSpaceArray[1];
                }
            }
        }
    }
}
