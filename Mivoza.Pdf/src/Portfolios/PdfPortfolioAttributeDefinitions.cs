/*
 * Holds portfolio attribute definitions in two stores kept side by side: a COS dictionary that
 * goes into the file and a Dictionary cache of wrappers. Both use the same key, "/" plus the
 * escaped name. The indexer converts a plain key into that form for reads and writes, and Keys
 * reverses it by dropping the slash and unescaping.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioAttributeDefinitions
    {
        private PdfCosDictionary dictionary;
        private Dictionary<string, PdfPortfolioAttributeDefinition> definitions;

        public PdfPortfolioAttributeDefinitions()
        {
            // A new schema starts with /Type set to CollectionSchema. That entry is never added to
            // the cache, so Keys does not list it.
            this.dictionary = new PdfCosDictionary();
            this.dictionary[PdfNames.Type] = PdfNames.CollectionSchema;
            this.definitions = new Dictionary<string, PdfPortfolioAttributeDefinition>();
        }

        internal PdfPortfolioAttributeDefinitions(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
            this.definitions = new Dictionary<string, PdfPortfolioAttributeDefinition>();
            // Every entry whose value is a dictionary becomes a definition under its raw key;
            // other values, such as /Type, are skipped.
            string[] keys = dictionary.Keys;

            foreach (var key in keys)
            {
                PdfCosDictionary attribute = dictionary[key] as PdfCosDictionary;

                if (attribute != null)
                {
                    PdfPortfolioAttributeDefinition definition = new PdfPortfolioAttributeDefinition(attribute);
                    this.definitions[key] = definition;
                }
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.dictionary;
            }
        }

        public PdfPortfolioAttributeDefinition this[string key]
        {
            get
            {
                // An empty key throws ArgumentNullException as well, not only null.
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key", "key cannot be null or empty.");
                }

                key = "/" + PdfSyntaxHelper.EscapeName(key);

                if (this.definitions.ContainsKey(key))
                {
                    return this.definitions[key];
                }

                return null;
            }
            set
            {
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key", "key cannot be null or empty.");
                }

                // "Type" is rejected on set only, and before escaping; the getter looks it up like
                // any other name.
                if (key == "Type")
                {
                    throw new ArgumentException("'Type' is a reserved key.", "key");
                }

                key = "/" + PdfSyntaxHelper.EscapeName(key);

                if (value != null)
                {
                    // Both stores change together. Null removes the key from both, and a missing
                    // key is simply not found.
                    this.dictionary[key] = value.CosDictionary;
                    this.definitions[key] = value;
                }
                else
                {
                    if (this.definitions.ContainsKey(key))
                    {
                        this.definitions.Remove(key);
                    }

                    this.dictionary.RemoveKey(key);
                }
            }
        }

        public string[] Keys
        {
            get
            {
                // Keys come from the cache, so their order is the Dictionary's, and the stored
                // form "/Status" is returned as "Status".
                var keys = new string[this.definitions.Count];
                definitions.Keys.CopyTo(keys, 0);

                for (int i = 0; i < keys.Length; i++)
                {
                    keys[i] = PdfSyntaxHelper.UnescapeName(keys[i].Substring(1));
                }

                return keys;
            }
        }
    }
}
