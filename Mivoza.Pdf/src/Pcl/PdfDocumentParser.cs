/*
 * Reads a PDF file's structure and resolves its objects on demand. It finds the header and the
 * last startxref offset, then walks the chain of cross-reference tables and streams, following
 * /XRefStm and /Prev, into an array of CrossReferenceEntry indexed by object number. It collects
 * each section's trailer in m_pdfTrailers and reads the catalog, info, encryption and ID from the
 * trailer at index 0. Objects are parsed only when referenced, either by seeking to their byte
 * offset or by unpacking the object stream that holds them, and each result is cached in its table
 * entry. Resolved objects are written back over the references in their parent dictionaries and
 * arrays, and IsModified is reset so these substitutions do not count as edits. Calls build on
 * earlier state: the trailer list must be filled by ReadCrossReference or
 * ReconstructCrossReference first, and ReadCatalog and ReadPageRoot must run before the page and
 * name-tree methods, which dereference m_document and rely on m_pageRootCount.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Pcl
{
    internal class PdfDocumentParser
    {
        /// <summary>
        /// Shared reader over the whole input. Every seek and read in the class moves its position,
        /// which is why each method seeks explicitly before it parses.
        /// </summary>
        private WindowedInputStream m_pdfStreamReader;
        /// <summary>
        /// Parser whose tokenizer reads from m_pdfStreamReader at its current position.
        /// InitializeSecurity gives it a decrypting handler once an /Encrypt dictionary is found.
        /// </summary>
        private PdfObjectParser m_streamScanner;
        /// <summary>
        /// Null until InitializeSecurity or AuthenticatePassword runs. Both start with a
        /// NullSecurityHandler and replace it with a standard handler only when the trailer's
        /// /Encrypt reference resolves to a dictionary container.
        /// </summary>
        private PdfSecurityHandler m_securityHandler;
        /// <summary>
        /// The three characters after "%PDF-" in the first 1024 bytes, for example "1.7". Stays
        /// null when no header is found.
        /// </summary>
        private string m_headerVersion;
        /// <summary>
        /// Offset read after the last "startxref" keyword, or -1 when the keyword is not found.
        /// Only a positive value starts the chain walk.
        /// </summary>
        private long m_xreftStmOffset;
        /// <summary>
        /// Set once any cross-reference stream, as opposed to a classic xref table, has been
        /// parsed. It is never cleared.
        /// </summary>
        private bool m_xrefStmIsLocated;
        /// <summary>
        /// Trailers in the order they were read. Index 0 is the section startxref points to,
        /// followed depth-first by the sections reached through /XRefStm and /Prev.
        /// ReconstructCrossReference inserts at index 0, so the last trailer found by its scan ends
        /// up first. Classic trailer dictionaries are converted with ToStream so that every item
        /// has the same type.
        /// </summary>
        private List<PdfCosStream> m_pdfTrailers;
        /// <summary>
        /// Catalog wrapper set by ReadCatalog or ReadCatalogFromObjectTable. The page, outline and
        /// name-tree methods dereference it without a null check.
        /// </summary>
        private CatalogDictionary m_document;
        /// <summary>
        /// Holds the catalog's /OCProperties dictionary and is exposed as OCProperties. Null when
        /// the catalog has none.
        /// </summary>
        private PdfCosDictionary m_catalog;
        /// <summary>
        /// Info dictionary from the trailer's /Info reference. Null when the entry is absent, is
        /// not a reference, or does not resolve to a container.
        /// </summary>
        private PdfCosDictionaryContainer m_info;
        /// <summary>
        /// Indexed by object number. Usage is 'n' when ObjectNumber holds a byte offset into the
        /// file, 'o' when ObjectNumber holds the number of the containing object stream, and 'f'
        /// for free slots. ResolvedObject caches the parsed result. Slots no section describes stay
        /// null.
        /// </summary>
        private CrossReferenceEntry[] m_objectDesciptorTable;
        /// <summary>
        /// Filled by OptimizePageTree with kids of nodes whose kid count equals their /Count, and
        /// by RemoveUnreferencedPages with leaf nodes. ResolvePageTree clears it between the two
        /// passes.
        /// </summary>
        private List<PdfCosObject> m_cachedFilteredPages;
        /// <summary>
        /// Original object numbers of leaf page nodes, in tree order. GetPageIndex returns a
        /// position in this list, so the append order defines page indices. Nothing here clears it.
        /// </summary>
        private List<long> m_validatedIndirectObjects;
        /// <summary>
        /// The root /Count read by ReadPageRoot. Every page-number check is bounded by it, so
        /// before ReadPageRoot runs, all page lookups throw ArgumentOutOfRangeException.
        /// </summary>
        private int m_pageRootCount;
        /// <summary>
        /// 1 MiB scratch buffer shared by token reads, object parsing, stream-data reads and the
        /// header probe. Each call overwrites it, so a token's text must be parsed before the next
        /// read.
        /// </summary>
        private byte[] m_parseBuffer = new byte[1048576];
        /// <summary>
        /// Offsets of cross-reference sections already visited. ReadCrossReferenceChain checks this
        /// set so a /Prev or /XRefStm loop cannot recurse forever.
        /// </summary>
        private HashSet<long> m_readXrefOffsets = new HashSet<long>();

        /// <summary>
        /// Only wraps the stream and allocates the lists; nothing is read here. The object table
        /// stays null until the first cross-reference section or the reconstruction sizes it.
        /// </summary>
        internal PdfDocumentParser(Stream stream)
        {
            m_pdfStreamReader = new WindowedInputStream(stream);
            m_streamScanner = new PdfObjectParser(m_pdfStreamReader);
            m_pdfTrailers = new List<PdfCosStream>();
            m_cachedFilteredPages = new List<PdfCosObject>();
            m_validatedIndirectObjects = new List<long>();
        }

        /// <summary>
        /// Sets up decryption from trailer 0 only. The encryption dictionary is resolved under the
        /// NullSecurityHandler because, in PDF, the encryption dictionary's own strings are not
        /// encrypted. With no /Encrypt reference, the null handler stays in place.
        /// </summary>
        internal void InitializeSecurity(string password)
        {
            m_securityHandler = new NullSecurityHandler();

            // An /Encrypt value written inline rather than as an indirect reference fails this
            // cast, and the document is then read as unencrypted.
            PdfCosIndirectReference encryptReference = m_pdfTrailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (encryptReference != null)
            {
                PdfCosDictionaryContainer encryptDictionary = ResolveReference(encryptReference, m_securityHandler) as PdfCosDictionaryContainer;
                if (encryptDictionary != null)
                {
                    // Replaces indirect references inside the encryption dictionary and its nested
                    // dictionaries and arrays with their values, so the handler reads actual
                    // objects. The false flag keeps the containers' object numbers.
                    ContainerizeNestedDictionaries(encryptDictionary, false);

                    byte[] documentId = null;
                    // The first string of /ID is the document identifier passed to the handler.
                    // Without an /ID array, documentId stays null.
                    PdfCosArray idArray = m_pdfTrailers[0]["/ID"] as PdfCosArray;
                    if (idArray != null)
                    {
                        documentId = (idArray[0] as PdfCosString).BinaryValue;
                    }

                    m_securityHandler = PdfStandardSecurityHandler.Initialize(encryptDictionary, documentId, password);
                    // Only the scanner's handler is set here. Methods that call ResolveReference
                    // pass m_securityHandler themselves.
                    m_streamScanner.SecurityHandler = m_securityHandler;
                }
            }
        }

        /// <summary>
        /// Repeats the encryption setup of InitializeSecurity and also checks the password. A
        /// permissionToModify of 1 runs EncryptionAuthorization, 2 runs OwnerAuthorization, and any
        /// other value or an unencrypted file returns true. Unlike InitializeSecurity, it does not
        /// assign the handler to m_streamScanner.
        /// </summary>
        internal bool AuthenticatePassword(string accessPassword, int permissionToModify)
        {
            bool authenticationResult = true;

            this.m_securityHandler = new NullSecurityHandler();

            PdfCosIndirectReference encryptReference = m_pdfTrailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (encryptReference != null)
            {
                PdfCosDictionaryContainer encryptDictionary = ResolveReference(encryptReference, m_securityHandler) as PdfCosDictionaryContainer;
                if (encryptDictionary != null)
                {
                    ContainerizeNestedDictionaries(encryptDictionary, false);

                    PdfCosArray idArray = m_pdfTrailers[0]["/ID"] as PdfCosArray;
                    byte[] documentId = (idArray[0] as PdfCosString).BinaryValue;
                    byte[] authKey;
                    byte[] ownerPasswordKey;
                    byte[] userPasswordKey;
                    byte[] ovEntry;
                    byte[] keyValue;
                    // The out keys feed the permission checks below. m_securityHandler is replaced
                    // whatever those checks return.
                    this.m_securityHandler = PdfStandardSecurityHandler.InitailzeStandardSecurityHandler(encryptDictionary, documentId, accessPassword, out authKey, out ownerPasswordKey, out userPasswordKey, out ovEntry, out keyValue);
                    
                    // Each case casts to PdfStandardSecurityHandler, which is the type
                    // InitailzeStandardSecurityHandler assigned just above.
                    switch (permissionToModify)
                    {
                        case 1:
                            authenticationResult = ((PdfStandardSecurityHandler)this.m_securityHandler).EncryptionAuthorization(authKey, ownerPasswordKey);
                            break;
                        case 2:
                            authenticationResult = ((PdfStandardSecurityHandler)this.m_securityHandler).OwnerAuthorization(authKey, ownerPasswordKey);
                            break;
                    };
                }
            }

            return authenticationResult;
        }

        /// <summary>
        /// Trailer 0 must hold /Root as an indirect reference that resolves to a dictionary
        /// container. Otherwise PdfInvalidDataException is thrown, so a file whose root is damaged
        /// fails here and not later.
        /// </summary>
        internal void ReadCatalog()
        {
            PdfCosIndirectReference rootReference = m_pdfTrailers[0][PdfNames.Root] as PdfCosIndirectReference;
            if (rootReference == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }

            PdfCosDictionaryContainer rootDictionary = ResolveReference(rootReference, m_securityHandler) as PdfCosDictionaryContainer;
            if (rootDictionary == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }

            // The wrapper takes over the root's object number, both as the number it has in the
            // file and as its original number.
            m_document = new CatalogDictionary(rootDictionary);
            m_document.FileObjectNumber = rootDictionary.FileObjectNumber;
            m_document.OriginalObjectNumber = rootDictionary.FileObjectNumber;

            // Storing the wrapper in the table entry makes later ResolveReference calls for the
            // root return this same CatalogDictionary instead of the plain container.
            m_objectDesciptorTable[rootDictionary.FileObjectNumber].ResolvedObject = m_document;
        }

        /// <summary>
        /// Resolves /OCProperties, its /D configuration dictionary, and the /ON, /OFF and /Locked
        /// arrays inside /D, one level each. The resolved /D and arrays are stored back into their
        /// parents. The resolved /OCProperties is kept only in m_catalog, not written back into the
        /// catalog.
        /// </summary>
        internal void ReadOptionalContentProperties()
        {
            m_catalog = m_document[PdfNames.OCProperties] as PdfCosDictionary;
            if (m_catalog == null)
            {
                PdfCosIndirectReference catalogReference = m_document[PdfNames.OCProperties] as PdfCosIndirectReference;
                if (catalogReference != null)
                {
                    m_catalog = ResolveReference(catalogReference, m_securityHandler) as PdfCosDictionary;
                }
            }

            if (m_catalog != null)
            {
                PdfCosDictionary optionalContentConfigurationDictionary = m_catalog[PdfNames.D] as PdfCosDictionary;
                if (optionalContentConfigurationDictionary == null)
                {
                    PdfCosIndirectReference optionalContentConfigurationDictionaryReference = m_catalog[PdfNames.D] as PdfCosIndirectReference;
                    if (optionalContentConfigurationDictionaryReference != null)
                    {
                        optionalContentConfigurationDictionary = ResolveReference(optionalContentConfigurationDictionaryReference, m_securityHandler) as PdfCosDictionary;
                        if (optionalContentConfigurationDictionary != null)
                        {
                            // Writing the resolved object back means later readers of /D get the
                            // dictionary directly instead of resolving the reference again.
                            m_catalog[PdfNames.D] = optionalContentConfigurationDictionary;
                        }
                    }
                }

                if (optionalContentConfigurationDictionary != null)
                {
                    PdfCosArray onArray = optionalContentConfigurationDictionary[PdfNames.ON] as PdfCosArray;
                    if (onArray == null)
                    {
                        PdfCosIndirectReference onArrayReference = optionalContentConfigurationDictionary[PdfNames.ON] as PdfCosIndirectReference;
                        if (onArrayReference != null)
                        {
                            onArray = ResolveReference(onArrayReference, m_securityHandler) as PdfCosArray;
                            if (onArray != null)
                            {
                                optionalContentConfigurationDictionary[PdfNames.ON] = onArray;
                            }
                        }
                    }

                    PdfCosArray offArray = optionalContentConfigurationDictionary[PdfNames.OFF] as PdfCosArray;
                    if (offArray == null)
                    {
                        PdfCosIndirectReference offArrayReference = optionalContentConfigurationDictionary[PdfNames.OFF] as PdfCosIndirectReference;
                        if (offArrayReference != null)
                        {
                            offArray = ResolveReference(offArrayReference, m_securityHandler) as PdfCosArray;
                            if (offArray != null)
                            {
                                optionalContentConfigurationDictionary[PdfNames.OFF] = offArray;
                            }
                        }
                    }

                    PdfCosArray lockedArray = optionalContentConfigurationDictionary[PdfNames.Locked] as PdfCosArray;
                    if (lockedArray == null)
                    {
                        PdfCosIndirectReference lockedArrayReference = optionalContentConfigurationDictionary[PdfNames.Locked] as PdfCosIndirectReference;
                        if (lockedArrayReference != null)
                        {
                            lockedArray = ResolveReference(lockedArrayReference, m_securityHandler) as PdfCosArray;
                            if (lockedArray != null)
                            {
                                optionalContentConfigurationDictionary[PdfNames.Locked] = lockedArray;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only an indirect /Info in trailer 0 is read. An inline dictionary leaves m_info null.
        /// </summary>
        internal void ReadInfo()
        {
            PdfCosIndirectReference infoRef = m_pdfTrailers[0][PdfNames.Info] as PdfCosIndirectReference;
            if (infoRef != null)
            {
                m_info = ResolveReference(infoRef, m_securityHandler) as PdfCosDictionaryContainer;
            }
        }

        /// <summary>
        /// Two passes over the tree that ReadPageRoot placed under /Pages. It expects /Pages to be
        /// a dictionary by now; if it is still a reference, page is null here.
        /// </summary>
        internal void ResolvePageTree()
        {
            PdfCosDictionary page = m_document[PdfNames.Pages] as PdfCosDictionary;
            // The first pass inlines kids of nodes whose kid count differs from their /Count. Its
            // additions to m_cachedFilteredPages are dropped by the Clear that follows, so only
            // the second pass fills the list.
            OptimizePageTree(page);
            m_cachedFilteredPages.Clear();
            // The second pass drops kids that do not resolve to dictionaries, corrects /Count up
            // the ancestor chain, and records each leaf page in m_cachedFilteredPages and
            // m_validatedIndirectObjects.
            RemoveUnreferencedPages(page);
        }

        /// <summary>
        /// Returns the page tree root as a container and sets m_pageRootCount. /Pages in the
        /// catalog must be an indirect reference, otherwise PdfInvalidDataException is thrown.
        /// </summary>
        internal PdfCosDictionary ReadPageRoot()
        {
            PdfCosIndirectReference pagesRef = m_document[PdfNames.Pages] as PdfCosIndirectReference;
            if (pagesRef == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }

            PdfCosDictionaryContainer pageRootDictionary = null;
            PdfCosObject pagesObj = ResolveReference(pagesRef, m_securityHandler);

            // A Cos-typed object is one this code treats as a PdfCosDictionaryContainer. A plain
            // dictionary is accepted too and wrapped below; anything else is rejected.
            if (pagesObj == null || (pagesObj.Type != PdfCosObjectType.Dictionary && pagesObj.Type != PdfCosObjectType.Cos))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }

            // A plain dictionary gets a container that carries the reference's object number, so
            // it keeps its identity in the file.
            if (pagesObj.Type == PdfCosObjectType.Dictionary)
            {
                pageRootDictionary = new PdfCosDictionaryContainer(pagesObj as PdfCosDictionary);
                pageRootDictionary.FileObjectNumber = pagesRef.ObjectNumber;
                pageRootDictionary.OriginalObjectNumber = pagesRef.ObjectNumber;
            }
            else
            {
                pageRootDictionary = pagesObj as PdfCosDictionaryContainer;
            }

            // The container replaces the reference in the catalog. GetPage and the page-tree
            // walkers cast this entry to a dictionary and depend on this replacement.
            m_document[PdfNames.Pages] = pageRootDictionary;

            // An indirect /Count is resolved in place so that GetIntValue below reads a number and
            // not a reference.
            if (pageRootDictionary[PdfNames.Count] != null && pageRootDictionary[PdfNames.Count].Type == PdfCosObjectType.IndirectReference)
            {
                pageRootDictionary[PdfNames.Count] = ResolveReference(pageRootDictionary[PdfNames.Count] as PdfCosIndirectReference, m_securityHandler);
            }

            // A missing or non-numeric /Count gives 0, and then every page lookup throws
            // ArgumentOutOfRangeException.
            m_pageRootCount = pageRootDictionary.GetIntValue("/Count", 0);

            return pageRootDictionary;
        }

        /// <summary>
        /// The temporary "/Visited" key guards against cycles. It is set on entry and removed on
        /// exit, so a node met again while it is still on the recursion path is skipped, while a
        /// node met again after it finished is processed again. IsModified is reset at the end so
        /// neither the marker nor the inlining counts as an edit.
        /// </summary>
        void OptimizePageTree(PdfCosDictionary pageNode)
        {
            if (pageNode["/Visited"] != null)
            {
                return;
            }

            pageNode["/Visited"] = PdfCosNull.Instance;


            PdfCosArray kidsArray = pageNode[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsArrayReference = pageNode[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsArrayReference != null)
                {
                    kidsArray = ResolveReference(kidsArrayReference, m_securityHandler) as PdfCosArray;
                }
            }

            // Compared with the number of kids to pick the branch below. A missing /Count reads as
            // 0.
            int count = pageNode.GetIntValue("/Count", 0);

            if (kidsArray != null)
            {
                // Kids are resolved and visited only when their number differs from this node's
                // /Count. For example, a root with two intermediate kids covering 10 pages has 2 ≠
                // 10 and recurses, while a node with /Count 3 and three kids takes the else
                // branch, which adds the kids as they are, possibly still references.
                if (kidsArray.Length != count)
                {
                    for (int i = 0; i < kidsArray.Length; i++)
                    {
                        PdfCosIndirectReference pageRef = kidsArray[i] as PdfCosIndirectReference;
                        if (pageRef != null)
                        {
                            PdfCosObject pageObj = ResolveReference(pageRef, m_securityHandler);

                            if (pageObj != null)
                            {
                                kidsArray[i] = pageObj;
                                OptimizePageTree(pageObj as PdfCosDictionaryContainer);
                            }
                        }
                    }

                    // Resolving kids in place set the array's modified flag. Clearing it keeps the
                    // inlining from being seen as an edit.
                    kidsArray.IsModified = false;
                }
                else
                {
                    for (int i = 0; i < kidsArray.Length; i++)
                    {
                        m_cachedFilteredPages.Add(kidsArray[i]);
                    }
                }
            }
            pageNode.RemoveKey("/Visited");
            pageNode.IsModified = false;
        }

        /// <summary>
        /// Recursive walk that removes kids that do not resolve to a dictionary and records the
        /// leaves. It uses the same "/Visited" marker scheme as OptimizePageTree.
        /// </summary>
        void RemoveUnreferencedPages(PdfCosDictionary pageNode)
        {
            if (pageNode["/Visited"] != null)
            {
                return;
            }

            pageNode["/Visited"] = PdfCosNull.Instance;


            PdfCosArray kidsArray = pageNode[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsArrayReference = pageNode[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsArrayReference != null)
                {
                    kidsArray = ResolveReference(kidsArrayReference, m_securityHandler) as PdfCosArray;
                }
            }

            // Making /Parent a direct object lets the ancestor walk below move upward through
            // dictionaries. It also means each visited node ends up pointing at its parent object
            // and not at a reference.
            PdfCosIndirectReference parentRef = pageNode[PdfNames.Parent] as PdfCosIndirectReference;
            if (parentRef != null)
            {
                pageNode[PdfNames.Parent] = ResolveReference(parentRef, m_securityHandler);
            }

            if (kidsArray != null)
            {
                for (int i = 0; i < kidsArray.Length; i++)
                {
                    // A kid may already be a dictionary from an earlier pass, or may still be a
                    // reference that is resolved here.
                    PdfCosDictionary page = kidsArray[i] as PdfCosDictionary;

                    if (page == null)
                    {
                        PdfCosIndirectReference pageRef = kidsArray[i] as PdfCosIndirectReference;
                        if (pageRef != null)
                        {
                            page = ResolveReference(pageRef, m_securityHandler) as PdfCosDictionary;
                        }
                    }

                    if (page != null)
                    {
                        kidsArray[i] = page;
                        RemoveUnreferencedPages(page as PdfCosDictionaryContainer);
                    }
                    else
                    {
                        // The dropped slot shifts later kids down one place, and the i-- makes the
                        // loop revisit index i, which now holds the next kid.
                        kidsArray.RemoveAt(i);
                        i--;

                        // Starts at this node and walks up through every ancestor, lowering each
                        // positive /Count by one. For example, dropping one kid under a node with
                        // /Count 5 whose parent has /Count 12 leaves 4 and 11. A /Count of 0 stays
                        // 0.
                        PdfCosDictionary ancestor = pageNode; // pages

                        do
                        {
                            int ancestorCount = ancestor.GetIntValue(PdfNames.Count, 0);
                            if (ancestorCount != 0)
                            {
                                ancestorCount--;
                                ancestor[PdfNames.Count] = new PdfCosNumber((double)ancestorCount);
                            }

                            PdfCosDictionary nextAncestor = ancestor[PdfNames.Parent] as PdfCosDictionary;

                            if (nextAncestor == null)
                            {
                                PdfCosIndirectReference ancestorRef = ancestor[PdfNames.Parent] as PdfCosIndirectReference;
                                if (ancestorRef != null)
                                {
                                    nextAncestor = ResolveReference(ancestorRef, m_securityHandler) as PdfCosDictionary;
                                }
                            }

                            ancestor = nextAncestor;

                        } while (ancestor != null);
                    }
                }
                kidsArray.IsModified = false;
            }
            else
            {
                // A node without a Kids array counts as a leaf page. Its original object number
                // fixes its position for GetPageIndex.
                m_cachedFilteredPages.Add(pageNode);
                m_validatedIndirectObjects.Add((pageNode as PdfCosDictionaryContainer).OriginalObjectNumber);
            }
            pageNode.RemoveKey("/Visited");
            pageNode.IsModified = false;
        }

        /// <summary>
        /// Walks the tree under /Pages in the same order as RemoveUnreferencedPages and appends
        /// each leaf's original object number to m_validatedIndirectObjects. It neither removes
        /// kids nor changes /Count.
        /// </summary>
        internal void CollectPageObjectNumbers()
        {
            PdfCosDictionary page = m_document[PdfNames.Pages] as PdfCosDictionary;
            CollectPageNumbersIn(page);
        }

        /// <summary>
        /// Kids that do not resolve to a dictionary are left in the array and skipped, so the page
        /// numbers gathered are those of leaves that can be resolved.
        /// </summary>
        void CollectPageNumbersIn(PdfCosDictionary pageNode)
        {
            if (pageNode["/Visited"] != null)
            {
                return;
            }

            pageNode["/Visited"] = PdfCosNull.Instance;


            PdfCosArray kidsArray = pageNode[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsArrayReference = pageNode[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsArrayReference != null)
                {
                    kidsArray = ResolveReference(kidsArrayReference, m_securityHandler) as PdfCosArray;
                }
            }

            if (kidsArray != null)
            {
                for (int i = 0; i < kidsArray.Length; i++)
                {
                    PdfCosDictionary page = kidsArray[i] as PdfCosDictionary;

                    if (page == null)
                    {
                        PdfCosIndirectReference pageRef = kidsArray[i] as PdfCosIndirectReference;
                        if (pageRef != null)
                        {
                            page = ResolveReference(pageRef, m_securityHandler) as PdfCosDictionary;
                        }
                    }

                    if (page != null)
                    {
                        kidsArray[i] = page;
                        CollectPageNumbersIn(page as PdfCosDictionaryContainer);
                    }
                }
                kidsArray.IsModified = false;
            }
            else
            {
                m_validatedIndirectObjects.Add((pageNode as PdfCosDictionaryContainer).OriginalObjectNumber);
            }
            pageNode.RemoveKey("/Visited");
            pageNode.IsModified = false;
        }

        /// <summary>
        /// Eagerly parses every table entry that is not cached yet. Null slots and unknown Usage
        /// values are left as they are.
        /// </summary>
        internal void LoadAllObjects()
        {
            for (int i = 0; i < m_objectDesciptorTable.Length; i++)
            {
                if (m_objectDesciptorTable[i] == null)
                {
                    continue;
                }

                if (m_objectDesciptorTable[i].ResolvedObject != null)
                {
                    continue;
                }

                switch (m_objectDesciptorTable[i].Usage)
                {
                    case 'n': // used in file
                        // For 'n' entries, ObjectNumber holds the object's byte offset in the
                        // file, so the parser starts exactly at the "N G obj" header.
                        m_pdfStreamReader.Seek(m_objectDesciptorTable[i].ObjectNumber, SeekOrigin.Begin);
                        m_objectDesciptorTable[i].ResolvedObject = m_streamScanner.ParseObject(m_parseBuffer);

                        PdfCosStream stream = m_objectDesciptorTable[i].ResolvedObject as PdfCosStream;
                        // DataOffset > 0 with no InternalStream marks a stream whose data the
                        // parser left unread. A direct /Length hits the continue below and leaves
                        // the stream as parsed.
                        if (stream != null && stream.DataOffset > 0 && stream.InternalStream == null)
                        {
                            PdfCosIndirectReference lenghtReference = stream[PdfNames.Length] as PdfCosIndirectReference;
                            if (lenghtReference == null)
                            {
                                continue;
                            }

                            PdfCosNumber length = ResolveReference(lenghtReference, m_securityHandler) as PdfCosNumber;

                            // When the length reference does not resolve to a number, the data
                            // length is taken as /Width × /Height × 3. For example, a 100×50 image
                            // gives 15000 bytes, and a stream without these keys gives 0.
                            if (length == null)
                            {
                                int width = stream.GetIntValue(PdfNames.Width, 0);
                                int height = stream.GetIntValue(PdfNames.Height, 0);
                                length = new PdfCosNumber((double)(width * height * 3));
                            }

                            // Resolving the length may have moved the reader, so it seeks back to
                            // the stream's data before reading it.
                            m_pdfStreamReader.Seek(stream.DataOffset, SeekOrigin.Begin);
                            stream.InternalStream = m_streamScanner.ReadStreamData((int)length.Value, (int)stream.FileObjectNumber, (int)stream.GenerationNumber, m_securityHandler, m_parseBuffer);
                        }
                        break;
                    case 'o': // in object stream
                        {
                            // For 'o' entries, ObjectNumber is the number of the containing object
                            // stream, referenced with generation 0. LoadObjectStream fills entry i
                            // only if the table still places the object in that stream. Unlike
                            // ResolveReference, dictionaries loaded this way are not wrapped in
                            // containers.
                            PdfCosIndirectReference refer = new PdfCosIndirectReference((int)m_objectDesciptorTable[i].ObjectNumber, 0);
                            PdfCosStream objectStream = ResolveReference(refer, m_securityHandler) as PdfCosStream;
                            LoadObjectStream(objectStream, i);
                        }
                        break;
                    case 'f': // free object
                        // A free slot caches PdfCosNull.Instance, so it is not revisited.
                        m_objectDesciptorTable[i].ResolvedObject = PdfCosNull.Instance;
                        break;
                }
            }
        }

        /// <summary>
        /// Looks nameKey up in the catalog first and, if it is absent there, in the catalog's
        /// /Names dictionary. For example, an indirect /AcroForm in the catalog is resolved and
        /// stored back in the catalog, while a key found only under /Names is stored back there.
        /// </summary>
        internal void LoadCatalogEntry(string nameKey)
        {
            PdfCosDictionary root = m_document;

            PdfCosObject obj = root[nameKey];
            if (obj == null)
            {
                // An indirect /Names dictionary is resolved and written into the catalog so that
                // later lookups find it directly.
                PdfCosDictionary namesDictionary = root[PdfNames.Names] as PdfCosDictionary;
                if (namesDictionary == null)
                {
                    PdfCosIndirectReference namesDictionaryReference = m_document[PdfNames.Names] as PdfCosIndirectReference;
                    if (namesDictionaryReference != null)
                    {
                        namesDictionary = ResolveReference(namesDictionaryReference, m_securityHandler) as PdfCosDictionary;
                        if (namesDictionary != null)
                        {
                            m_document[PdfNames.Names] = namesDictionary;
                        }
                    }
                }

                if (namesDictionary != null)
                {
                    root = namesDictionary;
                    obj = root[nameKey];
                }
            }

            if (obj != null && obj.Type == PdfCosObjectType.IndirectReference)
            {
                obj = ResolveReference(obj as PdfCosIndirectReference, m_securityHandler);
            }

            if (obj != null)
            {
                // The resolved value replaces the reference in whichever dictionary held the key.
                // Nested references inside dictionaries and arrays are then resolved in place,
                // with object numbers kept.
                root[nameKey] = obj;
                if (obj.Type == PdfCosObjectType.Cos || obj.Type == PdfCosObjectType.Dictionary || obj.Type == PdfCosObjectType.Array)
                {
                    ContainerizeNestedDictionaries(obj, false);
                }
            }
        }

        /// <summary>
        /// Runs OptimizePageTree first, then resolves /Outlines and inlines its whole nested
        /// structure with replaceIndirectWithContainers true. /Page and /Pages dictionaries reached
        /// through dictionary entries remain references. Returns null when there are no outlines,
        /// and the resolved dictionary is not written back to the catalog.
        /// </summary>
        internal PdfCosDictionary ReadOutlines()
        {
            PdfCosDictionary page = m_document[PdfNames.Pages] as PdfCosDictionary;
            OptimizePageTree(page);

            PdfCosDictionary outlinesDictionary = m_document[PdfNames.Outlines] as PdfCosDictionary;
            if (outlinesDictionary == null)
            {
                PdfCosIndirectReference outlinesDictionaryReference = m_document[PdfNames.Outlines] as PdfCosIndirectReference;
                if (outlinesDictionaryReference != null)
                {
                    outlinesDictionary = ResolveReference(outlinesDictionaryReference, m_securityHandler) as PdfCosDictionary;
                }
            }

            if (outlinesDictionary != null)
            {
                ContainerizeNestedDictionaries(outlinesDictionary, true);
            }

            return outlinesDictionary;
        }

        /// <summary>
        /// Resolves /Names, writing it into the catalog if it was indirect, then resolves
        /// /JavaScript in it. The JavaScript name tree is stored back and inlined with
        /// replaceIndirectWithContainers true. If either level is missing, the method does nothing
        /// further.
        /// </summary>
        internal void ReadJavaScriptNameTree()
        {
            PdfCosDictionary namesRoot = m_document[PdfNames.Names] as PdfCosDictionary;
            if (namesRoot == null)
            {
                PdfCosIndirectReference namesRootReference = m_document[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRootReference != null)
                {
                    namesRoot = ResolveReference(namesRootReference, m_securityHandler) as PdfCosDictionary;
                    if (namesRoot != null)
                    {
                        m_document[PdfNames.Names] = namesRoot;
                    }
                }
            }

            if (namesRoot != null)
            {
                PdfCosDictionary javaScriptNameTree = namesRoot[PdfNames.JavaScript] as PdfCosDictionary;
                if (javaScriptNameTree == null)
                {
                    PdfCosIndirectReference javaScriptNameTreeReference = namesRoot[PdfNames.JavaScript] as PdfCosIndirectReference;
                    if (javaScriptNameTreeReference != null)
                    {
                        javaScriptNameTree = ResolveReference(javaScriptNameTreeReference, m_securityHandler) as PdfCosDictionary;
                    }
                }

                if (javaScriptNameTree != null)
                {
                    namesRoot[PdfNames.JavaScript] = javaScriptNameTree;
                    ContainerizeNestedDictionaries(javaScriptNameTree, true);
                }
            }
        }

        /// <summary>
        /// Same steps as ReadJavaScriptNameTree, applied to the /EmbeddedFiles name tree: /Names
        /// and the tree are each resolved and stored back, then the tree is inlined with object
        /// numbers cleared.
        /// </summary>
        internal void ReadEmbeddedFilesNameTree()
        {
            PdfCosDictionary namesRoot = m_document[PdfNames.Names] as PdfCosDictionary;
            if (namesRoot == null)
            {
                PdfCosIndirectReference namesRootReference = m_document[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRootReference != null)
                {
                    namesRoot = ResolveReference(namesRootReference, m_securityHandler) as PdfCosDictionary;
                    if (namesRoot != null)
                    {
                        m_document[PdfNames.Names] = namesRoot;
                    }
                }
            }

            if (namesRoot != null)
            {
                PdfCosDictionary embeddedFilesNameTree = namesRoot[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (embeddedFilesNameTree == null)
                {
                    PdfCosIndirectReference embeddedFilesNameTreeReference = namesRoot[PdfNames.EmbeddedFiles] as PdfCosIndirectReference;
                    if (embeddedFilesNameTreeReference != null)
                    {
                        embeddedFilesNameTree = ResolveReference(embeddedFilesNameTreeReference, m_securityHandler) as PdfCosDictionary;
                    }
                }

                if (embeddedFilesNameTree != null)
                {
                    namesRoot[PdfNames.EmbeddedFiles] = embeddedFilesNameTree;
                    ContainerizeNestedDictionaries(embeddedFilesNameTree, true);
                }
            }
        }

        /// <summary>
        /// Same steps as ReadJavaScriptNameTree, applied to the /Dests name tree of named
        /// destinations.
        /// </summary>
        internal void ReadDestsNameTree()
        {
            PdfCosDictionary namesRoot = m_document[PdfNames.Names] as PdfCosDictionary;
            if (namesRoot == null)
            {
                PdfCosIndirectReference namesRootReference = m_document[PdfNames.Names] as PdfCosIndirectReference;
                if (namesRootReference != null)
                {
                    namesRoot = ResolveReference(namesRootReference, m_securityHandler) as PdfCosDictionary;
                    if (namesRoot != null)
                    {
                        m_document[PdfNames.Names] = namesRoot;
                    }
                }
            }

            if (namesRoot != null)
            {
                PdfCosDictionary destsNameTree = namesRoot[PdfNames.Dests] as PdfCosDictionary;
                if (destsNameTree == null)
                {
                    PdfCosIndirectReference destsNameTreeReference = namesRoot[PdfNames.Dests] as PdfCosIndirectReference;
                    if (destsNameTreeReference != null)
                    {
                        destsNameTree = ResolveReference(destsNameTreeReference, m_securityHandler) as PdfCosDictionary;
                    }
                }

                if (destsNameTree != null)
                {
                    namesRoot[PdfNames.Dests] = destsNameTree;
                    ContainerizeNestedDictionaries(destsNameTree, true);
                }
            }
        }

        /// <summary>
        /// Resolves one level of a page's entries, in place, on the page node found by GetPage. The
        /// page number is zero-based and bounded by the root /Count.
        /// </summary>
        internal PdfCosDictionary ResolvePage(int pageNumber, bool includeAnnotations, bool filterResources)
        {

            if (pageNumber < 0 || pageNumber >= m_pageRootCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = GetPage(pageNumber);

            // Keys is taken as an array before the loop, so replacing entries inside the loop does
            // not disturb the iteration.
            string[] keys = page.Keys;
            foreach (string key in keys)
            {
                switch (key)
                {
                    // Annotations are inlined only when requested. The continue skips the key
                    // entirely, so an indirect /Annots stays a reference.
                    case "/Annots":
                        if (includeAnnotations == false)
                        {
                            continue;
                        }

                        ContainerizeNestedDictionaries(page[PdfNames.Annots], false);
                        break;

                    // Applies only when filterResources is set and /Contents is an indirect
                    // reference resolving to a Cos-typed object. The cached object is dropped so
                    // the next resolution parses it fresh, and /Contents becomes a one-element
                    // array holding the original reference.
                    case "/Contents":
                        if (filterResources == false)
                        {
                            continue;
                        }

                        PdfCosObject contentsObj = page[PdfNames.Contents];
                        if (contentsObj.Type != PdfCosObjectType.IndirectReference)
                        {
                            continue;
                        }

                        PdfCosIndirectReference contentsRef = contentsObj as PdfCosIndirectReference;

                        long contentsDescriptor = contentsRef.ObjectNumber;

                        contentsObj = ResolveReference(contentsRef, m_securityHandler);

                        if (contentsObj.Type != PdfCosObjectType.Cos)
                        {
                            continue;
                        }

                        m_objectDesciptorTable[contentsDescriptor].ResolvedObject = null;
                        PdfCosArray contentsArray = new PdfCosArray();
                        contentsArray.Add(contentsRef);
                        page[PdfNames.Contents] = contentsArray;
                        break;

                    // /Resources is resolved and stored back. The six listed resource categories
                    // are resolved one level; their own entries stay as they were.
                    case "/Resources":
                        PdfCosObject resources = page[PdfNames.Resources];

                        if (resources.Type == PdfCosObjectType.IndirectReference)
                        {
                            resources = ResolveReference(resources as PdfCosIndirectReference, m_securityHandler);
                        }

                        if (resources == null)
                        {
                            continue;
                        }

                        page[PdfNames.Resources] = resources;

                        PdfCosDictionary resourcesDictionary = resources as PdfCosDictionary;

                        PdfCosIndirectReference fontReference = resourcesDictionary[PdfNames.Font] as PdfCosIndirectReference;
                        if (fontReference != null)
                        {
                            resourcesDictionary[PdfNames.Font] = ResolveReference(fontReference, m_securityHandler);
                        }

                        PdfCosIndirectReference xobjectReference = resourcesDictionary[PdfNames.XObject] as PdfCosIndirectReference;
                        if (xobjectReference != null)
                        {
                            resourcesDictionary[PdfNames.XObject] = ResolveReference(xobjectReference, m_securityHandler);
                        }

                        PdfCosIndirectReference colorSpaceReference = resourcesDictionary[PdfNames.ColorSpace] as PdfCosIndirectReference;
                        if (colorSpaceReference != null)
                        {
                            resourcesDictionary[PdfNames.ColorSpace] = ResolveReference(colorSpaceReference, m_securityHandler);
                        }

                        PdfCosIndirectReference patternReference = resourcesDictionary[PdfNames.Pattern] as PdfCosIndirectReference;
                        if (patternReference != null)
                        {
                            resourcesDictionary[PdfNames.Pattern] = ResolveReference(patternReference, m_securityHandler);
                        }

                        PdfCosIndirectReference shadingReference = resourcesDictionary[PdfNames.Shading] as PdfCosIndirectReference;
                        if (shadingReference != null)
                        {
                            resourcesDictionary[PdfNames.Shading] = ResolveReference(shadingReference, m_securityHandler);
                        }

                        PdfCosIndirectReference propertiesReference = resourcesDictionary[PdfNames.Properties] as PdfCosIndirectReference;
                        if (propertiesReference != null)
                        {
                            resourcesDictionary[PdfNames.Properties] = ResolveReference(propertiesReference, m_securityHandler);
                        }

                        // The resources and the page are marked unmodified after these
                        // substitutions so they do not count as edits.
                        resourcesDictionary.IsModified = false;

                        break;

                    // Any other indirect entry, such as /Parent or /MediaBox, is replaced by its
                    // resolved object.
                    default:

                        PdfCosObject pageEntryObj = page[key];
                        if (pageEntryObj.Type == PdfCosObjectType.IndirectReference)
                        {
                            pageEntryObj = ResolveReference(pageEntryObj as PdfCosIndirectReference, m_securityHandler);
                            page[key] = pageEntryObj;
                        }

                        break;
                }
            }

            page.IsModified = false;

            return page;
        }

        /// <summary>
        /// Returns the page with /Resources and the page boxes filled in from ancestors when the
        /// page lacks them. With includeAnnotations set, it returns a copy of the page whose nested
        /// references are inlined.
        /// </summary>
        internal PdfCosDictionary GetPageWithInheritedEntries(int pageNumber, bool includeAnnotations, bool filterResources)
        {
            if (pageNumber < 0 || pageNumber >= m_pageRootCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            CrossReferenceEntry[] savedOTE = m_objectDesciptorTable;

            // Only when annotations are included and resources are not filtered is the table
            // swapped for a copy, each entry cloned by the CrossReferenceEntry copy constructor.
            // Objects resolved during this call are then cached in the copy and discarded when
            // savedOTE is restored at the end.
            if (includeAnnotations == true && filterResources == false)
            {
                CrossReferenceEntry[] changedOTE = new CrossReferenceEntry[m_objectDesciptorTable.Length];
                for (int i = 0; i < changedOTE.Length; i++)
                {
                    if (m_objectDesciptorTable[i] == null)
                    {
                        continue;
                    }

                    changedOTE[i] = new CrossReferenceEntry(m_objectDesciptorTable[i]);
                }
                m_objectDesciptorTable = changedOTE;
            }

            PdfCosDictionary page = GetPage(pageNumber);

            // Inherited entries are copied onto the page node before any copying, so the copy made
            // below contains them too.
            GetPageResources(page);

            if (includeAnnotations == true)
            {
                long originalObjectNumber = (page as PdfCosDictionaryContainer).OriginalObjectNumber;
                // The copy keeps the page's original object number. Inlining it with
                // replaceIndirectWithContainers true gives every nested container FileObjectNumber
                // 0 and marks it modified.
                page = PageCopier.CopyPage(page);
                (page as PdfCosDictionaryContainer).OriginalObjectNumber = originalObjectNumber;
                ContainerizeNestedDictionaries(page, true);
            }

            // The five boxes are looked up in ancestors separately. Each one is copied only if the
            // page lacks it and an ancestor has it as an array.
            RemoveBoundingBox(page, PdfNames.MediaBox);
            RemoveBoundingBox(page, PdfNames.CropBox);
            RemoveBoundingBox(page, PdfNames.TrimBox);
            RemoveBoundingBox(page, PdfNames.BleedBox);
            RemoveBoundingBox(page, PdfNames.ArtBox);

            // Restores the table saved at the start. When no copy was swapped in, this assigns the
            // same array back.
            m_objectDesciptorTable = savedOTE;

            return page;
        }

        /// <summary>
        /// When the page lacks boundingBoxName, copies the nearest ancestor's value onto it; a page
        /// that has its own box is left unchanged. The ancestor's array object is placed on the
        /// page as it is. For example, a page under a /Pages node with /MediaBox [0 0 612 792] gets
        /// that same array.
        /// </summary>
        void RemoveBoundingBox(PdfCosDictionary page, PdfCosName boundingBoxName)
        {
            if (page[boundingBoxName] == null)
            {
                PdfCosArray boundingBoxArray = null;
                if (page[PdfNames.Parent] != null)
                {
                    // First walk: follows /Parent references through objects already cached in the
                    // table, without parsing anything. It stops at an uncached or non-dictionary
                    // parent, or at the first ancestor that has the box as a direct array.
                    PdfCosIndirectReference parentRef = page[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentRef != null)
                    {
                        CrossReferenceEntry parentObjectDescriptor = m_objectDesciptorTable[parentRef.ObjectNumber];
                        if (parentObjectDescriptor == null)
                        {
                            break;
                        }

                        PdfCosDictionary parent = parentObjectDescriptor.ResolvedObject as PdfCosDictionary;
                        if (parent == null)
                        {
                            break;
                        }

                        boundingBoxArray = parent[boundingBoxName] as PdfCosArray;
                        if (boundingBoxArray != null)
                        {
                            break;
                        }

                        parentRef = parent[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    // Second walk: used when /Parent is already a direct dictionary, as after
                    // RemoveUnreferencedPages. It starts a fresh search, so its result replaces
                    // any result from the first walk.
                    PdfCosDictionary parentDictionary = page[PdfNames.Parent] as PdfCosDictionary;
                    while (parentDictionary != null)
                    {
                        boundingBoxArray = parentDictionary[boundingBoxName] as PdfCosArray;
                        if (boundingBoxArray == null)
                        {
                            PdfCosIndirectReference boundingBoxArrayRef = parentDictionary[boundingBoxName] as PdfCosIndirectReference;
                            if (boundingBoxArrayRef != null)
                            {
                                CrossReferenceEntry boundingBoxDescriptor = m_objectDesciptorTable[boundingBoxArrayRef.ObjectNumber];
                                if (boundingBoxDescriptor == null)
                                {
                                    break;
                                }

                                if (boundingBoxDescriptor.ResolvedObject == null)
                                {
                                    // A box stored as an indirect array is parsed and cached here.
                                    // Under GetPageWithInheritedEntries' swapped table, that cache
                                    // entry is discarded afterwards.
                                    boundingBoxDescriptor.ResolvedObject = ResolveReference(boundingBoxArrayRef, m_securityHandler) as PdfCosArray;
                                }
                                boundingBoxArray = boundingBoxDescriptor.ResolvedObject as PdfCosArray;
                            }
                        }

                        if (boundingBoxArray != null)
                        {
                            break;
                        }

                        parentDictionary = parentDictionary[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (boundingBoxArray != null)
                {
                    // Only a found array is copied. With no ancestor box, the page stays without
                    // the entry.
                    page[boundingBoxName] = boundingBoxArray;
                }
            }
        }

        /// <summary>
        /// Fills a missing /Resources from the nearest ancestor that has a direct /Resources
        /// dictionary. It uses the same two walks as RemoveBoundingBox. An ancestor whose
        /// /Resources is an indirect reference does not satisfy either walk, so the search
        /// continues past it.
        /// </summary>
        void GetPageResources(PdfCosDictionary page)
        {
            if (page[PdfNames.Resources] == null)
            {
                PdfCosDictionary resources = null;
                if (page[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentRef = page[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentRef != null)
                    {
                        CrossReferenceEntry parentObjectDescriptor = m_objectDesciptorTable[parentRef.ObjectNumber];
                        if (parentObjectDescriptor == null)
                        {
                            break;
                        }

                        PdfCosDictionary parent = parentObjectDescriptor.ResolvedObject as PdfCosDictionary;
                        if (parent == null)
                        {
                            break;
                        }

                        resources = parent[PdfNames.Resources] as PdfCosDictionary;
                        if (resources != null)
                        {
                            break;
                        }

                        parentRef = parent[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary parentDictionary = page[PdfNames.Parent] as PdfCosDictionary;
                    while (parentDictionary != null)
                    {
                        resources = parentDictionary[PdfNames.Resources] as PdfCosDictionary;
                        if (resources != null)
                        {
                            break;
                        }

                        parentDictionary = parentDictionary[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (resources != null)
                {
                    page[PdfNames.Resources] = resources;
                }
            }

        }

        /// <summary>
        /// Builds a new dictionary holding only /MediaBox, /CropBox, /Rotate, /Contents and
        /// /Resources from the page, whose nested references are then inlined.
        /// </summary>
        internal PdfCosDictionary GetPageContentsCopy(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= m_pageRootCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary pageDictionary = GetPage(pageNumber);

            // Inherited boxes are copied onto the original page node first, so the clone can take
            // them from there. This changes the shared page node as well.
            RemoveBoundingBox(pageDictionary, PdfNames.MediaBox);
            RemoveBoundingBox(pageDictionary, PdfNames.CropBox);

            PdfCosDictionary pageDictionaryClone = new PdfCosDictionary();
            pageDictionaryClone[PdfNames.MediaBox] = pageDictionary[PdfNames.MediaBox];
            pageDictionaryClone[PdfNames.CropBox] = pageDictionary[PdfNames.CropBox];
            pageDictionaryClone[PdfNames.Rotate] = pageDictionary[PdfNames.Rotate];
            pageDictionaryClone[PdfNames.Contents] = pageDictionary[PdfNames.Contents];
            pageDictionaryClone[PdfNames.Resources] = pageDictionary[PdfNames.Resources];

            // The objects placed in the clone are the page's own objects, so inlining with object
            // numbers cleared also changes the containers shared with the page.
            ContainerizeNestedDictionaries(pageDictionaryClone, true);
            RemoveBoundingBox(pageDictionaryClone, PdfNames.MediaBox);
            RemoveBoundingBox(pageDictionaryClone, PdfNames.CropBox);

            return pageDictionaryClone;
        }

        /// <summary>
        /// The parser used for the whole file. Its tokenizer is also used directly by the
        /// cross-reference readers.
        /// </summary>
        internal PdfObjectParser StreamScanner
        {
            get
            {
                return m_streamScanner;
            }
        }

        internal PdfSecurityHandler SecurityHandler
        {
            get
            {
                return m_securityHandler;
            }
        }

        internal string HeaderVersion
        {
            get
            {
                return m_headerVersion;
            }
        }

        /// <summary>
        /// The offset found after "startxref", kept after ReadCrossReference runs.
        /// </summary>
        internal long XrefStmOffset
        {
            get
            {
                return m_xreftStmOffset;
            }
        }

        internal bool XrefStmIsLocated
        {
            get
            {
                return m_xrefStmIsLocated;
            }
        }

        internal CatalogDictionary Document
        {
            get
            {
                return m_document;
            }
        }

        internal PdfCosDictionary OCProperties
        {
            get
            {
                return m_catalog;
            }
        }

        internal PdfCosDictionaryContainer Info
        {
            get
            {
                return m_info;
            }
        }

        /// <summary>
        /// Returns the live table. Callers see later growth only if they read the property again,
        /// because EnsureObjectTableSize replaces the array.
        /// </summary>
        internal CrossReferenceEntry[] ObjectDescriptorTable
        {
            get
            {
                return m_objectDesciptorTable;
            }
        }

        /// <summary>
        /// The list filled by the page-tree passes. Its items may be dictionaries or unresolved
        /// references, depending on which pass added them.
        /// </summary>
        internal List<PdfCosObject> CachedFilteredPages
        {
            get
            {
                return m_cachedFilteredPages;
            }
        }

        /// <summary>
        /// Zero until ReadPageRoot runs.
        /// </summary>
        internal int PageRootCount
        {
            get
            {
                return m_pageRootCount;
            }
        }

        /// <summary>
        /// Length of the table, which includes slot 0 and any null slots. It throws if no
        /// cross-reference section has been read.
        /// </summary>
        internal long ObjectCount
        {
            get
            {
                return m_objectDesciptorTable.Length;
            }
        }

        /// <summary>
        /// Returns true only if the header is present, a positive startxref offset exists, the
        /// whole chain is read, and every 'n' entry's offset lies within the stream. Any failure
        /// returns false and leaves whatever was already read in place.
        /// </summary>
        internal bool ReadCrossReference()
        {
            bool isDocumentValid = false;

            if (ReadHeader() == true)
            {
                m_xreftStmOffset = FindStartXref();

                if (m_xreftStmOffset > 0)
                {
                    if (ReadCrossReferenceChain(m_parseBuffer, m_xreftStmOffset) == true)
                    {
                        isDocumentValid = true;

                        // Checks each in-use entry's offset against the stream length. For
                        // example, an offset of 5000 in a 4000-byte file makes the document
                        // invalid.
                        for (int i = 0; i < m_objectDesciptorTable.Length; i++)
                        {
                            if (m_objectDesciptorTable[i] != null && m_objectDesciptorTable[i].Usage == 'n') // used in file
                            {
                                if (m_objectDesciptorTable[i].ObjectNumber < 0 || m_objectDesciptorTable[i].ObjectNumber >= m_pdfStreamReader.Length)
                                {
                                    isDocumentValid = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return isDocumentValid;
        }

        /// <summary>
        /// Grows the table only; it never shrinks. The first call allocates exactly numberOfObjects
        /// slots. Later calls with a larger size copy the existing entries into a new array, so a
        /// table of 10 asked for 25 keeps slots 0–9 and gets 15 null slots.
        /// </summary>
        private void EnsureObjectTableSize(long numberOfObjects)
        {
            if (m_objectDesciptorTable == null)
            {
                m_objectDesciptorTable = new CrossReferenceEntry[numberOfObjects];
            }
            else
            {
                if (numberOfObjects > m_objectDesciptorTable.Length)
                {
                    CrossReferenceEntry[] changedOTE = new CrossReferenceEntry[numberOfObjects];
                    Array.Copy(m_objectDesciptorTable, 0, changedOTE, 0, m_objectDesciptorTable.Length);
                    m_objectDesciptorTable = changedOTE;
                }
            }
        }

        /// <summary>
        /// Reads the first 1024 bytes into the shared buffer and searches them for "%PDF-". Leading
        /// bytes before the header are allowed. Returns whether the header was found.
        /// </summary>
        internal bool ReadHeader()
        {
            m_pdfStreamReader.Seek(0, SeekOrigin.Begin);
            m_pdfStreamReader.Read(m_parseBuffer, 0, 1024);

            byte[] header = new byte[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' };

            int headerPart = PdfSyntaxHelper.IndexOf(m_parseBuffer, 0, header);

            if (headerPart >= 0)
            {
                // The version is the three bytes after the five-byte marker, decoded as WinAnsi.
                m_headerVersion = WinAnsiEncoding.Instance.GetString(m_parseBuffer, headerPart + 5, 3);
            }

            return headerPart >= 0;
        }

        /// <summary>
        /// Searches the last 4096 bytes, or the whole file if it is shorter, backwards from the
        /// end, so the last "startxref" wins. It returns the number that follows, or -1 if the
        /// keyword is absent. For example, "startxref\n12345\n%%EOF" gives 12345.
        /// </summary>
        internal long FindStartXref()
        {
            byte[] buffer = new byte[4096];
            long startxrefPos = -1;

            long searchStart = m_pdfStreamReader.Length < buffer.Length ? 0 : m_pdfStreamReader.Length - buffer.Length;
            m_pdfStreamReader.Seek(searchStart, SeekOrigin.Begin);

            int length = m_pdfStreamReader.Read(buffer, 0, buffer.Length);
            if (length > 0)
            {
                byte[] signature = new byte[] { (byte)'s', (byte)'t', (byte)'a', (byte)'r', (byte)'t', (byte)'x', (byte)'r', (byte)'e', (byte)'f' };

                // The start index leaves room for the nine-byte keyword, so the comparison never
                // reads past the bytes that were read.
                for (int i = length - signature.Length; i >= 0; i--)
                {
                    if (PdfSyntaxHelper.BytesEqual(buffer, i, signature, 0, signature.Length))
                    {
                        // Moves past the nine keyword bytes, then skips whitespace and collects
                        // the run of digits that follows.
                        i = i + 9;

                        while (i < length && PdfSyntaxHelper.IsWhiteSpace(buffer[i]) == true)
                        {
                            i++;
                        }

                        int startxrefPosStart = i;
                        while (i < length && buffer[i] >= '0' && buffer[i] <= '9')
                        {
                            i++;
                        }

                        startxrefPos = (long)PdfStrings.ParseNumber(buffer, startxrefPosStart, i - startxrefPosStart);
                        break;
                    }
                }
            }

            return startxrefPos;
        }

        /// <summary>
        /// Reads one section, then recursively follows its /XRefStm before its /Prev. Entries fill
        /// only empty slots, so the section read first takes precedence: the newest section over
        /// older /Prev sections, and a hybrid file's /XRefStm over the sections before it.
        /// </summary>
        internal bool ReadCrossReferenceChain(byte[] programBuffer, long offset)
        {
            // A repeated offset returns true without reading again, which ends loops in the chain.
            if (!m_readXrefOffsets.Add(offset))
            {
                return true;
            }

            if (ReadCrossReferenceAt(programBuffer, offset) == false)
            {
                return false;
            }

            // At this point the last trailer in the list is the one the section just read added,
            // because the recursions below have not run yet.
            PdfCosStream trailer = m_pdfTrailers[m_pdfTrailers.Count - 1];

            // Missing keys give -1, and only positive offsets are followed, so an offset of 0 ends
            // the chain.
            long xrefStm = (long)trailer.GetNumberValue("/XRefStm", -1);
            if (xrefStm > 0)
            {
                if (ReadCrossReferenceChain(programBuffer, xrefStm) == false)
                {
                    return false;
                }
            }

            long prev = (long)trailer.GetNumberValue("/Prev", -1);
            if (prev > 0)
            {
                if (ReadCrossReferenceChain(programBuffer, prev) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Leading whitespace is skipped, then the reader steps back one byte so the next parser
        /// sees the first significant character. 'x' means a classic table, and a digit means an "N
        /// G obj" cross-reference stream; anything else returns false.
        /// </summary>
        internal bool ReadCrossReferenceAt(byte[] programBuffer, long offset)
        {
            bool hasReferenceBeenRead = false;
            m_pdfStreamReader.Seek(offset, SeekOrigin.Begin);

            int readbyte = m_pdfStreamReader.ReadByte();
            while (PdfSyntaxHelper.IsWhiteSpace(readbyte))
            {
                readbyte = m_pdfStreamReader.ReadByte();
            }
            m_pdfStreamReader.Seek(-1, SeekOrigin.Current);

            if (readbyte == 'x') // x-ref table
            {
                hasReferenceBeenRead = ExtractCrossReferenceTable(programBuffer);
            }
            else if (readbyte >= '0' && readbyte <= '9') // x-ref stream
            {
                hasReferenceBeenRead = ExtractCrossReferenceStream(programBuffer);
            }

            return hasReferenceBeenRead;
        }

        bool ExtractCrossReferenceTable(byte[] programBuffer)
        {
            byte[] xref = new byte[] { (byte)'x', (byte)'r', (byte)'e', (byte)'f' };

            // The first line must contain "xref"; otherwise the section is rejected before any
            // entry is read.
            m_pdfStreamReader.ReadLine(programBuffer);
            if (PdfSyntaxHelper.IndexOf(programBuffer, 0, xref) == -1)
            {
                return false;
            }

            int tokenDescriptor;
            PdfTokenType token;

            while (true)
            {
                m_streamScanner.Tokenizer.SkipWhitespace();

                // Subsections repeat while the next non-whitespace byte is a digit. The loop ends
                // at "trailer".
                int nextToken = m_pdfStreamReader.Peek();
                if (nextToken < '0' || nextToken > '9')
                {
                    break;
                }

                // start and length
                tokenDescriptor = m_streamScanner.Tokenizer.ReadToken(programBuffer, out token);
                if (token != PdfTokenType.Number)
                {
                    return false;
                }
                int start = (int)PdfStrings.ParseNumber(programBuffer, 0, tokenDescriptor);
                tokenDescriptor = m_streamScanner.Tokenizer.ReadToken(programBuffer, out token);
                if (token != PdfTokenType.Number)
                {
                    return false;
                }

                int length = (int)PdfStrings.ParseNumber(programBuffer, 0, tokenDescriptor);

                // Rejects negative values and a start plus count that would overflow int, before
                // they size the table.
                if (start < 0 || length < 0 || start > int.MaxValue - length)
                {
                    return false;
                }

                // Each entry occupies more than one byte, so a count larger than the bytes left in
                // the file cannot be valid. This stops a huge count from allocating the table.
                if (length > m_pdfStreamReader.Length - m_pdfStreamReader.Position)
                {
                    return false;
                }

                // For example, a subsection "0 6" needs slots 0 through 5.
                EnsureObjectTableSize(start + length);

                for (int i = start; i < start + length; i++)
                {
                    // offset
                    tokenDescriptor = m_streamScanner.Tokenizer.ReadToken(programBuffer, out token);
                    if (token != PdfTokenType.Number)
                    {
                        return false;
                    }
                    long offset = (long)PdfStrings.ParseNumber(programBuffer, 0, tokenDescriptor);
                    // generation
                    tokenDescriptor = m_streamScanner.Tokenizer.ReadToken(programBuffer, out token);
                    if (token != PdfTokenType.Number)
                    {
                        return false;
                    }
                    int generation = (int)PdfStrings.ParseNumber(programBuffer, 0, tokenDescriptor);
                    // free/used
                    tokenDescriptor = m_streamScanner.Tokenizer.ReadToken(programBuffer, out token);
                    // The third token's first byte is the entry type, 'n' or 'f'. Its token type
                    // is not checked.
                    char type = (char)programBuffer[0];
                    // The free-list head "0 65535 f" belongs in slot 0. When a subsection declared
                    // to start at 1 begins with it, the head is stored in slot 0 and the following
                    // entries continue from slot 1.
                    if (offset == 0 && generation == 65535 && type == 'f' && i == 1)
                    {
                        i = 0;
                    }

                    // Slots already filled by a newer section keep their entry, which is why the
                    // chain is read newest first.
                    if (m_objectDesciptorTable[i] == null)
                    {
                        m_objectDesciptorTable[i] = new CrossReferenceEntry(offset, generation, type);
                    }
                }
            }

            // trailer
            tokenDescriptor = m_streamScanner.Tokenizer.ReadToken(programBuffer, out token);
            // After the entries must come the "trailer" keyword and then "<<". Otherwise the
            // section is rejected.
            if (token != PdfTokenType.Trailer)
            {
                return false;
            }

            // dictionary
            tokenDescriptor = m_streamScanner.Tokenizer.ReadToken(programBuffer, out token);
            if (token != PdfTokenType.DictionaryStart)
            {
                return false;
            }

            PdfCosDictionary dictionary = m_streamScanner.ParseDictionary(programBuffer, 0, 0) as PdfCosDictionary;
            if (dictionary == null)
            {
                return false;
            }

            // Converted to a stream object so that classic trailers and cross-reference streams
            // share the m_pdfTrailers list.
            PdfCosStream stream = dictionary.ToStream();
            m_pdfTrailers.Add(stream);

            return true;
        }

        /// <summary>
        /// Parses the "N G obj" stream at the current position and uses its dictionary as this
        /// section's trailer. Entries are decoded from its data according to /W and /Index. Returns
        /// the result of the last subsection read.
        /// </summary>
        internal bool ExtractCrossReferenceStream(byte[] programBuffer)
        {
            bool hasReferenceBeenRead = false;

            PdfCosStream xrefStream = m_streamScanner.ParseObject(programBuffer) as PdfCosStream;
            if (xrefStream != null)
            {
                m_xrefStmIsLocated = true;
                m_pdfTrailers.Add(xrefStream);

                // The table is sized from /Size, and a negative /Size rejects the section.
                int size = xrefStream.GetIntValue("/Size", 0);
                if (size < 0)
                {
                    return false;
                }

                EnsureObjectTableSize(size);

                // The table is also made large enough to hold the cross-reference stream's own
                // object number, which may lie beyond /Size.
                if (xrefStream.FileObjectNumber >= m_objectDesciptorTable.Length)
                {
                    EnsureObjectTableSize(xrefStream.FileObjectNumber + 1);
                }

                // Without /W no entries are read and the method returns false, although the stream
                // has already been added as a trailer.
                PdfCosArray wArray = xrefStream["/W"] as PdfCosArray;
                if (wArray != null)
                {
                    int type;
                    int offset;
                    int generation;

                    // Byte widths of the three fields of each entry. For example, /W [1 2 1] means
                    // 4 bytes per entry.
                    type = wArray.GetElementAsInt(0);
                    offset = wArray.GetElementAsInt(1);
                    generation = wArray.GetElementAsInt(2);

                    // The decoded data is read sequentially across all subsections, so they must
                    // be processed in /Index order.
                    PdfBlockStream stm = xrefStream.DecodedStream as PdfBlockStream;

                    // Without /Index the stream describes objects 0 through /Size−1 in a single
                    // run.
                    PdfCosArray indexArray = xrefStream["/Index"] as PdfCosArray;
                    if (indexArray == null)
                    {
                        hasReferenceBeenRead = ReadCrossReferenceStreamEntries(stm, 0, size, type, offset, generation);
                    }
                    else
                    {
                        // /Index holds (start, count) pairs, and each pair is bounds-checked and
                        // sized before its entries are read.
                        for (int i = 0; i < indexArray.Length; i += 2)
                        {
                            int start = indexArray.GetElementAsInt(i);
                            int length = indexArray.GetElementAsInt(i + 1);

                            if (start < 0 || length < 0 || start > int.MaxValue - length)
                            {
                                return false;
                            }

                            EnsureObjectTableSize(start + length);

                            hasReferenceBeenRead = ReadCrossReferenceStreamEntries(stm, start, length, type, offset, generation);
                        }
                    }
                }
            }

            return hasReferenceBeenRead;
        }

        /// <summary>
        /// Reads length entries for objects index to index+length−1 from the decoded
        /// cross-reference data. Each field is read big-endian with the byte width given. Returns
        /// false if the range does not fit the table.
        /// </summary>
        internal bool ReadCrossReferenceStreamEntries(PdfBlockStream xrefStm, int index, int length, int type, int offset, int generation)
        {
            int i;
            int fieldType = 0;
            int fieldOffset = 0;
            int fieldGeneration = 0;

            // The range must lie entirely inside the table, so the slot writes below cannot go out
            // of bounds.
            if (index < 0 || length < 0 || index > int.MaxValue - length || index + length > m_objectDesciptorTable.Length)
            {
                return false;
            }

            for (int j = index; j < index + length; j++)
            {
                // Fields are read for every entry, even for slots that are already filled, so the
                // reader stays aligned with the next entry.
                fieldType = fieldOffset = fieldGeneration = 0;

                // Accumulates bytes high-order first. For example, /W [1 2 1] with bytes 01 00 2A
                // 00 gives type 1, offset 42 and generation 0.
                for (i = 0; i < type; i++)
                {
                    fieldType = (fieldType << 8) + xrefStm.ReadByte();
                }

                for (i = 0; i < offset; i++)
                {
                    fieldOffset = (fieldOffset << 8) + xrefStm.ReadByte();
                }

                for (i = 0; i < generation; i++)
                {
                    fieldGeneration = (fieldGeneration << 8) + xrefStm.ReadByte();
                }

                if (m_objectDesciptorTable[j] == null)
                {
                    // A type field of zero width defaults to type 1, meaning in use. Types 0, 1
                    // and 2 map to 'f', 'n' and 'o', and any other type maps to '\0', which the
                    // resolvers ignore.
                    int t = (type == 0) ? 1 : fieldType;
                    char usageState;
                    switch (t)
                    {
                        case 0:
                            usageState = 'f';
                            break;
                        case 1:
                            usageState = 'n';
                            break;
                        case 2:
                            usageState = 'o';
                            break;
                        default:
                            usageState = '\0';
                            break;
                    }

                    // A zero-width field yields 0. For type 2 entries, the offset field carries
                    // the containing object stream's number, which later code reads as
                    // ObjectNumber.
                    long off = (offset == 0) ? 0 : fieldOffset;
                    int gen = (generation == 0) ? 0 : fieldGeneration;

                    m_objectDesciptorTable[j] = new CrossReferenceEntry(off, gen, usageState);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the catalog wrapper from the object already cached for /Root, without parsing
        /// anything, so it expects LoadAllObjects or an earlier resolution. Unlike ReadCatalog, it
        /// does not wrap the object in a container, copy object numbers, or throw when the root is
        /// missing.
        /// </summary>
        internal void ReadCatalogFromObjectTable()
        {
            PdfCosDictionary trailerDictionary = m_pdfTrailers[0];
            PdfCosIndirectReference rootReference = trailerDictionary[PdfNames.Root] as PdfCosIndirectReference;
            if (rootReference != null)
            {
                CrossReferenceEntry rootObjectDescriptor = ObjectDescriptorTable[rootReference.ObjectNumber];
                m_document = new CatalogDictionary(rootObjectDescriptor.ResolvedObject as PdfCosDictionary);
            }
        }

        /// <summary>
        /// Returns the cached object for the reference, parsing and caching it first if needed. The
        /// generation number is ignored. Object 0, numbers outside the table and null slots return
        /// null, and so does an entry with an unknown Usage.
        /// </summary>
        internal PdfCosObject ResolveReference(PdfCosIndirectReference reference, PdfSecurityHandler securityHandler)
        {
            PdfCosObject obj = null;

            long descriptor = reference.ObjectNumber;
            if (descriptor > 0 && descriptor < m_objectDesciptorTable.Length)
            {
                CrossReferenceEntry objDescriptor = m_objectDesciptorTable[descriptor];
                if (objDescriptor != null)
                {
                    obj = objDescriptor.ResolvedObject;
                    if (obj == null)
                    {
                        switch (objDescriptor.Usage)
                        {
                            case 'n': // is used in file

                                // For 'n' entries, ObjectNumber is the byte offset of the object
                                // in the file.
                                m_pdfStreamReader.Seek(objDescriptor.ObjectNumber, SeekOrigin.Begin);
                                obj = m_streamScanner.ParseObject(m_parseBuffer);

                                PdfCosStream stream = obj as PdfCosStream;
                                // When the stream's data was left unread because /Length is
                                // indirect, the length is resolved recursively and the data is
                                // read now. If the length does not resolve to a number, the data
                                // stays unread.
                                if (stream != null && stream.DataOffset > 0 && stream.InternalStream == null)
                                {
                                    PdfCosIndirectReference lenghtReference = stream[PdfNames.Length] as PdfCosIndirectReference;
                                    if (lenghtReference != null)
                                    {
                                        PdfCosNumber length = ResolveReference(lenghtReference, securityHandler) as PdfCosNumber;
                                        if (length != null)
                                        {
                                            // Resolving the length may have moved the shared
                                            // reader, so it seeks back to the stream's data before
                                            // reading.
                                            m_pdfStreamReader.Seek(stream.DataOffset, SeekOrigin.Begin);
                                            stream.InternalStream = m_streamScanner.ReadStreamData((int)length.Value, (int)stream.FileObjectNumber, (int)stream.GenerationNumber, securityHandler, m_parseBuffer);
                                        }
                                    }
                                }

                                break;

                            // The containing stream, object number ObjectNumber with generation 0,
                            // is itself resolved and cached. Every object in it is then loaded,
                            // and the requested one is read back from its table slot.
                            case 'o': // in object stream
                                {
                                    PdfCosIndirectReference objectStreamReference = new PdfCosIndirectReference((int)objDescriptor.ObjectNumber, 0);
                                    PdfCosStream objectStream = ResolveReference(objectStreamReference, securityHandler) as PdfCosStream;

                                    LoadObjectStream(objectStream, (int)descriptor);

                                    obj = m_objectDesciptorTable[descriptor].ResolvedObject;

                                    PdfCosDictionary dictionary = obj as PdfCosDictionary;
                                    if (dictionary != null)
                                    {
                                        // A dictionary from an object stream has no object header
                                        // of its own, so it is wrapped in a container that carries
                                        // its object number, matching what 'n' objects get from
                                        // the parser.
                                        PdfCosDictionaryContainer dictionaryContainer = new PdfCosDictionaryContainer(dictionary);
                                        dictionaryContainer.FileObjectNumber = descriptor;
                                        dictionaryContainer.OriginalObjectNumber = descriptor;
                                        m_objectDesciptorTable[descriptor].ResolvedObject = dictionaryContainer;
                                        obj = dictionaryContainer;
                                    }
                                }
                                break;

                            // A free object resolves to PdfCosNull rather than null, so callers
                            // see a value and the slot is marked as resolved.
                            case 'f': // unused
                                obj = PdfCosNull.Instance;
                                break;
                        }

                        // Caches the result so later references reuse the same object instance.
                        // For 'o' dictionaries this stores the container again.
                        objDescriptor.ResolvedObject = obj;
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Parses every object in an object stream into the table. The decoded data starts with /N
        /// pairs of "object-number offset", and each object's value begins at /First plus its
        /// offset. For example, with /First 20 and pairs "12 0 13 35", object 12 is parsed at byte
        /// 20 and object 13 at byte 55.
        /// </summary>
        void LoadObjectStream(PdfCosStream objectStream, int descriptor)
        {
            int n = objectStream.GetIntValue("/N", 0);
            int first = objectStream.GetIntValue("/First", 0);
            int[] objectNumber = new int[n];
            int[] objectOffset = new int[n];

            PdfBlockStream decodedStream = objectStream.DecodedStream as PdfBlockStream;

            PdfObjectParser streamScanner = new PdfObjectParser(decodedStream);

            PdfTokenType token;

            // A pair whose token is not a number leaves 0 in its slot, and the range check below
            // then throws for object 0.
            for (int i = 0; i < n; i++)
            {
                int tokenDescriptor = streamScanner.Tokenizer.ReadToken(m_parseBuffer, out token);
                if (token == PdfTokenType.Number)
                {
                    objectNumber[i] = (int)PdfStrings.ParseNumber(m_parseBuffer, 0, tokenDescriptor);
                }

                tokenDescriptor = streamScanner.Tokenizer.ReadToken(m_parseBuffer, out token);
                if (token == PdfTokenType.Number)
                {
                    objectOffset[i] = (int)PdfStrings.ParseNumber(m_parseBuffer, 0, tokenDescriptor);
                }
            }

            // Numbers outside 1 to Length−1 throw PdfInvalidDataException, which stops the whole
            // load rather than skipping one object.
            for (int i = 0; i < n; i++)
            {
                if (objectNumber[i] < 1 || objectNumber[i] >= m_objectDesciptorTable.Length)
                {
                    throw new PdfInvalidDataException(string.Format("Object {0} is out of range (1..{1})", objectNumber[i], m_objectDesciptorTable.Length - 1));
                }

                decodedStream.Seek(first + objectOffset[i], SeekOrigin.Begin);
                PdfCosObject obj = streamScanner.ParseValue(m_parseBuffer, objectNumber[i]);

                // check if object related to reference
                if (m_objectDesciptorTable[objectNumber[i]].Usage == 'o' && m_objectDesciptorTable[objectNumber[i]].ObjectNumber == objectStream.FileObjectNumber)
                {
                    // Stored only when the table still places the object in this stream, so an
                    // object that a newer section moved elsewhere is not overwritten. Objects
                    // already cached from this stream are replaced by the newly parsed ones.
                    m_objectDesciptorTable[objectNumber[i]].ResolvedObject = obj;
                }
            }
        }

        /// <summary>
        /// Replaces indirect references inside every cached dictionary and array with the objects
        /// they resolve to. Objects that get cached during the loop are visited later only if their
        /// slot comes after the current index.
        /// </summary>
        internal void ResolveAllReferences()
        {
            for (int i = 0; i < m_objectDesciptorTable.Length; i++)
            {
                if (m_objectDesciptorTable[i] != null && m_objectDesciptorTable[i].ResolvedObject != null)
                {
                    switch (m_objectDesciptorTable[i].ResolvedObject.Type)
                    {
                        case PdfCosObjectType.Cos:
                        case PdfCosObjectType.Dictionary:
                            ResolveReferenceTable(m_objectDesciptorTable[i].ResolvedObject as PdfCosDictionary);
                            break;
                        case PdfCosObjectType.Array:
                            ResolveReferenceTable(m_objectDesciptorTable[i].ResolvedObject as PdfCosArray);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// References are resolved one level, and unresolvable ones become PdfCosNull. Only direct
        /// nested dictionaries and arrays are recursed into, and resolved targets are not, so
        /// reference cycles cannot make this loop.
        /// </summary>
        void ResolveReferenceTable(PdfCosDictionary dictionary)
        {
            string[] keys = dictionary.Keys;
            foreach (string key in keys)
            {
                switch (dictionary[key].Type)
                {
                    case PdfCosObjectType.IndirectReference:

                        PdfCosObject obj = ResolveReference(dictionary[key] as PdfCosIndirectReference, m_securityHandler);
                        if (obj == null)
                        {
                            obj = PdfCosNull.Instance;
                        }

                        dictionary[key] = obj;

                        break;
                    case PdfCosObjectType.Dictionary:
                        ResolveReferenceTable(dictionary[key] as PdfCosDictionary);
                        break;
                    case PdfCosObjectType.Array:
                        ResolveReferenceTable(dictionary[key] as PdfCosArray);
                        break;
                }
            }
        }

        /// <summary>
        /// The array form of the same replacement: references become resolved objects or
        /// PdfCosNull, and direct nested dictionaries and arrays are recursed into.
        /// </summary>
        void ResolveReferenceTable(PdfCosArray array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                switch (array[i].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject obj = ResolveReference(array[i] as PdfCosIndirectReference, m_securityHandler);
                        if (obj == null)
                        {
                            obj = PdfCosNull.Instance;
                        }

                        array[i] = obj;

                        break;
                    case PdfCosObjectType.Dictionary:
                        ResolveReferenceTable(array[i] as PdfCosDictionary);
                        break;
                    case PdfCosObjectType.Array:
                        ResolveReferenceTable(array[i] as PdfCosArray);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the page's zero-based position in tree order, or -1 if the original object
        /// number was not recorded by a page-tree pass.
        /// </summary>
        internal int GetPageIndex(long originalPageNumber)
        {
            return m_validatedIndirectObjects.IndexOf(originalPageNumber);
        }

        /// <summary>
        /// Finds the zero-based page pageNumber under the /Pages root by counting leaves
        /// depth-first. It returns null when a Kids array along the path is missing.
        /// </summary>
        internal PdfCosDictionary GetPage(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= m_pageRootCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary page = null;

            PdfCosDictionary pageRoot = m_document[PdfNames.Pages] as PdfCosDictionary;

            int pageCounter = 0;

            page = FindPageNode(pageRoot, pageNumber, ref pageCounter);

            return page;
        }

        PdfCosDictionary FindPageNode(PdfCosDictionary pageNode, int pageNumber, ref int pageCounter)
        {
            // A node counts as a leaf if its /Type is /Page or it has no /Kids entry. The leaf is
            // returned when the running counter equals the target.
            if ((pageNode.GetStringValue("/Type", "") == "/Page") || (pageNode[PdfNames.Kids] == null))
            {
                if (pageCounter == pageNumber)
                {
                    return pageNode;
                }
            }

            // Leaves default to a count of 1, so a non-matching leaf just advances the counter by
            // one. An intermediate node is descended into only when the target falls within
            // [pageCounter, pageCounter+Count).
            int count = pageNode.GetIntValue("/Count", 1);
            if (pageNumber >= pageCounter && pageNumber < pageCounter + count)
            {
                PdfCosArray kidsArray = pageNode[PdfNames.Kids] as PdfCosArray;
                if (kidsArray == null)
                {
                    PdfCosIndirectReference kidsArrayReference = pageNode[PdfNames.Kids] as PdfCosIndirectReference;
                    if (kidsArrayReference != null)
                    {
                        kidsArray = ResolveReference(kidsArrayReference, m_securityHandler) as PdfCosArray;
                    }
                }

                if (kidsArray == null)
                {
                    return null;
                }

                PdfCosDictionary kid = null;

                for (int i = 0; i < kidsArray.Length; i++)
                {
                    kid = kidsArray[i] as PdfCosDictionary;
                    if (kid == null)
                    {
                        PdfCosIndirectReference kidRef = kidsArray[i] as PdfCosIndirectReference;
                        if (kidRef != null)
                        {
                            kid = ResolveReference(kidRef, m_securityHandler) as PdfCosDictionary;
                        }
                    }

                    kid = FindPageNode(kid, pageNumber, ref pageCounter);

                    if (kid != null)
                    {
                        return kid;
                    }
                }
            }
            else
            {
                // Skips a whole subtree. For example, with the root's kids A (/Count 3) and B
                // (/Count 2) and target 4, A moves the counter to 3; inside B the first leaf moves
                // it to 4, and the second leaf is returned.
                pageCounter = pageCounter + count;
            }

            return null;
        }

        /// <summary>
        /// Inlines the whole tree under treeParent without recursion, using an explicit stack.
        /// Indirect references in dictionaries and arrays are replaced by their resolved objects,
        /// and only newly resolved or plain nested dictionaries and arrays are pushed. Entries that
        /// already hold a container are not descended again, so reference cycles terminate.
        /// </summary>
        void ContainerizeNestedDictionaries(PdfCosObject treeParent, bool replaceIndirectWithContainers)
        {
            Stack<PdfCosObject> objStack = new Stack<PdfCosObject>();
            objStack.Push(treeParent);

            while (objStack.Count > 0)
            {
                PdfCosObject obj = objStack.Pop();

                switch (obj.Type)
                {
                    case PdfCosObjectType.Cos:
                    case PdfCosObjectType.Dictionary:
                        if (obj.Type == PdfCosObjectType.Cos)
                        {
                            // With the flag set, every container popped gets FileObjectNumber 0
                            // and is marked modified.
                            if (replaceIndirectWithContainers == true)
                            {
                                (obj as PdfCosDictionaryContainer).FileObjectNumber = 0;
                                (obj as PdfCosDictionaryContainer).IsModified = true;
                            }
                        }

                        PdfCosDictionary dict = obj as PdfCosDictionary;

                        string[] keys = dict.Keys;
                        for (int i = 0; i < keys.Length; i++)
                        {
                            obj = dict[keys[i]];
                            PdfCosObjectType type = obj.Type;

                            // A reference is replaced by its target. An unresolvable reference is
                            // left as it is and is not descended into.
                            if (type == PdfCosObjectType.IndirectReference)
                            {
                                obj = ResolveReference(obj as PdfCosIndirectReference, m_securityHandler);

                                if (obj != null)
                                {
                                    PdfCosObject refObj = dict[keys[i]];

                                    type = obj.Type;

                                    dict[keys[i]] = obj;

                                    if (obj.Type == PdfCosObjectType.Cos)
                                    {
                                        obj = obj as PdfCosDictionaryContainer;
                                        type = PdfCosObjectType.Dictionary;
                                        PdfCosDictionary objDict = obj as PdfCosDictionary;
                                        string objType = objDict.GetStringValue("/Type", "");

                                        // Page and page-tree nodes reached through a dictionary
                                        // are restored to their reference and not descended into,
                                        // so /Parent, /P or destination links do not pull the page
                                        // tree into the inlined structure.
                                        if (objType == "/Page" || objType == "/Pages")
                                        {
                                            type = PdfCosObjectType.IndirectReference;
                                            dict[keys[i]] = refObj;
                                        }
                                    }
                                }
                            }

                            // Only plain dictionaries, arrays and containers resolved just now are
                            // pushed. A container already present as a value keeps type Cos and is
                            // skipped.
                            if (type == PdfCosObjectType.Array || type == PdfCosObjectType.Dictionary)
                            {
                                objStack.Push(obj);
                            }
                        }

                        dict.IsModified = false;

                        break;

                    case PdfCosObjectType.Array:

                        PdfCosArray array = obj as PdfCosArray;

                        for (int i = 0; i < array.Length; i++)
                        {
                            obj = array[i];
                            PdfCosObjectType type = obj.Type;

                            if (type == PdfCosObjectType.IndirectReference)
                            {
                                obj = ResolveReference(obj as PdfCosIndirectReference, m_securityHandler);

                                if (obj != null)
                                {
                                    // In arrays, a container whose /Type is /Page stays a
                                    // reference and is not descended into, while any other
                                    // container replaces its reference and is pushed.
                                    // Non-container targets always replace the reference.
                                    if (obj.Type == PdfCosObjectType.Cos) // dictionary
                                    {
                                        if ((obj as PdfCosDictionary).GetStringValue("/Type", "") != "/Page")
                                        {
                                            array[i] = obj as PdfCosObject;
                                            type = PdfCosObjectType.Dictionary;
                                        }
                                    }
                                    else
                                    {
                                        type = obj.Type;

                                        array[i] = obj;
                                    }
                                }
                            }

                            if (type == PdfCosObjectType.Array || type == PdfCosObjectType.Dictionary)
                            {
                                objStack.Push(obj);
                            }
                        }

                        // The in-place substitutions set the array's modified flag, and clearing
                        // it keeps them from counting as edits.
                        array.IsModified = false;

                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the table by scanning every token from offset to the end of the file, for use
        /// when the cross-reference data cannot be read. Each "N G obj" records N at the offset
        /// where N began, and later definitions of the same number overwrite earlier ones. Trailer
        /// dictionaries and /XRef stream dictionaries become synthesized trailers. Always returns
        /// true.
        /// </summary>
        internal bool ReconstructCrossReference(long offset)
        {
            m_pdfStreamReader.Position = offset;
            long originalOffset = m_pdfStreamReader.Position;
            m_pdfStreamReader.Read(m_parseBuffer, 0, 1024);
            m_pdfStreamReader.Position = originalOffset;

            byte[] header = new byte[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' };

            int headerPart = PdfSyntaxHelper.IndexOf(m_parseBuffer, 0, header);

            if (headerPart >= 0)
            {
                // Skips "%PDF-" plus the three version characters when the header lies within the
                // first 1024 bytes from offset. Otherwise the scan starts at offset itself.
                m_pdfStreamReader.Position = originalOffset + headerPart + 8;
            }

            PdfCosObject tokenEncrypt = null;
            PdfCosObject tokenID = null;
            PdfCosObject tokenRoot = null;
            PdfCosObject tokenInfo = null;
            PdfCosObject tokenPrev = null;

            long tokenPosition = 0;
            long tokenObjectNumber = 0;
            long tokenObjectOffset = 0;
            long maxObjectNumber = 0;
            long tokenPrevOffset = 0;
            long tokenOldOffset = 0;

            // Each item is {object number, generation, byte offset} for one "obj" keyword.
            List<long[]> objectList = new List<long[]>();

            PdfTokenType scanToken;
            do
            {
                // The position is taken before the token is read, so it may include whitespace
                // that precedes the number.
                tokenPosition = m_pdfStreamReader.Position;

                int tokenDescriptor = m_streamScanner.Tokenizer.ReadToken(m_parseBuffer, out scanToken);
                // Keeps the last two numbers and where they started: after "12 0",
                // tokenObjectOffset is 12, tokenObjectNumber is 0, and tokenOldOffset is where
                // "12" began.
                if (scanToken == PdfTokenType.Number)
                {
                    tokenOldOffset = tokenPrevOffset;
                    tokenObjectOffset = tokenObjectNumber;

                    tokenPrevOffset = tokenPosition;
                    tokenObjectNumber = (int)PdfStrings.ParseNumber(m_parseBuffer, 0, tokenDescriptor);
                }
                else if (scanToken == PdfTokenType.Obj) // object
                {
                    // For "12 0 obj" at position P, this records {12, 0, P}. maxObjectNumber
                    // tracks the largest object number seen so far.
                    long[] nextEntry = { tokenObjectOffset, tokenObjectNumber, tokenOldOffset };
                    objectList.Add(nextEntry);

                    if (tokenObjectOffset > maxObjectNumber)
                    {
                        maxObjectNumber = tokenObjectOffset;
                    }

                    // Skips the object's body, including stream data, so that the next tokens read
                    // belong to the following object.
                    PdfCosDictionary dictionary = GatherDictionary(ref tokenEncrypt, ref tokenID);
                    if (dictionary != null)
                    {
                        string objType = dictionary.GetKeyValueAsString(PdfNames.Type, "");

                        // A cross-reference stream's dictionary contributes trailer keys. Values
                        // persist across trailers, so each synthesized trailer carries the latest
                        // values seen so far.
                        if (objType == "/XRef")
                        {
                            // get encryption, id, catalog and info from xref stream dictionary
                            if (dictionary[PdfNames.Encrypt] != null)
                            {
                                tokenEncrypt = dictionary[PdfNames.Encrypt];
                            }

                            if (dictionary[PdfNames.ID] != null)
                            {
                                tokenID = dictionary[PdfNames.ID];
                            }

                            if (dictionary[PdfNames.Root] != null)
                            {
                                tokenRoot = dictionary[PdfNames.Root];
                            }

                            if (dictionary[PdfNames.Info] != null)
                            {
                                tokenInfo = dictionary[PdfNames.Info];
                            }

                            if (dictionary[PdfNames.Prev] != null)
                            {
                                tokenPrev = dictionary[PdfNames.Prev];
                            }

                            // /Size is one more than the largest object number seen up to this
                            // point in the scan.
                            PdfCosStream trailer = new PdfCosStream();
                            trailer[PdfNames.Size] = new PdfCosNumber((double)(maxObjectNumber + 1));
                            trailer[PdfNames.Root] = tokenRoot;
                            trailer[PdfNames.Encrypt] = tokenEncrypt;
                            trailer[PdfNames.Info] = tokenInfo;
                            trailer[PdfNames.Prev] = tokenPrev;
                            trailer[PdfNames.ID] = tokenID;

                            // Inserting at index 0 makes the last trailer found in the file the
                            // one that the security and catalog readers use. Trailers read before
                            // reconstruction remain behind it.
                            m_pdfTrailers.Insert(0, trailer);
                        }
                    }
                }
                else if (scanToken == PdfTokenType.DictionaryStart) // trailer
                {
                    // A dictionary outside any object is taken to be a file trailer and gets the
                    // same synthesized trailer as an /XRef stream.
                    PdfCosDictionary trailerDictionary = m_streamScanner.ParseDictionary(m_parseBuffer, 0, 0) as PdfCosDictionary;

                    if (trailerDictionary[PdfNames.Encrypt] != null)
                    {
                        tokenEncrypt = trailerDictionary[PdfNames.Encrypt];
                    }

                    if (trailerDictionary[PdfNames.ID] != null)
                    {
                        tokenID = trailerDictionary[PdfNames.ID];
                    }

                    if (trailerDictionary[PdfNames.Root] != null)
                    {
                        tokenRoot = trailerDictionary[PdfNames.Root];
                    }

                    if (trailerDictionary[PdfNames.Info] != null)
                    {
                        tokenInfo = trailerDictionary[PdfNames.Info];
                    }

                    if (trailerDictionary[PdfNames.Prev] != null)
                    {
                        tokenPrev = trailerDictionary[PdfNames.Prev];
                    }

                    PdfCosStream trailer = new PdfCosStream();
                    trailer[PdfNames.Size] = new PdfCosNumber((double)(maxObjectNumber + 1));
                    trailer[PdfNames.Root] = tokenRoot;
                    trailer[PdfNames.Encrypt] = tokenEncrypt;
                    trailer[PdfNames.Info] = tokenInfo;
                    trailer[PdfNames.Prev] = tokenPrev;
                    trailer[PdfNames.ID] = tokenID;

                    m_pdfTrailers.Insert(0, trailer);
                }
                else if (scanToken == PdfTokenType.Invalid)
                {
                    // read endstream or endobj
                    m_pdfStreamReader.ReadByte();
                }
            }
            while (scanToken != PdfTokenType.EndOfFile);

            // build reference table
            EnsureObjectTableSize(maxObjectNumber + 1);
            // Later items win for a repeated object number. Fields come back in the order {number,
            // generation, offset}, and the variables are reused for them.
            for (int i = 0; i < objectList.Count; i++)
            {
                long[] entry = objectList[i];
                tokenObjectNumber = entry[0];
                tokenObjectOffset = entry[1];
                tokenPosition = entry[2];


                m_objectDesciptorTable[tokenObjectNumber] = new CrossReferenceEntry(tokenPosition, (int)tokenObjectOffset, 'n');
            }
            // Slot 0 is set as the free-list head whatever the scan recorded for it.
            m_objectDesciptorTable[0] = new CrossReferenceEntry(0, 65536, 'f');

            return true;
        }

        /// <summary>
        /// Reads past one object's body after its "obj" keyword and returns its dictionary, or null
        /// if the object is not a dictionary. For an /XRef dictionary it also records /Encrypt and
        /// /ID through the ref parameters. It leaves the reader after the object or its stream
        /// data.
        /// </summary>
        PdfCosDictionary GatherDictionary(ref PdfCosObject tokenEncrypt, ref PdfCosObject tokenID)
        {
            PdfTokenType scanToken;
            long length = 0;
            long position = 0;

            PdfCosDictionary dictionary = null;

            m_streamScanner.Tokenizer.ReadToken(m_parseBuffer, out scanToken);
            // Only a dictionary directly after "obj" is parsed; other values are skipped token by
            // token in the loop below.
            if (scanToken == PdfTokenType.DictionaryStart)
            {
                dictionary = m_streamScanner.ParseDictionary(m_parseBuffer, 0, 0) as PdfCosDictionary;
                if (dictionary == null)
                {
                    throw new PdfInvalidDataException("Cannot parse dictionary.");
                }

                string objType = dictionary.GetStringValue("/Type", "");
                if (objType == "/XRef")
                {
                    if (dictionary[PdfNames.Encrypt] != null)
                    {
                        tokenEncrypt = dictionary[PdfNames.Encrypt];
                    }

                    if (dictionary[PdfNames.ID] != null)
                    {
                        tokenID = dictionary[PdfNames.ID];
                    }
                }

                // we have to find stream contents
                length = dictionary.GetIntValue("/Length", 0);
                // A direct /Length is trusted for the jump below. An indirect /Length cannot be
                // resolved during a scan, so length is set to 1 to force the endstream check and,
                // when that fails, the byte-by-byte search.
                if (length == 0 && dictionary[PdfNames.Length] is PdfCosIndirectReference)
                {
                    length++; // in order to enter "if" below
                }
            }

            // Skips tokens up to the "stream" or "endobj" keyword, or until the input ends or an
            // invalid token appears.
            while (scanToken != PdfTokenType.Stream && scanToken != PdfTokenType.EndObj && scanToken != PdfTokenType.Invalid && scanToken != PdfTokenType.EndOfFile)
            {
                m_streamScanner.Tokenizer.ReadToken(m_parseBuffer, out scanToken);
            }

            // The end-of-line after "stream" is consumed, whether it is CR, CR LF or LF, so
            // position marks the first data byte.
            if (scanToken == PdfTokenType.Stream) // stream
            {
                int readbyte = m_pdfStreamReader.ReadByte();
                if (readbyte == 13) // first byte after keyword "stream" should be 10 According to PDF spec
                {
                    readbyte = m_pdfStreamReader.Peek();
                    if (readbyte == 10)
                    {
                        m_pdfStreamReader.ReadByte();
                    }
                }

                position = m_pdfStreamReader.Position;

                // When no length is known at all, the reader stays at the start of the data, and
                // the outer scan tokenizes through the stream bytes itself.
                if (length > 0)
                {
                    m_pdfStreamReader.Position = position + length;

                    m_streamScanner.Tokenizer.ReadToken(m_parseBuffer, out scanToken);

                    // When the jump past length bytes does not land on "endstream", the code falls
                    // back to searching from the start of the data.
                    if (scanToken != PdfTokenType.EndStream)
                    {
                        int i, lenendstream;
                        byte[] endstream = { (byte)'e', (byte)'n', (byte)'d', (byte)'s', (byte)'t', (byte)'r', (byte)'e', (byte)'a', (byte)'m' };
                        byte[] endobj = { (byte)'e', (byte)'n', (byte)'d', (byte)'o', (byte)'b', (byte)'j' };

                        m_pdfStreamReader.Position = position;
                        // The window is six bytes, the length of "endobj", so only the first six
                        // bytes of "endstream" are compared.
                        lenendstream = endobj.Length;

                        m_pdfStreamReader.Read(m_parseBuffer, 0, lenendstream);
                        // Slides the window one byte at a time until it matches either keyword or
                        // the file ends. The reader is then left just past the matched bytes.
                        while (true)
                        {
                            if (PdfSyntaxHelper.BytesEqual(m_parseBuffer, 0, endstream, 0, lenendstream))       //end of data detected (no Length)
                            {
                                break;
                            }

                            if (PdfSyntaxHelper.BytesEqual(m_parseBuffer, 0, endobj, 0, lenendstream))       //end of data detected (no Length)
                            {
                                break;
                            }

                            //end of data not detected (no Length)
                            readbyte = m_pdfStreamReader.ReadByte();
                            if (readbyte == -1)       //end of file
                            {
                                break;
                            }

                            // Shifts the window left one byte to make room for the newly read byte
                            // at the end.
                            for (i = 0; i < lenendstream - 1; i++)
                            {
                                m_parseBuffer[i] = m_parseBuffer[i + 1];
                            }

                            m_parseBuffer[lenendstream - 1] = (byte)readbyte;
                        }

                        length = m_pdfStreamReader.Position - position - lenendstream;
                    }
                }
            }

            return dictionary;
        }
    }
}
