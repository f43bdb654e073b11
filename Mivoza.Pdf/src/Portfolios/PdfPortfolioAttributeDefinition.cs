/*
 * Wraps one portfolio schema field dictionary, either created with /Type /CollectionField or
 * adopted from a loaded schema, and reads and writes its entries directly, so each property change
 * lands in that COS object at once. Getters fall back to a default when their key is absent, and
 * setters replace the key's value.
 */
using System;

namespace Mivoza.Pdf.Portfolios
{
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    public class PdfPortfolioAttributeDefinition
    {
        /// <summary>
        /// Array order matches the enum values: a subtype's position in this array is cast directly
        /// to PdfPortfolioAttributeDefinitionType.
        /// </summary>
        private static string[] subtypeNames =
            new string[] { "/S", "/D", "/N", "/F", "/Desc", "/ModDate", "/CreationDate", "/Size" };

        private PdfCosDictionary dictionary;

        public PdfPortfolioAttributeDefinition()
        {
            this.dictionary = new PdfCosDictionary();
            this.dictionary[PdfNames.Type] = PdfNames.CollectionField;
        }


        /// <summary>
        /// The dictionary is adopted as is, without checking /Type, so edits appear in whatever
        /// schema holds it.
        /// </summary>
        internal PdfPortfolioAttributeDefinition(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.dictionary;
            }
        }

        public PdfPortfolioAttributeDefinitionType Type
        {
            get
            {
                PdfPortfolioAttributeDefinitionType value = PdfPortfolioAttributeDefinitionType.NoType;
                string subtype = this.dictionary.GetStringValue("/Subtype", null);
                if (subtype != null)
                {
                    // An unlisted subtype gives index -1, read back as a negative enum value
                    // rather than NoType.
                    int index = Array.IndexOf(PdfPortfolioAttributeDefinition.subtypeNames, subtype);
                    // Example: "/ModDate" sits at position 5 in subtypeNames, so it reads as enum
                    // value 5.
                    value = (PdfPortfolioAttributeDefinitionType)index;
                }

                return value;
            }
            set
            {
                // Negative values have no entry in the name array; values past its end throw
                // IndexOutOfRangeException.
                if ((int)value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("Type", "Field type cannot be NoType or Unknown.");
                }

                // Example: enum value 2 selects "/N" from subtypeNames, which is then stored under
                // /Subtype.
                string subtype = PdfPortfolioAttributeDefinition.subtypeNames[(int)value];
                this.dictionary[PdfNames.Subtype] = PdfNames.GetMatchingName(subtype);

            }
        }

        public string Name
        {
            get
            {
                // A missing /N reads as null; the setter refuses both null and empty text, so an
                // empty name is never written through it.
                return this.dictionary.GetStringValue("/N", null);
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    throw new System.ArgumentNullException("Name", "Name cannot be null or empty.");
                }

                this.dictionary[PdfNames.N] = new PdfCosString(value);
            }
        }

        public int Order
        {
            get
            {
                // Absent /O reads as 0, and absent /V and /E read as true.
                return this.dictionary.GetIntValue("/O", 0);
            }
            set
            {
                // Any int is accepted, negatives included, and stored as a number.
                this.dictionary[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        public bool Visible
        {
            get
            {
                return this.dictionary.GetBoolValue("/V", true);
            }
            set
            {
                // Writing true stores an explicit /V true, even though an absent key already reads
                // as true.
                this.dictionary[PdfNames.V] = new PdfCosBoolean(value);
            }
        }

        public bool Editable
        {
            get
            {
                return this.dictionary.GetBoolValue("/E", true);
            }
            set
            {
                this.dictionary[PdfNames.E] = new PdfCosBoolean(value);
            }
        }
    }
}
