/*
 * Exposes the entries of a collection item dictionary as named attribute values, keyed by plain
 * names without the leading slash. A new instance creates its own dictionary typed as a collection
 * item, while the internal constructor wraps an existing one as it is. The indexer converts each
 * key with ArabicDigitConverter and adds the slash before touching the dictionary. Keys lists the
 * stored keys back in plain form, with /Type left out.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioItemAttributes
    {
        private PdfCosDictionary cosObject;

        public PdfPortfolioItemAttributes()
        {
            cosObject = new PdfCosDictionary();
            cosObject[PdfNames.Type] = PdfNames.CollectionItem;
        }

        /// <summary>
        /// Wraps the given dictionary without adding or checking /Type.
        /// </summary>
        internal PdfPortfolioItemAttributes(PdfCosDictionary cosObject)
        {
            this.cosObject = cosObject;
        }

        internal PdfCosDictionary CosObject { get { return cosObject; } }

        public PdfCosObject this[string attributeKey]
        {
            get
            {
                if (string.IsNullOrEmpty(attributeKey))
                {
                    throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
                }

                // Keys go through ArabicDigitConverter.ConvertArabicNumeralToASCII before the slash is added,
                // and Keys applies the reverse conversion, so callers use the same plain form for
                // reading and writing.
                attributeKey = "/" + ArabicDigitConverter.ConvertArabicNumeralToASCII(attributeKey);

                // Reading does not reject "Type", so this["Type"] returns the dictionary's /Type
                // entry.
                return cosObject[attributeKey];
            }
            set
            {
                if (string.IsNullOrEmpty(attributeKey))
                {
                    throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
                }

                // The check is exact and case-sensitive and runs before conversion, so only the
                // literal "Type" is refused.
                if (attributeKey == "Type")
                {
                    throw new ArgumentException("'Type' is a reserved key, it cannot be used as an attribute key.", "attributeKey");
                }

                attributeKey = "/" + ArabicDigitConverter.ConvertArabicNumeralToASCII(attributeKey);
                // Assigning null removes the key instead of storing a null value, so the key no
                // longer appears in Keys.
                if (value != null)
                {
                    cosObject[attributeKey] = value;
                }
                else
                {
                    cosObject.RemoveKey(attributeKey);
                }
            }
        }

        public string[] Keys
        {
            get
            {
                List<string> keys = new List<string>();

                string[] cosKeys = cosObject.Keys;

                for (int index = 0; index < cosKeys.Length; index++)
                {
                    // /Type is skipped to match the setter, which refuses to write it.
                    if (cosKeys[index] != "/Type")
                    {
                        // Substring(1) drops the leading slash that the indexer added when the key
                        // was stored.
                        string cosKey = ArabicDigitConverter.ConvertFarsiNumberToEnglishNumber(cosKeys[index].Substring(1));
                        keys.Add(cosKey);
                    }
                }
                return keys.ToArray();
            }
        }
    }
}
