/*
 * Static helpers for AcroForm field dictionaries. They split a merged field-and-widget dictionary
 * into a field plus a child widget, and resolve an inherited /DA string or a font by walking
 * /Parent chains. They also copy inherited keys into a standalone field with a dotted full name,
 * rebuild a parent chain from such a name, and turn /Kids trees into typed PdfField objects
 * through CreateField and GetFieldType. GetFontForText picks a substitute font for text in another
 * script, using a cache dictionary owned by the caller. SeparateWidget and BuildParentHierarchy
 * change the dictionaries they are given, while FlattenField builds a new container.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Every member is static; the public constructor does no work.
    /// </summary>
    class FormFieldHelper
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public FormFieldHelper()
        {
        }

        /// <summary>
        /// Separates the widget annotation from a merged field dictionary.
        /// </summary>
        /// <param name="dictionary">dictionary.</param>
        /// <returns>result dictionary.</returns>
        internal static PdfCosDictionary SeparateWidget(PdfCosDictionary dictionary)
        {
            // Both lookups default to "", so a missing key compares like an empty name below.
            string subtype = dictionary.GetStringValue("/Subtype", "");
            string fieldType = dictionary.GetStringValue("/FT", "");

            PdfCosDictionaryContainer rDictionary = null;

            PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;

            // A dictionary with no /Kids, Subtype /Widget and no /FT is already a pure widget and
            // is returned unchanged; the 'as' cast yields null if it is not a
            // PdfCosDictionaryContainer.
            if (kids == null && subtype == "/Widget" && fieldType == "")
            {
                rDictionary = dictionary as PdfCosDictionaryContainer;
            }
            else
            {
                // Any existing /Kids entry is replaced by a fresh array whose only entry will be
                // the new widget.
                kids = new PdfCosArray();
                dictionary[PdfNames.Kids] = kids;

                rDictionary = new PdfCosDictionaryContainer();
                // These defaults are set first, so the MoveKey calls for /Type and /Subtype below
                // overwrite them whenever the source carries its own values.
                rDictionary[PdfNames.Type] = PdfNames.Annot;
                rDictionary[PdfNames.Subtype] = PdfNames.Widget;
                // The widget points back to the field through /Parent, and the field's /Kids holds
                // the widget, giving the link in both directions.
                rDictionary[PdfNames.Parent] = dictionary;
                kids.Add(rDictionary);
                // Only annotation keys move; field keys such as /FT, /T, /V and /DA stay on the
                // original dictionary, which then acts as the parent field.
                MoveKey("/Type", dictionary, rDictionary);
                MoveKey("/Subtype", dictionary, rDictionary);
                MoveKey("/Rect", dictionary, rDictionary);
                MoveKey("/AP", dictionary, rDictionary);
                MoveKey("/AA", dictionary, rDictionary);
                MoveKey("/AS", dictionary, rDictionary);
                MoveKey("/F", dictionary, rDictionary);
                MoveKey("/MK", dictionary, rDictionary);
                MoveKey("/BS", dictionary, rDictionary);
                MoveKey("/P", dictionary, rDictionary);
            }
            return rDictionary;
        }

        /// <summary>
        /// Moves one entry by reading it, assigning null to it in the source and storing it in the
        /// result; an absent key leaves both dictionaries untouched.
        /// </summary>
        private static void MoveKey(string path, PdfCosDictionary source, PdfCosDictionary result)
        {
            PdfCosObject item = source[path];

            if (item != null)
            {
                source[path] = null;
                result[path] = item;
            }
        }

        /// <summary>
        /// Get the default appearance string, inherited from the parents if needed.
        /// </summary>
        /// <param name="dictionary">dictionary.</param>
        /// <returns>The default appearance string.</returns>
        internal static string GetDefaultAppearance(PdfCosDictionary dictionary)
        {
            // The search begins at the dictionary's own /DA and climbs one /Parent per pass.
            PdfCosDictionary parent = dictionary[PdfNames.Parent] as PdfCosDictionary;

            string result = dictionary.GetStringValue("/DA", "");

            // Stops at the first non-empty string; if no level has one, "" is returned. Example: a
            // widget without /DA whose grandparent holds "/Helv 12 Tf 0 g" gets that string.
            while (result == "" && parent != null)
            {
                result = parent.GetStringValue("/DA", "");
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }
            return result;
        }

        /// <summary>
        /// Find the font dictionary with the given name.
        /// </summary>
        /// <param name="dictionary">dictionary.</param>
        /// <param name="fontName">font name.</param>
        /// <returns>a font dictionary.</returns>
        internal static PdfCosDictionary FindFontDictionary(PdfCosDictionary dictionary, string fontName)
        {
            PdfCosDictionary result = null;

            // First choice is the font resource of the normal appearance stream, looked up as /AP,
            // /N, /Resources, /Font, then the requested name; any missing level leaves result
            // null.
            PdfCosDictionary ap = dictionary[PdfNames.AP] as PdfCosDictionary;

            if (ap != null)
            {
                PdfCosDictionary n = ap[PdfNames.N] as PdfCosDictionary;

                if (n != null)
                {
                    PdfCosDictionary resources = n[PdfNames.Resources] as PdfCosDictionary;

                    if (resources != null)
                    {
                        PdfCosDictionary font = resources[PdfNames.Font] as PdfCosDictionary;

                        if (font != null)
                        {
                            result = font[fontName] as PdfCosDictionary;
                        }
                    }
                }
            }

            // Candidate names are tried in this order, and each name is searched through every /DR
            // level before the next name is tried.
            string[] fontNames = new string[] { fontName, "/Helv", "/Helvetica" };

            int i = 0;

            do
            {
                PdfCosDictionary current = dictionary;

                // When the appearance lookup already succeeded, this block is skipped and the loop
                // ends on its first pass.
                if (result == null)
                {
                    // Walks the dictionary and its ancestors, reading each /DR /Font. Example: for
                    // "/TiRo", with only a parent /DR holding /Helv, pass 0 misses at every level
                    // and pass 1 finds /Helv on the parent.
                    while (current != null)
                    {
                        PdfCosDictionary dr = current[PdfNames.DR] as PdfCosDictionary;

                        if (dr != null)
                        {
                            PdfCosDictionary dictioFont = dr[PdfNames.Font] as PdfCosDictionary;

                            if (dictioFont != null)
                            {
                                result = dictioFont.GetDictionaryValue(fontNames[i], null);
                            }
                        }

                        if (result != null)
                        {
                            break;
                        }
                        current = current[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (result != null)
                {
                    break;
                }
                i++;
            } while (i != fontNames.Length);

            // Only the originally requested name is examined here: known Helvetica-like or Courier
            // names get a new standard Type1 dictionary with WinAnsiEncoding, and any other name
            // returns null.
            if (result == null)
            {
                switch (fontName)
                {
                    case "/Arial":
                    case "/ArialMT":
                    case "/Helv":
                    case "/Helvetica":
                        result = new PdfCosDictionaryContainer();
                        result[PdfNames.Type] = PdfNames.Font;
                        result[PdfNames.Subtype] = PdfNames.Type1;
                        result[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                        result[PdfNames.BaseFont] = PdfNames.Helvetica;
                        break;
                    case "/Cour":
                    case "/Courier":
                        result = new PdfCosDictionaryContainer();
                        result[PdfNames.Type] = PdfNames.Font;
                        result[PdfNames.Subtype] = PdfNames.Type1;
                        result[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                        result[PdfNames.BaseFont] = PdfNames.Courier;
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Build a copy of the field dictionary with the properties inherited from its parents and its full name.
        /// </summary>
        /// <param name="dictionary">dictionary.</param>
        /// <returns>The flattened field dictionary.</returns>
        internal static PdfCosDictionary FlattenField(PdfCosDictionary dictionary)
        {
            // A null input gives a null result rather than an exception.
            if (dictionary == null)
            {
                return null;
            }

            PdfCosDictionaryContainer result = new PdfCosDictionaryContainer(dictionary);

            // The copy's /Parent is cleared so the result stands alone; ancestor data is copied in
            // below instead.
            result[PdfNames.Parent] = null;

            string t = dictionary.GetStringValue("/T", "");
            string type = dictionary.GetStringValue("/FT", "");

            // Ancestors are visited nearest first, so a closer ancestor's value for a key wins
            // over a farther one's.
            PdfCosDictionary parent = dictionary[PdfNames.Parent] as PdfCosDictionary;

            while (parent != null)
            {
                if (type == "")
                {
                    type = parent.GetStringValue("/FT", "");
                }
                string name = parent.GetStringValue("/T", "");

                // An ancestor without /T ends the walk; neither its keys nor those of any ancestor
                // above it are inherited or added to the name.
                if (name == "")
                {
                    break;
                }

                if (type == "")
                {
                    type = parent.GetStringValue("/FT", "");
                }
                // Prefixes each ancestor name. Example: child "city", parent "address",
                // grandparent "form" gives "form.address.city"; a child with no /T takes the
                // parent's name alone.
                t = t != "" ? name + "." + t : name;
                string[] keys = parent.Keys;

                foreach (string key in keys)
                {
                    // /Kids and /Parent are never inherited; any other key missing from the result
                    // is deep-cloned from the ancestor.
                    if (key != "/Kids" && key != "/Parent")
                    {
                        if (result[key] == null)
                        {
                            result[key] = parent[key].DeepClone();
                        }
                        else if (key == "/AA")
                        {
                            PdfCosDictionary aa = result[PdfNames.AA] as PdfCosDictionary;
                            if (aa == null)
                            {
                                aa = new PdfCosDictionary();
                            }
                            PdfCosDictionary pAA = parent[PdfNames.AA] as PdfCosDictionary;
                            string[] aaKeys = pAA.Keys;
                            foreach (string aaKey in aaKeys)
                            {
                                if (aa[aaKey] == null)
                                {
                                    aa[aaKey] = pAA[aaKey].DeepClone();
                                }
                            }
                            // The merged dictionary is stored only when it has entries, so an
                            // empty /AA is never written.
                            if (aa.Count > 0)
                            {
                                result[PdfNames.AA] = aa;
                            }
                        }
                    }
                }
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }

            // With no /FT on the field or any named ancestor the node is not a field, and null is
            // returned; otherwise /T becomes the full dotted name.
            if (type != "")
            {
                result[PdfNames.T] = new PdfCosString(t);
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Collect the terminal fields of the field tree.
        /// </summary>
        /// <param name="childs">childs.</param>
        /// <param name="formDictionary">form dictionary.</param>
        internal static void CollectTerminalFields(PdfCosArray childs, PdfFieldCollection formDictionary)
        {
            // Recurses depth first through /Kids; entries that are not dictionaries are skipped.
            for (int i = 0; i < childs.Length; i++)
            {
                PdfCosDictionary child = childs[i] as PdfCosDictionary;

                if (child != null)
                {
                    PdfCosArray kids = child[PdfNames.Kids] as PdfCosArray;

                    bool hasChild = kids != null && kids.Length != 0;

                    if (hasChild)
                    {
                        // Only the first kid is inspected: a widget without /T means the kids are
                        // this field's widget annotations, so the node is a terminal field and is
                        // not descended into.
                        PdfCosDictionary grandChild = kids[0] as PdfCosDictionary;

                        string subtype = grandChild.GetStringValue("/Subtype", "");
                        string t = grandChild.GetStringValue("/T", "");
                        if (subtype == "/Widget" && t.Length == 0)
                        {
                            hasChild = false;
                        }
                    }

                    if (hasChild)
                    {
                        CollectTerminalFields(kids, formDictionary);
                    }
                    else
                    {
                        // Each terminal node becomes a typed field via CreateField with value
                        // false and is added through AddWithoutSync.
                        PdfField field = CreateField(child, false);
                        formDictionary.AddWithoutSync(field);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the parent hierarchy from the dotted field name.
        /// </summary>
        /// <param name="dictionary">dictionary.</param>
        /// <returns>The root dictionary.</returns>
        internal static PdfCosDictionary BuildParentHierarchy(PdfCosDictionary dictionary)
        {
            string t = dictionary.GetStringValue("/T", "");
            // Example: "a.b.c" splits into three parts; the dictionary's /T becomes "c", new
            // parents "b" and then "a" are created, and the "a" node is returned.
            string[] elements = t.Split(new char[] { '.' });

            PdfCosDictionary parent = dictionary;

            // A name without dots yields one element, so no parents are created and the dictionary
            // itself is returned; an empty /T stays "".
            dictionary[PdfNames.T] = new PdfCosString(elements[elements.Length - 1]);

            for (int i = elements.Length - 2; i >= 0; i--)
            {
                PdfCosDictionaryContainer rParent = new PdfCosDictionaryContainer();
                rParent[PdfNames.T] = new PdfCosString(elements[i]);
                // Each step overwrites the lower node's /Parent and gives the new parent a /Kids
                // array holding only that node, so the chain is linked in both directions.
                parent[PdfNames.Parent] = rParent;
                PdfCosArray kids = new PdfCosArray();
                kids.Add(parent);
                rParent[PdfNames.Kids] = kids;
                parent = rParent;
            }
            return parent;
        }

        /// <summary>
        /// Create the form field for a field dictionary.
        /// </summary>
        /// <param name="dictionary">dictionary.</param>
        /// <param name="value">value.</param>
        /// <returns>A form field.</returns>
        internal static PdfField CreateField(PdfCosDictionary dictionary, bool value)
        {
            string ft = dictionary.GetStringValue("/FT", "");
            // A missing /Ff counts as 0, which selects the check box or list box variant for /Btn
            // and /Ch.
            int ff = dictionary.GetIntValue("/Ff", 0);
            PdfFieldType type = GetFieldType(ft, ff);

            // Only the dictionary's own /T is used, so the name is partial unless the dictionary
            // was produced by FlattenField.
            string name = dictionary.GetStringValue("/T", "");

            PdfField result = null;

            switch (type)
            {
                case PdfFieldType.TextBox:
                    result = new PdfTextBoxField(name, dictionary, value);
                    break;
                case PdfFieldType.PushButton:
                    result = new PdfPushButtonField(name, dictionary, value);
                    break;
                case PdfFieldType.CheckBox:
                    result = new PdfCheckBoxField(name, dictionary, value);
                    break;
                case PdfFieldType.RadioButton:
                    result = new PdfRadioButtonField(name, dictionary, value);
                    break;
                case PdfFieldType.ComboBox:
                    result = new PdfComboBoxField(name, dictionary, value);
                    break;
                case PdfFieldType.ListBox:
                    result = new PdfListBoxField(name, dictionary, value);
                    break;
                case PdfFieldType.Signature:
                    result = new PdfSignatureField(name, dictionary, value);
                    break;
                // An unrecognized type yields a plain PdfField that receives only the name, not
                // the dictionary.
                case PdfFieldType.Unknown:
                    result = new PdfField(name);
                    break;
            }
            return result;
        }

        /// <summary>
        /// The bit tests follow the PDF field flags: 0x10000 is Pushbutton, 0x8000 is Radio and
        /// 0x20000 is Combo. The conditions exclude each other, so at most one branch matches.
        /// </summary>
        private static PdfFieldType GetFieldType(string type, int ff)
        {
            PdfFieldType result = PdfFieldType.Unknown;

            if (type == "/Tx")
            {
                result = PdfFieldType.TextBox;
            }

            // Pushbutton is tested first. Example: /Btn with Ff 0x18000 is a push button, 0x8000
            // is a radio button and 0 is a check box.
            if (type == "/Btn" && (ff & 0x10000) == 0x10000)
            {
                result = PdfFieldType.PushButton;
            }

            if (type == "/Btn" && (ff & 0x10000) != 0x10000 && (ff & 0x8000) != 0x8000)
            {
                result = PdfFieldType.CheckBox;
            }

            if (type == "/Btn" && (ff & 0x10000) != 0x10000 && (ff & 0x8000) == 0x8000)
            {
                result = PdfFieldType.RadioButton;
            }

            // /Ch with the Combo bit is a combo box; without it, a list box.
            if (type == "/Ch" && (ff & 0x20000) == 0x20000)
            {
                result = PdfFieldType.ComboBox;
            }
            if (type == "/Ch" && (ff & 0x20000) != 0x20000)
            {
                result = PdfFieldType.ListBox;
            }

            // Any /FT other than /Tx, /Btn, /Ch or /Sig stays Unknown.
            if (type == "/Sig")
            {
                result = PdfFieldType.Signature;
            }
            return result;
        }

        /// <summary>
        /// Get a font able to draw the given text.
        /// </summary>
        /// <param name="font">font.</param>
        /// <param name="name">text.</param>
        /// <param name="fonttd">font cache.</param>
        /// <returns>A font.</returns>
        internal static PdfFont GetFontForText(PdfFont font, string name, Dictionary<string, object> fonttd)
        {
            PdfFont result = font;

            // Null or empty text returns the given font unchanged, as do script codes 0 and any
            // code not listed below.
            if (!string.IsNullOrEmpty(name))
            {
                int fontOrder = StringLayout.DetectScript(name);

                // Every branch that builds a font stores it in fonttd under a "Font:" key, so
                // repeated calls share one instance per key; fonttd must therefore be non-null.
                switch (fontOrder)
                {
                    case 0:
                        break;
                    case 1:
                        PdfStandardFont standardFont = font as PdfStandardFont;

                        if (standardFont != null)
                        {
                            // Standard faces map to an installed family name; any face not listed
                            // falls back to "Arial".
                            string fontName = "Arial";
                            switch (standardFont.FontFace)
                            {
                                case PdfStandardFontFace.Helvetica:
                                    fontName = "Arial";
                                    break;
                                case PdfStandardFontFace.Courier:
                                    fontName = "Courier New";
                                    break;
                                case PdfStandardFontFace.TimesRoman:
                                    fontName = "Times New Roman";
                                    break;
                            }

                            // A cache hit is returned as is, so its size is the one given when it
                            // was first created, not font.Size; the break leaves the outer switch.
                            if (fonttd.ContainsKey("Font:" + fontName))
                            {
                                result = fonttd["Font:" + fontName] as PdfTrueTypeFont;
                                break;
                            }

                            // When no installed font with this name is found, result stays the
                            // original standard font and nothing is cached.
                            System.IO.Stream ms = TrueTypeFontFile.FindInstalledFont(fontName, 0);

                            if (ms != null)
                            {
                                result = new PdfTrueTypeFont(ms, 10, true, true);
                                // The new font takes the size of the font it replaces.
                                result.Size = font.Size;
                                ms = null;
                                fonttd["Font:" + fontName] = result;
                            }
                        }
                        else
                        {
                            PdfTrueTypeFont ttfFont = font as PdfTrueTypeFont;

                            // A plain-text TrueType font is swapped for an embedded copy cached by
                            // ResourceName, so each resource gets one shared copy.
                            if (ttfFont != null && ttfFont.IsPlainText)
                            {
                                if (fonttd.ContainsKey("Font:" + ttfFont.ResourceName))
                                {
                                    result = fonttd["Font:" + ttfFont.ResourceName] as PdfTrueTypeFont;
                                    break;
                                }
                                result = ttfFont.CreateEmbeddedCopy();

                                fonttd["Font:" + ttfFont.ResourceName] = result;
                            }
                        }
                        break;
                    case 3:
                        // A font whose FontEncoding is a IdentityHEncoding is kept as is; otherwise one
                        // shared CJK font per script is created and cached.
                        if (font.FontEncoding != null && font.FontEncoding is IdentityHEncoding)
                        {
                            result = font;
                        }
                        else
                        {
                            if (fonttd.ContainsKey("Font:SinoTypeSongLight"))
                            {
                                result = fonttd["Font:SinoTypeSongLight"] as PdfEncodedFont;
                            }
                            else
                            {
                                result = new PdfEncodedFont(CjkFontFace.SinoTypeSongLight, font.Size);
                                fonttd["Font:SinoTypeSongLight"] = result;
                            }
                        }
                        break;
                    // Same pattern as code 3, with the KozMinProVIRegular face and its own cache
                    // key.
                    case 4:
                        if (font.FontEncoding != null && font.FontEncoding is IdentityHEncoding)
                        {
                            result = font;
                        }
                        else
                        {
                            if (fonttd.ContainsKey("Font:KozMinProVIRegular"))
                            {
                                result = fonttd["Font:KozMinProVIRegular"] as PdfEncodedFont;
                            }
                            else
                            {
                                result = new PdfEncodedFont(CjkFontFace.KozMinProVIRegular, font.Size);
                                fonttd["Font:KozMinProVIRegular"] = result;
                            }
                        }
                        break;
                    // Same pattern again, with the HanyangSystemsGothicMedium face; because the
                    // cache is keyed by face only, the size of the first call wins for later
                    // calls.
                    case 2:
                        if (font.FontEncoding != null && font.FontEncoding is IdentityHEncoding)
                        {
                            result = font;
                        }
                        else
                        {
                            if (fonttd.ContainsKey("Font:HanyangSystemsGothicMedium"))
                            {
                                result = fonttd["Font:HanyangSystemsGothicMedium"] as PdfEncodedFont;
                            }
                            else
                            {
                                result = new PdfEncodedFont(CjkFontFace.HanyangSystemsGothicMedium, font.Size);
                                fonttd["Font:HanyangSystemsGothicMedium"] = result;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            return result;
        }
    }
}
