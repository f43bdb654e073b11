/*
 * Wraps the document's /AcroForm dictionary and the field collection built from it. The
 * constructor finds or creates that dictionary. LoadFields then fills the collection from the
 * /Fields tree, ties each widget to the page whose /Annots holds it, and clears the modified flags
 * so that loading records no edits. AddOrMergeField and RemoveFieldDictionary keep the COS field
 * tree consistent when fields are added along a name path or removed. Form data moves in and out
 * as FDF, XFDF or plain XML, and imports match fields by full name; flattening draws fields into
 * the pages before the AcroForm is replaced with an empty one.
 */
using System;
using System.IO;
using System.Xml;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using System.Collections.Generic;
using XmlDocument = Mivoza.Pdf.Core.Xml.XmlDocument;
using XmlNode = Mivoza.Pdf.Core.Xml.XmlNode;

namespace Mivoza.Pdf.Forms
{
    public class PdfForm
    {
        #region Fields

        private bool subStack;
        private Dictionary<string, object> options;
        /// <summary>
        /// The /AcroForm dictionary held by the catalog; ResetAcroForm swaps it for a new empty
        /// one.
        /// </summary>
        private PdfCosDictionary acroFormDictionary;
        private PdfFixedDocument document;
        /// <summary>
        /// Terminal fields collected by LoadFields; imports and AddOrMergeField look fields up here
        /// by full name.
        /// </summary>
        private PdfFieldCollection fields;
        private PdfCalculatedFieldCollection calculatedFields;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// When the catalog has no /AcroForm, a new one with an empty /Fields array is created and
        /// stored back in the catalog, so CosDictionary is set and holds /Fields from the start.
        /// </summary>
        internal PdfForm(PdfFixedDocument fixedDocument, PdfCosDictionary documentCatalogDictionary)
        {
            document = fixedDocument;

            this.acroFormDictionary = documentCatalogDictionary[PdfNames.AcroForm] as PdfCosDictionary;
            if (this.acroFormDictionary == null)
            {
                this.acroFormDictionary = new PdfCosDictionaryContainer();
                this.acroFormDictionary[PdfNames.Fields] = new PdfCosArray();
                documentCatalogDictionary[PdfNames.AcroForm] = this.acroFormDictionary;
            }

            fields = new PdfFieldCollection(this);
            calculatedFields = new PdfCalculatedFieldCollection(this);
            options = new Dictionary<string, object>();
        }

        #endregion Constructors

        #region Properties

        internal bool InsertClient
        {
            get
            {
                return this.subStack;
            }

            set
            {
                this.subStack = value;
            }
        }

        internal Dictionary<string, object> CheckQueue
        {
            get
            {
                return options;
            }
            set
            {
                options = value;
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return acroFormDictionary;
            }

            set
            {
                acroFormDictionary = value;
            }
        }

        internal PdfFixedDocument Document
        {
            get
            {
                return document;
            }
        }

        public PdfFieldCollection Fields
        {
            get
            {
                return fields;
            }
        }

        public PdfCalculatedFieldCollection CalculatedFields
        {
            get
            {
                return calculatedFields;
            }
        }

