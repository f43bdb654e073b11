/*
 * Reads an XML stream into a lightweight tree of XmlNode objects and writes such a tree back out.
 * Load walks an XmlReader once and keeps a stack of open elements. LoadRootNode builds the root
 * first. Each later element is attached to the node on top of the stack and pushed unless it is
 * empty, and each end tag pops one. A non-empty style element is kept out of the tree, and CDATA
 * inside it is parsed into the Css map of selector to property dictionaries. Names pass through a
 * per-load XmlNameCache, each node resolves its prefixed namespace declaration once its attributes
 * are loaded, and Save writes the declaration before the root serializes its subtree recursively.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Mivoza.Pdf.Core.Xml
{

    internal class XmlDocument
    {
        /// <summary>
        /// Top of the tree, built by LoadRootNode during Load; Save calls its Save, so it must be
        /// set before saving.
        /// </summary>
        private XmlNode root;
        /// <summary>
        /// Maps a trimmed CSS selector to its property name/value pairs; stays null until CDATA
        /// inside a style block is read.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> css;
        /// <summary>
        /// True between a non-empty style start tag and its end tag; CDATA is parsed as CSS only
        /// while it is set.
        /// </summary>
        private bool inStyle;

        /// <summary>
        /// Exists only while Load runs; it is cleared and dropped at the end.
        /// </summary>
        private XmlNameCache nameCache;

        internal XmlDocument()
        {

        }

        internal XmlNode Root
        {
            get { return this.root; }
            set { this.root = value; }
        }

        internal Dictionary<string, Dictionary<string, string>> Css
        {
            get { return this.css; }
            set { this.css = value; }
        }

        internal void Save(Stream stream)
        {
            // The declaration goes out as plain text ahead of the XmlWriter output because the
            // settings below omit the writer's own, so it appears once.
            Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(stream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
             XmlWriterSettings settings = new XmlWriterSettings();
            // Passing false means no byte order mark is emitted before the element output.
            settings.Encoding = new System.Text.UTF8Encoding(false);
            settings.OmitXmlDeclaration = true;
            XmlWriter xtw = XmlWriter.Create(stream,settings);

            this.root.Save(xtw);


            // Pushes the writer's buffered output into the stream before returning.
            xtw.Flush();
        }

        internal void Load(Stream stream)
        {
            // A fresh cache per load, so equal names read from this document share one XmlName
            // instance.
            this.nameCache = new XmlNameCache();
            Stack<XmlNode> nodeStack = new Stack<XmlNode>();

            
        
    
                XmlReaderSettings settings = new XmlReaderSettings();
                    // Ignore skips a DOCTYPE instead of raising an error, so such input still
                    // loads.
                    settings.DtdProcessing = DtdProcessing.Ignore;
                XmlReader xmlReader = XmlReader.Create(stream,settings);

                // Leaves the reader on the root element, so the first Read below moves past it to
                // its content.
                this.LoadRootNode(xmlReader);

                // The root is the first parent; its end tag pops it, the stack empties and the
                // loop ends.
                nodeStack.Push(this.root);

                XmlNode parentNode = null;


                while (xmlReader.Read())
                {
                    // Peeked on every iteration because the parent changes whenever an element is
                    // pushed or popped.
                    parentNode = nodeStack.Peek();

                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        XmlName nodeName = this.nameCache.GetName(xmlReader.Name);

                        // An empty <style/> takes the else branch and becomes an ordinary node; a
                        // non-empty one is neither added nor pushed, only flagged.
                        if (nodeName.Value == "style" && !xmlReader.IsEmptyElement)
                        {
                            this.inStyle = true;
                        }
                        else
                        {
                            XmlNode node = new XmlNode(nodeName);
                            node.Document = this;
                            node.ParentNode = parentNode;
                            node.ChildNodes = new List<XmlNode>();

                            if (xmlReader.HasAttributes)
                            {
                                // Attributes must be in place before UpdateNamespace, which
                                // searches them for the xmlns declaration matching the element's
                                // prefix.
                                this.LoadNodeAttributes(xmlReader, node);
                            }

                            node.UpdateNamespace();

                            parentNode.ChildNodes.Add(node);

                            // Empty elements produce no EndElement, so pushing them would leave
                            // the stack out of step with the end tags.
                            if (!xmlReader.IsEmptyElement)
                            {
                                nodeStack.Push(node);
                            }
                        }
                    }
                    else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                    {
                        // All text nodes share the name "text" and are told apart by Type;
                        // whitespace-only runs arrive as other reader node types and are not kept.
                        XmlNode textNode = new XmlNode(this.nameCache.GetName("text"));
                        textNode.Type = XmlNodeType.Text;
                        textNode.Document = this;
                        textNode.ParentNode = parentNode;
                        // Leading and trailing whitespace is removed, e.g. "\n  Hello \n" is
                        // stored as "Hello".
                        textNode.Content = xmlReader.Value.Trim();
                        parentNode.ChildNodes.Add(textNode);
                    }
                    else if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement)
                    {

                        // The style end tag is skipped without a pop because its start tag was
                        // never pushed, which keeps the stack balanced.
                        if (xmlReader.Name == "style")
                        {
                            this.inStyle = false;
                            continue;
                        }

                        nodeStack.Pop();
                        // Stops at the root's end tag, so comments or processing instructions
                        // after it are not read.
                        if (nodeStack.Count == 0)
                        {
                            break;
                        }
                    }
                    else if (xmlReader.NodeType == System.Xml.XmlNodeType.CDATA && this.inStyle == true)
                    {
                        if (this.css == null)
                        {
                            this.css = new Dictionary<string, Dictionary<string, string>>();
                        }

                        string cssString = xmlReader.Value;
                        // Splitting on both braces alternates selector and body, e.g. "p { color:
                        // red; } h1 {font-size:2em}" gives ["p ", " color: red; ", " h1 ",
                        // "font-size:2em", ""].
                        string[] cssClasses = cssString.Split(new char[] { '{', '}' });

                        // Steps over selector/body pairs; with the five parts above, i takes 0 and
                        // 2, and the trailing "" is never read as a selector.
                        for (int i = 0; i < cssClasses.Length - 1; i += 2)
                        {
                            Dictionary<string, string> cssAttributes = new Dictionary<string, string>();
                            string[] attributes = cssClasses[i + 1].Split(new char[] { ';' });
                            string key = "";

                            for (int j = 0; j < attributes.Length; j++)
                            {
                                string attribute = attributes[j];
                                string[] keyValue = attribute.Split(new char[] { ':' });
                                // Each declaration splits at ':' into name and value, so " color:
                                // red" yields color → red; the empty piece after the last ';' has
                                // an empty key and is skipped.
                                key = keyValue[0].Trim();

                                if (key != "")
                                {
                                    cssAttributes[key] = keyValue[1].Trim();
                                }
                            }

                            // A selector seen again, in this or a later CDATA section, replaces
                            // its earlier property set instead of merging with it.
                            this.css[cssClasses[i].Trim()] = cssAttributes;
                        }

                    }
                }
          

            this.nameCache.Clear();
            this.nameCache = null;
        }

        /// <summary>
        /// Skips the declarations
        /// </summary>
        /// <param name="xmlReader"></param>
        private void LoadRootNode(XmlReader xmlReader)
        {
            System.Xml.XmlNodeType nType = System.Xml.XmlNodeType.None;

            try
            {
                // MoveToContent skips the XML declaration, comments, whitespace, processing
                // instructions and doctype, returning the type of the node it stops on.
                nType = xmlReader.MoveToContent();
            }
            finally
            {
                // Reads on until an element is reached or input ends; the root is then built from
                // whatever node the reader is on.
                while (nType != System.Xml.XmlNodeType.Element)
                {
                    if (!xmlReader.Read())
                        break;

                    nType = xmlReader.NodeType;
                }

                XmlName nodeName = this.nameCache.GetName(xmlReader.Name);
                this.root = new XmlNode(nodeName);
                this.root.ChildNodes = new List<XmlNode>();

                if (xmlReader.HasAttributes)
                {
                    this.LoadNodeAttributes(xmlReader, this.root);
                }
            }


            this.root.UpdateNamespace();
            // The root keeps a null ParentNode, which is what ends the ancestor walk in
            // XmlNode.Save.
            this.root.Document = this;
        }

        private void LoadNodeAttributes(XmlReader xmlReader, XmlNode node)
        {
            // Replaces any existing attribute dictionary; a repeated attribute name keeps the last
            // value read.
            node.Attributes = new Dictionary<XmlName, string>();

            while (xmlReader.MoveToNextAttribute())
            {
                XmlName name = this.nameCache.GetName(xmlReader.Name);
                node.Attributes[name] = xmlReader.Value;
            }

            // Returns the reader from the last attribute to the element, so IsEmptyElement and the
            // next Read act on the element itself.
            xmlReader.MoveToElement();
        }
    }

    /// <summary>
    /// Wraps a qualified name such as "w:p"; equality and hashing use the whole string, so
    /// instances with the same text work alike as dictionary keys.
    /// </summary>
    internal class XmlName
    {
        private string value;

        internal XmlName(string value)
        {
            this.Value = value;
        }

        internal string Value
        {
            get { return this.value; }
            set
            {
                // Null and empty both raise ArgumentNullException, so every XmlName holds at least
                // one character.
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("Value");
                }

                this.value = value;
            }
        }

        internal string Prefix
        {
            get
            {
                string prefix = "";
                // Splits at the first colon: "xmlns:w" has prefix "xmlns", and a name without a
                // colon has prefix "".
                int colonIndex = this.value.IndexOf(":");
                if (colonIndex != -1)
                {
                    prefix = this.value.Substring(0, colonIndex);
                }

                return prefix;
            }
        }

        internal string LocalName
        {
            get
            {
                string localName = this.value;
                // For "xmlns:w" this gives "w"; without a colon the whole name is returned.
                int colonIndex = this.value.IndexOf(":");
                if (colonIndex != -1)
                {
                    localName = this.value.Substring(colonIndex + 1);
                }

                return localName;
            }
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool equals = false;

            XmlName xmlName = obj as XmlName;
            if (xmlName != null)
            {
                // Ordinal, case-sensitive comparison of the full names; an argument that is not an
                // XmlName is never equal.
                equals = this.value.Equals(xmlName.Value);
            }

            return equals;
        }

        public override string ToString()
        {
            return this.value;
        }
    }

    /// <summary>
    /// Hands out one XmlName per distinct string for as long as the cache lives.
    /// </summary>
    internal class XmlNameCache
    {
        private Dictionary<string, XmlName> cache;

        internal XmlNameCache()
        {
            this.cache = new Dictionary<string, XmlName>();
        }

        internal XmlName GetName(string name)
        {
            XmlName xmlName = null;
            // A null name makes the dictionary lookup throw, and an empty one is rejected by the
            // XmlName constructor.
            if (this.cache.ContainsKey(name))
            {
                xmlName = this.cache[name];
            }
            else
            {
                xmlName = new XmlName(name);
                this.cache[name] = xmlName;
            }

            return xmlName;
        }

        internal void Clear()
        {
            this.cache.Clear();
        }
    }

    /// <summary>
    /// A tree node that is either an element, with name, attributes and children, or a text node
    /// named "text" whose content is its string.
    /// </summary>
    internal class XmlNode
    {
        private XmlDocument document;
        private XmlName name;
        private XmlNodeType type;
        private string content;
        /// <summary>
        /// Holds the attribute key of the matching xmlns:prefix declaration, not the URI; Save
        /// looks the URI up in attributes with it.
        /// </summary>
        private XmlName xmlNamespace;
        private Dictionary<XmlName, string> attributes;
        /// <summary>
        /// Parsed style attribute, built on the first read of Style and then reused.
        /// </summary>
        private Dictionary<string, string> style;
        private XmlNode parentNode;
        private List<XmlNode> childNodes;

        internal XmlNode(XmlName name)
        {
            this.Name = name;
            this.childNodes = new List<XmlNode>();
            // New nodes start as elements; callers switch Type to Text for text nodes.
            this.type = XmlNodeType.Element;
        }

        internal XmlDocument Document
        {
            get { return this.document; }
            set { this.document = value; }
        }

        internal XmlName Name
        {
            get { return this.name; }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Name");
                }

                this.name = value;
            }
        }

        internal XmlNodeType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        internal string Content
        {
            get
            {
                // Text nodes return their own string; elements return their first text child's
                // content, or "" if they have none.
                if (this.type == XmlNodeType.Text)
                {
                    return this.content;
                }

                string textValue = "";
                for (int i = 0; i < this.childNodes.Count; i++)
                {
                    if (this.childNodes[i].Type == XmlNodeType.Text)
                    {
                        textValue = this.childNodes[i].Content;
                        break;
                    }
                }

                return textValue;
            }
            set
            {
                if (this.type == XmlNodeType.Text)
                {
                    this.content = value;
                }
                else
                {
                    // On an element, the first text child is updated; if there is none, one is
                    // created and appended with the document set but no ParentNode.
                    XmlNode textNode = null;
                    for (int i = 0; i < this.childNodes.Count; i++)
                    {
                        if (this.childNodes[i].Type == XmlNodeType.Text)
                        {
                            textNode = this.childNodes[i];
                            break;
                        }
                    }

                    if (textNode == null)
                    {
                        textNode = new XmlNode(new XmlName("text"));
                        textNode.Type = XmlNodeType.Text;
                        textNode.Document = this.document;
                        this.childNodes.Add(textNode);
                    }

                    textNode.Content = value;
                }
            }
        }

        internal XmlName XmlNamespace
        {
            get { return this.xmlNamespace; }
            set { this.xmlNamespace = value; }
        }

        internal Dictionary<XmlName, string> Attributes
        {
            get
            {
                // A missing dictionary is created on first access, so field checks elsewhere see
                // it as present afterwards.
                if (this.attributes == null)
                {
                    this.attributes = new Dictionary<XmlName, string>();
                }

                return this.attributes;
            }
            set { this.attributes = value; }
        }

        internal Dictionary<string, string> Style
        {
            get
            {
                // Parsed once from the style attribute and cached, so later edits to that
                // attribute are not picked up; without a style attribute the result is null.
                if (this.style == null && this.attributes != null)
                {
                    string stylevalue = null;
                    if (this.attributes.TryGetValue(new XmlName("style"), out stylevalue))
                    {
                        this.style = new Dictionary<string, string>();
                        // "color: red; margin:0" becomes {color: red, margin: 0}; pieces with an
                        // empty name are skipped.
                        string[] stylekvarr = stylevalue.Split(new char[] { ';' });

                        string key = "";
                        for (int i = 0; i < stylekvarr.Length; i++)
                        {
                            string stylekv = stylekvarr[i];
                            string[] keyValue = stylekv.Split(new char[] { ':' });
                            key = keyValue[0].Trim();

                            if (key != "")
                            {
                                this.style[key] = keyValue[1].Trim();
                            }
                        }
                    }
                }

                return this.style;
            }
        }

        internal XmlNode ParentNode
        {
            get { return this.parentNode; }
            set { this.parentNode = value; }
        }

        internal List<XmlNode> ChildNodes
        {
            get { return this.childNodes; }
            set { this.childNodes = value; }
        }

        internal void UpdateNamespace()
        {
            const string xmlnsPrefix = "xmlns";
            // For "w:p" the prefix is "w" and the search is for "xmlns:w". A plain "xmlns"
            // attribute has prefix "", not "xmlns", so a default namespace is never recorded here.
            string prefix = this.name.Prefix;

            if (this.attributes != null)
            {
                foreach (KeyValuePair<XmlName, string> kv in this.attributes)
                {
                    if (kv.Key.Prefix == xmlnsPrefix && kv.Key.LocalName == prefix)
                    {
                        this.xmlNamespace = kv.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first node on the path, or null if there is none.
        /// </summary>
        internal XmlNode SelectSingleNode(params string[] nodePath)
        {
            List<XmlNode> nodes = this.SelectNodes(nodePath);

            if (nodes.Count > 0)
            {
                return nodes[0];
            }

            return null;
        }

        internal XmlNode SelectSingleNode(string path, string attributeName, string attributeValue)
        {
            XmlNode selectedNode = null;

            // "a/b" becomes ["a", "b"] and is matched from this node's children downward.
            string[] pathArray = path.Split(new char[] { '/' });
            List<XmlNode> nodes = this.SelectNodes(pathArray);

            if (attributeName == null)
            {
                selectedNode = nodes.Count > 0 ? nodes[0] : null;
            }
            else
            {
                XmlName attribute = new XmlName(attributeName);
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].Attributes != null && nodes[i].Attributes.ContainsKey(attribute))
                    {
                        // A null attributeValue accepts any value; otherwise the first node whose
                        // value equals it ordinally is chosen.
                        if (attributeValue == null || nodes[i].Attributes[attribute] == attributeValue)
                        {
                            selectedNode = nodes[i];
                            break;
                        }
                    }

                }
            }

            return selectedNode;
        }

        /// <summary>
        /// Matches each level against Name.Value, prefix included: ("a", "b") collects children
        /// named "a", then their children named "b". Text children match a step named "text".
        /// </summary>
        internal List<XmlNode> SelectNodes(params string[] nodePath)
        {
            List<XmlNode> currentNodes = new List<XmlNode>();
            currentNodes.Add(this);
            List<XmlNode> foundNodes = new List<XmlNode>();

            for (int i = 0; i < nodePath.Length; i++)
            {
                for (int j = 0; j < currentNodes.Count; j++)
                {
                    for (int n = 0; n < currentNodes[j].ChildNodes.Count; n++)
                    {
                        if (currentNodes[j].ChildNodes[n].Name.Value == nodePath[i])
                        {
                            foundNodes.Add(currentNodes[j].ChildNodes[n]);
                        }
                    }
                }

                // A level without matches ends the search with an empty result; an empty path also
                // returns empty because the loop never runs.
                if (foundNodes.Count == 0)
                {
                    break;
                }
                else
                {
                    // Matches of the last step become the result instead of the next level to
                    // search.
                    if (i != nodePath.Length - 1)
                    {
                        currentNodes = foundNodes;
                        foundNodes = new List<XmlNode>();
                    }
                }
            }

            return foundNodes;
        }

        internal virtual void Save(XmlWriter xtw)
        {
            if (this.type == XmlNodeType.Element)
            {
                int index = this.name.Value.IndexOf(':');

                if (index != -1)
                {
                    string prefix = this.name.Prefix;
                    string localName = this.name.LocalName;

                    if (this.xmlNamespace != null)
                    {
                        // The URI is the value of the xmlns:prefix attribute that UpdateNamespace
                        // found on this node.
                        string ns = this.attributes[this.xmlNamespace];
                        xtw.WriteStartElement(prefix, localName, ns);
                    }
                    else
                    {
                        // Without its own declaration, the nearest ancestor declaring xmlns:prefix
                        // supplies the URI; if none does, "" is passed.
                        string ns = "";
                        XmlName key = new XmlName("xmlns" + ":" + prefix);
                        XmlNode parent = this.parentNode;
                        while (parent != null)
                        {
                            if (parent.Attributes != null && parent.Attributes.ContainsKey(key))
                            {
                                ns = parent.Attributes[key];
                                break;
                            }

                            parent = parent.parentNode;
                        }
                     
                        xtw.WriteStartElement(prefix,localName,ns);
                    }
                }
                else
                {
                    string defaultNs;
                    // An unprefixed element with its own xmlns attribute is opened in that default
                    // namespace.
                    if (this.attributes != null && this.attributes.TryGetValue(new XmlName("xmlns"), out defaultNs))
                    {
                        xtw.WriteStartElement(this.name.Value, defaultNs);
                    }
                    else
                    {
                        xtw.WriteStartElement(this.name.Value);
                    }
                }

                if (this.attributes != null)
                {
                    foreach (KeyValuePair<XmlName, string> kv in this.attributes)
                    {
                        // XmlName has no == overload, so this compares references; xmlNamespace is
                        // the very key from this dictionary, so the declaration WriteStartElement
                        // already emitted is not written again.
                        if (this.xmlNamespace == null || kv.Key != this.xmlNamespace)
                        {
                            string prefix = "";
                            string localName = kv.Key.Value;

                            index = kv.Key.Value.IndexOf(':');
                            if (index != -1)
                            {
                                prefix = kv.Key.Value.Substring(0, index);
                                localName = kv.Key.Value.Substring(index + 1);
 							    // A null namespace lets the writer resolve the attribute's prefix
 							    // from the declarations in scope.
 							    xtw.WriteAttributeString(prefix, localName, null, kv.Value);
                            }
                            else
                            {
                                xtw.WriteAttributeString(kv.Key.Value, kv.Value);
                            }
                        }
                    }
                }
            }

            // Only text nodes set this field; WriteString escapes markup characters in it.
            if (!string.IsNullOrEmpty(this.content))
            {
               xtw.WriteString(this.content);
            }

            // Children, including an element's text child, follow the start tag and attributes in
            // list order.
            for (int i = 0; i < this.childNodes.Count; i++)
            {
                this.childNodes[i].Save(xtw);
            }

            // Text nodes opened no element, so none is closed.
            if (this.type == XmlNodeType.Element)
            {
                xtw.WriteEndElement();
            }
        }

        public override string ToString()
        {
            if (this.type == XmlNodeType.Element)
            {
                return this.name.Value;
            }
            else
            {
                return this.content;
            }
        }
    }

    /// <summary>
    /// Writes its content verbatim, without escaping, in place of an element. The constructor runs
    /// while the node is still an element, so the content sits in a text child that the Content
    /// getter reads back in Save.
    /// </summary>
    internal class XmlRawNode : XmlNode
    {
        internal XmlRawNode(string content)
            : base(new XmlName("raw"))
        {
            this.Content = content;
        }

        internal override void Save(XmlWriter xtw)
        {
            // Neither a tag nor the children are written, only the stored text.
            xtw.WriteRaw(this.Content);
        }
    }
}
