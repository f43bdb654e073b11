/*
 * Reads a PDF from a stream through PdfDocumentParser and keeps the parsed catalog, info
 * dictionary and security handler. It then builds extraction results from them: object lookup,
 * page content, optional content, outlines, named destinations, attachments and JavaScript.
 * Destinations that point at page objects are rewritten as page-number destinations using
 * reader.GetPageIndex. Saving writes a header, numbers the info, encryption and catalog-reachable
 * objects, writes them, and ends with a cross-reference table or stream plus a trailer.
 * Incremental saves append after existing data and use previousXrefOffset both for /Prev and to
 * choose between a table and an xref stream. The reader field must be set, by a loading
 * constructor or the Parser setter, before any extraction method or PageCount is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Holds one loaded or new document. Extraction methods read through the parser field, and the
    /// save methods write the catalog graph back out.
    /// </summary>
    public class PdfFile
    {
        /// <summary>
        /// Seeded once by CreateRandom. Its Next() value is the first SaveContext argument in
        /// WriteObjects and in the object-stream writer of CreateObjectStreams.
        /// </summary>
        private Random random;
        private CatalogDictionary catalog;
        private PdfCosDictionaryContainer info;
        /// <summary>
        /// Rebuilt on every Save or BeginSave from the given handler and left null when no handler
        /// is passed. WriteTrailer adds /Encrypt only while this is set.
        /// </summary>
        private PdfCosDictionaryContainer encryptDictionary;
        private PdfSecurityHandler securityHandler;
        /// <summary>
        /// Set only by the feature-based constructor; otherwise it stays 0. A negative value means
        /// the parser located the source's xref stream, and the magnitude is the offset.
        /// Incremental saves use Math.Abs of it for /Prev and use the sign to skip the classic
        /// table.
        /// </summary>
        private long previousXrefOffset;
        /// <summary>
        /// Parser that owns the object descriptor table and page tree, and resolves references on
        /// demand for GetCosObjectByNumber.
        /// </summary>
        private PdfDocumentParser reader;

        /// <summary>
        /// Same as the two-argument constructor with a null password.
        /// </summary>
        public PdfFile(System.IO.Stream stream)
            : this(stream, null)
        {
        }

        /// <summary>
        /// Loads through LoadCore only, so the page tree is not resolved and objects are not all
        /// loaded up front. Unlike the internal constructor, load errors reach the caller
        /// unwrapped.
        /// </summary>
        public PdfFile(System.IO.Stream stream, string password)
        {
            // If the cross-reference can be neither read nor rebuilt, LoadCore skips the catalog
            // reads, and the fields below take whatever the parser then holds.
            LoadCore(stream, password);
            catalog = reader.Document;
            info = reader.Info;
            securityHandler = reader.SecurityHandler;
            random = CreateRandom();
        }

        /// <summary>
        /// Builds an empty document whose page tree has Count 0. No parser is created, so a parser
        /// must be assigned through Parser before using extraction methods or PageCount.
        /// </summary>
        internal PdfFile()
        {
            PdfCosDictionaryContainer pages = new PdfCosDictionaryContainer();
            pages[PdfNames.Type] = PdfNames.Pages;
            pages[PdfNames.Count] = new PdfCosNumber(0);

            catalog = new CatalogDictionary();
            catalog[PdfNames.Type] = PdfNames.Catalog;
            // The version is stored as a name with its leading slash; WriteHeader strips the first
            // character, so "/1.4" becomes header version 1.4.
            catalog[PdfNames.Version] = new PdfCosName("/1.4");
            catalog[PdfNames.Pages] = pages;
            random = CreateRandom();
        }

        /// <summary>
        /// A null features object selects LoadFull, which loads every object. Otherwise
        /// LoadWithFeatures loads only the selected catalog parts and returns the signed xref
        /// offset used by later incremental saves.
        /// </summary>
        internal PdfFile(System.IO.Stream stream, string password, PdfDocumentFeatures features)
        {
            try
            {
                if (features != null)
                {
                    this.previousXrefOffset = LoadWithFeatures(stream, password, features);
                }
                else
                {
                    LoadFull(stream, password);
                }
            }
            catch (PdfInvalidPasswordException)
            {
                // Password, encryption and invalid-data failures keep their own exception types.
                // Every other exception is wrapped in a PdfException with the original as the
                // inner exception.
                throw;
            }
            catch (PdfEncryptionException)
            {
                throw;
            }
            catch (PdfInvalidDataException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PdfException("Cannot load PDF file.", ex);
            }

            // Only retrieve Root catalog. Other structural elements will just be references with no objects assigned to them
            // Objects are retrieved on-demand through GetCosObjectByNumber method.

            catalog = reader.Document;
            // The catalog, info and handler are taken from the parser after loading, whichever
            // load path ran.
            info = reader.Info;
            securityHandler = reader.SecurityHandler;
            this.random = CreateRandom();
        }

        /// <summary>
        /// Parses the cross-reference from the stream's current position, rebuilding it from that
        /// position if reading fails. It then maps the parser's security handler class to an
        /// algorithm. keySize stays 0 unless the handler is RC4 or AES, and None is returned when
        /// no handler is set.
        /// </summary>
        public static PdfEncryptionAlgorithm GetPdfFileEncryptionAlgorithm(System.IO.Stream stream, out int keySize)
        {
            PdfEncryptionAlgorithm encryptionAlgorithm = PdfEncryptionAlgorithm.None;
            keySize = 0;

            long position = stream.Position;
            PdfDocumentParser file = new PdfDocumentParser(stream);

            bool success = file.ReadCrossReference();
            if (!success)
            {
                success = file.ReconstructCrossReference(position);
            }

            if (success)
            {
                // The boolean result is ignored here; only file.SecurityHandler is inspected
                // afterwards.
                file.AuthenticatePassword(string.Empty, 0);
            }

            // Restores the caller's stream position, so a later load starts from the same point as
            // this probe.
            stream.Position = position;

            if (file.SecurityHandler != null)
            {
                if (file.SecurityHandler is NullSecurityHandler)
                {
                    encryptionAlgorithm = PdfEncryptionAlgorithm.None;
                }
                else if (file.SecurityHandler is PdfRc4SecurityHandler)
                {
                    encryptionAlgorithm = PdfEncryptionAlgorithm.RC4;
                    keySize = ((PdfRc4SecurityHandler)(file.SecurityHandler)).KeySize;
                }
                else if (file.SecurityHandler is PdfAesSecurityHandler)
                {
                    encryptionAlgorithm = PdfEncryptionAlgorithm.AES;
                    keySize = ((PdfAesSecurityHandler)(file.SecurityHandler)).KeySize;
                }
                else
                {
                    encryptionAlgorithm = PdfEncryptionAlgorithm.Unknown;
                }
            }

            return encryptionAlgorithm;
        }

        /// <summary>
        /// Returns true for RC4, AES and Unknown, and false only for None.
        /// </summary>
        public static bool IsPdfFileEncrypted(System.IO.Stream stream)
        {
            int keySize = 0;
            return GetPdfFileEncryptionAlgorithm(stream, out keySize) != PdfEncryptionAlgorithm.None;
        }

        /// <summary>
        /// Delegates with password type 1.
        /// </summary>
        public static bool IsPdfFileUserPassword(System.IO.Stream stream, string password)
        {
            return CheckPassword(stream, password, 1);
        }

        /// <summary>
        /// Delegates with password type 2.
        /// </summary>
        public static bool IsPdfFileOwnerPassword(System.IO.Stream stream, string password)
        {
            return CheckPassword(stream, password, 2);
        }

        /// <summary>
        /// Returns false when the cross-reference can be neither read nor rebuilt. Otherwise it
        /// returns the parser's authentication result. Either way the stream position is restored
        /// before returning.
        /// </summary>
        private static bool CheckPassword(System.IO.Stream stream, string password, int passwordType)
        {
            bool result = false;

            long position = stream.Position;
            PdfDocumentParser file = new PdfDocumentParser(stream);

            bool success = file.ReadCrossReference();
            if (!success)
            {
                success = file.ReconstructCrossReference(position);
            }

            if (success)
            {
                result = file.AuthenticatePassword(password, passwordType);
            }

            stream.Position = position;

            return result;
        }

        public int GetCosObjectCount()
        {
            // This is the size of the descriptor table, including empty slots, so a number below
            // this count can still give null from GetCosObjectByNumber.
            return reader.ObjectDescriptorTable.Length;
        }

        /// <summary>
        /// Resolves an object lazily and caches it on its cross-reference entry, so later calls
        /// return the same instance. Numbers at or beyond the table length, and empty slots, give
        /// null.
        /// </summary>
        public PdfCosObject GetCosObjectByNumber(uint objectNumber)
        {
            PdfCosObject result = null;

            if (objectNumber < reader.ObjectDescriptorTable.Length)
            {
                CrossReferenceEntry cosObjectStub = reader.ObjectDescriptorTable[objectNumber];
                if (cosObjectStub != null)
                {
                    if (cosObjectStub.ResolvedObject != null)
                    {
                        result = cosObjectStub.ResolvedObject;
                    }
                    else
                    {
                        // The stub always uses generation 0. The file's security handler is passed
                        // so the object can be decrypted while it is resolved.
                        PdfCosIndirectReference stub = new PdfCosIndirectReference((int)objectNumber, 0);
                        result = reader.ResolveReference(stub, securityHandler);
                        cosObjectStub.ResolvedObject = result;
                    }
                }
            }

            return result;
        }

        public PdfDocumentInformation ExtractDocumentInformation()
        {
            PdfDocumentInformation documentInformation = null;

            if (info != null)
            {
                // Returns null when the document has no info dictionary.
                documentInformation = new PdfDocumentInformation(info);
            }

            return documentInformation;
        }

        public PdfPageContent ExtractPageContent(int pageNumber)
        {
            return ExtractPageContent(pageNumber, null);
        }

        /// <summary>
        /// Works on a copy of the page from GetPageContentsCopy, so overwriting CropBox changes
        /// only the returned content. The page box comes from CropBox, or from MediaBox when
        /// CropBox is not an array. The clip corners (Left, Top) and (Left+Width, Top+Height) are
        /// converted with that box and the page rotation.
        /// </summary>
        public PdfPageContent ExtractPageContent(int pageNumber, PdfVisualRectangle clipRectangle)
        {
            PdfCosDictionary pageDictionary = reader.GetPageContentsCopy(pageNumber);

            if (clipRectangle != null)
            {
                // Apply specific clip rectangle if requested
                PdfCosArray mediaBoxArray = pageDictionary[PdfNames.CropBox] as PdfCosArray;
                if (mediaBoxArray == null)
                {
                    mediaBoxArray = pageDictionary[PdfNames.MediaBox] as PdfCosArray;
                }

                double left = mediaBoxArray.GetElementAsNumber(0);
                double bottom = mediaBoxArray.GetElementAsNumber(1);
                double right = mediaBoxArray.GetElementAsNumber(2);
                double top = mediaBoxArray.GetElementAsNumber(3);
                // Rotate is brought into 0..359 as in PdfPageInfo, so 360 or 540 map like 0 or 180.
                int rotate = (pageDictionary.GetIntValue(PdfNames.Rotate, 0) % 360 + 360) % 360;

                // For example, Rotate -90 becomes (-90 % 360 + 360) % 360 = 270 before both
                // corners are converted.
                PdfPoint point1 = PageGeometry.ToStandardPoint(new PdfPoint(clipRectangle.Left, clipRectangle.Top), left, bottom, right, top, rotate);
                PdfPoint point2 = PageGeometry.ToStandardPoint(new PdfPoint(clipRectangle.Left + clipRectangle.Width, clipRectangle.Top + clipRectangle.Height), left, bottom, right, top, rotate);

                PdfStandardRectangle cropRect = new PdfStandardRectangle(point1.X, point1.Y, point2.X, point2.Y);

                // The converted rectangle replaces any existing CropBox, so the page content is
                // limited to the requested area.
                pageDictionary[PdfNames.CropBox] = cropRect.CosArray;
            }

            PdfPageContent pageContent = new PdfPageContent(pageDictionary);
            return pageContent;
        }

        /// <summary>
        /// Collects the Name of every Properties entry whose Type is "/OCG" from the page's
        /// resources, including inherited entries. Names keep the slash form used by the parser,
        /// hence the "/OCG" comparison. An OCG without a Name adds an empty string. Returns null
        /// rather than an empty array when nothing matches.
        /// </summary>
        public string[] ExtractPageOptionalContentGroupNames(int pageNumber)
        {
            PdfCosDictionary pageDictionary = reader.GetPageWithInheritedEntries(pageNumber, true, false);
            List<string> names = new List<string>();

            PdfCosDictionary resourcesDictionary = pageDictionary[PdfNames.Resources] as PdfCosDictionary;
            if (resourcesDictionary != null)
            {
                PdfCosDictionary propertiesDictionary = resourcesDictionary[PdfNames.Properties] as PdfCosDictionary;
                if (propertiesDictionary != null)
                {
                    string[] ocgNames = propertiesDictionary.Keys;
                    PdfCosDictionary ocgDictionary;
                    string type;
                    foreach (string ocgName in ocgNames)
                    {
                        ocgDictionary = propertiesDictionary[ocgName] as PdfCosDictionary;
                        if (ocgDictionary != null)
                        {
                            type = ocgDictionary.GetKeyValueAsString(PdfNames.Type, "");
                            if (type == "/OCG")
                            {
                                string name = ocgDictionary.GetKeyValueAsString(PdfNames.Name, "");
                                names.Add(name);
                            }
                        }
                    }
                }
            }

            if (names.Count > 0)
            {
                return names.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Runs every content stream of the page through one OptionalContentExtractor with
        /// LayerName set to ocgName, so parser state carries across stream boundaries. The
        /// extractor output is wrapped in a new Flate-encoded stream. Returns null when the page
        /// has no Contents or when nothing was extracted.
        /// </summary>
        public PdfPageOptionalContent ExtractPageOptionalContentGroup(int pageNumber, string ocgName)
        {
            PdfPageOptionalContent pageOptionalContent = null;

            PdfCosDictionary pageDictionary = reader.GetPageContentsCopy(pageNumber);
            PdfCosArray pageContents = pageDictionary[PdfNames.Contents] as PdfCosArray;
            // Contents may be a single stream instead of an array; it is put into a one-element
            // array so the loop below handles both forms.
            if (pageContents == null)
            {
                PdfCosStream pageContent = pageDictionary[PdfNames.Contents] as PdfCosStream;
                if (pageContent != null)
                {
                    pageContents = new PdfCosArray();
                    pageContents.Add(pageContent);
                }
            }

            if (pageContents != null)
            {
                OptionalContentExtractor tokenizer = new OptionalContentExtractor();
                tokenizer.LayerName = ocgName;
                tokenizer.Context = pageDictionary;
                for (int i = 0; i < pageContents.Length; i++)
                {
                    PdfCosStream pageContent = pageContents[i] as PdfCosStream;
                    if (pageContent != null)
                    {
                        // First save the current position of the content stream
                        long contentStreamPosition = pageContent.InternalStream.Position;

                        // Parse all the content into the tokenizer
                        tokenizer.ParseContent(pageContent.DecodedStream, false, false);

                        // Restore the previous position of the content stream
                        pageContent.InternalStream.Position = contentStreamPosition;
                    }
                }

                // Call to HandleEndParsing to handle possible held path operators clip path w, etc.
                tokenizer.HandleEndParsing();

                // No need to work with an empty stream, we can build PdfPageOptionalContent from true stream only
                if (tokenizer.OutputStream.Length > 0)
                {
                    // Clear token stream position
                    tokenizer.OutputStream.Position = 0;

                    // Wrap token stream in a new content stream
                    PdfCosStream pageContent = new PdfCosStream();
                    // The extractor output is compressed and tagged FlateDecode so the wrapping
                    // stream's filter matches its data.
                    pageContent.InternalStream = StreamFilters.FlateEncode(tokenizer.OutputStream);
                    pageContent[PdfNames.Filter] = PdfNames.FlateDecode;

                    // Build custom page dictionary with wrapped content stream and token stream generated resources (if any)
                    PdfCosDictionary tokenizerPageDictionary = new PdfCosDictionary();
                    tokenizerPageDictionary[PdfNames.Contents] = pageContent;
                    tokenizerPageDictionary[PdfNames.Resources] = tokenizer.Resources;
                    // Only the page geometry entries are copied over. Resources come from the
                    // extractor rather than from the original page.
                    tokenizerPageDictionary[PdfNames.MediaBox] = pageDictionary[PdfNames.MediaBox];
                    tokenizerPageDictionary[PdfNames.CropBox] = pageDictionary[PdfNames.CropBox];
                    tokenizerPageDictionary[PdfNames.Rotate] = pageDictionary[PdfNames.Rotate];

                    // create result from custom page dictionary with token stream
                    pageOptionalContent = new PdfPageOptionalContent(tokenizerPageDictionary);
                }
            }

            return pageOptionalContent;
        }

        /// <summary>
        /// The range is inclusive on both ends; when fromPage is greater than toPage the result is
        /// an empty array.
        /// </summary>
        public PdfPageContent[] ExtractPageContent(int fromPage, int toPage)
        {
            List<PdfPageContent> result = new List<PdfPageContent>();

            for (int pageNumber = fromPage; pageNumber <= toPage; pageNumber++)
            {
                PdfPageContent pageContent = ExtractPageContent(pageNumber);
                result.Add(pageContent);
            }

            return result.ToArray();
        }

        public PdfPage ExtractPage(int pageNumber)
        {
            // Delegates with the parser flag set to false.
            return ExtractPage(pageNumber, false);
        }

        public PdfPageInfo ExtractPageInfo(int pageNumber)
        {
            // Reads the page with inherited entries, both options false, and wraps it in
            // PdfPageInfo without loading annotations or fields.
            PdfCosDictionary pageDictionary = reader.GetPageWithInheritedEntries(pageNumber, false, false);
            PdfPageInfo result = new PdfPageInfo(pageDictionary);
            return result;
        }

        /// <summary>
        /// The order matters: annotations must be loaded before FixLinkDestinations scans them.
        /// Fields and optional content groups, taken from the parser's OCProperties, are loaded
        /// afterwards.
        /// </summary>
        internal PdfPage ExtractPage(int pageNumber, bool flag)
        {
            PdfCosDictionary pageDictionary = reader.GetPageWithInheritedEntries(pageNumber, true, flag);
            PdfPage result = new PdfPage(pageDictionary as PdfCosDictionaryContainer, true, true, true);

            result.LoadAnnotations();

            FixLinkDestinations(result);

            result.LoadFields();

            result.LoadOptionalContentGroups(reader.OCProperties);

            return result;
        }

        /// <summary>
        /// Link destinations that reference page objects are rewritten as page-number destinations.
        /// A negative index from GetPageIndex means the page is not in this document, and the link is
        /// left unchanged.
        /// </summary>
        private void FixLinkDestinations(PdfPage page)
        {
            // Adjust page index when specific page is retrieved
            // because link targets are based on page objects
            for (int i = 0; i < page.Annotations.Count; i++)
            {
                // Only link annotations are checked. A direct destination on the link is
                // preferred, and the GoTo action is examined only when there is none.
                if (page.Annotations[i].Type == PdfAnnotationType.Link)
                {
                    PdfLinkAnnotation link = page.Annotations[i] as PdfLinkAnnotation;

                    // Adjust page index in destination reference
                    PdfPageDirectDestination pageDestination = link.Destination as PdfPageDirectDestination;
                    if (pageDestination != null)
                    {
                        // The first element of a page destination array is the page reference
                        // whose object number is looked up.
                        PdfCosIndirectReference pageStub = pageDestination.DestinationArray[0] as PdfCosIndirectReference;
                        if (pageStub != null)
                        {
                            int pageIndex = reader.GetPageIndex(pageStub.ObjectNumber);
                            if (pageIndex >= 0)
                            {
                                // The array is changed in place to hold the page index, then
                                // wrapped in a PdfPageNumberDestination that replaces the link's
                                // destination.
                                pageDestination.DestinationArray[0] = new PdfCosNumber(pageIndex);
                                PdfPageNumberDestination checkedDestination = new PdfPageNumberDestination(pageDestination.DestinationArray);
                                link.Destination = checkedDestination;
                                pageDestination = null;
                            }
                        }
                    }
                    else
                    {
                        // Adjust page index in link action reference
                        PdfGoToAction action = link.Action as PdfGoToAction;
                        // A link without a direct page destination may still target a page through
                        // a GoTo action, whose destination is rewritten the same way.
                        if (action != null)
                        {
                            pageDestination = action.Destination as PdfPageDirectDestination;
                            if (pageDestination != null)
                            {
                                PdfCosIndirectReference pageStub = pageDestination.DestinationArray[0] as PdfCosIndirectReference;
                                if (pageStub != null)
                                {
                                    int pageIndex = reader.GetPageIndex(pageStub.ObjectNumber);
                                    if (pageIndex >= 0)
                                    {
                                        pageDestination.DestinationArray[0] = new PdfCosNumber(pageIndex);
                                        PdfPageNumberDestination checkedDestination = new PdfPageNumberDestination(pageDestination.DestinationArray);
                                        action.Destination = checkedDestination;
                                        pageDestination = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public PdfJavaScriptBlockCollection ExtractJavaScriptFragments()
        {
            // The JavaScript name tree is read into the parser before the collection is built from
            // the catalog.
            reader.ReadJavaScriptNameTree();

            PdfJavaScriptBlockCollection result = new PdfJavaScriptBlockCollection(catalog);

            return result;
        }

        public PdfNamedDestinationCollection ExtractNamedDestinations()
        {
            return ExtractNamedDestinations(false);
        }

        /// <summary>
        /// Extracts the named destinations.
        /// </summary>
        /// <param name="enableFastLookup">if set to true the method uses a fast lookup dictionary to speed up this method and subsequent named destination lookups by the index operator.</param>
        /// <returns></returns>
        public PdfNamedDestinationCollection ExtractNamedDestinations(bool enableFastLookup)
        {
            // The destination name tree is read first. Each destination that refers to a page
            // object is then rewritten to a page-number destination, as is done for links and
            // outlines.
            reader.ReadDestsNameTree();

            PdfNamedDestinationCollection result = new PdfNamedDestinationCollection(catalog, enableFastLookup);

            for (int i = 0; i < result.Count; i++)
            {
                PdfPageDirectDestination pageDestination = result[i].Destination as PdfPageDirectDestination;
                if (pageDestination != null)
                {
                    // Destinations whose first element is not an indirect reference, or whose page
                    // index lookup is negative, keep their original form.
                    PdfCosIndirectReference pageStub = pageDestination.DestinationArray[0] as PdfCosIndirectReference;
                    if (pageStub != null)
                    {
                        int pageIndex = reader.GetPageIndex(pageStub.ObjectNumber);
                        if (pageIndex >= 0)
                        {
                            pageDestination.DestinationArray[0] = new PdfCosNumber(pageIndex);
                            PdfPageNumberDestination checkedDestination = new PdfPageNumberDestination(pageDestination.DestinationArray);
                            result[i].Destination = checkedDestination;
                            pageDestination = null;
                        }
                    }
                }
            }

            return result;
        }

        public PdfDocumentFileAttachmentCollection ExtractFileAttachments()
        {
            // The embedded-files name tree is read before the collection is built from the
            // catalog.
            reader.ReadEmbeddedFilesNameTree();
            PdfDocumentFileAttachmentCollection result = new PdfDocumentFileAttachmentCollection(catalog);
            return result;
        }

        /// <summary>
        /// A temporary PdfFixedDocument supplies an outline collection to fill. The collection is
        /// detached by clearing its Document before it is returned. Without an /Outlines dictionary
        /// the result is an empty collection.
        /// </summary>
        public PdfOutlineItemCollection ExtractOutlines()
        {
            PdfFixedDocument fixedDocument = new PdfFixedDocument();

            PdfCosDictionary outlines = reader.ReadOutlines();
            PdfCosDictionary first;
            if (outlines != null)
            {
                first = outlines[PdfNames.First] as PdfCosDictionary;
                // Extraction starts from the first top-level item; siblings and children are
                // reached from there.
                ExtractOutlineItems(first, fixedDocument.Outline);
            }

            PdfOutlineItemCollection result = fixedDocument.Outline;
            result.Document = null;
            fixedDocument = null;

            return result;
        }

        /// <summary>
        /// Walks one sibling chain through /Next and recurses into /First for each item's children,
        /// so recursion depth equals outline nesting depth. SuppressCountUpdate stays true while
        /// items are added to this collection and is reset to false when its chain ends.
        /// </summary>
        private void ExtractOutlineItems(PdfCosDictionary outlineDictionary, PdfOutlineItemCollection items)
        {
            PdfCosDictionary next;
            items.SuppressCountUpdate = true;
            while (outlineDictionary != null)
            {
                // /Next is read before the item is processed, so the walk continues even though
                // the item's destination may be rewritten below.
                next = outlineDictionary[PdfNames.Next] as PdfCosDictionary;

                PdfOutlineItem outlineItem = new PdfOutlineItem(outlineDictionary);
                items.Add(outlineItem);

                // A direct page destination is rewritten to a page-number destination. Only when
                // there is none is a GoTo action's destination rewritten instead.
                PdfPageDirectDestination pageDestination = outlineItem.Destination as PdfPageDirectDestination;
                if (pageDestination != null)
                {
                    PdfCosIndirectReference pageStub = pageDestination.DestinationArray[0] as PdfCosIndirectReference;
                    if (pageStub != null)
                    {
                        int pageIndex = reader.GetPageIndex(pageStub.ObjectNumber);
                        if (pageIndex >= 0)
                        {
                            pageDestination.DestinationArray[0] = new PdfCosNumber(pageIndex);
                            PdfPageNumberDestination checkedDestination = new PdfPageNumberDestination(pageDestination.DestinationArray);
                            outlineItem.Destination = checkedDestination;
                            pageDestination = null;
                        }
                    }
                }
                else
                {
                    PdfGoToAction goToAction = outlineItem.Action as PdfGoToAction;
                    if (goToAction != null)
                    {
                        pageDestination = goToAction.Destination as PdfPageDirectDestination;
                        if (pageDestination != null)
                        {
                            PdfCosIndirectReference pageStub = pageDestination.DestinationArray[0] as PdfCosIndirectReference;
                            if (pageStub != null)
                            {
                                int pageIndex = reader.GetPageIndex(pageStub.ObjectNumber);
                                if (pageIndex >= 0)
                                {
                                    pageDestination.DestinationArray[0] = new PdfCosNumber(pageIndex);
                                    PdfPageNumberDestination checkedDestination = new PdfPageNumberDestination(pageDestination.DestinationArray);
                                    goToAction.Destination = checkedDestination;
                                    pageDestination = null;
                                }
                            }
                        }
                    }
                }

                // Children are added to the new item's own collection before moving on to its next
                // sibling.
                ExtractOutlineItems(outlineDictionary[PdfNames.First] as PdfCosDictionary, outlineItem.Items);

                outlineDictionary = next;
            }
            items.SuppressCountUpdate = false;
        }

        internal CatalogDictionary Catalog
        {
            get
            {
                return catalog;
            }
        }

        internal PdfCosDictionaryContainer Info
        {
            get
            {
                return info;
            }
            set
            {
                info = value;
            }
        }

        /// <summary>
        /// Overwritten by Save and BeginSave; WriteTrailer reads it to decide whether to add
        /// /Encrypt.
        /// </summary>
        internal PdfCosDictionaryContainer EncryptDictionary
        {
            get
            {
                return encryptDictionary;
            }
            set
            {
                encryptDictionary = value;
            }
        }

        public PdfSecurityHandler SecurityHandler
        {
            get
            {
                return securityHandler;
            }
        }

        /// <summary>
        /// Lets the document be given a parser after construction; the parameterless constructor
        /// leaves this null.
        /// </summary>
        internal PdfDocumentParser Parser
        {
            get
            {
                return reader;
            }
            set
            {
                reader = value;
            }
        }

        public int PageCount
        {
            get
            {
                // Page count as reported by the parser's page root.
                return reader.PageRootCount;
            }
        }

        /// <summary>
        /// Seeds Random from the current ticks multiplied by every nonzero byte of a new GUID. In
        /// an unchecked context the products wrap. The variable high receives the lower 32 bits
        /// through the int cast, and low receives the upper 32 bits. For example, ticks 2 with
        /// bytes {3, 0, 5} gives 2*3*5 = 30, so high is 30, low is 0 and the seed is 30.
        /// </summary>
        private Random CreateRandom()
        {
            byte[] guidBytes = Guid.NewGuid().ToByteArray();
            long ticks = DateTime.Now.Ticks;

            for (int index = 0; index < guidBytes.Length; index++)
            {
                if (guidBytes[index] != 0)
                {
                    ticks *= guidBytes[index];
                }
            }

            int high = (int)ticks;
            int low = (int)((ticks >> 32) & 0xFFFFFFFF);
            // The sum high + low can overflow int and wrap before being used as the seed.
            Random result = new Random(high + low);

            return result;
        }

        /// <summary>
        /// Eager load: after LoadCore, the page tree is resolved, every object is loaded and all
        /// references are resolved. previousXrefOffset is left at 0.
        /// </summary>
        private void LoadFull(System.IO.Stream stream, string password)
        {
            LoadCore(stream, password);
            reader.ResolvePageTree();

            reader.LoadAllObjects();

            reader.ResolveAllReferences();
        }

        private void LoadCore(System.IO.Stream stream, string password)
        {
            // The starting position is kept so a failed cross-reference read can be rebuilt by
            // scanning from the same point.
            long position = stream.Position;
            reader = new PdfDocumentParser(stream);

            bool success = reader.ReadCrossReference();
            if (!success)
            {
                success = reader.ReconstructCrossReference(position);
            }

            if (success)
            {
                // Security is initialized before the catalog, info, optional content and page root
                // are read.
                reader.InitializeSecurity(password);
                reader.ReadCatalog();
                reader.ReadInfo();
                reader.ReadOptionalContentProperties();

                reader.ReadPageRoot();
                reader.CollectPageObjectNumbers();
            }
        }

        /// <summary>
        /// Returns the parser's XrefStmOffset, negated when XrefStmIsLocated is true. For example,
        /// 1200 with a located xref stream returns -1200, so incremental saves write /Prev 1200 and
        /// an xref stream instead of a table. With no xref stream, 1200 is returned and a table is
        /// written. Returns 0 when the cross-reference can be neither read nor rebuilt.
        /// </summary>
        private long LoadWithFeatures(System.IO.Stream stream, string password, PdfDocumentFeatures features)
        {
            long position = stream.Position;
            reader = new PdfDocumentParser(stream);
            long offset = 0;

            bool success = reader.ReadCrossReference();
            if (!success)
            {
                success = reader.ReconstructCrossReference(position);
            }

            if (success)
            {
                offset = reader.XrefStmOffset;
                if (reader.XrefStmIsLocated)
                {
                    offset = -offset;
                }

                reader.InitializeSecurity(password);
                reader.ReadCatalog();
                reader.ReadInfo();

                // Applications that only need access to annotations can save a lot of time 
                // by skipping some steps that do need to be done when we need to access all pages.
                if (features.EnablePages)
                {
                    reader.ReadPageRoot();
                    reader.ResolvePageTree();
                }

                string[] rootKeys = reader.Document.Keys;
                foreach (string key in rootKeys)
                {
                    // Keys keep their leading slash. Catalog entries tied to a disabled feature
                    // are not loaded, and any key not listed here is always loaded.
                    switch (key)
                    {
                        case "/Pages":
                            {
                                if (features.EnablePages)
                                {
                                    reader.LoadCatalogEntry(key);
                                }
                            }
                            break;
                        case "/Outlines":
                            {
                                if (features.EnableDocumentOutline)
                                {
                                    reader.LoadCatalogEntry("/Outlines");
                                }
                            }
                            break;
                        case "/AcroForm":
                            {
                                if (features.EnableDocumentFormFields)
                                {
                                    reader.LoadCatalogEntry("/AcroForm");
                                }
                            }
                            break;
                        case "/Names":
                            {
                                // Under /Names, each name tree is loaded by its own key according
                                // to its flag. If none of the four flags is set, nothing under
                                // /Names is loaded.
                                if (features.EnableDocumentJavaScriptFragments)
                                {
                                    reader.LoadCatalogEntry("/JavaScript");
                                }
                                if (features.EnableDocumentFileAttachments)
                                {
                                    reader.LoadCatalogEntry("/EmbeddedFiles");
                                }
                                if (features.EnableDocumentNamedDestinations)
                                {
                                    reader.LoadCatalogEntry("/Dests");
                                }
                                if (features.EnableDocumentArticleThreads)
                                {
                                    reader.LoadCatalogEntry("/Threads");
                                }
                            }
                            break;
                        case "/StructTreeRoot":
                            {
                                if (features.EnableDocumentStructureTree)
                                {
                                    reader.LoadCatalogEntry("/StructTreeRoot");
                                }
                            }
                            break;
                        default:
                            {
                                reader.LoadCatalogEntry(key);
                            }
                            break;
                    }
                }

                // Applications that only need access to annotations can save a lot of time 
                // by skipping some steps that do need to be done when we need to access all pages.
                if (features.EnablePages)
                {
                    // Each page is resolved with the annotation and graphics flags, so pages can
                    // load without their content graphics.
                    for (int pageIndex = 0; pageIndex < reader.PageRootCount; pageIndex++)
                    {
                        reader.ResolvePage(pageIndex, features.EnablePageAnnotations, features.EnablePageGraphics);
                    }
                }

                // Loading itself must not count as a change, so the catalog's modified flag is
                // cleared.
                reader.Document.IsModified = false;
            }

            return offset;
        }

        /// <summary>
        /// The same flag selects both object streams in WriteObjects and an xref stream in
        /// WriteTrailer. Without it a classic table is written and its offset is passed on. With it
        /// xrefLocation stays 0 and WriteTrailer takes the current position. previousXref is 0, so
        /// no /Prev is written.
        /// </summary>
        internal void Save(System.IO.Stream stream, byte[] fileId, PdfSecurityHandler handler, bool useXrefStream)
        {
            WriteHeader(stream);

            SaveContext indexer = WriteObjects(stream, handler, useXrefStream);

            long xrefLocation = 0;

            if (!useXrefStream)
            {
                xrefLocation = WriteXrefTable(indexer);
            }

            WriteTrailer(indexer, xrefLocation, 0, fileId, useXrefStream);
        }

        private void WriteHeader(System.IO.Stream stream)
        {
            string version = catalog.GetKeyValueAsString(PdfNames.Version, "/1.4");
            // The stored name keeps its slash, so "/1.7" becomes "1.7" in the header.
            version = version.Substring(1);
            PdfTokenWriter.WriteHeader(stream, version);
        }

        /// <summary>
        /// Numbers objects from 1: first the info dictionary, then the encryption dictionary, then
        /// every object the catalog collects, in that dictionary's order. Info and the encryption
        /// dictionary are always written directly. The rest are written directly, or, when
        /// useObjectStreams is true, split into stream objects written directly and other objects
        /// packed into object streams.
        /// </summary>
        private SaveContext WriteObjects(System.IO.Stream stream, PdfSecurityHandler handler, bool useObjectStreams)
        {
            // NullSecurityHandler is used as the handler when none is given. The encryption dictionary is
            // still created only when a real handler is passed.
            PdfSecurityHandler effectiveHandler = handler ?? new NullSecurityHandler();
            SaveContext indexer = new SaveContext(random.Next(), stream, effectiveHandler, false);

            long objectNumber = 1;
            indexer.CurrentStreamPointer = objectNumber;

            if (info != null)
            {
                objectNumber = info.AssignNumber(indexer, objectNumber);
            }

            encryptDictionary = null;
            if (handler != null)
            {
                encryptDictionary = handler.CreateEncryptDictionary();
                // The encryption dictionary gets its number right after info, so it is written
                // ahead of all catalog objects.
                objectNumber = encryptDictionary.AssignNumber(indexer, objectNumber);
            }

            Dictionary<IIndirectObject, bool> objectIds = catalog.CollectObjects();
            foreach (KeyValuePair<IIndirectObject, bool> objectId in objectIds)
            {
                objectNumber = objectId.Key.AssignObjectNumber(indexer, objectNumber);
            }

            // One offset slot is kept per object number from CurrentStreamPointer through objectNumber
            // inclusive. In the object-stream path the last slot later holds the xref stream
            // offset.
            indexer.ObjectOffsets = new long[objectNumber - indexer.CurrentStreamPointer + 1];


            if (info != null)
            {
                info.WriteObject(indexer, info.ObjectNumber);
            }

            if (encryptDictionary != null)
            {
                // The encryption dictionary itself must not be encrypted. The handler is swapped
                // for NullSecurityHandler and then restored so that later objects are still encrypted.
                PdfSecurityHandler securityHandlerBackup = indexer.SecurityHandler;

                indexer.SecurityHandler = new NullSecurityHandler();

                // The encryption dictionary is written while NullSecurityHandler is active, then
                // the original handler is restored.
                encryptDictionary.WriteObject(indexer, encryptDictionary.ObjectNumber);

                indexer.SecurityHandler = securityHandlerBackup;
            }



            if (useObjectStreams == false)
            {
                foreach (KeyValuePair<IIndirectObject, bool> objectId in objectIds)
                {
                    // Each object is written under the number assigned above; SaveContext records
                    // its offset for the xref table.
                    objectId.Key.Write(indexer, objectId.Key.Number);
                }
            }
            else
            {
                // Streams are written directly because PDF object streams may hold only non-stream
                // objects. Every other object is packed by CreateObjectStreams.
                List<IIndirectObject> regularObjects = new List<IIndirectObject>();
                List<IIndirectObject> streamObjects = new List<IIndirectObject>();
                foreach (KeyValuePair<IIndirectObject, bool> objectId in objectIds)
                {
                    PdfCosStream cosStream = objectId.Key as PdfCosStream;
                    if (cosStream != null)
                    {
                        streamObjects.Add(cosStream);
                    }
                    else
                    {
                        regularObjects.Add(objectId.Key);
                    }
                }

                // CreateObjectStreams takes one new number per object stream it creates, advancing
                // objectNumber by reference.
                List<PdfCosStream> objectStreams = CreateObjectStreams(indexer, regularObjects, ref objectNumber);

                // After the object-stream numbers, the offset array is resized to the new count.
                // CurrentStreamPointer is moved there so CreateXrefStream can number the xref
                // stream after them.
                indexer.ResizeObjectOffsets(objectNumber);
                indexer.CurrentStreamPointer = objectNumber;

                // Write all stream objects
                for (int i = 0; i < streamObjects.Count; i++)
                {
                    streamObjects[i].Write(indexer, streamObjects[i].Number);
                }

                for (int i = 0; i < objectStreams.Count; i++)
                {
                    // Object streams are written after the plain streams. Their members already
                    // hold negative encoded slots rather than file offsets.
                    objectStreams[i].Write(indexer, objectStreams[i].Number);
                }
            }

            return indexer;
        }

        /// <summary>
        /// Writes one subsection from object 0 covering every slot. Entry 0 is the free-list head
        /// with generation 65535, and each other slot gives a ten-digit offset with generation 0.
        /// For example, offset 1234 becomes "0000001234 00000 n" followed by CRLF, 20 bytes per
        /// entry. Returns the position of the "xref" keyword for startxref.
        /// </summary>
        private long WriteXrefTable(SaveContext writer)
        {
            long xrefLocation = writer.OutputStream.Position;

            string xrefLine = string.Format(CultureInfo.InvariantCulture, "xref\r\n{0} {1}\r\n", 0, writer.ObjectOffsets.Length);

            PdfTokenWriter.WriteText(writer.OutputStream, xrefLine);

            PdfTokenWriter.WriteText(writer.OutputStream, "0000000000 65535 f\r\n");

            for (int index = 1; index < writer.ObjectOffsets.Length; index++)
            {
                xrefLine = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} {1:00000} n\r\n", writer.ObjectOffsets[index], 0);
                PdfTokenWriter.WriteText(writer.OutputStream, xrefLine);
            }

            return xrefLocation;
        }

        private void WriteTrailer(SaveContext writer, long xrefLocation, long previousXref, byte[] fileId, bool useXrefStream)
        {
            // fileId must hold at least 16 bytes. Each byte becomes two uppercase hex digits
            // inside angle brackets, and the same string fills both /ID elements.
            string fileIdString = string.Format(CultureInfo.InvariantCulture, "<{0:X02}{1:X02}{2:X02}{3:X02}{4:X02}{5:X02}{6:X02}{7:X02}{8:X02}{9:X02}{10:X02}{11:X02}{12:X02}{13:X02}{14:X02}{15:X02}>", fileId[0], fileId[1], fileId[2], fileId[3], fileId[4], fileId[5], fileId[6], fileId[7], fileId[8], fileId[9], fileId[10], fileId[11], fileId[12], fileId[13], fileId[14], fileId[15]);
            PdfCosArray fileIds = new PdfCosArray();
            fileIds.Add(new PdfCosRawString(fileIdString));
            fileIds.Add(new PdfCosRawString(fileIdString));

            // A classic trailer dictionary is used for a non-negative previousXref without an xref
            // stream. A negative previousXref, meaning the source used an xref stream, or a full
            // xref stream save, takes the stream branch.
            if (previousXref >= 0 && useXrefStream == false)
            {
                PdfTokenWriter.WriteText(writer.OutputStream, "trailer\r\n");
                PdfCosDictionary trailerDictionary = new PdfCosDictionary();
                trailerDictionary[PdfNames.Size] = new PdfCosNumber(writer.ObjectOffsets.Length);
                trailerDictionary[PdfNames.Root] = this.catalog;

                if (this.info != null)
                {
                    trailerDictionary[PdfNames.Info] = this.info;
                }

                if (this.encryptDictionary != null)
                {
                    trailerDictionary[PdfNames.Encrypt] = this.encryptDictionary;
                }

                // A previousXref of 0 means a full save, so /Prev is omitted. Otherwise the
                // absolute value is written, which also turns the negated stream offset back into
                // a plain offset.
                if (previousXref != 0)
                {
                    trailerDictionary[PdfNames.Prev] = new PdfCosNumber(Math.Abs(previousXref));
                }

                trailerDictionary[PdfNames.ID] = fileIds;

                trailerDictionary.WriteObject(writer, 0);
            }
            else
            {
                PdfCosStream trailerStreamDictionary = null;

                if (useXrefStream)
                {
                    // The xref stream begins at the current position. That offset goes into its
                    // own slot and is also written after startxref.
                    xrefLocation = writer.OutputStream.Position;
                    trailerStreamDictionary = CreateXrefStream(writer, xrefLocation);

                    // /Encrypt is set on the stream dictionary only in the full xref stream path.
                    if (this.encryptDictionary != null)
                    {
                        trailerStreamDictionary[PdfNames.Encrypt] = this.encryptDictionary;
                    }
                }
                else
                {
                    // For incremental output over a source that used xref streams,
                    // WriteIncrementalXrefTable skipped the table and returned the current
                    // position. The new xref stream is written at exactly that position.
                    trailerStreamDictionary = CreateIncrementalXrefStream(writer);
                }

                trailerStreamDictionary[PdfNames.Root] = this.catalog;
                trailerStreamDictionary[PdfNames.Size] = new PdfCosNumber(writer.ObjectOffsets.Length);

                if (previousXref != 0)
                {
                    trailerStreamDictionary[PdfNames.Prev] = new PdfCosNumber(Math.Abs(previousXref));
                }

                trailerStreamDictionary[PdfNames.ID] = fileIds;

                // The xref stream dictionary must be written without encryption, so the handler is
                // replaced before WriteObject.
                writer.SecurityHandler = new NullSecurityHandler();

                trailerStreamDictionary.WriteObject(writer, 0);
            }

            PdfTokenWriter.WriteText(writer.OutputStream, "\r\nstartxref\r\n");
            // startxref receives the position of the classic table, or of the xref stream when one
            // was written.
            PdfTokenWriter.WriteNumbers(writer.OutputStream, new double[] { xrefLocation });
            PdfTokenWriter.WriteText(writer.OutputStream, "\r\n%%EOF\r\n");
        }

        /// <summary>
        /// First half of a two-part save, paired with EndSave on the returned context. The header
        /// is written here only when numbering starts at 1; writePdfHeader is true only when it was
        /// not written here. The root Pages tree is numbered from objectNumber, and
        /// CurrentStreamPointer is left at the next number for EndSave to continue from.
        /// </summary>
        internal SaveContext BeginSave(System.IO.Stream stream, PdfSecurityHandler handler, long objectNumber)
        {
            bool writePdfHeader = true;
            if (objectNumber == 1)
            {
                WriteHeader(stream);
                writePdfHeader = false;
            }

            encryptDictionary = null;
            if (handler != null)
            {
                // The encryption dictionary is only created here; EndSave numbers it and writes
                // it.
                encryptDictionary = handler.CreateEncryptDictionary();
            }

            Random random = new Random();
            handler = handler ?? new NullSecurityHandler();
            SaveContext indexer = new SaveContext(random.Next(), stream, handler, writePdfHeader);

            PdfCosDictionaryContainer rootPages = this.catalog[PdfNames.Pages] as PdfCosDictionaryContainer;
            objectNumber = rootPages.AssignNumber(indexer, objectNumber);
            indexer.CurrentStreamPointer = objectNumber;

            return indexer;
        }

        /// <summary>
        /// Continues numbering from CurrentStreamPointer with info, the encryption dictionary and
        /// the catalog's objects. Info and all collected objects are then written, with the
        /// encryption dictionary written unencrypted in between. An xref table follows, with a
        /// trailer that carries previousXrefOffset as /Prev.
        /// </summary>
        internal void EndSave(SaveContext writer, byte[] fileId)
        {
            long objectNumber = writer.CurrentStreamPointer;

            if (info != null)
            {
                objectNumber = info.AssignNumber(writer, objectNumber);
            }

            if (encryptDictionary != null)
            {
                objectNumber = encryptDictionary.AssignNumber(writer, objectNumber);
            }

            Dictionary<IIndirectObject, bool> objectIds = catalog.CollectObjects();
            foreach (KeyValuePair<IIndirectObject, bool> objectId in objectIds)
            {
                objectNumber = objectId.Key.AssignObjectNumber(writer, objectNumber);
            }

            writer.ResizeObjectOffsets(objectNumber - 1);

            if (info != null)
            {
                info.WriteObject(writer, info.ObjectNumber);
            }

            {
                if (encryptDictionary != null)
                {
                    PdfSecurityHandler securityHandlerBackup = writer.SecurityHandler;

                    // As in WriteObjects, the encryption dictionary is written under
                    // NullSecurityHandler and the original handler is then restored.
                    writer.SecurityHandler = new NullSecurityHandler();

                    encryptDictionary.WriteObject(writer, encryptDictionary.ObjectNumber);

                    writer.SecurityHandler = securityHandlerBackup;
                }

                foreach (KeyValuePair<IIndirectObject, bool> objectId in objectIds)
                {
                    objectId.Key.Write(writer, objectId.Key.Number);
                }

                long xrefLocation = 0;

                // NewlineAfterContent selects the subsection-style incremental table. The table is skipped
                // when the source used xref streams.
                if (writer.NewlineAfterContent)
                {
                    // NewlineAfterContent selects the subsection table, which is skipped when the
                    // source used an xref stream.
                    xrefLocation = WriteIncrementalXrefTable(writer, this.previousXrefOffset < 0);
                }
                else
                {
                    // We only need to write xref table
                    // when the source pdf does not utilize cross-reference streams
                    // and we have not written out new cross-reference stream(s)
                    xrefLocation = this.previousXrefOffset < 0 ? writer.OutputStream.Position : WriteXrefTable(writer);
                }

                WriteTrailer(writer, xrefLocation, this.previousXrefOffset, fileId, false);
            }
        }

        internal void SaveIncremental(System.IO.Stream stream, byte[] fileId, PdfSecurityHandler handler, long objectNumber)
        {
            // New content is appended after the existing file, starting with a line feed (byte 10)
            // so the first new object begins on its own line.
            stream.Seek(0, System.IO.SeekOrigin.End);
            stream.WriteByte(10);

            SaveContext indexer = WriteIncrementalObjects(stream, handler, objectNumber);
            // The table is skipped when the source used an xref stream; WriteTrailer then writes
            // an incremental xref stream at the returned position instead.
            long xrefLocation = WriteIncrementalXrefTable(indexer, this.previousXrefOffset < 0);
            WriteTrailer(indexer, xrefLocation, this.previousXrefOffset, fileId, false);
        }

        /// <summary>
        /// Numbers info and the catalog's objects from the given objectNumber and writes them. No
        /// encryption dictionary is created here. Slots for numbers that are never written stay 0,
        /// and the incremental xref writers skip them.
        /// </summary>
        private SaveContext WriteIncrementalObjects(System.IO.Stream stream, PdfSecurityHandler handler, long objectNumber)
        {
            Random random = new Random();
            handler = handler ?? new NullSecurityHandler();
            SaveContext indexer = new SaveContext(random.Next(), stream, handler, true);

            indexer.CurrentStreamPointer = objectNumber;

            if (info != null)
            {
                objectNumber = info.AssignNumber(indexer, objectNumber);
            }

            Dictionary<IIndirectObject, bool> objectIds = this.catalog.CollectObjects();

            foreach (KeyValuePair<IIndirectObject, bool> objectId in objectIds)
            {
                objectNumber = objectId.Key.AssignObjectNumber(indexer, objectNumber);
            }

            indexer.CurrentStreamPointer = objectNumber;

            // When the source used an xref stream, one extra slot is reserved.
            // CurrentStreamPointer was set just above to that number, and the incremental xref
            // stream takes it.
            if (this.previousXrefOffset < 0)
            {
                objectNumber++;
            }

            // For example, starting at 20 and numbering through 22 leaves objectNumber 23. That
            // gives 23 slots, or 24 with the reserved xref stream slot.
            indexer.ObjectOffsets = new long[objectNumber];

            if (info != null)
            {
                info.WriteObject(indexer, info.ObjectNumber);
            }

            foreach (KeyValuePair<IIndirectObject, bool> objectId in objectIds)
            {
                objectId.Key.Write(indexer, objectId.Key.Number);
            }

            return indexer;
        }

        /// <summary>
        /// Groups each run of nonzero slots into a subsection. For example, offsets at slots 20 to
        /// 22 give a "20 3" header followed by three entries. index += count lands on the zero slot
        /// that ended the run, and the loop's increment steps past it. With skipTable true it
        /// writes nothing and returns the current position.
        /// </summary>
        private long WriteIncrementalXrefTable(SaveContext writer, bool skipTable)
        {
            long position = writer.OutputStream.Position;

            if (!skipTable)
            {
                PdfTokenWriter.WriteText(writer.OutputStream, "xref\n");
                for (int index = 1; index < writer.ObjectOffsets.Length; index++)
                {
                    if (writer.ObjectOffsets[index] != 0)
                    {
                        int count = 0;
                        for (int tempIndex = index; tempIndex < writer.ObjectOffsets.Length && writer.ObjectOffsets[tempIndex] != 0; tempIndex++)
                        {
                            count++;
                        }

                        string xrefLine = string.Format(CultureInfo.InvariantCulture, "{0} {1}\n", index, count);
                        PdfTokenWriter.WriteText(writer.OutputStream, xrefLine);

                        for (int tempIndex = index; tempIndex < index + count; tempIndex++)
                        {
                            xrefLine = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", writer.ObjectOffsets[tempIndex]);
                            PdfTokenWriter.WriteText(writer.OutputStream, xrefLine);
                        }

                        index += count;
                    }
                }

                // Only "xref\n", 5 bytes, was written, so no slot had an offset. An empty "0 0"
                // subsection is added so the table is not left without one.
                if (writer.OutputStream.Position - position <= 5)
                {
                    PdfTokenWriter.WriteText(writer.OutputStream, "0 0\n");
                }
            }

            return position;
        }

        /// <summary>
        /// Writes value into the whole buffer, most significant byte first, filling from the last
        /// byte backward. Bytes that do not fit are dropped. For example, 0x1234 in a 3-byte buffer
        /// gives 00 12 34, and 0xFFFF in a 1-byte buffer gives only FF.
        /// </summary>
        private void WriteBigEndian(long value, byte[] buffer)
        {
            byte currentByte = 0;
            for (int index = 0; index < buffer.Length; index++)
            {
                currentByte = (byte)(value & 0xFF);
                buffer[buffer.Length - index - 1] = currentByte;
                value = value >> 8;
            }
        }

        private PdfCosStream CreateXrefStream(SaveContext writer, long xrefLocation)
        {
            // The xref stream's own offset goes into the last slot, which WriteObjects reserved.
            // It is the last object written, so it sets the field width.
            writer.ObjectOffsets[writer.ObjectOffsets.Length - 1] = xrefLocation;

            long high_int64 = writer.ObjectOffsets[writer.ObjectOffsets.Length - 1];
            int streamEntryLength = 0;
            // The middle field width is the number of bytes needed for that offset. For example,
            // 70000 (0x11170) needs 3 bytes, giving W [1 3 1].
            while (high_int64 > 0)
            {
                streamEntryLength++;
                high_int64 >>= 8;
            }

            byte[] xrefBlockLocation = new byte[streamEntryLength];

            PdfBlockStream streamData = new PdfBlockStream();

            // Start with special Free XRef stream object
            streamData.WriteByte(0);
            // Entry 0 is the free-list head: type 0, field 0xFFFF cut to the field width, and 0 as
            // the last field.
            WriteBigEndian(0xFFFF, xrefBlockLocation);
            streamData.Write(xrefBlockLocation, 0, streamEntryLength);
            streamData.WriteByte(0);

            // Write entries for all in-use objects
            byte objectType = 0;
            byte lastValue = 0;

            for (int i = 1; i < writer.ObjectOffsets.Length; i++)
            {
                objectType = 1;
                lastValue = 0;
                long objectStreamId = writer.ObjectOffsets[i];
                // Check if uncompressed object is part of Object Stream dictionary
                if (objectStreamId < 0)
                {
                    objectStreamId = -objectStreamId;
                    lastValue = (byte)(objectStreamId & 0xFF);
                    objectStreamId = objectStreamId >> 8;
                    objectType = 2;
                }

                streamData.WriteByte(objectType);
                WriteBigEndian(objectStreamId, xrefBlockLocation);
                streamData.Write(xrefBlockLocation, 0, streamEntryLength);
                streamData.WriteByte(lastValue);
            }

            // create Cross Reference Stream dictionary object
            PdfCosStream streamObject = new PdfCosStream();

            // The xref stream takes the number at CurrentStreamPointer, which the object-stream
            // path set after the last object stream.
            writer.CurrentStreamPointer = streamObject.AssignNumber(writer, writer.CurrentStreamPointer);
            streamObject.InternalStream = StreamFilters.FlateEncode(streamData);
            streamObject[PdfNames.Filter] = PdfNames.FlateDecode;
            streamObject[PdfNames.Type] = PdfNames.XRef;
            streamObject[PdfNames.W] = new PdfCosArray(new double[] { 1, streamEntryLength, 1 });

            PdfCosArray indexArray = new PdfCosArray();
            indexArray.Add(new PdfCosNumber(0));
            // One subsection covers every slot from 0, matching the full classic table.
            indexArray.Add(new PdfCosNumber(writer.ObjectOffsets.Length));

            streamObject[PdfNames.Index] = indexArray;

            if (info != null)
            {
                streamObject[PdfNames.Info] = info;
            }

            return streamObject;
        }

        private PdfCosStream CreateIncrementalXrefStream(SaveContext writer)
        {
            // The last slot is the reserved xref stream slot and is never filled here. The width
            // is therefore taken from the slot before it, the highest-numbered written object.
            long high_int64 = writer.ObjectOffsets[writer.ObjectOffsets.Length - 2];
            int length = 0;
            while (high_int64 > 0)
            {
                length++;
                high_int64 = high_int64 >> 8;
            }

            byte[] xrefBlockLocation = new byte[length];

            PdfCosArray indexArray = new PdfCosArray();

            PdfBlockStream streamData = new PdfBlockStream();

            // Same run grouping as WriteIncrementalXrefTable, but each run adds a start/count pair
            // to /Index instead of a header line.
            for (int index = 1; index < writer.ObjectOffsets.Length; index++)
            {
                if (writer.ObjectOffsets[index] != 0)
                {
                    int count = 0;
                    for (int tempIndex = index; tempIndex < writer.ObjectOffsets.Length && writer.ObjectOffsets[tempIndex] != 0; tempIndex++)
                    {
                        count++;
                    }

                    indexArray.Add(new PdfCosNumber(index));
                    indexArray.Add(new PdfCosNumber(count));

                    for (int tempIndex = index; tempIndex < index + count; tempIndex++)
                    {
                        // Every listed object is type 1, with a file offset and generation 0.
                        streamData.WriteByte(1);
                        long high_int64_tmp = writer.ObjectOffsets[tempIndex];
                        WriteBigEndian(high_int64_tmp, xrefBlockLocation);
                        streamData.Write(xrefBlockLocation, 0, length);
                        streamData.WriteByte(0);
                    }

                    index += count;
                }
            }

            PdfCosStream streamObject = new PdfCosStream();

            // The xref stream takes the number reserved in WriteIncrementalObjects. Its slot stays
            // 0, so it gets no entry in its own /Index.
            writer.CurrentStreamPointer = streamObject.AssignNumber(writer, writer.CurrentStreamPointer);
            streamObject.InternalStream = StreamFilters.FlateEncode(streamData);
            streamObject[PdfNames.Filter] = PdfNames.FlateDecode;
            streamObject[PdfNames.Type] = PdfNames.XRef;
            streamObject[PdfNames.W] = new PdfCosArray(new double[] { 1, length, 1 });
            streamObject[PdfNames.Index] = indexArray;

            if (info != null)
            {
                streamObject[PdfNames.Info] = info;
            }

            return streamObject;
        }

        /// <summary>
        /// Serializes each dictionary into a shared buffer through a separate unencrypted
        /// SaveContext and records "number offset " pairs. Each member's slot gets the negative
        /// encoded reference that CreateXrefStream decodes. A stream is flushed after 256 objects
        /// or at the last one, so indexes stay within 0 to 255. For example, objectNumber 50 with
        /// 300 objects gives stream 50 holding 256 and stream 51 holding 44, leaving objectNumber
        /// at 52.
        /// </summary>
        private List<PdfCosStream> CreateObjectStreams(SaveContext writer, List<IIndirectObject> objects, ref long objectNumber)
        {
            List<PdfCosStream> objectStreams = new List<PdfCosStream>();

            int objectsInserted = 0;

            // Initialize Object stream internal stream
            PdfBlockStream objectStreamData = new PdfBlockStream();

            // Initialize Object stream wrapper writer
            SaveContext objectStreamWriter = new SaveContext(this.random.Next(), objectStreamData, new NullSecurityHandler(), false);

            // StringBuilder used to store object indexes in the object stream
            // Object indexes are the first set of encoded value in the internal stream
            // Object indexes are represented by a pair of decimal numbers on ASCII format
            // First number represent the object number
            // Second number represent the offset in the object stream data for that specific object number
            // They will be stored in the objectStreamPairs Stringbuilder until it's time to build the actual stream
            StringBuilder objectStreamPairs = new StringBuilder();

            for (int i = 0; i < objects.Count; i++)
            {
                // Offsets are relative to the object data of the current stream, because the
                // buffer is emptied after every flush.
                objectStreamPairs.AppendFormat("{0} {1} ", objects[i].Number, objectStreamData.Position);

                PdfCosDictionaryContainer dictionary = objects[i] as PdfCosDictionaryContainer;
                dictionary.WriteDictionary(objectStreamWriter, 0);

                // The encoding uses objectNumber, which is the number this object's stream
                // receives when it is flushed.
                writer.ObjectOffsets[objects[i].Number] = -((objectNumber << 8) + objectsInserted);

                objectsInserted++;

                if (objectsInserted > 255 || i == objects.Count - 1)
                {
                    PdfCosStream stream = new PdfCosStream();
                    // The header holds only digits and spaces, so its byte length equals the
                    // StringBuilder length used for /First.
                    byte[] headerBytes = WinAnsiEncoding.Instance.GetBytes(objectStreamPairs.ToString());
                    PdfBlockStream streamData = new PdfBlockStream();
                    ZlibCompressor tmpObjectStreamWriter = new ZlibCompressor(streamData);
                    tmpObjectStreamWriter.Write(new System.IO.MemoryStream(headerBytes));
                    objectStreamData.Position = 0;
                    // The compressed stream contains the pair header followed directly by the
                    // object data, so /First marks where the objects begin.
                    tmpObjectStreamWriter.Write(objectStreamData);
                    tmpObjectStreamWriter.Finish();

                    stream.InternalStream = streamData;
                    stream[PdfNames.Filter] = PdfNames.FlateDecode;
                    stream[PdfNames.Type] = PdfNames.ObjStm;
                    stream[PdfNames.N] = new PdfCosNumber(objectsInserted);
                    stream[PdfNames.First] = new PdfCosNumber(objectStreamPairs.Length);
                    stream.AssignObjectNumber(objectStreamWriter, objectNumber);

                    objectStreams.Add(stream);
                    objectStreamData.SetLength(0);
                    objectsInserted = 0;
                    // The number is advanced only after a flush, so every object in one batch
                    // shares the same stream number. An empty object list creates no streams and
                    // leaves objectNumber unchanged.
                    objectNumber++;
                    objectStreamPairs.Remove(0, objectStreamPairs.Length);
                }
            }

            return objectStreams;
        }
    }
}