        /// <summary>
        /// Reads /NeedAppearances as a boolean that is false when the key is absent; the setter
        /// writes an explicit value, even for false.
        /// </summary>
        public bool NeedAppearances
        {
            get
            {
                return acroFormDictionary.GetKeyValueAsBool(PdfNames.NeedAppearances, false);
            }
            set
            {
                acroFormDictionary[PdfNames.NeedAppearances] = new PdfCosBoolean(value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds a field under fieldName or, when a field of that name already exists, moves the new
        /// field's widgets onto the existing one.
        /// </summary>
        internal void AddOrMergeField(PdfField field, string fieldName)
        {
            if (fields[fieldName] != null)
            {
                PdfField existingField = fields[fieldName];

                existingField.SeparateWidget();
                field.SeparateWidget();
                // Each widget's Field is cleared first because the widget collection rejects any
                // widget whose Field is still set; the widgets are not removed from field.Widgets
                // here.
                for (int i = 0; i < field.Widgets.Count; i++)
                {
                    field.Widgets[i].Field = null;
                    existingField.Widgets.Add(field.Widgets[i]);
                }
            }
            else
            {
                PdfCosDictionary existingDictFields = null;
                PdfCosArray formFields = this.acroFormDictionary[PdfNames.Fields] as PdfCosArray;

                // FieldPath appears to hold the field's ancestor chain, root first, with one
                // dictionary per name segment. nameList[0] already present in Fields means the
                // tree is already linked.
                List<PdfCosDictionary> nameList = field.FieldPath;
                // Walks the name path one level at a time: each segment is searched by /T at the
                // current level, and on a match formFields moves down to that node's /Kids. For
                // example, with a top-level "a" whose kids hold "b", a new path a.c matches "a" at
                // i = 0 and does not find "c" at i = 1, so c gets /Parent a and is appended to a's
                // Kids, and the method returns.
                if (formFields.IndexOf(nameList[0]) == -1)
                {
                    for (int i = 0; i < nameList.Count; i++)
                    {
                        //find if the field exists
                        bool exists = false;
                        // A node without /T reads as an empty string, so two unnamed nodes at one
                        // level count as a match.
                        string fieldT = nameList[i].GetStringValue("/T", string.Empty);
                        for (int j = 0; j < formFields.Length; j++)
                        {
                            var f = formFields[j] as PdfCosDictionary;
                            var fT = f.GetStringValue("/T", string.Empty);
                            if (fT == fieldT)
                            {
                                exists = true;
                                existingDictFields = f;
                                formFields = existingDictFields[PdfNames.Kids] as PdfCosArray;
                                break;
                            }
                        }

                        if (exists)
                        {
                            // The full path already exists, so both terminal dictionaries are
                            // split from their widgets, and every widget of the new one is
                            // appended to the existing Kids with its /Parent repointed.
                            if (i + 1 == nameList.Count)
                            {
                                //merge widgets
                                FormFieldHelper.SeparateWidget(existingDictFields);
                                FormFieldHelper.SeparateWidget(nameList[i]);
                                PdfCosArray kidsGroup = existingDictFields[PdfNames.Kids] as PdfCosArray;
                                PdfCosArray param = nameList[i][PdfNames.Kids] as PdfCosArray;
                                for (int w = 0; w < param.Length; w++)
                                {
                                    PdfCosDictionary kidDict = param[w] as PdfCosDictionary;
                                    kidsGroup.Add(kidDict);
                                    kidDict[PdfNames.Parent] = existingDictFields;
                                }
                            }
                        }
                        else
                        {
                            // The first missing segment is linked in, under the last matched
                            // ancestor or at the top level with no /Parent; attaching it ends the
                            // walk, so later segments are not searched.
                            if (existingDictFields != null)
                            {
                                nameList[i][PdfNames.Parent] = existingDictFields;
                            }
                            else
                            {
                                nameList[i][PdfNames.Parent] = null;
                            }
                            formFields.Add(nameList[i]);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes a field from the tree and prunes every ancestor that is left with an empty
        /// /Kids, climbing until an ancestor still has children.
        /// </summary>
        internal void RemoveFieldDictionary(PdfField field)
        {
            PdfCosDictionary fieldDictionary = field.CosDictionary;
            PdfCosDictionary parentDictionary = fieldDictionary[PdfNames.Parent] as PdfCosDictionary;
            // Example: in a > b > c where b holds only c, c leaves b's Kids, which is then empty,
            // so b is removed from a's Kids; if a still has kids the walk stops and /Fields is
            // left unchanged.
            while (parentDictionary != null)
            {
                PdfCosArray parentKids = parentDictionary[PdfNames.Kids] as PdfCosArray;
                // A parent without /Kids ends the climb with the current node still set; a
                // top-level field whose /Parent LoadFields pointed at the AcroForm dictionary
                // takes this path when that dictionary has no /Kids.
                if (parentKids == null)
                {
                    break;
                }
                fieldDictionary[PdfNames.Parent] = null;
                parentKids.Remove(fieldDictionary);

                if (parentKids.Length > 0)
                {
                    fieldDictionary = null;
                    break;
                }
                else
                {
                    fieldDictionary = parentDictionary;
                    parentDictionary = fieldDictionary[PdfNames.Parent] as PdfCosDictionary;
                }
            }

            // A node left here means the pruning reached the top level, with no parent or a parent
            // without Kids, so that node is taken out of /Fields.
            if (fieldDictionary != null)
            {
                PdfCosArray formFields = CosDictionary[PdfNames.Fields] as PdfCosArray;
                formFields.Remove(fieldDictionary);
            }
        }

        internal void LoadFields()
        {
            if (acroFormDictionary == null)
            {
                return;
            }

            // The collection is rebuilt from scratch on each call.
            fields.Clear();
            PdfCosArray formFields = acroFormDictionary[PdfNames.Fields] as PdfCosArray;
            for (int i = 0; i < formFields.Length; i++)
            {
                PdfCosDictionary fieldDict = formFields[i] as PdfCosDictionary;
                // Top-level fields with no /Parent get the AcroForm dictionary as their parent,
                // and IsModified is reset so that this link is not counted as an edit.
                if (fieldDict != null && fieldDict[PdfNames.Parent] == null)
                {
                    fieldDict[PdfNames.Parent] = acroFormDictionary;
                    fieldDict.IsModified = false;
                }
            }

            if (formFields != null)
            {
                // CollectTerminalFields fills the collection; the loop below then gives each field
                // this form and finds each widget's page.
                FormFieldHelper.CollectTerminalFields(formFields, fields);
            }

            for (int fieldIndex = 0; fieldIndex < fields.Count; fieldIndex++)
            {
                PdfField field = fields[fieldIndex];
                field.Form = this;
                // Each widget is matched by searching every page's /Annots for its dictionary: the
                // first page found wins, and a widget on no page gets no Page. The cost grows with
                // widgets times pages.
                for (int widgetIndex = 0; widgetIndex < field.Widgets.Count; widgetIndex++)
                {
                    int findPage = -1;
                    for (int pageIndex = 0; pageIndex < document.Pages.Count; pageIndex++) //find the page on which is the widget
                    {
                        PdfCosDictionary pageDictionary = document.Pages[pageIndex].ContentStreamContainer;
                        PdfCosArray pageAnnots = pageDictionary[PdfNames.Annots] as PdfCosArray;
                        if (pageAnnots != null && pageAnnots.IndexOf(field.Widgets[widgetIndex].AnnotationDictionary) != -1)
                        {
                            findPage = pageIndex;
                            break;
                        }
                    }

                    if (findPage >= 0)
                    {
                        document.Pages[findPage].Fields.AddWithoutSync(field);
                        field.Widgets[widgetIndex].Page = document.Pages[findPage];
                    }
                }
            }

            // /Fields is read again, and every node in the tree, with its appearance dictionaries,
            // is marked unmodified, so a freshly loaded form reports no changes.
            formFields = acroFormDictionary[PdfNames.Fields] as PdfCosArray;
            Dictionary<PdfCosDictionary, bool> found = new Dictionary<PdfCosDictionary, bool>();
            SetFieldTreeModified(formFields, false, found);
        }

        /// <summary>
        /// Drops all fields and installs a new empty AcroForm in the catalog; the old dictionary is
        /// no longer referenced from the catalog, and the pages' own field lists are not touched
        /// here.
        /// </summary>
        internal void ResetAcroForm()
        {
            fields.Clear();
            acroFormDictionary = new PdfCosDictionaryContainer();
            acroFormDictionary[PdfNames.Fields] = new PdfCosArray();
            document.File.Catalog[PdfNames.AcroForm] = acroFormDictionary;
        }

        /// <summary>
        /// Sets IsModified on every node in the tree and on its /AP and /AP /N dictionaries. The
        /// found set guards against cycles and shared nodes, since /Parent links and shared kids
        /// could otherwise cause infinite recursion.
        /// </summary>
        internal void SetFieldTreeModified(PdfCosArray children, bool modified, Dictionary<PdfCosDictionary, bool> found)
        {
            for (int i = 0; i < children.Length; i++)
            {
                var v = children[i] as PdfCosDictionary;
                if (v != null && !found.ContainsKey(v))
                {
                    // Each node is marked before its Kids are visited, so a kid that points back
                    // up the tree is skipped by the found check.
                    v.IsModified = modified;
                    found[v] = true;
                    var k = v[PdfNames.Kids] as PdfCosArray;
                    if (k != null)
                    {
                        SetFieldTreeModified(k, modified, found);
                    }

                    var apDict = v[PdfNames.AP] as PdfCosDictionary;
                    if (apDict != null)
                    {
                        apDict.SetModified(modified);

                        var nDict = apDict[PdfNames.N] as PdfCosDictionary;
                        if (nDict != null)
                        {
                            nDict.IsModified = modified;
                            nDict.SetModified(modified);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The three format checks are independent ifs, so a value that matches none of them
        /// imports nothing and raises no error.
        /// </summary>
        public void ImportData(Stream stream, PdfFormDataFormat dataFormat)
        {
            if (dataFormat == PdfFormDataFormat.FDF)
            {
                FdfDocument fdfInfoDictionary = FdfDocument.Load(stream);
                ImportFdf(fdfInfoDictionary);
            }
            if (dataFormat == PdfFormDataFormat.XFDF)
            {
                XfdfFormData xfdfInfoDictionary = XfdfFormData.Load(stream);
                ImportXfdf(xfdfInfoDictionary);
            }
            if (dataFormat == PdfFormDataFormat.XML)
            {
                ImportXml(stream);
            }
        }

        internal void ImportFdf(FdfDocument fdfInfoDictionary)
        {
            var formData = fdfInfoDictionary.Fields;
            for (int i = 0; i < formData.Count; i++)
            {
                //get the field
                var fieldProperties = formData[i];
                // Fields are matched by the full name in the FDF entry, and names that are not in
                // this form are skipped.
                PdfField field = fields[fieldProperties.FieldName];
                if (field != null)
                {
                    // An exception from one field's import is swallowed, so the remaining fields
                    // are still imported.
                    try
                    {
                        field.ImportFdfField(fieldProperties);
                    }
                    catch
                    {
                    }
                }
            }
        }

        internal void ImportXfdf(XfdfFormData xfdfInfoDictionary)
        {
            var formData = xfdfInfoDictionary.Values;
            // Form data without values imports nothing.
            if (formData != null)
            {
                for (int i = 0; i < formData.Count; i++)
                {
                    PdfField field = fields[formData[i].FullName];
                    if (field != null)
                    {
                        try
                        {
                            field.ImportXfdfValue(formData[i]);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private void ImportXml(Stream stream)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(stream);
            // Only a document whose root element is named fields is accepted; any other root
            // throws before any field is imported.
            if (xmlDocument.Root.Name.Value != "fields")
            {
                throw new ArgumentException("The XML form data stream is not valid");
            }
            this.ImportXmlFields(xmlDocument.Root.ChildNodes);
        }

        /// <summary>
        /// Each node's full dotted name is built by walking up to the "fields" root. An ancestor
        /// with an xfdf:original attribute uses that attribute instead of its element name,
        /// matching what WriteXmlField writes for names that start with a digit.
        /// </summary>
        private void ImportXmlFields(List<XmlNode> fieldNodes)
        {
            XmlName xfdfOriginalName = new XmlName("xfdf:original");
            for (int i = 0; i < fieldNodes.Count; i++)
            {
                // A node's value is its Content unless it has <value> children, which then replace
                // that value with a list.
                bool hasValueAsChild = false;
                string fieldValue = fieldNodes[i].Content;
                string[] fieldValues = new[] { fieldValue };
                if (fieldNodes[i].ChildNodes.Count > 0) //may contain values for checkbox field
                {
                    List<string> values = new List<string>();
                    for (int j = 0; j < fieldNodes[i].ChildNodes.Count; j++)
                    {
                        if (fieldNodes[i].ChildNodes[j].Name.LocalName == "value")
                        {
                            values.Add(fieldNodes[i].ChildNodes[j].Content);
                        }
                    }
                    if (values.Count > 0)
                    {
                        fieldValues = values.ToArray();
                        hasValueAsChild = true;
                    }
                }

                //get the name of the field
                XmlNode parentNode = fieldNodes[i].ParentNode;
                // With <value> children the node's own name is the last segment; otherwise the
                // name comes from its ancestors alone. Example: a node c with two <value>
                // children, under element a under fields, gives "c", then ".c", then "a.c", with
                // the two <value> contents as its values.
                string fieldName = hasValueAsChild ? fieldNodes[i].Name.LocalName : string.Empty;
                while (parentNode.Name.Value != "fields") //stop at root node
                {
                    if (fieldName.Length > 0)
                    {
                        fieldName = "." + fieldName;
                    }

                    //the original name has a greater priority
                    if (parentNode.Attributes.ContainsKey(xfdfOriginalName))
                    {
                        fieldName = parentNode.Attributes[xfdfOriginalName] + fieldName;
                    }
                    else
                    {
                        fieldName = parentNode.Name.Value + fieldName;
                    }
                    parentNode = parentNode.ParentNode;
                }

                // Failed lookups and import exceptions are both ignored, as in the other import
                // paths.
                PdfField field = fields[fieldName];
                if (field != null)
                {
                    try
                    {
                        field.ImportXmlValues(fieldValues);
                    }
                    catch
                    {
                    }
                }

                // Nodes with <value> children are not descended into, so the <value> elements are
                // never treated as fields themselves.
                if (fieldNodes[i].ChildNodes != null && !hasValueAsChild)
                {
                    ImportXmlFields(fieldNodes[i].ChildNodes);
                }
            }
        }

        /// <summary>
        /// As with ImportData, a format that matches none of the checks writes nothing; pdfFileName
        /// is used only by FDF and XFDF.
        /// </summary>
        public void ExportData(Stream stream, PdfFormDataFormat format, string pdfFileName)
        {
            if (format == PdfFormDataFormat.FDF)
            {
                ExportFdf(stream, pdfFileName);
            }
            if (format == PdfFormDataFormat.XFDF)
            {
                ExportXfdf(stream, pdfFileName);
            }
            if (format == PdfFormDataFormat.XML)
            {
                ExportXml(stream);
            }
        }

        private void ExportFdf(Stream stream, string pdfFileName)
        {
            // Object numbering starts at 1 with no encryption; the whole FDF body is a single
            // object 1, which the trailer names as /Root.
            SaveContext trailerParameters = new SaveContext(1, stream, new NullSecurityHandler(), false);
            trailerParameters.ObjectOffsets = new long[2];

            //header: %FDF-1.2 (i.e. - version 1.2)
            PdfTokenWriter.WriteText(stream, "%FDF-1.2\n");

            //body
            PdfCosDictionaryContainer catalogContainer = new PdfCosDictionaryContainer();
            catalogContainer.AssignNumber(trailerParameters, 1);

            PdfCosDictionary fdf = new PdfCosDictionary();
            fdf[PdfNames.F] = new PdfCosString(pdfFileName);

            PdfCosArray idArray = new PdfCosArray();
            // The same hex ID string fills both /ID entries.
            var statement = new PdfCosRawString(PdfStrings.ToHexString(document.ID));
            idArray.Add(statement);
            idArray.Add(statement);
            fdf[PdfNames.ID] = idArray;

            PdfCosArray fields = new PdfCosArray();
            fdf[PdfNames.Fields] = fields;

            // Each top-level field is written recursively by AddFdfField.
            PdfCosArray formFields = acroFormDictionary[PdfNames.Fields] as PdfCosArray;
            if (formFields != null)
            {
                for (var i = 0; i < formFields.Length; i++)
                {
                    var fieldDict = formFields[i] as PdfCosDictionary;
                    AddFdfField(fields, fieldDict);
                }
            }

            catalogContainer[PdfNames.FDF] = fdf;
            catalogContainer.WriteObject(trailerParameters, 1);

            //trailer
            PdfTokenWriter.WriteText(stream, "trailer\n<</Root 1 0 R>>\n");
            stream.Flush();
        }

        private void AddFdfField(PdfCosArray fdfFields, PdfCosDictionary fieldDictionary)
        {
            //T key is required for every field except the one contained in kids array
            PdfCosObject name = fieldDictionary[PdfNames.T];
            // A node without /T is skipped together with its kids, so unnamed dictionaries, such
            // as separate widget dictionaries, do not appear in the FDF.
            if (name != null)
            {
                PdfCosDictionary fdfField = new PdfCosDictionary();

                fdfField[PdfNames.T] = name;
                PdfCosArray kids = fieldDictionary[PdfNames.Kids] as PdfCosArray;
                if (kids != null)
                {
                    PdfCosArray fdfKids = new PdfCosArray();
                    fdfField[PdfNames.Kids] = fdfKids;
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosDictionary kidDict = kids[i] as PdfCosDictionary;
                        AddFdfField(fdfKids, kidDict);
                    }
                }

                // /V is carried over only when it is present; other keys of the field dictionary
                // are left out of the FDF entry.
                if (fieldDictionary[PdfNames.V] != null)
                {
                    fdfField[PdfNames.V] = fieldDictionary[PdfNames.V];
                }

                fdfFields.Add(fdfField);
            }
        }

        private void ExportXfdf(Stream stream, string pdfFileName)
        {
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Encoding = System.Text.Encoding.UTF8;
            XmlWriter xfdf = XmlWriter.Create(stream, setting);
            xfdf.WriteStartDocument();
            // The root xfdf element is placed in the XFDF namespace, and the xmlns attribute is
            // also written out explicitly.
            xfdf.WriteStartElement(string.Empty, "xfdf", "http://ns.adobe.com/xfdf/");
            xfdf.WriteAttributeString("xmlns", "http://ns.adobe.com/xfdf/");
            xfdf.WriteStartElement("f");
            xfdf.WriteAttributeString("href", pdfFileName);
            xfdf.WriteEndElement();

            xfdf.WriteStartElement("ids");
            string fileId = PdfStrings.ToHexString(document.ID);
            // The first and last characters of the hex text are dropped before the ID is written,
            // and the same value goes into both original and modified.
            fileId = fileId.Substring(1, fileId.Length - 2);
            xfdf.WriteAttributeString("original", fileId);
            xfdf.WriteAttributeString("modified", fileId);
            xfdf.WriteEndElement();

            xfdf.WriteStartElement("fields");

            PdfCosArray formFields = CosDictionary[PdfNames.Fields] as PdfCosArray;
            if (formFields != null)
            {
                for (int i = 0; i < formFields.Length; i++)
                {
                    PdfCosDictionary fd = formFields[i] as PdfCosDictionary;
                    WriteXfdfField(xfdf, fd);
                }
            }

            xfdf.WriteEndElement();

            xfdf.WriteEndElement();
            xfdf.Flush();
        }

        private void WriteXfdfField(XmlWriter writer, PdfCosDictionary field)
        {
            string fieldName = field.GetStringValue("/T", string.Empty);
            string fieldValue = field.GetStringValue("/V", string.Empty);

            PdfCosArray valueArray = field[PdfNames.V] as PdfCosArray;
            PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;

            // A node is written when it has a name or kids, so an unnamed parent becomes a field
            // element with an empty name attribute, while an unnamed node without kids is skipped.
            if (fieldName != string.Empty || kids != null)
            {
                writer.WriteStartElement("field");
                writer.WriteAttributeString("name", fieldName);

                // Kids are written before this node's own values, so value elements follow any
                // nested field elements.
                if (kids != null)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                        WriteXfdfField(writer, kid);
                    }
                }

                // An array /V becomes one value element per item, using each item's ToString text;
                // a scalar /V becomes one value element, and an empty scalar writes none.
                if (valueArray != null)
                {
                    //For xfdf format no need to add the array
                    for (int i = 0; i < valueArray.Length; i++)
                    {
                        writer.WriteStartElement("value");
                        writer.WriteString(valueArray[i].ToString());
                        writer.WriteEndElement();
                    }
                }
                else if (fieldValue != string.Empty)
                {
                    writer.WriteStartElement("value");
                    // A name-object value such as a checkbox state has its leading slash removed
                    // and is decoded by PdfSyntaxHelper before it is written.
                    if (fieldValue.StartsWith("/"))
                    {
                        fieldValue = fieldValue.Substring(1);
                        fieldValue = PdfSyntaxHelper.UnescapeName(fieldValue);
                    }
                    writer.WriteString(fieldValue);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        private void ExportXml(Stream stream)
        {
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Encoding = System.Text.Encoding.UTF8;
            // Elements carry no namespace here; only field names that cannot be element names use
            // the xfdf prefix.
            XmlWriter xfdf = XmlWriter.Create(stream, setting);
            xfdf.WriteStartDocument();
            xfdf.WriteStartElement("fields");

            PdfCosArray formFields = CosDictionary[PdfNames.Fields] as PdfCosArray;
            if (formFields != null)
            {
                for (int i = 0; i < formFields.Length; i++)
                {
                    PdfCosDictionary fd = formFields[i] as PdfCosDictionary;
                    WriteXmlField(xfdf, fd);
                }
            }

            xfdf.WriteEndElement();

            xfdf.Flush();
        }

        /// <summary>
        /// XML element names cannot start with a digit, so such fields are written as &lt;field
        /// xfdf:original="..."&gt; for ImportXmlFields to read back. Unnamed nodes, with or without
        /// kids, are not written at all.
        /// </summary>
        private void WriteXmlField(XmlWriter writer, PdfCosDictionary field)
        {
            var fieldName = field.GetStringValue("/T", string.Empty);
            var fieldValue = field.GetStringValue("/V", string.Empty);

            PdfCosArray valueArray = field[PdfNames.V] as PdfCosArray;
            PdfCosArray kids = field[PdfNames.Kids] as PdfCosArray;

            if (fieldName != string.Empty)
            {
                // EncodeLocalName returns the name unchanged only when it is already a valid XML
                // local name. So a name such as "First Name", which encodes to "First_x0020_Name",
                // also takes the field and xfdf:original form, as does "1st" through the digit
                // check.
                if (char.IsDigit(fieldName[0]) || System.Xml.XmlConvert.EncodeLocalName(fieldName) != fieldName)
                {
                    writer.WriteStartElement("field");
                    writer.WriteAttributeString("xfdf", "original", "http://ns.adobe.com/xfdf/", fieldName);
                }
                else
                {
                    writer.WriteStartElement(fieldName);
                }

                if (kids != null)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                        WriteXmlField(writer, kid);
                    }
                }

                // Array values become <value> children, which ImportXmlFields reads back as a
                // list; a scalar value is written as plain text inside the element, after any kid
                // elements.
                if (valueArray != null)
                {
                    for (int i = 0; i < valueArray.Length; i++)
                    {
                        writer.WriteStartElement("value");
                        writer.WriteString(valueArray[i].ToString());
                        writer.WriteEndElement();
                    }
                }
                else if (fieldValue != string.Empty)
                {
                    if (fieldValue.StartsWith("/"))
                    {
                        fieldValue = fieldValue.Substring(1);
                        fieldValue = PdfSyntaxHelper.UnescapeName(fieldValue);
                    }
                    writer.WriteString(fieldValue);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Every page flattens its own form fields first, while the field data still exists; only
        /// after that is the AcroForm replaced with an empty one.
        /// </summary>
        public void FlattenFields()
        {
            for (int p = 0; p < document.Pages.Count; p++)
            {
                document.Pages[p].FlattenFormFields();
            }
            this.ResetAcroForm();
        }

        /// <summary>
        /// Walking from the last widget down keeps the indices valid if flattening a widget removes
        /// it from field.Widgets; this method does not itself remove the field from Fields.
        /// </summary>
        public void FlattenField(PdfField field)
        {
            for (int w = field.Widgets.Count - 1; w >= 0; w--)
            {
                field.Widgets[w].Flatten();
            }
        }

        #endregion Methods
    }
}
