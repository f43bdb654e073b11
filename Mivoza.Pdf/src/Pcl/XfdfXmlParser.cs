/*
 * Turns an XFDF XML tree into a flat list of fields. Parse reads the href of the root's f child
 * and the children of its fields element. ReadFields builds a tree of XfdfField objects, and
 * FlattenFields replaces each branch with its leaves, named by dotted paths. Fields and
 * PdfFileName return null until Parse has found the matching elements.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf.Pcl;

internal class XfdfXmlParser
{
    private XmlDocument document;

    private XfdfFieldCollection fields;

    private string pdfFileName;

    internal XfdfXmlParser(XmlDocument document)
    {
        this.document = document;
    }

    internal XfdfFieldCollection Fields => fields;

    internal string PdfFileName => pdfFileName;

    internal void Parse()
    {
        XmlNode root = document.Root;
        XmlName name = new XmlName("href");
        var xmlNode = root.SelectSingleNode(new string[] { "f" });
        if (xmlNode != null && xmlNode.Attributes[name] != null)
        {
            pdfFileName = xmlNode.Attributes[name].Trim();
        }

        var xmlNode2 = root.SelectSingleNode(new string[] { "fields" });
        if (xmlNode2 != null)
        {
            fields = ParseFields(xmlNode2.ChildNodes);
        }
    }

    private XfdfFieldCollection ParseFields(List<XmlNode> nodes)
    {
        var list = ReadFields(nodes);
        list = FlattenFields(list);
        return list;
    }

    /// <summary>
    /// Nodes without a name attribute, or whose trimmed name is empty, are skipped along with their
    /// subtree. A field with nested field elements gets only Kids, and any value elements it has
    /// are ignored. Otherwise one value element sets Value, and several set Values while Value
    /// stays the empty string. A field with no value element keeps Value as "".
    /// </summary>
    private XfdfFieldCollection ReadFields(List<XmlNode> nodes)
    {
        XfdfFieldCollection addNode = new XfdfFieldCollection(null);
        XmlName name = new XmlName("name");
        for (int i = 0; i < nodes.Count; i++)
        {
            var content = "";
            var content2 = "";
            var item = nodes[i];
            if (item.Attributes[name] != null)
            {
                content = item.Attributes[name].Trim();
            }

            if (content.Length <= 0)
            {
                continue;
            }

            XfdfField nodeItem = new XfdfField(content, content2, null);
            addNode.Add(nodeItem);
            var list = item.SelectNodes(new string[] { "field" });
            if (list.Count > 0)
            {
                nodeItem.Kids = ReadFields(list);
                continue;
            }

            var list2 = item.SelectNodes(new string[] { "value" });
            if (list2.Count > 0)
            {
                if (list2.Count > 1)
                {
                    var array = new string[list2.Count];
                    for (int j = 0; j < list2.Count; j++)
                    {
                        array[j] = list2[j].Content;
                    }

                    nodeItem.Values = array;
                }
                else
                {
                    nodeItem.Value = list2[0].Content;
                }
            }
        }

        return addNode;
    }

    private XfdfFieldCollection FlattenFields(XfdfFieldCollection source)
    {
        XfdfFieldCollection xfdfFieldCollection = new XfdfFieldCollection(null);
        for (int i = 0; i < source.Count; i++)
        {
            AddFlattenedField(xfdfFieldCollection, source[i].Name, source[i]);
        }

        return xfdfFieldCollection;
    }

    /// <summary>
    /// Only leaves are added, each named by joining the names from the top down with dots. A field
    /// "a" containing "b", which contains "c" with value 5, becomes one field "a.b.c" with value 5,
    /// and "a" and "b" produce no entry.
    /// </summary>
    private void AddFlattenedField(XfdfFieldCollection target, string fullName, XfdfField field)
    {
        if (field.Kids != null && field.Kids.Count > 0)
        {
            for (int i = 0; i < field.Kids.Count; i++)
            {
                AddFlattenedField(target, fullName + "." + field.Kids[i].Name,
                    field.Kids[i]);
            }
        }
        else
        {
            XfdfField nodeItem = new XfdfField(fullName, field.Value, field.Values);

            target.Add(nodeItem);
        }
    }
}
