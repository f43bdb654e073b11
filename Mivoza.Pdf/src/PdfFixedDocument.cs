/*
 * Builds an editable model of a PDF, either empty or parsed from a stream with an optional
 * password and feature set, and writes it back out. On load, InitDocument reads the file's catalog
 * into collections and objects for pages, outline, form, named destinations, JavaScript,
 * attachments, page labels, actions, output intents, optional content and metadata. Page-targeting
 * destinations are tied to this document's page objects as they load. Property setters write their
 * changes straight into the catalog, while the collections are copied back into the catalog's name
 * trees and entries only by the Update steps that Save and EndSave run before the file is written.
 * InsertFile merges another PDF into this model, and BeginSave must precede EndSave because they
 * share a SaveContext.
 */
using System;
using System.IO;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Standards;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Derives from PdfDocument and overrides InitDocument, UpdateFileAttachments and Save. The
    /// pdfFile, id, securityHandler and documentSecurityStore members it uses belong to the base
    /// class.
    /// </summary>
    public class PdfFixedDocument : PdfDocument
    {

        /// <summary>
        /// Created by each BeginSave overload and read by EndSave and the SaveContext property. It
        /// stays null until a BeginSave call runs.
        /// </summary>
        private SaveContext saveContext;

        /// <summary>
        /// Created in InitDocument only when EnablePages is set. Otherwise it stays null, and
        /// EmbedPendingFonts checks for that.
        /// </summary>
        private PdfPageCollection pages;

        /// <summary>
        /// Built by LoadOutlines, which runs only when EnableDocumentOutline is set.
        /// </summary>
        private PdfOutlineItemCollection outline;

        /// <summary>
        /// Created only when both pages and document form fields are enabled, because the form is
        /// loaded against the page collection.
        /// </summary>
        private PdfForm form;

        /// <summary>
        /// Loaded only when EnableDocumentNamedDestinations is set. UpdateNamedDestinations does
        /// nothing while this is null or empty.
        /// </summary>
        private PdfNamedDestinationCollection namedDestinations;

        /// <summary>
        /// Loaded only when EnableDocumentJavaScriptFragments is set. On save it is sorted and
        /// written as the catalog's JavaScript name tree.
        /// </summary>
        private PdfJavaScriptBlockCollection javaScriptBlocks;

        /// <summary>
        /// Loaded only when EnableDocumentFileAttachments is set. It is written back as the
        /// EmbeddedFiles name tree by UpdateFileAttachments.
        /// </summary>
        private PdfDocumentFileAttachmentCollection fileAttachments;

        /// <summary>
        /// Stays null unless the catalog holds an OutputIntents array or the OutputIntents setter
        /// assigns a collection.
        /// </summary>
        private PdfOutputIntentCollection outputIntents;

        /// <summary>
        /// Always created by InitDocument. An empty collection causes UpdatePageLabels to remove
        /// the catalog's PageLabels entry at save.
        /// </summary>
        private PdfPageLabelingRangeCollection pageLabelingRanges;

        /// <summary>
        /// Stays null when the catalog has no OCProperties dictionary. In that case InsertFile
        /// skips merging the inserted file's display tree.
        /// </summary>
        private PdfOptionalContentProperties optionalContentProperties;

        /// <summary>
        /// Wraps the catalog's Metadata stream when one exists. UpdateXmpMetadata refreshes it from
        /// documentInformation before each save.
        /// </summary>
        private PdfXmpMetadata xmpMetadata;

        /// <summary>
        /// Loaded only when the catalog's OpenAction is a dictionary. An OpenAction given in
        /// another form leaves this null.
        /// </summary>
        private PdfAction openAction;

        /// <summary>
        /// Loaded from the WC entry of the catalog's AA dictionary. Entries that are not JavaScript
        /// actions leave this null because of the "as" cast. The four fields below follow the same
        /// rule for WS, DS, WP and DP.
        /// </summary>
        private PdfJavaScriptAction beforeCloseAction;

        private PdfJavaScriptAction beforeSaveAction;

        private PdfJavaScriptAction afterSaveAction;

        private PdfJavaScriptAction beforePrintAction;

        private PdfJavaScriptAction afterPrintAction;

        /// <summary>
        /// Wraps the file's Info dictionary, which the file holds outside the catalog.
        /// </summary>
        private PdfDocumentInformation documentInformation;

        /// <summary>
        /// Wraps the catalog's ViewerPreferences dictionary when one is present at load or assigned
        /// later.
        /// </summary>
        private PdfViewerPreferences viewerPreferences;

        /// <summary>
        /// The object number that SaveIncremental and every BeginSave overload start from. It is 1
        /// unless explicit features were given, in which case it is the parser's ObjectCount.
        /// </summary>
        private long firstObjectNumber;

        /// <summary>
        /// Snapshot of resolved objects taken from the parser's descriptor table during load and
        /// indexed by object number. Slots whose descriptor is null stay null, and objects created
        /// later are not added.
        /// </summary>
        private PdfCosObject[] cosObjects;

        /// <summary>
        /// Null for every constructor that takes no features. A null value makes InitDocument use a
        /// default feature set and makes Save write the whole file instead of an incremental
        /// update.
        /// </summary>
        private PdfDocumentFeatures documentFeatures;

        /// <summary>
        /// Holds only an ADBE developer extension found at load, or whatever the VersionExtension
        /// setter last assigned.
        /// </summary>
        private PdfVersionExtension versionExtension;

        /// <summary>
        /// Starts from an empty PdfFile with documentFeatures left null. As a result, every feature
        /// is loaded and Save writes a full file.
        /// </summary>
        public PdfFixedDocument()
        {
            pdfFile = new PdfFile();
            InitDocument(pdfFile);
        }
        /// <summary>
        /// Opens the stream with no password and no feature set.
        /// </summary>
        public PdfFixedDocument(Stream stream)
            : this(stream, null, null)
        {
        }

        public PdfFixedDocument(Stream stream, PdfDocumentFeatures documentFeatures)
            : this(stream, null, documentFeatures)
        {
        }

        public PdfFixedDocument(Stream stream, string password)
            : this(stream, password, null)
        {
        }

        public PdfFixedDocument(Stream stream, string password, PdfDocumentFeatures documentFeatures)
        {
            pdfFile = new PdfFile(stream, password, documentFeatures);
            // The field must be set before InitDocument, because InitDocument reads
            // documentFeatures to choose what to load and how firstObjectNumber is set.
            this.documentFeatures = documentFeatures;
            InitDocument(pdfFile);
        }

        /// <summary>
        /// Appends after the last page and after the last top-level outline item. For example, with
        /// 5 pages and 2 outline items this calls InsertFile(5, 2, stream).
        /// </summary>
        public void AppendFile(Stream stream)
        {
            InsertFile(Pages.Count, Outline.Count, stream);
        }

        /// <summary>
        /// Merges a whole PDF into this document. Pages are inserted first, then the inserted
        /// file's named destinations and link and outline targets are shifted to point at this
        /// document's pages. After that, outline items are added, JavaScript blocks and attachments
        /// are renamed on name clashes and added, and optional content display nodes are merged.
        /// </summary>
        public void InsertFile(int pageIndex, int outlineIndex, Stream stream)
        {
            // The inserted file is opened with the one-argument PdfFile constructor, so no
            // password or feature set is passed.
            PdfFile insertingFile = new PdfFile(stream);

            PdfPage page = null;

            // Page i of the inserted file lands at pageIndex + i. For example, 3 pages inserted at
            // index 2 occupy 2, 3 and 4, and the pages that were at 2 and after move up by 3.
            for (int i = 0; i < insertingFile.PageCount; i++)
            {
                page = insertingFile.ExtractPage(i, true);

                Pages.Insert(pageIndex + i, page);
            }

            PdfOutlineItemCollection outlines = insertingFile.ExtractOutlines();

            // Page numbers in these destinations count from the inserted file's first page, so
            // they are shifted below.
            PdfNamedDestinationCollection namedDestinations = insertingFile.ExtractNamedDestinations(true);

            for (int i = 0; i < namedDestinations.Count; i++)
            {
                PdfPageNumberDestination pageNumberDestination = namedDestinations[i].Destination as PdfPageNumberDestination;

                // Only page-number destinations are shifted. For example, PageNumber 1 inserted at
                // pageIndex 4 becomes 5.
                if (pageNumberDestination != null)
                {
                    pageNumberDestination.PageNumber = pageNumberDestination.PageNumber + pageIndex;
                }
            }

            // This must follow the page insertion, because it reads the annotations of
            // Pages[pageIndex + i] and resolves targets by index into this document's Pages.
            OffsetLinkDestinations(this, pageIndex, insertingFile.PageCount, namedDestinations);

            // Outline destinations are rewritten before the items enter Outline, so they already
            // point at this document's pages when added.
            OffsetOutlineDestinations(this, pageIndex, outlines, namedDestinations);

            // Only top-level items are inserted, at outlineIndex + i. Child items travel with
            // their parents.
            for (int i = 0; i < outlines.Count; i++)
            {
                Outline.Insert(i + outlineIndex, outlines[i]);
            }

            PdfJavaScriptBlockCollection jsBlocks = insertingFile.ExtractJavaScriptFragments();

            // The counter is reset for each block, so each clash starts again from suffix 0.
            int num = 0;

            for (int i = 0; i < jsBlocks.Count; i++)
            {
                num = 0;

                // A clash is detected by the JavaScriptBlocks indexer returning a non-null block
                // for the name. Each retry appends a further suffix to the current name. For
                // example, "init" becomes "init_0", then "init_0_1", then "init_0_1_2".
                if (JavaScriptBlocks[jsBlocks[i].Name] != null)
                {
                    jsBlocks[i].Name = jsBlocks[i].Name + "_" + num.ToString();

                    while (JavaScriptBlocks[jsBlocks[i].Name] != null)
                    {
                        num++;

                        jsBlocks[i].Name = jsBlocks[i].Name + "_" + num.ToString();
                    }
                }

                JavaScriptBlocks.Add(jsBlocks[i]);
            }

            // Attachments are renamed by the same scheme as JavaScript blocks, but the key checked
            // and changed is NameTreeKey.Value.
            PdfDocumentFileAttachmentCollection fileAttachments = insertingFile.ExtractFileAttachments();

            for (int i = 0; i < fileAttachments.Count; i++)
            {
                num = 0;

                if (FileAttachments[fileAttachments[i].NameTreeKey.Value] != null)
                {
                    fileAttachments[i].NameTreeKey.Value = fileAttachments[i].NameTreeKey.Value + "_" + num.ToString();

                    while (FileAttachments[fileAttachments[i].NameTreeKey.Value] != null)
                    {
                        num++;

                        fileAttachments[i].NameTreeKey.Value = fileAttachments[i].NameTreeKey.Value + "_" + num.ToString();
                    }
                }

                FileAttachments.Add(fileAttachments[i]);
            }

            // The merge needs an OC properties object in this document and an OCProperties
            // dictionary in the inserted file. Only the inserted file's default configuration D
            // and its Order array are read.
            if (optionalContentProperties != null && insertingFile.Parser.OCProperties != null)
            {
                PdfCosDictionary ocPropertiesCosDic = insertingFile.Parser.OCProperties[PdfNames.D] as PdfCosDictionary;

                if (ocPropertiesCosDic != null)
                {
                    PdfCosArray ocOrder = ocPropertiesCosDic[PdfNames.Order] as PdfCosArray;

                    if (ocOrder != null)
                    {
                        // A temporary root collects the converted nodes. Only its children are
                        // appended below, so the root itself never enters this document's display
                        // tree.
                        PdfOptionalContentDisplayTreeNode ocDisplayTree = new PdfOptionalContentDisplayTreeNode("dummy");

                        LoadDisplayTreeNodes(ocDisplayTree, ocOrder);

                        for (int i = 0; i < ocDisplayTree.Nodes.Count; i++)
                        {
                            optionalContentProperties.DisplayTree.Nodes.Add(ocDisplayTree.Nodes[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a PDF optional content Order array into display tree nodes under parentNode.
        /// Indirect references become group nodes, and strings become label nodes. A nested array
        /// recurses with the most recently added node as its parent, so [refA [refB refC]] gives
        /// node A with children B and C.
        /// </summary>
        private void LoadDisplayTreeNodes(PdfOptionalContentDisplayTreeNode parentNode, PdfCosArray orderArray)
        {
            // Starts as parentNode, so a nested array that comes before any reference or string
            // attaches its children directly to parentNode.
            PdfOptionalContentDisplayTreeNode newNode = parentNode as PdfOptionalContentDisplayTreeNode;

            for (int i = 0; i < orderArray.Length; i++)
            {
                PdfCosIndirectReference reference = orderArray[i] as PdfCosIndirectReference;

                if (reference != null)
                {
                    // References are matched by object number against the OriginalObjectNumber of
                    // groups already held by this document. The scan has no break, so every group
                    // with a matching number adds its own node.
                    for (int index = 0; index < optionalContentProperties.Groups.Count; index++)
                    {
                        if ((optionalContentProperties.Groups[index].CosDictionary as PdfCosDictionaryContainer).OriginalObjectNumber == reference.ObjectNumber)
                        {
                            newNode = new PdfOptionalContentDisplayTreeNode(optionalContentProperties.Groups[index]);

                            parentNode.Nodes.Add(newNode);
                        }
                    }
                }
                else
                {
                    // Entries that are neither a reference, a string nor an array are skipped.
                    PdfCosString str = orderArray[i] as PdfCosString;

                    if (str != null)
                    {
                        newNode = new PdfOptionalContentDisplayTreeNode(str.Value);

                        parentNode.Nodes.Add(newNode);
                    }
                    else
                    {
                        PdfCosArray arr = orderArray[i] as PdfCosArray;

                        if (arr != null)
                        {
                            LoadDisplayTreeNodes(newNode, arr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites link destinations on the inserted pages, from page pageIndex for pageCount
        /// pages. Named destinations are replaced by the target found in namedDestinations.
        /// Page-number destinations become direct destinations to pages of this document.
        /// </summary>
        private void OffsetLinkDestinations(PdfFixedDocument document, int pageIndex, int pageCount, PdfNamedDestinationCollection namedDestinations)
        {
            // Only the newly inserted pages are visited, from Pages[pageIndex] to Pages[pageIndex
            // + pageCount - 1].
            for (int i = 0; i < pageCount; i++)
            {
                PdfAnnotationCollection annotations = Pages[i + pageIndex].Annotations;

                for (int j = 0; j < annotations.Count; j++)
                {
                    PdfLinkAnnotation linkAnnot = annotations[j] as PdfLinkAnnotation;

                    if (linkAnnot != null)
                    {
                        // A link's own Destination takes precedence. Its GoTo action is examined
                        // only when Destination is null.
                        if (linkAnnot.Destination != null)
                        {
                            if (linkAnnot.Destination.Type == PdfDestinationType.NamedDestination)
                            {
                                // A name missing from namedDestinations leaves the link's named
                                // destination unchanged.
                                PdfNamedDestination namedDestination = namedDestinations[(linkAnnot.Destination as PdfNamedDestination).Name];

                                if (namedDestination != null)
                                {
                                    linkAnnot.Destination = namedDestination.Destination;
                                }
                            }
                            else if (linkAnnot.Destination.Type == PdfDestinationType.PageNumberDestination)
                            {
                                PdfPageNumberDestination pageDestination = linkAnnot.Destination as PdfPageNumberDestination;

                                // The elements are copied into a new array, so the new direct
                                // destination does not hold the old destination's array object.
                                PdfCosArray pageDestinationArray = new PdfCosArray();

                                for (int k = 0; k < pageDestination.DestinationArray.Length; k++)
                                {
                                    pageDestinationArray.Add(pageDestination.DestinationArray[k]);
                                }

                                PdfPageDirectDestination newPageDestination = null;

                                // A target past the last page leaves newPageDestination null, and
                                // null is then assigned as the link's destination. For example,
                                // pageIndex 3 with PageNumber 4 in a 6-page document gives 7,
                                // which is not below 6.
                                if (pageIndex + pageDestination.PageNumber < document.Pages.Count)
                                {
                                    newPageDestination = new PdfPageDirectDestination(pageDestinationArray);
                                    newPageDestination.Page = document.Pages[pageIndex + pageDestination.PageNumber];
                                }

                                linkAnnot.Destination = newPageDestination;
                            }
                        }
                        else if (linkAnnot.Action is PdfGoToAction)
                        {
                            PdfGoToAction goToAction = linkAnnot.Action as PdfGoToAction;

                            if (goToAction.Destination != null)
                            {
                                if (goToAction.Destination.Type == PdfDestinationType.NamedDestination)
                                {
                                    PdfNamedDestination namedDestination = namedDestinations[(goToAction.Destination as PdfNamedDestination).Name];

                                    if (namedDestination != null)
                                    {
                                        goToAction.Destination = namedDestination.Destination;
                                    }
                                }
                                else if (goToAction.Destination.Type == PdfDestinationType.PageNumberDestination)
                                {
                                    PdfPageNumberDestination pageDestination = goToAction.Destination as PdfPageNumberDestination;

                                    PdfCosArray pageDestinationArray = new PdfCosArray();

                                    for (int k = 0; k < pageDestination.DestinationArray.Length; k++)
                                    {
                                        pageDestinationArray.Add(pageDestination.DestinationArray[k]);
                                    }

                                    PdfPageDirectDestination newPageDestination = null;

                                    // The same range check as for a direct link destination: an
                                    // out-of-range target assigns null to the action's
                                    // destination.
                                    if (pageIndex + pageDestination.PageNumber < document.Pages.Count)
                                    {
                                        newPageDestination = new PdfPageDirectDestination(pageDestinationArray);
                                        newPageDestination.Page = document.Pages[pageIndex + pageDestination.PageNumber];
                                    }

                                    goToAction.Destination = newPageDestination;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites outline destinations and GoTo actions from the inserted file in the same way as
        /// link annotations. It then recurses into child items, so the whole tree is shifted by
        /// pageIndex.
        /// </summary>
        private void OffsetOutlineDestinations(PdfFixedDocument document, int pageIndex, PdfOutlineItemCollection outlines, PdfNamedDestinationCollection namedDestinations)
        {
            for (int i = 0; i < outlines.Count; i++)
            {
                // As with links, the item's own Destination takes precedence over a GoTo action.
                if (outlines[i].Destination != null)
                {
                    if (outlines[i].Destination.Type == PdfDestinationType.NamedDestination)
                    {
                        PdfNamedDestination namedDestination = namedDestinations[(outlines[i].Destination as PdfNamedDestination).Name];

                        if (namedDestination != null)
                        {
                            outlines[i].Destination = namedDestination.Destination;
                        }
                    }
                    else if (outlines[i].Destination.Type == PdfDestinationType.PageNumberDestination)
                    {
                        PdfPageNumberDestination pageDestination = outlines[i].Destination as PdfPageNumberDestination;

                        PdfCosArray pageDestinationArray = new PdfCosArray();

                        for (int j = 0; j < pageDestination.DestinationArray.Length; j++)
                        {
                            pageDestinationArray.Add(pageDestination.DestinationArray[j]);
                        }

                        PdfPageDirectDestination newPageDestination = new PdfPageDirectDestination(pageDestinationArray);
                        // The target page is Pages[pageIndex + PageNumber]. For example, page 0
                        // inserted at 3 resolves to Pages[3].
                        newPageDestination.Page = document.Pages[pageIndex + pageDestination.PageNumber];

                        outlines[i].Destination = newPageDestination;
                    }
                }
                else if (outlines[i].Action is PdfGoToAction)
                {
                    PdfGoToAction goToAction = outlines[i].Action as PdfGoToAction;

                    if (goToAction.Destination != null)
                    {
                        if (goToAction.Destination.Type == PdfDestinationType.NamedDestination)
                        {
                            PdfNamedDestination namedDestination = namedDestinations[(goToAction.Destination as PdfNamedDestination).Name];

                            if (namedDestination != null)
                            {
                                goToAction.Destination = namedDestination.Destination;
                            }
                        }
                        else if (goToAction.Destination.Type == PdfDestinationType.PageNumberDestination)
                        {
                            PdfPageNumberDestination pageDestination = goToAction.Destination as PdfPageNumberDestination;

                            PdfCosArray pageDestinationArray = new PdfCosArray();

                            for (int j = 0; j < pageDestination.DestinationArray.Length; j++)
                            {
                                pageDestinationArray.Add(pageDestination.DestinationArray[j]);
                            }

                            PdfPageDirectDestination newPageDestination = new PdfPageDirectDestination(pageDestinationArray);
                            newPageDestination.Page = document.Pages[pageIndex + pageDestination.PageNumber];

                            goToAction.Destination = newPageDestination;
                        }
                    }
                }

                // Children are processed with the same pageIndex and namedDestinations, so nested
                // items are rewritten the same way as top-level items.
                if (outlines[i].Items.Count > 0)
                {
                    OffsetOutlineDestinations(document, pageIndex, outlines[i].Items, namedDestinations);
                }
            }
        }

        /// <summary>
        /// Non-null only after a BeginSave overload has run.
        /// </summary>
        internal SaveContext SaveContext
        {
            get { return saveContext; }
        }

        /// <summary>
        /// The catalog's Version entry takes precedence over the version in the file header. For
        /// example, header 1.4 with catalog Version /1.7 reports Version17.
        /// </summary>
        public PdfVersion PdfVersion
        {
            get
            {
                PdfVersion version = PdfVersion.Unknown;

                // An absent Version entry yields the empty default, which selects the header
                // fallback below.
                string name = File.Catalog.GetKeyValueAsString(PdfNames.Version, "");

                if (name == "")
                {
                    // The header version is given a leading slash so it compares with the same
                    // strings as a name. For example, 1.5 becomes "/1.5".
                    name = "/" + pdfFile.Parser.HeaderVersion;
                }

                // Any value other than "/1.0" through "/1.7" and "/2.0" is reported as Unknown.
                switch (name)
                {
                    case "/1.0":

                        version = PdfVersion.Version10;

                        break;

                    case "/1.1":

                        version = PdfVersion.Version11;

                        break;

                    case "/1.2":

                        version = PdfVersion.Version12;

                        break;

                    case "/1.3":

                        version = PdfVersion.Version13;

                        break;

                    case "/1.4":

                        version = PdfVersion.Version14;

                        break;

                    case "/1.5":

                        version = PdfVersion.Version15;

                        break;

                    case "/1.6":

                        version = PdfVersion.Version16;

                        break;

                    case "/1.7":

                        version = PdfVersion.Version17;

                        break;

                    case "/2.0":

                        version = PdfVersion.Version20;

                        break;
                }
                return version;
            }
            set
            {
                // Unknown is rejected before anything is written. Any enum value not listed in the
                // switch is written as "/1.4".
                if (value == PdfVersion.Unknown)
                {
                    throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
                }
                string name = "/1.4";

                switch (value)
                {
                    case PdfVersion.Version10:

                        name = "/1.0";

                        break;

                    case PdfVersion.Version11:

                        name = "/1.1";

                        break;

                    case PdfVersion.Version12:

                        name = "/1.2";

                        break;

                    case PdfVersion.Version13:

                        name = "/1.3";

                        break;

                    case PdfVersion.Version14:

                        name = "/1.4";

                        break;

                    case PdfVersion.Version15:

                        name = "/1.5";

                        break;

                    case PdfVersion.Version16:

                        name = "/1.6";

                        break;

                    case PdfVersion.Version17:

                        name = "/1.7";

                        break;

                    case PdfVersion.Version20:

                        name = "/2.0";

                        break;
                }
                // Only the catalog's Version entry is set. Because the getter reads that entry
                // first, the new value is reported from then on.
                File.Catalog[PdfNames.Version] = new PdfCosName(name);
            }
        }

        /// <summary>
        /// Assigning the same reference does nothing. A non-null value is registered in the
        /// catalog's Extensions dictionary under its developer id; if that developer entry already
        /// exists, only its ExtensionLevel and BaseVersion are copied over. Null clears
        /// ExtensionLevel and BaseVersion from the ADBE entry but leaves the Extensions and ADBE
        /// dictionaries in place.
        /// </summary>
        public PdfVersionExtension VersionExtension
        {
            get { return versionExtension; }
            set
            {
                if (!ReferenceEquals(versionExtension, value))
                {
                    versionExtension = value;

                    if (versionExtension != null)
                    {
                        PdfCosDictionary extDic = File.Catalog[PdfNames.Extensions] as PdfCosDictionary;

                        if (extDic == null)
                        {
                            extDic = new PdfCosDictionary();

                            File.Catalog[PdfNames.Extensions] = extDic;
                        }

                        // The developer id from the extension is used as the key, so extensions
                        // from different developers sit side by side in one Extensions dictionary.
                        PdfCosDictionary developerExtDic = extDic[versionExtension.ExtensionDeveloperID] as PdfCosDictionary;

                        if (developerExtDic == null)
                        {
                            extDic[versionExtension.ExtensionDeveloperID] = versionExtension.CosDictionary;
                        }
                        else
                        {
                            developerExtDic[PdfNames.ExtensionLevel] = versionExtension.CosDictionary[PdfNames.ExtensionLevel];
                            developerExtDic[PdfNames.BaseVersion] = versionExtension.CosDictionary[PdfNames.BaseVersion];
                        }
                    }
                    else
                    {
                        PdfCosDictionary extDic = File.Catalog[PdfNames.Extensions] as PdfCosDictionary;

                        if (extDic != null)
                        {
                            PdfCosDictionary adbeExtDic = extDic[PdfNames.ADBE] as PdfCosDictionary;

                            if (adbeExtDic != null)
                            {
                                adbeExtDic[PdfNames.ExtensionLevel] = null;
                                adbeExtDic[PdfNames.BaseVersion] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null when the document was opened with EnablePages off.
        /// </summary>
        public PdfPageCollection Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// Null when the document was opened with EnableDocumentOutline off.
        /// </summary>
        public PdfOutlineItemCollection Outline
        {
            get { return outline; }
        }

        /// <summary>
        /// Null unless both pages and document form fields were enabled at load.
        /// </summary>
        public PdfForm Form
        {
            get { return form; }
        }

        /// <summary>
        /// Null when EnableDocumentNamedDestinations was off at load.
        /// </summary>
        public PdfNamedDestinationCollection NamedDestinations
        {
            get { return namedDestinations; }
        }

        /// <summary>
        /// Null when EnableDocumentJavaScriptFragments was off at load. InsertFile uses this
        /// collection to detect name clashes.
        /// </summary>
        public PdfJavaScriptBlockCollection JavaScriptBlocks
        {
            get { return javaScriptBlocks; }
        }

        /// <summary>
        /// Null when EnableDocumentFileAttachments was off at load.
        /// </summary>
        public PdfDocumentFileAttachmentCollection FileAttachments
        {
            get { return fileAttachments; }
        }

        /// <summary>
        /// The setter has no same-reference check, so every assignment rewrites the catalog entry.
        /// Null removes OutputIntents from the catalog.
        /// </summary>
        public PdfOutputIntentCollection OutputIntents
        {
            get { return outputIntents; }
            set
            {
                outputIntents = value;

                if (outputIntents != null)
                {
                    pdfFile.Catalog[PdfNames.OutputIntents] = outputIntents.CosArray;
                }
                else
                {
                    pdfFile.Catalog[PdfNames.OutputIntents] = null;
                }
            }
        }

        /// <summary>
        /// Always non-null after load. Emptying it removes the catalog's PageLabels at the next
        /// save.
        /// </summary>
        public PdfPageLabelingRangeCollection PageLabelingRanges
        {
            get { return pageLabelingRanges; }
        }

        /// <summary>
        /// The setter stores the object's dictionary as the catalog's OCProperties, or removes the
        /// entry for null. The Order and AS entries are rebuilt from this object at save.
        /// </summary>
        public PdfOptionalContentProperties OptionalContentProperties
        {
            get { return optionalContentProperties; }
            set
            {
                optionalContentProperties = value;

                if (optionalContentProperties != null)
                {
                    pdfFile.Catalog[PdfNames.OCProperties] = optionalContentProperties.CosDictionary;
                }
                else
                {
                    pdfFile.Catalog[PdfNames.OCProperties] = null;
                }
            }
        }

        /// <summary>
        /// The setter writes the wrapped stream as the catalog's Metadata, or removes the entry for
        /// null.
        /// </summary>
        public PdfXmpMetadata XmpMetadata
        {
            get { return xmpMetadata; }
            set
            {
                xmpMetadata = value;

                if (xmpMetadata != null)
                {
                    pdfFile.Catalog[PdfNames.Metadata] = xmpMetadata.CosStream;
                }
                else
                {
                    pdfFile.Catalog[PdfNames.Metadata] = null;
                }
            }
        }

        /// <summary>
        /// Non-null actions are stored as the catalog's OpenAction, and null removes that entry.
        /// </summary>
        public PdfAction OpenAction
        {
            get { return openAction; }
            set
            {
                openAction = value;

                if (openAction != null)
                {
                    File.Catalog[PdfNames.OpenAction] = openAction.CosAction;
                }
                else
                {
                    File.Catalog[PdfNames.OpenAction] = null;
                }
            }
        }

        /// <summary>
        /// Stored under WC in the catalog's AA dictionary. Null removes that key, and AA itself is
        /// dropped once it is empty.
        /// </summary>
        public PdfJavaScriptAction BeforeCloseAction
        {
            get { return beforeCloseAction; }
            set
            {
                beforeCloseAction = value;

                SetAdditionalAction(PdfNames.WC, beforeCloseAction);
            }
        }

        /// <summary>
        /// Stored under WS in the AA dictionary, following the same null rule as BeforeCloseAction.
        /// </summary>
        public PdfJavaScriptAction BeforeSaveAction
        {
            get { return beforeSaveAction; }
            set
            {
                beforeSaveAction = value;

                SetAdditionalAction(PdfNames.WS, beforeSaveAction);
            }
        }

        /// <summary>
        /// Stored under DS in the AA dictionary, following the same null rule as BeforeCloseAction.
        /// </summary>
        public PdfJavaScriptAction AfterSaveAction
        {
            get { return afterSaveAction; }
            set
            {
                afterSaveAction = value;

                SetAdditionalAction(PdfNames.DS, afterSaveAction);
            }
        }

        /// <summary>
        /// Stored under WP in the AA dictionary, following the same null rule as BeforeCloseAction.
        /// </summary>
        public PdfJavaScriptAction BeforePrintAction
        {
            get { return beforePrintAction; }
            set
            {
                beforePrintAction = value;

                SetAdditionalAction(PdfNames.WP, beforePrintAction);
            }
        }

        /// <summary>
        /// Stored under DP in the AA dictionary, following the same null rule as BeforeCloseAction.
        /// </summary>
        public PdfJavaScriptAction AfterPrintAction
        {
            get { return afterPrintAction; }
            set
            {
                afterPrintAction = value;

                SetAdditionalAction(PdfNames.DP, afterPrintAction);
            }
        }

        /// <summary>
        /// Assigning the same reference does nothing. Null removes both the file's Info dictionary
        /// and the catalog's Metadata entry.
        /// </summary>
        public PdfDocumentInformation DocumentInformation
        {
            get { return documentInformation; }
            set
            {
                if (!ReferenceEquals(documentInformation, value))
                {
                    documentInformation = value;
                    if (documentInformation != null)
                    {
                        // The document information dictionary is held by File, not by
                        // the catalog.
                        File.Info = documentInformation.InfoDictionary;
                    }
                    else
                    {
                        File.Info = null;
                        File.Catalog[PdfNames.Metadata] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Assigning the same reference does nothing. Otherwise the catalog's ViewerPreferences
        /// entry is replaced, or removed for null.
        /// </summary>
        public PdfViewerPreferences ViewerPreferences
        {
            get { return viewerPreferences; }
            set
            {
                if (!ReferenceEquals(viewerPreferences, value))
                {
                    viewerPreferences = value;
                    if (viewerPreferences != null)
                    {
                        File.Catalog[PdfNames.ViewerPreferences] = viewerPreferences.CosDictionary;
                    }
                    else
                    {
                        File.Catalog[PdfNames.ViewerPreferences] = null;
                    }
                }
            }
        }

        /// <summary>
        /// An absent PageMode reads as UseNone, and so does any unrecognized name. The setter
        /// writes "/" plus the enum member name, so UseOutlines becomes "/UseOutlines". It writes
        /// nothing when the value equals the current reading, so setting UseNone on a catalog
        /// without PageMode leaves it absent.
        /// </summary>
        public PdfDisplayMode DisplayMode
        {
            get
            {
                PdfDisplayMode pdfDisplayMode = PdfDisplayMode.UseNone;

                string name = File.Catalog.GetKeyValueAsString(PdfNames.PageMode, "/UseNone");

                if (name == "/UseNone")
                {
                    pdfDisplayMode = PdfDisplayMode.UseNone;
                }
                else if (name == "/UseOutlines")
                {
                    pdfDisplayMode = PdfDisplayMode.UseOutlines;
                }
                else if (name == "/UseThumbs")
                {
                    pdfDisplayMode = PdfDisplayMode.UseThumbs;
                }
                else if (name == "/FullScreen")
                {
                    pdfDisplayMode = PdfDisplayMode.FullScreen;
                }
                else if (name == "/UseOC")
                {
                    pdfDisplayMode = PdfDisplayMode.UseOC;
                }
                else if (name == "/UseAttachments")
                {
                    pdfDisplayMode = PdfDisplayMode.UseAttachments;
                }
                return pdfDisplayMode;
            }
            set
            {
                if (DisplayMode != value)
                {
                    File.Catalog[PdfNames.PageMode] = new PdfCosName("/" + value.ToString());
                }
            }
        }

        /// <summary>
        /// An absent or unrecognized PageLayout reads as SinglePage. The setter writes "/" plus the
        /// enum member name, and skips the write when the value equals the current reading.
        /// </summary>
        public PdfPageLayout PageLayout
        {
            get
            {
                PdfPageLayout layout = PdfPageLayout.SinglePage;

                string name = File.Catalog.GetStringValue("/PageLayout", "/SinglePage");

                if (name == "/SinglePage")
                {
                    layout = PdfPageLayout.SinglePage;
                }
                else if (name == "/OneColumn")
                {
                    layout = PdfPageLayout.OneColumn;
                }
                else if (name == "/TwoColumnLeft")
                {
                    layout = PdfPageLayout.TwoColumnLeft;
                }
                else if (name == "/TwoColumnRight")
                {
                    layout = PdfPageLayout.TwoColumnRight;
                }
                else if (name == "/TwoPageLeft")
                {
                    layout = PdfPageLayout.TwoPageLeft;
                }
                else if (name == "/TwoPageRight")
                {
                    layout = PdfPageLayout.TwoPageRight;
                }
                return layout;
            }
            set
            {
                if (PageLayout != value)
                {
                    File.Catalog[PdfNames.PageLayout] = new PdfCosName("/" + value.ToString());
                }
            }
        }

        /// <summary>
        /// Creates the catalog's AA dictionary on demand when storing an action. Removing the last
        /// entry also removes AA, so no empty AA dictionary is left behind.
        /// </summary>
        private void SetAdditionalAction(PdfCosName key, PdfAction action)
        {
            if (action != null)
            {
                PdfCosDictionary additionalActionsCosDic = File.Catalog[PdfNames.AA] as PdfCosDictionary;

                if (additionalActionsCosDic == null)
                {
                    additionalActionsCosDic = new PdfCosDictionary();

                    File.Catalog[PdfNames.AA] = additionalActionsCosDic;
                }

                additionalActionsCosDic[key] = action.CosAction;
            }
            else
            {
                PdfCosDictionary additionalActionsCosDic = File.Catalog[PdfNames.AA] as PdfCosDictionary;

                if (additionalActionsCosDic != null)
                {
                    additionalActionsCosDic[key] = null;

                    if (additionalActionsCosDic.Count == 0)
                    {
                        File.Catalog[PdfNames.AA] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Asks each page to embed its pending fonts. Save and EndSave call it after the metadata
        /// update and before the file is written.
        /// </summary>
        internal void EmbedPendingFonts()
        {
            if (pages != null)
            {
                for (int i = 0; i < Pages.Count; i++)
                {
                    Pages[i].EmbedPendingFonts();
                }
            }
        }

        /// <summary>
        /// Merges the DR resources of each top-level field dictionary into the form's DR through
        /// PageGeometry.MergeResources, then writes the result back. Each field's Parent entry is
        /// cleared, and its IsModified flag is restored afterwards so that this removal does not by
        /// itself mark the field as modified.
        /// </summary>
        private void UpdateFormResources()
        {
            if (Form != null)
            {
                PdfCosDictionary docResourcesCosDic = Form.CosDictionary[PdfNames.DR] as PdfCosDictionary;

                if (Form != null)
                {
                    PdfCosArray fields = Form.CosDictionary[PdfNames.Fields] as PdfCosArray;

                    if (fields != null)
                    {
                        for (int i = 0; i < fields.Length; i++)
                        {
                            PdfCosDictionary fieldCosDic = fields[i] as PdfCosDictionary;

                            if (fieldCosDic != null)
                            {
                                bool value = fieldCosDic.IsModified;

                                fieldCosDic[PdfNames.Parent] = null;

                                fieldCosDic.IsModified = value;

                                PdfCosDictionary fieldResourcesCosDic = fieldCosDic[PdfNames.DR] as PdfCosDictionary;

                                if (fieldResourcesCosDic != null)
                                {
                                    docResourcesCosDic = PageGeometry.MergeResources(docResourcesCosDic, fieldResourcesCosDic);
                                }
                            }
                        }
                    }

                    // The merged result is written back even when no field had resources of its
                    // own.
                    Form.CosDictionary[PdfNames.DR] = docResourcesCosDic;
                }
            }
        }

        /// <summary>
        /// Runs only when there is at least one block, so an empty or null collection leaves any
        /// existing JavaScript tree untouched. The Names and JavaScript dictionaries are created on
        /// demand.
        /// </summary>
        private void UpdateJavaScript()
        {
            if (javaScriptBlocks != null && javaScriptBlocks.Count > 0)
            {
                PdfCosDictionary namesCosDic = pdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;

                if (namesCosDic == null)
                {
                    namesCosDic = new PdfCosDictionary();

                    pdfFile.Catalog[PdfNames.Names] = namesCosDic;
                }

                PdfCosDictionary jsCosDic = namesCosDic[PdfNames.JavaScript] as PdfCosDictionary;

                if (jsCosDic == null)
                {
                    jsCosDic = new PdfCosDictionaryContainer();

                    namesCosDic[PdfNames.JavaScript] = jsCosDic;
                }

                // A PDF name tree's Names array must be sorted by key, so the blocks are sorted
                // before their array is written.
                javaScriptBlocks.SortByName();

                jsCosDic[PdfNames.Names] = javaScriptBlocks.NameArray;
            }
        }

        /// <summary>
        /// Writes the named destinations as a flat, sorted Names array in the catalog's Dests name
        /// tree, creating the Names and Dests dictionaries on demand. It does nothing while the
        /// collection is null or empty.
        /// </summary>
        private void UpdateNamedDestinations()
        {
            if (namedDestinations != null && namedDestinations.Count > 0)
            {
                PdfCosDictionary namesCosDic = pdfFile.Catalog[PdfNames.Names] as PdfCosDictionary;

                if (namesCosDic == null)
                {
                    namesCosDic = new PdfCosDictionary();

                    pdfFile.Catalog[PdfNames.Names] = namesCosDic;
                }

                PdfCosDictionary destsCosDic = namesCosDic[PdfNames.Dests] as PdfCosDictionary;

                if (destsCosDic == null)
                {
                    destsCosDic = new PdfCosDictionaryContainer();

                    namesCosDic[PdfNames.Dests] = destsCosDic;
                }

                namedDestinations.SortByName();

                destsCosDic[PdfNames.Names] = namedDestinations.NamesArray;

                // Kids is removed, so the tree consists only of the flat Names array just written.
                destsCosDic[PdfNames.Kids] = null;
            }
        }

        /// <summary>
        /// Writes the attachments as the catalog's EmbeddedFiles name tree, sorted by name and
        /// created on demand. It does nothing while the collection is null or empty.
        /// </summary>
        protected override void UpdateFileAttachments()
        {
            if (fileAttachments != null && fileAttachments.Count > 0)
            {
                PdfCosDictionary namesCosDic = File.Catalog[PdfNames.Names] as PdfCosDictionary;

                if (namesCosDic == null)
                {
                    namesCosDic = new PdfCosDictionary();

                    File.Catalog[PdfNames.Names] = namesCosDic;
                }

                PdfCosDictionary embeddedFilesCosDic = namesCosDic[PdfNames.EmbeddedFiles] as PdfCosDictionary;

                if (embeddedFilesCosDic == null)
                {
                    embeddedFilesCosDic = new PdfCosDictionaryContainer();

                    namesCosDic[PdfNames.EmbeddedFiles] = embeddedFilesCosDic;
                }

                fileAttachments.SortByName();

                embeddedFilesCosDic[PdfNames.Names] = fileAttachments.NameArray;
            }
        }

        /// <summary>
        /// The "/Source:MIVOZA.Pdf" marker is set only on the placeholder Outlines dictionary that
        /// LoadOutlines creates. At save the placeholder is removed if the outline is still empty,
        /// and the marker is always dropped. The catalog's IsModified flag is restored, so this
        /// cleanup does not mark the catalog as changed.
        /// </summary>
        private void UpdateOutlines()
        {
            PdfCosDictionary cosDic = pdfFile.Catalog[PdfNames.Outlines] as PdfCosDictionary;

            if (cosDic != null && cosDic["/Source:MIVOZA.Pdf"] != null)
            {
                bool value = pdfFile.Catalog.IsModified;

                if (Outline.Count == 0)
                {
                    pdfFile.Catalog[PdfNames.Outlines] = null;
                }

                // Once the marker is gone, later saves leave the Outlines dictionary in place even
                // if the outline becomes empty.
                cosDic["/Source:MIVOZA.Pdf"] = null;

                pdfFile.Catalog.IsModified = value;
            }
        }

        /// <summary>
        /// Removes PageLabels when there are no ranges, and restores the catalog's IsModified flag
        /// so that the removal alone does not mark the catalog as changed.
        /// </summary>
        private void UpdatePageLabels()
        {
            if (pageLabelingRanges.Count == 0)
            {
                bool value = pdfFile.Catalog.IsModified;

                File.Catalog[PdfNames.PageLabels] = null;

                pdfFile.Catalog.IsModified = value;
            }
        }

        /// <summary>
        /// Runs only when both the XMP stream and the document information exist. It then refreshes
        /// the XMP stream from the information dictionary.
        /// </summary>
        private void UpdateXmpMetadata()
        {
            if (xmpMetadata != null && documentInformation != null)
            {
                xmpMetadata.UpdateFromDocumentInformation(documentInformation);
            }
        }

        /// <summary>
        /// Sorts each group into the ON or OFF list by DefaultState and adds locked groups to the
        /// locked list. Groups with a defined view, print or export state are collected per event,
        /// and the default configuration's Order is rebuilt from DisplayTree. With no groups or no
        /// properties, OCProperties is removed and the catalog's IsModified flag is restored.
        /// </summary>
        private void UpdateOptionalContentProperties()
        {
            bool value = pdfFile.Catalog.IsModified;

            if (optionalContentProperties != null && optionalContentProperties.Groups.Count > 0)
            {
                PdfCosArray viewEvArray = new PdfCosArray();

                PdfCosArray printEvArray = new PdfCosArray();

                PdfCosArray exportEvArray = new PdfCosArray();

                for (int i = 0; i < optionalContentProperties.Groups.Count; i++)
                {
                    if (optionalContentProperties.Groups[i].DefaultState == PdfOptionalContentDefaultState.ON)
                    {
                        optionalContentProperties.OnGroups.Add(optionalContentProperties.Groups[i]);
                    }
                    else
                    {
                        optionalContentProperties.OffGroups.Add(optionalContentProperties.Groups[i]);
                    }

                    if (optionalContentProperties.Groups[i].Locked)
                    {
                        optionalContentProperties.LockedGroups.Add(optionalContentProperties.Groups[i]);
                    }

                    if (optionalContentProperties.Groups[i].VisibilityState != PdfOptionalContentVisibilityState.Undefined)
                    {
                        viewEvArray.Add(optionalContentProperties.Groups[i].CosDictionary);
                    }

                    if (optionalContentProperties.Groups[i].PrintState != PdfOptionalContentPrintState.Undefined)
                    {
                        printEvArray.Add(optionalContentProperties.Groups[i].CosDictionary);
                    }

                    if (optionalContentProperties.Groups[i].ExportState != PdfOptionalContentExportState.Undefined)
                    {
                        exportEvArray.Add(optionalContentProperties.Groups[i].CosDictionary);
                    }
                }
                // The D entry of the properties dictionary is the default configuration that
                // receives the rebuilt Order and AS entries.
                PdfCosDictionary ocPropertiesCosDic = optionalContentProperties.CosDictionary[PdfNames.D] as PdfCosDictionary;

                ocPropertiesCosDic[PdfNames.Order] = optionalContentProperties.DisplayTree.Nodes.Build();

                PdfCosArray cosArr = null;

                // AS is created only when at least one event has groups. When all three arrays are
                // empty, an existing AS entry is left as it is.
                if (viewEvArray.Length > 0 || printEvArray.Length > 0 || exportEvArray.Length > 0)
                {
                    cosArr = new PdfCosArray();

                    ocPropertiesCosDic[PdfNames.AS] = cosArr;
                }

                // Each event gets a usage dictionary naming the event, the groups and a
                // one-element Category array with the same name. For example, one group with only
                // PrintState set yields a single AS entry with Event /Print, OCGs [group] and
                // Category [/Print].
                if (viewEvArray.Length > 0)
                {
                    PdfCosArray catArr1 = new PdfCosArray();

                    catArr1.Add(PdfNames.View);

                    PdfCosDictionary asDic1 = new PdfCosDictionary();

                    asDic1[PdfNames.Event] = PdfNames.View;

                    asDic1[PdfNames.OCGs] = viewEvArray;

                    asDic1[PdfNames.Category] = catArr1;

                    cosArr.Add(asDic1);
                }

                if (printEvArray.Length > 0)
                {
                    PdfCosArray catArr2 = new PdfCosArray();

                    catArr2.Add(PdfNames.Print);

                    PdfCosDictionary asDic2 = new PdfCosDictionary();

                    asDic2[PdfNames.Event] = PdfNames.Print;

                    asDic2[PdfNames.OCGs] = printEvArray;

                    asDic2[PdfNames.Category] = catArr2;

                    cosArr.Add(asDic2);
                }

                if (exportEvArray.Length > 0)
                {
                    PdfCosArray catArr3 = new PdfCosArray();

                    catArr3.Add(PdfNames.Export);

                    PdfCosDictionary asDic3 = new PdfCosDictionary();

                    asDic3[PdfNames.Event] = PdfNames.Export;

                    asDic3[PdfNames.OCGs] = exportEvArray;

                    asDic3[PdfNames.Category] = catArr3;

                    cosArr.Add(asDic3);
                }
            }
            else
            {
                pdfFile.Catalog[PdfNames.OCProperties] = null;

                pdfFile.Catalog.IsModified = value;
            }
        }

        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // The Update steps copy the collections into the catalog before anything is written,
            // so name trees, outline cleanup, page labels and optional content reflect the model
            // as it stands when Save is called.
            UpdateFormResources();

            UpdateOutlines();

            UpdatePageLabels();

            UpdateJavaScript();

            UpdateNamedDestinations();

            UpdateFileAttachments();

            UpdateOptionalContentProperties();

            UpdateXmpMetadata();

            // Fonts are embedded after the catalog updates and before the file is written.
            EmbedPendingFonts();

            SearchDatabase();

            if (securityHandler != null)
            {
                // The document id is handed to the security handler before PrepareForSave runs, so
                // the handler is prepared with this document's id.
                securityHandler.FileId = id;

                securityHandler.PrepareForSave();
            }
            // When no PdfDocumentFeatures were given, the whole file is written through
            // Save with the compression option. A document opened with explicit
            // features is written through SaveIncremental, starting from firstObjectNumber, and the
            // compression flag is not used.
            if (documentFeatures == null)
            {
                pdfFile.Save(stream, id, securityHandler, enableObjectCompression);
            }
            else
            {
                pdfFile.SaveIncremental(stream, id, securityHandler, firstObjectNumber);
            }

            AddSelection(stream);
        }

        public void BeginSave(Stream stream)
        {
            // Must be followed by EndSave, which uses the SaveContext created here.
            BeginSave(stream, (PdfSecurityHandler)null);
        }

        /// <summary>
        /// The security handler is prepared just as in Save. Writing starts from firstObjectNumber
        /// in every case, even when no features were given, unlike Save, which uses a full write
        /// when there are no features.
        /// </summary>
        public void BeginSave(Stream stream, PdfSecurityHandler securityHandler)
        {
            if (securityHandler != null)
            {
                securityHandler.FileId = id;

                securityHandler.PrepareForSave();
            }
            saveContext = pdfFile.BeginSave(stream, securityHandler, firstObjectNumber);
        }

        /// <summary>
        /// No security handler is used with this overload. The formatter is stored on the save
        /// context so that EndSave can call its UpdateMetadata and Validate methods.
        /// </summary>
        public void BeginSave(Stream stream, PdfStandardFormatter standardFormatter)
        {
            saveContext = pdfFile.BeginSave(stream, null, firstObjectNumber);

            saveContext.StandardFormatter = standardFormatter;
        }

        /// <summary>
        /// Finishes a save started by BeginSave and runs the same preparation steps as Save.
        /// Calling it without BeginSave leaves saveContext null.
        /// </summary>
        public void EndSave()
        {
            UpdateFormResources();

            UpdateOutlines();

            UpdatePageLabels();

            UpdateJavaScript();

            UpdateNamedDestinations();

            UpdateFileAttachments();

            UpdateOptionalContentProperties();

            if (saveContext.StandardFormatter != null)
            {
                // The formatter is called once after optional content is rebuilt. It is called
                // again, through Validate and UpdateMetadata, after metadata and pages are
                // updated, so it sees the final state.
                saveContext.StandardFormatter.UpdateMetadata(this);
            }

            UpdateXmpMetadata();

            EmbedPendingFonts();

            SearchDatabase();

            if (saveContext.StandardFormatter != null)
            {
                saveContext.StandardFormatter.Validate(this, true);
                saveContext.StandardFormatter.UpdateMetadata(this);
            }
            // Writes the document using the context, and therefore the stream and security
            // handler, that BeginSave set up.
            pdfFile.EndSave(saveContext, id);

            AddSelection(saveContext.OutputStream);
        }

        /// <summary>
        /// Returns 0 when there was no parser at load, as with a new document. Otherwise it returns
        /// the descriptor table length, counting null slots too.
        /// </summary>
        public int GetCosObjectCount()
        {
            int count = 0;

            if (cosObjects != null)
            {
                count = cosObjects.Length;
            }

            return count;
        }

        /// <summary>
        /// Numbers at or beyond the array length return null, and so do slots with no descriptor.
        /// For example, with a 10-slot table, object 10 returns null.
        /// </summary>
        public PdfCosObject GetCosObjectByNumber(uint objectNumber)
        {
            PdfCosObject cosObject = null;

            if (objectNumber < cosObjects.Length)
            {
                cosObject = cosObjects[objectNumber];
            }

            return cosObject;
        }

        protected override void InitDocument(PdfFile file)
        {
            // The base class sets up the shared file state first. Everything after that reads the
            // file's catalog.
            base.InitDocument(file);

            securityHandler = file.SecurityHandler;

            // Used when no features were given, which applies to the parameterless constructor and
            // the password-only constructors.
            PdfDocumentFeatures features = documentFeatures ?? new PdfDocumentFeatures(true);

            // Any Perms entry in the catalog is removed on every load.
            file.Catalog[PdfNames.Perms] = null;

            // Pages must exist before the outline, form, link, named destination and optional
            // content steps, because all of those resolve page references through Pages.
            if (features.EnablePages)
            {
                pages = new PdfPageCollection(this, features.EnablePageGraphics, features.EnablePageAnnotations, features.EnableDocumentFormFields);
            }

            // The version extension is read whatever the feature set is.
            LoadVersionExtension();

            if (features.EnableDocumentOutline)
            {
                LoadOutlines();
            }

            if (features.EnablePages && features.EnableDocumentFormFields)
            {
                LoadForm(file.Catalog);
            }

            // Link destinations can be resolved only when page annotations are loaded, and they
            // need pages to map targets to.
            if (features.EnablePages && features.EnablePageAnnotations)
            {
                ResolveLinkDestinations();
            }
            if (features.EnableDocumentFileAttachments)
            {
                LoadFileAttachments();
            }

            if (features.EnableDocumentNamedDestinations)
            {
                LoadNamedDestinations();
            }

            if (features.EnableDocumentJavaScriptFragments)
            {
                LoadJavaScriptBlocks();
            }

            // Page labels, actions, output intents, optional content and document properties are
            // loaded whatever the feature set is.
            LoadPageLabels();

            LoadActions();

            LoadOutputIntents();

            LoadOptionalContentProperties();

            LoadDocumentProperties();

            // A DSS dictionary in the catalog is wrapped as the base class's document security
            // store.
            PdfCosDictionary dssCosDic = pdfFile.Catalog[PdfNames.DSS] as PdfCosDictionary;

            if (dssCosDic != null)
            {
                documentSecurityStore = new PdfDocumentSecurityStore(dssCosDic);
            }

            // The catalog changes made during load, such as removing Perms, replacing AF and
            // adding the Outlines placeholder, are not counted as modifications.
            pdfFile.Catalog.IsModified = false;

            // A new or fully loaded document starts at 1. A document opened with explicit features
            // starts from the loaded file's value, which is then used by SaveIncremental and BeginSave.
            firstObjectNumber = 1;

            if (documentFeatures != null)
            {
                firstObjectNumber = pdfFile.Parser.ObjectCount;
            }

            // Objects are captured only when the file has a parser. Otherwise cosObjects stays
            // null and GetCosObjectCount reports 0.
            if (pdfFile.Parser != null)
            {
                cosObjects = new PdfCosObject[pdfFile.Parser.ObjectDescriptorTable.Length];

                for (int i = 0; i < cosObjects.Length; i++)
                {
                    if (pdfFile.Parser.ObjectDescriptorTable[i] != null)
                    {
                        cosObjects[i] = pdfFile.Parser.ObjectDescriptorTable[i].ResolvedObject;
                    }
                }
            }
        }

        /// <summary>
        /// Only the ADBE developer entry of the Extensions dictionary is read. Entries for other
        /// developers are ignored.
        /// </summary>
        private void LoadVersionExtension()
        {
            PdfCosDictionary extDic = File.Catalog[PdfNames.Extensions] as PdfCosDictionary;

            if (extDic != null)
            {
                PdfCosDictionary adbeExtDic = extDic[PdfNames.ADBE] as PdfCosDictionary;

                if (adbeExtDic != null)
                {
                    versionExtension = new PdfVersionExtension(adbeExtDic);
                }
            }
        }

        /// <summary>
        /// Loads each page's annotations and ties link targets to page objects. The GoTo action's
        /// destination is used when it exists and is not a named destination; otherwise the link's
        /// own direct destination is used. The first element of the destination array is looked up
        /// as a page dictionary in Pages.
        /// </summary>
        private void ResolveLinkDestinations()
        {
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].LoadAnnotations();

                PdfAnnotationCollection annots = pages[i].Annotations;

                for (int k = 0; k < annots.Count; k++)
                {
                    PdfLinkAnnotation linkAnnot = annots[k] as PdfLinkAnnotation;

                    if (linkAnnot != null)
                    {
                        PdfGoToAction goToAction = linkAnnot.Action as PdfGoToAction;

                        // A link whose GoTo action targets a named destination falls through to
                        // the else branch, so its own direct destination, if any, is resolved
                        // instead.
                        if (goToAction != null && goToAction.Destination != null && goToAction.Destination.Type != PdfDestinationType.NamedDestination)
                        {
                            PdfCosDictionary pageCosDic = goToAction.Destination.DestinationArray[0] as PdfCosDictionary;

                            if (pageCosDic != null)
                            {
                                int index = Pages.IndexOfPageDictionary(pageCosDic);

                                // IndexOfPageDictionary returns -1 for a page dictionary that is not in the
                                // collection, and such destinations are left unresolved.
                                if (index != -1 && index < Pages.Count)
                                {
                                    (goToAction.Destination as PdfPageDirectDestination).Page = Pages[index];
                                }
                            }
                        }
                        else
                        {
                            PdfPageDirectDestination dest = linkAnnot.Destination as PdfPageDirectDestination;

                            if (dest != null)
                            {
                                PdfCosDictionary pageCosDic = dest.DestinationArray[0] as PdfCosDictionary;

                                if (pageCosDic != null)
                                {
                                    int index = Pages.IndexOfPageDictionary(pageCosDic);

                                    if (index != -1 && index < Pages.Count)
                                    {
                                        dest.Page = Pages[index];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outline loading always produces a root collection with no parent, owned by this
        /// document. If the catalog has no Outlines dictionary, a marked placeholder with Count 0
        /// is stored, and UpdateOutlines drops it again at save if no items were added.
        /// </summary>
        private void LoadOutlines()
        {
            outline = new PdfOutlineItemCollection(null);
            outline.Document = this;
            PdfCosDictionary outlinesCosDic = File.Catalog[PdfNames.Outlines] as PdfCosDictionary;

            if (outlinesCosDic != null)
            {
                PdfCosDictionary firstItemCosDic = outlinesCosDic[PdfNames.First] as PdfCosDictionary;

                LoadOutlineItems(firstItemCosDic, outline);

                // Reading the items does not count as a change to the Outlines dictionary.
                outlinesCosDic.IsModified = false;
            }
            else
            {
                outlinesCosDic = new PdfCosDictionaryContainer();

                outlinesCosDic[PdfNames.Type] = PdfNames.Outlines;

                outlinesCosDic[PdfNames.Count] = new PdfCosNumber(0);

                outlinesCosDic["/Source:MIVOZA.Pdf"] = new PdfCosBoolean(true);

                outlinesCosDic.IsModified = false;

                File.Catalog[PdfNames.Outlines] = outlinesCosDic;
            }
        }

        /// <summary>
        /// Walks a sibling chain through Next and recurses through First, loading children before
        /// the next sibling. Count updates are suppressed while items are added and re-enabled once
        /// the chain ends. Page targets are matched by reference identity against each page's
        /// ContentStreamContainer, and the first match wins.
        /// </summary>
        private void LoadOutlineItems(PdfCosDictionary itemDictionary, PdfOutlineItemCollection items)
        {
            items.SuppressCountUpdate = true;

            while (itemDictionary != null)
            {
                // Next is read before the item is built and added, and the loop advances with this
                // saved value.
                PdfCosDictionary nextOutlineItemCosDic = itemDictionary[PdfNames.Next] as PdfCosDictionary;

                PdfOutlineItem item = new PdfOutlineItem(itemDictionary);

                items.Add(item);

                if (items.Parent != null)
                {
                    // Adding an item touches its parent's dictionary, so the parent's IsModified
                    // flag is reset after each add.
                    items.Parent.OutlineDictionary.IsModified = false;
                }

                PdfPageDirectDestination pageDestination = item.Destination as PdfPageDirectDestination;

                if (pageDestination != null)
                {
                    PdfCosDictionary pageCosDic = pageDestination.DestinationArray[0] as PdfCosDictionary;

                    if (pageCosDic != null)
                    {
                        // Linear search, so loading costs the number of page-targeting items times
                        // the page count.
                        for (int i = 0; i < Pages.Count; i++)
                        {
                            if (ReferenceEquals(pageCosDic, Pages[i].ContentStreamContainer))
                            {
                                pageDestination.Page = Pages[i];

                                break;
                            }
                        }
                    }
                }
                else
                {
                    PdfGoToAction goToAction = item.Action as PdfGoToAction;

                    if (goToAction != null)
                    {
                        pageDestination = goToAction.Destination as PdfPageDirectDestination;

                        if (pageDestination != null)
                        {
                            PdfCosDictionary pageCosDic = pageDestination.DestinationArray[0] as PdfCosDictionary;

                            if (pageCosDic != null)
                            {
                                for (int i = 0; i < Pages.Count; i++)
                                {
                                    if (ReferenceEquals(pageCosDic, Pages[i].ContentStreamContainer))
                                    {
                                        pageDestination.Page = Pages[i];

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                LoadOutlineItems(itemDictionary[PdfNames.First] as PdfCosDictionary, item.Items);

                itemDictionary = nextOutlineItemCosDic;

                // Reset after the children are loaded, so building the subtree leaves the item
                // unmarked.
                item.OutlineDictionary.IsModified = false;
            }

            items.SuppressCountUpdate = false;
        }

        /// <summary>
        /// The form is built over the catalog, and its fields are loaded right away.
        /// </summary>
        private void LoadForm(PdfCosDictionary catalog)
        {
            form = new PdfForm(this, catalog);
            form.LoadFields();
        }

        /// <summary>
        /// The open action is read only from a dictionary. Each AA entry is read as a JavaScript
        /// action, and entries of any other action type leave the matching field null.
        /// </summary>
        private void LoadActions()
        {
            PdfCosDictionary openActionCosDic = File.Catalog[PdfNames.OpenAction] as PdfCosDictionary;

            if (openActionCosDic != null)
            {
                openAction = PdfAction.CreateAction(openActionCosDic);
            }
            PdfCosDictionary additionalActionsCosDic = File.Catalog[PdfNames.AA] as PdfCosDictionary;

            if (additionalActionsCosDic != null)
            {
                PdfCosDictionary actionCosDic = additionalActionsCosDic[PdfNames.WC] as PdfCosDictionary;

                if (actionCosDic != null)
                {
                    beforeCloseAction = PdfAction.CreateAction(actionCosDic) as PdfJavaScriptAction;
                }

                actionCosDic = additionalActionsCosDic[PdfNames.WS] as PdfCosDictionary;

                if (actionCosDic != null)
                {
                    beforeSaveAction = PdfAction.CreateAction(actionCosDic) as PdfJavaScriptAction;
                }

                actionCosDic = additionalActionsCosDic[PdfNames.DS] as PdfCosDictionary;

                if (actionCosDic != null)
                {
                    afterSaveAction = PdfAction.CreateAction(actionCosDic) as PdfJavaScriptAction;
                }

                actionCosDic = additionalActionsCosDic[PdfNames.WP] as PdfCosDictionary;

                if (actionCosDic != null)
                {
                    beforePrintAction = PdfAction.CreateAction(actionCosDic) as PdfJavaScriptAction;
                }

                actionCosDic = additionalActionsCosDic[PdfNames.DP] as PdfCosDictionary;

                if (actionCosDic != null)
                {
                    afterPrintAction = PdfAction.CreateAction(actionCosDic) as PdfJavaScriptAction;
                }
            }
        }

        /// <summary>
        /// Each wrapper is created only when its source exists: the Info dictionary, the
        /// ViewerPreferences dictionary and the Metadata stream. Otherwise the field stays null.
        /// </summary>
        private void LoadDocumentProperties()
        {
            if (File.Info != null)
            {
                documentInformation = new PdfDocumentInformation(File.Info);
            }
            PdfCosDictionary viewerPreferencesCosDic = File.Catalog[PdfNames.ViewerPreferences] as PdfCosDictionary;

            if (viewerPreferencesCosDic != null)
            {
                viewerPreferences = new PdfViewerPreferences(viewerPreferencesCosDic);
            }
            PdfCosStream metadataStreamCosStream = File.Catalog[PdfNames.Metadata] as PdfCosStream;

            if (metadataStreamCosStream != null)
            {
                xmpMetadata = new PdfXmpMetadata(metadataStreamCosStream);
            }
        }

        /// <summary>
        /// The collection is built from the catalog's existing JavaScript entries.
        /// </summary>
        private void LoadJavaScriptBlocks()
        {
            javaScriptBlocks = new PdfJavaScriptBlockCollection(pdfFile.Catalog);
        }

        /// <summary>
        /// Page targets are resolved through the parser's GetPageIndex using the page dictionary's
        /// file object number. A negative index leaves the destination without a Page.
        /// </summary>
        private void LoadNamedDestinations()
        {
            namedDestinations = new PdfNamedDestinationCollection(pdfFile.Catalog, false);

            for (int i = 0; i < namedDestinations.Count; i++)
            {
                PdfPageDirectDestination pageDestination = namedDestinations[i].Destination as PdfPageDirectDestination;

                if (pageDestination != null)
                {
                    PdfCosDictionaryContainer pageCosDic = pageDestination.DestinationArray[0] as PdfCosDictionaryContainer;

                    if (pageCosDic != null)
                    {
                        int pageIndex = pdfFile.Parser.GetPageIndex(pageCosDic.FileObjectNumber);

                        if (pageIndex >= 0)
                        {
                            pageDestination.Page = Pages[pageIndex];
                        }
                    }
                }
            }
        }

        private void LoadFileAttachments()
        {
            // The catalog's AF entry is replaced with a new empty array before the collection is
            // built, so any AF array that was there is discarded.
            pdfFile.Catalog["/AF"] = new PdfCosArray();

            fileAttachments = new PdfDocumentFileAttachmentCollection(pdfFile.Catalog);
        }

        /// <summary>
        /// Output intents stay null unless the catalog holds an OutputIntents array.
        /// </summary>
        private void LoadOutputIntents()
        {
            PdfCosArray outputIntentsCosArray = File.Catalog[PdfNames.OutputIntents] as PdfCosArray;

            if (outputIntentsCosArray != null)
            {
                outputIntents = new PdfOutputIntentCollection(outputIntentsCosArray);
            }
        }

        /// <summary>
        /// For each page, entries in Resources/Properties whose Type is /OCG are mapped to the
        /// document's groups and added to that page's OptionalContentGroups. Other entries, such as
        /// /OCMD membership dictionaries, are skipped. AllowInsert is switched on only while these
        /// loaded groups are added.
        /// </summary>
        private void LoadOptionalContentProperties()
        {
            PdfCosDictionary ocProperitiesCosDic = pdfFile.Catalog[PdfNames.OCProperties] as PdfCosDictionary;

            if (ocProperitiesCosDic != null)
            {
                optionalContentProperties = new PdfOptionalContentProperties(ocProperitiesCosDic);

                for (int i = 0; i < pages.Count; i++)
                {
                    PdfCosDictionary resourcesCosDic = pages[i].CosDictionary[PdfNames.Resources] as PdfCosDictionary;

                    if (resourcesCosDic != null)
                    {
                        PdfCosDictionary propertiesCosDic = resourcesCosDic[PdfNames.Properties] as PdfCosDictionary;

                        if (propertiesCosDic != null)
                        {
                            pages[i].OptionalContentGroups.AllowInsert = true;

                            string[] keys = propertiesCosDic.Keys;

                            foreach (string key in keys)
                            {
                                PdfCosDictionary ocgCosDic = propertiesCosDic[key] as PdfCosDictionary;

                                if (ocgCosDic != null)
                                {
                                    string name = ocgCosDic.GetKeyValueAsString(PdfNames.Type, "");

                                    if (name == "/OCG")
                                    {
                                        // Groups not found in the document's collection return
                                        // null and are not added to the page.
                                        PdfOptionalContentGroup optionalContentGroup = optionalContentProperties.Groups.GetOptionalContentGroupForCosObject(ocgCosDic);

                                        if (optionalContentGroup != null)
                                        {
                                            pages[i].OptionalContentGroups.Add(optionalContentGroup);
                                        }
                                    }
                                }
                            }

                            pages[i].OptionalContentGroups.AllowInsert = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always creates the collection, even when the catalog has no PageLabels.
        /// </summary>
        private void LoadPageLabels()
        {
            pageLabelingRanges = new PdfPageLabelingRangeCollection(pdfFile.Catalog);
        }

        private void SearchDatabase()
        {
        }

        private void AddSelection(Stream activeValues)
        {
        }
    }
}
