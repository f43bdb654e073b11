/*
 * Keeps a PDF metadata stream that holds an XMP packet. Callers can read or replace the packet as
 * UTF-8 text, or rebuild it from document information. UpdateFromDocumentInformation parses
 * whatever packet is already there, makes sure an x:xmpmeta root, an rdf:RDF node and the Dublin
 * Core, pdf and xmp descriptions exist, and fills them through the Update helpers. When the PDF/A
 * flag is set it also adds identification, then writes the tree back between xpacket markers. The
 * flag, part and conformance are plain fields, so they must be set before the update call to
 * affect its output. The list helpers at the end find rdf:li items by the text of one key child
 * before adding any, so running them again reuses the items instead of duplicating them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Each instance wraps exactly one PdfCosStream, either created empty by the public constructor
    /// or handed in by the internal one.
    /// </summary>
    public class PdfXmpMetadata
    {
        /// <summary>
        /// Format template for the PDF/A extension block; {0} takes the part number and {1} the
        /// conformance level. Any literal brace added to this text must be doubled, or
        /// string.Format will throw.
        /// </summary>
        const string pdfAExtensionTemplate =
            @"<rdf:Description rdf:about=""""
    xmlns:pdfaExtension=""http://www.aiim.org/pdfa/ns/extension/""    xmlns:pdfaSchema=""http://www.aiim.org/pdfa/ns/schema#""    xmlns:pdfaProperty=""http://www.aiim.org/pdfa/ns/property#"">
<pdfaExtension:schemas>
   <rdf:Bag>
      <rdf:li rdf:parseType=""Resource"">
         <pdfaSchema:namespaceURI>http://ns.adobe.com/pdf/1.3/</pdfaSchema:namespaceURI>
         <pdfaSchema:prefix>pdf</pdfaSchema:prefix>
         <pdfaSchema:schema>Adobe PDF Schema</pdfaSchema:schema>
         <pdfaSchema:property>
            <rdf:Seq>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>A name object indicating whether the document has been modified to include trapping information</pdfaProperty:description>
                  <pdfaProperty:name>Trapped</pdfaProperty:name>
                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>
               </rdf:li>
            </rdf:Seq>
         </pdfaSchema:property>
      </rdf:li>
      <rdf:li rdf:parseType=""Resource"">
         <pdfaSchema:namespaceURI>http://ns.adobe.com/xap/1.0/mm/</pdfaSchema:namespaceURI>
         <pdfaSchema:prefix>xmpMM</pdfaSchema:prefix>
         <pdfaSchema:schema>XMP Media Management Schema</pdfaSchema:schema>
         <pdfaSchema:property>
            <rdf:Seq>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>UUID based identifier for specific incarnation of a document</pdfaProperty:description>
                  <pdfaProperty:name>InstanceID</pdfaProperty:name>
                  <pdfaProperty:valueType>URI</pdfaProperty:valueType>
               </rdf:li>
            </rdf:Seq>
         </pdfaSchema:property>
      </rdf:li>
      <rdf:li rdf:parseType=""Resource"">
         <pdfaSchema:namespaceURI>http://www.aiim.org/pdfa/ns/id/</pdfaSchema:namespaceURI>
         <pdfaSchema:prefix>pdfaid</pdfaSchema:prefix>
         <pdfaSchema:schema>PDF/A ID Schema</pdfaSchema:schema>
         <pdfaSchema:property>
            <rdf:Seq>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>Part of PDF/A standard</pdfaProperty:description>
                  <pdfaProperty:name>part</pdfaProperty:name>
                  <pdfaProperty:valueType>Integer</pdfaProperty:valueType>
               </rdf:li>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>Amendment of PDF/A standard</pdfaProperty:description>
                  <pdfaProperty:name>amd</pdfaProperty:name>
                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>
               </rdf:li>
               <rdf:li rdf:parseType=""Resource"">
                  <pdfaProperty:category>internal</pdfaProperty:category>
                  <pdfaProperty:description>Conformance level of PDF/A standard</pdfaProperty:description>
                  <pdfaProperty:name>conformance</pdfaProperty:name>
                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>
               </rdf:li>
            </rdf:Seq>
         </pdfaSchema:property>
      </rdf:li>
   </rdf:Bag>
</pdfaExtension:schemas>
</rdf:Description>
<rdf:Description rdf:about="""" xmlns:pdfaid=""http://www.aiim.org/pdfa/ns/id/"">
    <pdfaid:part>{0}</pdfaid:part>
    <pdfaid:conformance>{1}</pdfaid:conformance>
</rdf:Description>
";

        /// <summary>
        /// The stream that both the Metadata setter and UpdateFromDocumentInformation write into,
        /// through its InternalStream.
        /// </summary>
        Mivoza.Pdf.Core.Cos.PdfCosStream metadataStream;
        /// <summary>
        /// Read only by UpdateFromDocumentInformation; while it is false, no PDF/A nodes are added
        /// or changed.
        /// </summary>
        bool isPdfA;
        /// <summary>
        /// In the template path these values go into the raw XML text as given, while
        /// UpdatePdfAExtension stores them as node content; neither path checks them.
        /// </summary>
        string pdfAPart;
        string pdfAConformance;

        /// <summary>
        /// A new packet starts empty, typed as XML metadata, with PDF/A part 1 and conformance B as
        /// defaults.
        /// </summary>
        public PdfXmpMetadata()
        {
            // The dictionary entries set next mark the stream as XML metadata, and the empty block
            // stream gives UpdateFromDocumentInformation a zero length, so it builds a fresh
            // packet.
            this.metadataStream = new PdfCosStream();
            this.metadataStream[PdfNames.Type] = PdfNames.Metadata;
            this.metadataStream[PdfNames.Subtype] = PdfNames.XML;
            this.metadataStream.InternalStream = new PdfBlockStream();
            // These defaults are used only when IsPdfA is set before the update.
            this.pdfAPart = "1";
            this.pdfAConformance = "B";            
        }

        /// <summary>
        /// Wraps an existing stream as is: the type entries and the PDF/A part and conformance
        /// fields are not set here.
        /// </summary>
        internal PdfXmpMetadata(Mivoza.Pdf.Core.Cos.PdfCosStream stream)
        {
            // With this constructor pdfAPart and pdfAConformance stay null until set;
            // string.Format renders a null argument as empty text, so the template would then get
            // empty part and conformance elements.
            this.metadataStream = stream;
        }

        /// <summary>
        /// The same object is returned, so changes made through it and through this wrapper see
        /// each other.
        /// </summary>
        internal Mivoza.Pdf.Core.Cos.PdfCosStream CosStream
        {
            get
            {
                return this.metadataStream;
            }
        }

        internal bool IsPdfA
        {
            get
            {
                return this.isPdfA;
            }
            set
            {
                this.isPdfA = value;
            }
        }

        /// <summary>
        /// Any string is accepted, including null; nothing here checks that it is a valid part
        /// number.
        /// </summary>
        internal string PdfAPart
        {
            get
            {
                return this.pdfAPart;
            }
            set
            {
                this.pdfAPart = value;
            }
        }

        /// <summary>
        /// Like PdfAPart, this takes any string, which is copied into the packet on the next update
        /// while IsPdfA is set.
        /// </summary>
        internal string PdfAConformance
        {
            get
            {
                return this.pdfAConformance;
            }
            set
            {
                this.pdfAConformance = value;
            }
        }

        /// <summary>
        /// Reads the decoded bytes as UTF-8 text; setting it replaces the raw packet.
        /// </summary>
        public string Metadata
        {
            get
            {
                // The whole decoded content is copied into one array before decoding, so the
                // returned text is the complete packet, xpacket markers included.
                byte[] a = (this.metadataStream.DecodedStream as PdfBlockStream).ToArray();
                // Encoding.GetString does not strip a leading byte-order mark, so if the stored
                // bytes start with one, the returned text starts with U+FEFF.
                string b = Encoding.UTF8.GetString(a, 0, a.Length);
                return b;
            }
            set
            {
                // A null value is stored as an empty packet.
                if (value == null)
                {
                    value = "";
                }
                // GetBytes writes no byte-order mark, so the stored bytes are exactly the UTF-8
                // form of the given text.
                byte[] a = Encoding.UTF8.GetBytes(value);
                // The filter entry is dropped because the new bytes are written unencoded, and a
                // stale filter would make readers decode plain text.
                this.metadataStream[PdfNames.Filter] = null;
                // The old content is cut first, so shorter text leaves no tail; for example,
                // replacing a 500-byte packet with 200 bytes of text leaves exactly 200 bytes.
                this.metadataStream.InternalStream.SetLength(0);                
                this.metadataStream.InternalStream.Write(a, 0, a.Length);                
            }
        }

        /// <summary>
        /// Rebuilds the packet from the document information, keeping any existing XMP content and
        /// overwriting only the properties it manages. Any failure is swallowed, so the stream may
        /// be left partly written or truncated.
        /// </summary>
        internal void UpdateFromDocumentInformation(PdfDocumentInformation info)
        {
            // This empty document becomes the result unless the parsed packet already has an
            // xmpmeta root.
            Mivoza.Pdf.Core.Xml.XmlDocument xmpDocument = new Mivoza.Pdf.Core.Xml.XmlDocument();
            // The packet is parsed into this separate document, so a root other than xmpmeta can
            // still be wrapped below.
            Mivoza.Pdf.Core.Xml.XmlDocument xdoc = new Mivoza.Pdf.Core.Xml.XmlDocument();            
            try
            {
                // One cache is passed to every helper, so all names made during this update come
                // from the same cache.
                Mivoza.Pdf.Core.Xml.XmlNameCache nameCache = new Mivoza.Pdf.Core.Xml.XmlNameCache();
                // An empty stream skips parsing, and a fresh x:xmpmeta root is built below.
                if (this.metadataStream.InternalStream.Length > 0)
                {
                    // The length check above uses the raw stream, but parsing reads the decoded
                    // form.
                    xdoc.Load(this.metadataStream.DecodedStream);
                    if (xdoc.Root != null)
                    {
                        // A root other than xmpmeta is kept in xdoc and wrapped as a child of a
                        // new xmpmeta root.
                        if (xdoc.Root.Name.LocalName == "xmpmeta")
                        {
                            // Setting xdoc to null keeps the wrapping step below from adding this
                            // root a second time.
                            xmpDocument = xdoc;
                            xdoc = null;
                        }
                    }
                }
                // The root is null here when the stream was empty, when parsing gave no root, or
                // when the parsed root was not xmpmeta.
                if (xmpDocument.Root == null)
                {
                    // The new root declares the x prefix itself, and XmlNamespace names that
                    // declaring attribute.
                    xmpDocument.Root = new XmlNode(nameCache.GetName("x:xmpmeta"));
                    xmpDocument.Root.Attributes = new Dictionary<XmlName, string>();
                    xmpDocument.Root.Attributes[nameCache.GetName("xmlns:x")] = "adobe:ns:meta/";
                    xmpDocument.Root.XmlNamespace = nameCache.GetName("xmlns:x");
                    if (xdoc != null)
                    {
                        if (xdoc.Root != null)
                        {
                            // For example, a packet whose root is rdf:RDF ends up as x:xmpmeta
                            // containing that rdf:RDF, so the lookup just below finds it instead
                            // of adding a second one.
                            xmpDocument.Root.ChildNodes.Add(xdoc.Root);
                            xdoc.Root.ParentNode = xmpDocument.Root;
                            xdoc = null;
                        }
                    }
                }
                XmlNode rootNode = xmpDocument.Root;
                // Only a direct child of the root is looked for; an rdf:RDF nested deeper is not
                // found, and a new one is appended.
                XmlNode rdfNode = rootNode.SelectSingleNode(new string[] { "rdf:RDF" });
                if (rdfNode == null)
                {
                    // A new rdf:RDF declares its own prefix, matching how the root declares x.
                    rdfNode = new XmlNode(nameCache.GetName("rdf:RDF"));
                    rdfNode.Attributes = new Dictionary<XmlName, string>();
                    rdfNode.Attributes[nameCache.GetName("xmlns:rdf")] = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
                    rdfNode.XmlNamespace = nameCache.GetName("xmlns:rdf");
                    xmpDocument.Root.ChildNodes.Add(rdfNode);
                    rdfNode.ParentNode = xmpDocument.Root;
                }
                // Each rdf:Description is found by the namespace prefix it declares, so a
                // description that declares several prefixes can be shared by more than one update
                // below.
                XmlNode dublinCoreNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:dc", null);
                if (dublinCoreNode == null)
                {
                    dublinCoreNode = new XmlNode(nameCache.GetName("rdf:Description"));
                    dublinCoreNode.Attributes = new Dictionary<XmlName, string>();
                    // An empty rdf:about marks the description as being about the containing
                    // document; every description created here uses it.
                    dublinCoreNode.Attributes[nameCache.GetName("rdf:about")] = "";
                    dublinCoreNode.Attributes[nameCache.GetName("xmlns:dc")] = "http://purl.org/dc/elements/1.1/";
                    rdfNode.ChildNodes.Add(dublinCoreNode);
                    dublinCoreNode.ParentNode = rdfNode;
                    // dc:format is only written when the Dublin Core description is created here;
                    // an existing description keeps whatever format it has.
                    XmlNode formatNode = new XmlNode(nameCache.GetName("dc:format"));
                    formatNode.Content = "application/pdf";
                    dublinCoreNode.ChildNodes.Add(formatNode);
                    formatNode.ParentNode = dublinCoreNode;
                }
                // Each helper runs before the stream is truncated, so an exception thrown in one
                // of them leaves the old packet bytes in place.
                this.UpdateDublinCore(dublinCoreNode, nameCache, info);
                // The pdf description is looked up only after the Dublin Core update, so a single
                // description that declares both prefixes gets both sets of properties.
                XmlNode pdfNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdf", null);
                if (pdfNode == null)
                {
                    pdfNode = new XmlNode(nameCache.GetName("rdf:Description"));
                    pdfNode.Attributes = new Dictionary<XmlName, string>();
                    pdfNode.Attributes[nameCache.GetName("rdf:about")] = "";
                    pdfNode.Attributes[nameCache.GetName("xmlns:pdf")] = "http://ns.adobe.com/pdf/1.3/";
                    rdfNode.ChildNodes.Add(pdfNode);
                    pdfNode.ParentNode = rdfNode;
                }
                // pdf:Keywords and pdf:Producer are written here.
                this.UpdatePdfProperties(pdfNode, nameCache, info);
                // A missing xmp description is created the same way as the other two, with an
                // empty rdf:about and its own namespace declaration.
                XmlNode xmpNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:xmp", null);
                if (xmpNode == null)
                {
                    xmpNode = new XmlNode(nameCache.GetName("rdf:Description"));
                    xmpNode.Attributes = new Dictionary<XmlName, string>();
                    xmpNode.Attributes[nameCache.GetName("rdf:about")] = "";
                    xmpNode.Attributes[nameCache.GetName("xmlns:xmp")] = "http://ns.adobe.com/xap/1.0/";
                    rdfNode.ChildNodes.Add(xmpNode);
                    xmpNode.ParentNode = rdfNode;
                }
                // The tool name and both dates are written here.
                this.UpdateXmpBasic(xmpNode, nameCache, info);
                // The PDF/A markers are added only when the flag is set; otherwise any existing
                // markers are left untouched.
                if (this.isPdfA)
                {
                    // An extension block can only be found here if the packet was parsed from the
                    // stream; one added as raw XML in this same call has not been parsed.
                    XmlNode extensionNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaExtension", null);
                    if (extensionNode != null)
                    {
                        // On a second update, a packet written from the template has two
                        // descriptions, one declaring pdfaExtension and one declaring pdfaid; both
                        // are found here, the pdfaid one is removed, and part and conformance are
                        // rewritten on the extension node.
                        XmlNode pdfaIdNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaid", null);
                        if (pdfaIdNode != null)
                        {
                            // A separate pdfaid description is removed so that part and
                            // conformance are written in one place, on the extension node. If both
                            // prefixes are on the same node, it is kept.
                            if (pdfaIdNode != extensionNode)
                            {
                                rdfNode.ChildNodes.Remove(pdfaIdNode);
                            }
                        }
                        // The prefixes, part, conformance and a schemas element are set on the
                        // extension node.
                        this.UpdatePdfAExtension(extensionNode, nameCache);
                    }
                    else
                    {
                        // With no extension block yet, the whole template is inserted as raw XML,
                        // giving both the schema declarations and the part and conformance values.
                        string template = PdfXmpMetadata.pdfAExtensionTemplate;
                        // With the defaults this gives <pdfaid:part>1</pdfaid:part> and
                        // <pdfaid:conformance>B</pdfaid:conformance>.
                        string xmlData = string.Format(template, this.pdfAPart, this.pdfAConformance);
                        // The raw node is written out as text and is not parsed, so nothing later
                        // in this call can find or change it.
                        extensionNode = new XmlRawNode(xmlData);
                        rdfNode.ChildNodes.Add(extensionNode);
                        extensionNode.ParentNode = rdfNode;
                    }
                }
                // The stream is truncated before rewriting, so shorter output leaves no trailing
                // bytes from the old packet.
                metadataStream.InternalStream.SetLength(0);
                // The xpacket header and trailer are written around the XML by hand, because the
                // writer omits any XML declaration. The end="w" trailer marks the packet as
                // writable.
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(metadataStream.InternalStream, "<?xpacket begin=\"\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\r\n");
                // These settings control only the XML between the xpacket lines.
                var settings = new System.Xml.XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                // Indenting adds whitespace between elements.
                settings.Indent = true;
                // Character checking is off, so control characters in titles or authors are
                // written as they are instead of throwing.
                settings.CheckCharacters = false;
                settings.OmitXmlDeclaration = true;
                // The writer writes straight into the metadata stream after the header bytes
                // already written there.
                var textWriter = System.Xml.XmlWriter.Create(metadataStream.InternalStream, settings);
                // Only the root element is saved, which, together with the omitted declaration,
                // keeps the output free of anything outside the xpacket wrapper.
                xmpDocument.Root.Save(textWriter);
                // Flushing is needed before the trailer is written to the same stream; without it,
                // buffered XML could land after the trailer.
                textWriter.Flush();
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(metadataStream.InternalStream, "\r\n<?xpacket end=\"w\"?>");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes dc:title and dc:description as rdf:Alt with one x-default item, dc:subject as an
        /// rdf:Bag built from the keywords, and dc:creator as an rdf:Seq with one item. If
        /// info.Keywords is null, reading its Length throws, and the caller abandons the update.
        /// </summary>
        private void UpdateDublinCore(XmlNode descriptionNode, XmlNameCache nameCache, PdfDocumentInformation info)
        {
            XmlNode xmlnode;
            XmlNode owner = descriptionNode;
            // Only the first existing dc:title is reused; a new one is appended only when none
            // exists.
            xmlnode = owner.SelectSingleNode("dc:title");
            if (xmlnode == null)
            {
                xmlnode = new XmlNode(nameCache.GetName("dc:title"));
                descriptionNode.ChildNodes.Add(xmlnode);
                xmlnode.ParentNode = descriptionNode;
            }
            // Old content of each property is cleared, so repeated calls replace the value rather
            // than adding more entries.
            xmlnode.ChildNodes.Clear();
            // rdf:Alt holds language alternatives, and the single item written here is the default
            // language.
            XmlNode containerNode = new XmlNode(nameCache.GetName("rdf:Alt"));
            xmlnode.ChildNodes.Add(containerNode);
            containerNode.ParentNode = xmlnode;
            XmlNode itemNode = new XmlNode(nameCache.GetName("rdf:li"));
            containerNode.ChildNodes.Add(itemNode);
            itemNode.ParentNode = containerNode;
            itemNode.Attributes = new Dictionary<XmlName, string>();
            itemNode.Attributes[nameCache.GetName("xml:lang")] = "x-default";
            // The title is stored as given; no trimming or splitting is done.
            itemNode.Content = info.Title;
            xmlnode = owner.SelectSingleNode("dc:description");
            if (xmlnode == null)
            {
                xmlnode = new XmlNode(nameCache.GetName("dc:description"));
                descriptionNode.ChildNodes.Add(xmlnode);
                xmlnode.ParentNode = descriptionNode;
            }
            // dc:description is rebuilt the same way as the title, with the subject text as its
            // single default item.
            xmlnode.ChildNodes.Clear();
            containerNode = new XmlNode(nameCache.GetName("rdf:Alt"));
            xmlnode.ChildNodes.Add(containerNode);
            containerNode.ParentNode = xmlnode;
            itemNode = new XmlNode(nameCache.GetName("rdf:li"));
            containerNode.ChildNodes.Add(itemNode);
            itemNode.ParentNode = containerNode;
            itemNode.Attributes = new Dictionary<XmlName, string>();
            itemNode.Attributes[nameCache.GetName("xml:lang")] = "x-default";
            itemNode.Content = info.Subject;
            // With no keywords, dc:subject is neither created nor cleared, so a bag already in the
            // packet stays as it was.
            if (info.Keywords.Length > 0)
            {
                // An existing dc:subject is reused and its old bag is cleared just below, so the
                // new keyword list fully replaces it.
                xmlnode = owner.SelectSingleNode("dc:subject");
                if (xmlnode == null)
                {
                    xmlnode = new XmlNode(nameCache.GetName("dc:subject"));
                    descriptionNode.ChildNodes.Add(xmlnode);
                    xmlnode.ParentNode = descriptionNode;
                }
                xmlnode.ChildNodes.Clear();
                XmlNode bagNode = new XmlNode(nameCache.GetName("rdf:Bag"));
                xmlnode.ChildNodes.Add(bagNode);
                bagNode.ParentNode = xmlnode;
                // Keywords are split on both commas and semicolons and each is trimmed. For
                // example, "a, b;c" gives the items a, b and c. Empty pieces from doubled
                // separators still become empty items.
                string[] array = info.Keywords.Split(new char[] { ',', ';' });
                // Each piece of the split becomes one item, in the order it appears in the keyword
                // string.
                for (int i = 0; i < array.Length; ++i)
                {
                    itemNode = new XmlNode(nameCache.GetName("rdf:li"));
                    bagNode.ChildNodes.Add(itemNode);
                    itemNode.ParentNode = bagNode;
                    // Trimming removes the spaces after separators, so "a, b" gives "b" and not "
                    // b".
                    itemNode.Content = array[i].Trim();
                }
            }
            // Unlike keywords, the author is not split; "A; B" stays one Seq item.
            xmlnode = owner.SelectSingleNode("dc:creator");
            if (xmlnode == null)
            {
                xmlnode = new XmlNode(nameCache.GetName("dc:creator"));
                descriptionNode.ChildNodes.Add(xmlnode);
                xmlnode.ParentNode = descriptionNode;
            }
            xmlnode.ChildNodes.Clear();
            containerNode = new XmlNode(nameCache.GetName("rdf:Seq"));
            xmlnode.ChildNodes.Add(containerNode);
            containerNode.ParentNode = xmlnode;
            itemNode = new XmlNode(nameCache.GetName("rdf:li"));
            containerNode.ChildNodes.Add(itemNode);
            itemNode.ParentNode = containerNode;
            itemNode.Content = info.Author;
        }

        /// <summary>
        /// Keywords here go in as one unsplit string, unlike the dc:subject bag. Content is
        /// overwritten in place, without clearing child nodes.
        /// </summary>
        private void UpdatePdfProperties(XmlNode descriptionNode, XmlNameCache nameCache, PdfDocumentInformation info)
        {
            XmlNode xmlnode;
            XmlNode owner = descriptionNode;
            xmlnode = owner.SelectSingleNode("pdf:Keywords");
            if (xmlnode == null)
            {
                xmlnode = new XmlNode(nameCache.GetName("pdf:Keywords"));
                descriptionNode.ChildNodes.Add(xmlnode);
                xmlnode.ParentNode = descriptionNode;
            }
            // A null Keywords value is stored here as null content, but UpdateDublinCore runs
            // first and would already have thrown on it.
            xmlnode.Content = info.Keywords;
            xmlnode = owner.SelectSingleNode("pdf:Producer");
            if (xmlnode == null)
            {
                xmlnode = new XmlNode(nameCache.GetName("pdf:Producer"));
                descriptionNode.ChildNodes.Add(xmlnode);
                xmlnode.ParentNode = descriptionNode;
            }
            // Producer is set even when it is null, which replaces any earlier value.
            xmlnode.Content = info.Producer;
        }

        /// <summary>
        /// Writes the creator tool and the creation and modify dates, reusing each element if it
        /// already exists.
        /// </summary>
        private void UpdateXmpBasic(XmlNode descriptionNode, XmlNameCache nameCache, PdfDocumentInformation info)
        {
            XmlNode xmlnode;
            XmlNode owner = descriptionNode;
            xmlnode = owner.SelectSingleNode("xmp:CreatorTool");
            if (xmlnode == null)
            {
                xmlnode = new XmlNode(nameCache.GetName("xmp:CreatorTool"));
                descriptionNode.ChildNodes.Add(xmlnode);
                xmlnode.ParentNode = descriptionNode;
            }
            // The document's Creator entry is stored in xmp:CreatorTool.
            xmlnode.Content = info.Creator;
            xmlnode = owner.SelectSingleNode("xmp:CreateDate");
            if (xmlnode == null)
            {
                xmlnode = new XmlNode(nameCache.GetName("xmp:CreateDate"));
                descriptionNode.ChildNodes.Add(xmlnode);
                xmlnode.ParentNode = descriptionNode;
            }
            // Dates are converted with PdfStrings.FormatXmpDate before being stored in the XMP
            // date fields.
            xmlnode.Content = Mivoza.Pdf.Pcl.PdfStrings.FormatXmpDate(info.CreationDate);
            xmlnode = owner.SelectSingleNode("xmp:ModifyDate");
            if (xmlnode == null)
            {
                xmlnode = new XmlNode(nameCache.GetName("xmp:ModifyDate"));
                descriptionNode.ChildNodes.Add(xmlnode);
                xmlnode.ParentNode = descriptionNode;
            }
            // The modify date goes through the same formatting as the creation date.
            xmlnode.Content = Mivoza.Pdf.Pcl.PdfStrings.FormatXmpDate(info.ModifyDate);
        }

        /// <summary>
        /// Updates an extension block already in the packet. The schema list is only made sure to
        /// exist here; its entries are not refreshed.
        /// </summary>
        private void UpdatePdfAExtension(XmlNode extensionNode, XmlNameCache nameCache)
        {
            // Declaring these prefixes on the extension node lets the pdfaid children written
            // below be read against the right namespaces.
            this.SetNamespaceAttribute(extensionNode, "pdfaid", "http://www.aiim.org/pdfa/ns/id/", nameCache);
            this.SetNamespaceAttribute(extensionNode, "pdfaSchema", "http://www.aiim.org/pdfa/ns/schema#", nameCache);
            this.SetNamespaceAttribute(extensionNode, "pdfaProperty", "http://www.aiim.org/pdfa/ns/property#", nameCache);
            // Part and conformance are written as direct children of the extension node, replacing
            // the separate pdfaid description that the caller removes.
            this.SetChildContent(extensionNode, "pdfaid:part", this.pdfAPart, nameCache);
            this.SetChildContent(extensionNode, "pdfaid:conformance", this.pdfAConformance, nameCache);
            // The schemas element is added only if missing; its contents are left as they are.
            this.GetOrAddChild(extensionNode, "pdfaExtension:schemas", nameCache);
        }

        /// <summary>
        /// Both branches end with the attribute equal to namespaceUri, so a prefix already bound to
        /// another URI is rebound. The node's Attributes dictionary must already exist.
        /// </summary>
        private void SetNamespaceAttribute(XmlNode node, string prefix, string namespaceUri, XmlNameCache nameCache)
        {
            XmlName attrName = nameCache.GetName("xmlns:" + prefix);
            if (node.Attributes.ContainsKey(attrName))
            {
                string attrValue = node.Attributes[attrName];
                if (attrValue != namespaceUri)
                {
                    node.Attributes[attrName] = namespaceUri;
                }
            }
            else
            {
                node.Attributes[attrName] = namespaceUri;
            }            
        }

        /// <summary>
        /// A new child gets no ParentNode link here, unlike the nodes built in UpdateFromDocumentInformation.
        /// </summary>
        private XmlNode GetOrAddChild(XmlNode parent, string name, XmlNameCache nameCache)
        {
            // Only the first matching child is used, and a match is reused as is.
            XmlNode child = parent.SelectSingleNode(name);
            if (child == null)
            {
                // A new child is appended at the end of the parent's children.
                child = new XmlNode(nameCache.GetName(name));
                parent.ChildNodes.Add(child);
            }
            return child;
        }

        /// <summary>
        /// Gets or creates the named child and replaces its text, returning it so callers can add
        /// more under it.
        /// </summary>
        private XmlNode SetChildContent(XmlNode parent, string name, string content, XmlNameCache nameCache)
        {
            XmlNode child = this.GetOrAddChild(parent, name, nameCache);
            child.Content = content;
            return child;
        }

        /// <summary>
        /// Makes sure the bag exists under the schemas node, then refreshes the entries for the
        /// pdf, media management and PDF/A ID schemas, in that order.
        /// </summary>
        private void UpdateExtensionSchemas(XmlNode schemasNode, XmlNameCache nameCache)
        {
            XmlNode bagNode = this.GetOrAddChild(schemasNode, "rdf:Bag", nameCache);
            this.UpdatePdfSchemaEntry(bagNode.ChildNodes, nameCache);
            this.UpdateMediaManagementSchemaEntry(bagNode.ChildNodes, nameCache);
            this.UpdatePdfAIdSchemaEntry(bagNode.ChildNodes, nameCache);
        }

        private void UpdatePdfSchemaEntry(List<XmlNode> items, XmlNameCache nameCache)
        {
            // The item is found by its namespace URI; setting the URI again right after gives a
            // newly added, still empty item its key, so the next run finds it.
            XmlNode schemaNode = this.FindOrAddListItem(items, "pdfaSchema:namespaceURI", "http://ns.adobe.com/pdf/1.3/", nameCache);
            this.SetChildContent(schemaNode, "pdfaSchema:namespaceURI", "http://ns.adobe.com/pdf/1.3/", nameCache);
            this.SetChildContent(schemaNode, "pdfaSchema:prefix", "pdf", nameCache);
            this.SetChildContent(schemaNode, "pdfaSchema:schema", "Adobe PDF Schema", nameCache);
            XmlNode propertyNode = this.GetOrAddChild(schemaNode, "pdfaSchema:property", nameCache);
            XmlNode seqNode = this.GetOrAddChild(propertyNode, "rdf:Seq", nameCache);
            // The pdf schema entry describes one property, Trapped.
            this.UpdatePropertyEntry(seqNode.ChildNodes, "Trapped", "internal", "A name object indicating whether the document has been modified to include trapping information", "Text", nameCache);
        }

        private void UpdateMediaManagementSchemaEntry(List<XmlNode> items, XmlNameCache nameCache)
        {
            // Same pattern as the pdf entry, keyed on the media management namespace.
            XmlNode schemaNode = this.FindOrAddListItem(items, "pdfaSchema:namespaceURI", "http://ns.adobe.com/xap/1.0/mm/", nameCache);
            this.SetChildContent(schemaNode, "pdfaSchema:namespaceURI", "http://ns.adobe.com/xap/1.0/mm/", nameCache);
            this.SetChildContent(schemaNode, "pdfaSchema:prefix", "xmpMM", nameCache);
            this.SetChildContent(schemaNode, "pdfaSchema:schema", "XMP Media Management Schema", nameCache);
            XmlNode propertyNode = this.GetOrAddChild(schemaNode, "pdfaSchema:property", nameCache);
            XmlNode seqNode = this.GetOrAddChild(propertyNode, "rdf:Seq", nameCache);
            // The media management entry describes one property, InstanceID, of type URI.
            this.UpdatePropertyEntry(seqNode.ChildNodes, "InstanceID", "internal", "UUID based identifier for specific incarnation of a document", "URI", nameCache);
        }

        private void UpdatePdfAIdSchemaEntry(List<XmlNode> items, XmlNameCache nameCache)
        {
            XmlNode xmlnode;

            // Keyed on the pdfaid namespace, so an existing entry for it is updated instead of a
            // second one being added.
            xmlnode = this.FindOrAddListItem(items, "pdfaSchema:namespaceURI", "http://www.aiim.org/pdfa/ns/id/", nameCache);
            this.SetChildContent(xmlnode, "pdfaSchema:namespaceURI", "http://www.aiim.org/pdfa/ns/id/", nameCache);
            this.SetChildContent(xmlnode, "pdfaSchema:prefix", "pdfaid", nameCache);
            this.SetChildContent(xmlnode, "pdfaSchema:schema", "PDF/A ID Schema", nameCache);
            XmlNode xmlnode2 = this.GetOrAddChild(xmlnode, "pdfaSchema:property", nameCache);
            XmlNode xmlnode3 = this.GetOrAddChild(xmlnode2, "rdf:Seq", nameCache);
            // The three properties part, amd and conformance are refreshed in this order; a
            // missing one is appended at the end of the sequence.
            this.UpdatePropertyEntry(xmlnode3.ChildNodes, "part", "internal", "Part of PDF/A standard", "Integer", nameCache);
            this.UpdatePropertyEntry(xmlnode3.ChildNodes, "amd", "internal", "Amendment of PDF/A standard", "Text", nameCache);
            this.UpdatePropertyEntry(xmlnode3.ChildNodes, "conformance", "internal", "Conformance level of PDF/A standard", "Text", nameCache);
        }

        /// <summary>
        /// Finds a property item by its name and rewrites its four fields. For example, calling it
        /// twice with "part" finds the same item the second time and overwrites it, so no duplicate
        /// is made.
        /// </summary>
        private void UpdatePropertyEntry(List<XmlNode> items, string name, string category, string description, string valueType, XmlNameCache nameCache)
        {
            XmlNode xmlnode = this.FindOrAddListItem(items, "pdfaProperty:name", name, nameCache);
            this.SetChildContent(xmlnode, "pdfaProperty:category", category, nameCache);
            this.SetChildContent(xmlnode, "pdfaProperty:description", description, nameCache);
            // The name is written again so that a newly added item gets the key that later lookups
            // match on.
            this.SetChildContent(xmlnode, "pdfaProperty:name", name, nameCache);
            this.SetChildContent(xmlnode, "pdfaProperty:valueType", valueType, nameCache);
        }

        /// <summary>
        /// Finds a list item by the text of one key child, such as a namespace URI or property
        /// name, and appends a new parseType=Resource item when none matches. Matching is exact and
        /// case-sensitive.
        /// </summary>
        private XmlNode FindOrAddListItem(List<XmlNode> items, string keyName, string keyValue, XmlNameCache nameCache)
        {
            // Stays null unless an item with a matching key child is found, which decides whether
            // a new item is appended.
            XmlNode xmlnode = null;
            for (int i = 0; i < items.Count; ++i)
            {
                // Items without the key child are skipped and not counted as a match.
                XmlNode xmlNode2 = items[i].SelectSingleNode(keyName);
                if (xmlNode2 != null)
                {
                    if (xmlNode2.Content == keyValue)
                    {
                        xmlnode = items[i];
                        // The loop stops at the first match, so if several items share a key, only
                        // the first is ever updated.
                        break;
                    }
                }
            }
            if (xmlnode == null)
            {
                // A new item is appended only after the whole list has been searched.
                xmlnode = this.AddResourceListItem(items, nameCache);
            }
            return xmlnode;
        }

        /// <summary>
        /// The attribute dictionary is used without creating it first, so XmlNode must already
        /// provide one.
        /// </summary>
        private XmlNode AddResourceListItem(List<XmlNode> items, XmlNameCache nameCache)
        {
            // The item is created without children; callers fill in the key and other fields
            // through SetChildContent.
            XmlNode xmlnode = new XmlNode(nameCache.GetName("rdf:li"));
            xmlnode.Attributes[nameCache.GetName("rdf:parseType")] = "Resource";
            // Adding to the given list changes the parent's ChildNodes directly, because callers
            // pass that list itself.
            items.Add(xmlnode);
            return xmlnode;
        }

    }
}
