/*
 * Parses XFDF with XmlDocument into a flat list of field values, walking the field tree under each
 * fields element depth first. Each field's own entry comes before those of its descendants. A
 * child's full name is built from the name its parent passes down.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Form data read from an XFDF document: &lt;fields&gt; holds &lt;field name=".."&gt;
    /// elements, nested for child fields, each with one or more &lt;value&gt; elements.
    /// </summary>
    internal class XfdfFormData
    {
        /// <summary>
        /// The field values in document order.
        /// </summary>
        internal List<XfdfFieldValue> Values { get; set; }

        internal static XfdfFormData Load(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.Load(stream);

            XfdfFormData data = new XfdfFormData();
            data.Values = new List<XfdfFieldValue>();
            // Only direct children of the root named fields are read. Names are matched by local
            // name, so a namespace prefix makes no difference.
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node.LocalName == "fields")
                {
                    ReadFields(node, null, data.Values);
                }
            }
            return data;
        }

        private static void ReadFields(XmlNode parent, string parentName, List<XfdfFieldValue> values)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node.LocalName != "field")
                {
                    continue;
                }
                XmlAttribute nameAttribute = node.Attributes == null ? null : node.Attributes["name"];
                // A field without a name attribute gets an empty name.
                string name = nameAttribute == null ? string.Empty : nameAttribute.Value;
                // An empty name adds no dot segment: parent a with child b gives a.b, a nameless
                // child of a stays a, and a nameless top field stays empty.
                string fullName = string.IsNullOrEmpty(parentName) ? name : (name.Length == 0 ? parentName : parentName + "." + name);

                List<string> fieldValues = new List<string>();
                foreach (XmlNode child in node.ChildNodes)
                {
                    // Rich text values are taken as their inner text, with markup dropped.
                    if (child.LocalName == "value" || child.LocalName == "value-richtext")
                    {
                        fieldValues.Add(child.InnerText);
                    }
                }
                // A field without values adds no entry but still passes its name to its children.
                if (fieldValues.Count > 0)
                {
                    XfdfFieldValue value = new XfdfFieldValue();
                    value.FullName = fullName;
                    value.Value = fieldValues[0];
                    value.Values = fieldValues.Count > 1 ? fieldValues.ToArray() : null;
                    values.Add(value);
                }

                // Recursion reads the nested fields, with this field's full name as their prefix.
                ReadFields(node, fullName, values);
            }
        }
    }
}
