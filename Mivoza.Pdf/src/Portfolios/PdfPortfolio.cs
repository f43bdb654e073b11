/*
 * Creates or loads a PDF portfolio: a document whose catalog carries a /Collection dictionary and
 * an /EmbeddedFiles name tree of attached files. Both constructors go through InitDocument. It
 * sets a random 16-byte file ID and an extension of level 3 on version 1.7, sets /PageMode to
 * UseAttachments, ensures a one-page tree, then reads the collection settings and items. Most
 * public properties either forward to the PortfolioCollection wrapper or write catalog entries
 * directly. Save first runs UpdateFileAttachments, which rebuilds each name-tree key from the
 * item's folder ID and file name, records the startup document's key under /D, sorts the pairs and
 * stores the array, and then writes the file.
 */
using System;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Represents PDF portfolio.
    /// </summary>
    public class PdfPortfolio : PdfDocument
    {
        /// <summary>
        /// Wrapper over the catalog's /Collection dictionary. LoadCollection sets it, either from
        /// an existing dictionary or as a new one, so the forwarding properties depend on
        /// InitDocument having run.
        /// </summary>
        private PortfolioCollection collectionSettings;
        /// <summary>
        /// The value last assigned to VersionExtension; the getter returns this field rather than
        /// reading /Extensions back from the catalog.
        /// </summary>
        private PdfVersionExtension extension;
        /// <summary>
        /// Built from the catalog in LoadCollection. Its NameArray holds key/value pairs, so item k
        /// owns entries 2k and 2k+1.
        /// </summary>
        private PdfPortfolioItemCollection items;

        /// <summary>
        /// Creates new instance of the PdfPortfolio class.
        /// </summary>
        public PdfPortfolio()
        {
            this.pdfFile = new PdfFile();
            this.InitDocument(this.pdfFile);
        }

        /// <summary>
        /// Loads a PDF portfolio from an existing PDF stream.
        /// </summary>
        /// <param name="stream">The PDF stream.</param>
        public PdfPortfolio(Stream stream) : this(stream, null)
        { }

        /// <summary>
        /// Loads a portfolio from an existing PDF stream.
        /// </summary>
        /// <param name="stream">The PDF stream.</param>
        /// <param name="password">The password for encrypted PDF documents.</param>
        public PdfPortfolio(Stream stream, string password)
        {
            // password may be null, as passed by the one-argument constructor.
            this.pdfFile = new PdfFile(stream, password, null);
            this.InitDocument(this.pdfFile);
        }

        /// <summary>
        /// Gets or sets PDF document header version.
        /// </summary>
        public PdfVersion PdfVersion
        {
            get
            {
                PdfVersion pdfVersion = PdfVersion.Unknown;
                // Only /Version values from /1.0 to /1.7 and /2.0 are recognised; anything else, or a
                // missing key, reads as Unknown.
                string versionName = File.Catalog.GetStringValue("/Version", string.Empty);

                switch (versionName)
                {
                    case "/1.0":
                        pdfVersion = PdfVersion.Version10;
                        break;
                    case "/1.1":
                        pdfVersion = PdfVersion.Version11;
                        break;
                    case "/1.2":
                        pdfVersion = PdfVersion.Version12;
                        break;
                    case "/1.3":
                        pdfVersion = PdfVersion.Version13;
                        break;
                    case "/1.4":
                        pdfVersion = PdfVersion.Version14;
                        break;
                    case "/1.5":
                        pdfVersion = PdfVersion.Version15;
                        break;
                    case "/1.6":
                        pdfVersion = PdfVersion.Version16;
                        break;
                    case "/1.7":
                        pdfVersion = PdfVersion.Version17;
                        break;
                    case "/2.0":
                        pdfVersion = PdfVersion.Version20;
                        break;
                }

                return pdfVersion;
            }
            set
            {
                // Unknown is rejected. Any other value missing from the switch keeps the "/1.4"
                // default set just below.
                if (value == PdfVersion.Unknown)
                {
                    throw new ArgumentOutOfRangeException("PdfVersion", "PdfVersion cannot be set to unknown.");
                }

                string versionName = "/1.4";

                switch (value)
                {
                    case PdfVersion.Version10:
                        versionName = "/1.0";
                        break;
                    case PdfVersion.Version11:
                        versionName = "/1.1";
                        break;
                    case PdfVersion.Version12:
                        versionName = "/1.2";
                        break;
                    case PdfVersion.Version13:
                        versionName = "/1.3";
                        break;
                    case PdfVersion.Version14:
                        versionName = "/1.4";
                        break;
                    case PdfVersion.Version15:
                        versionName = "/1.5";
                        break;
                    case PdfVersion.Version16:
                        versionName = "/1.6";
                        break;
                    case PdfVersion.Version17:
                        versionName = "/1.7";
                        break;
                    case PdfVersion.Version20:
                        versionName = "/2.0";
                        break;
                }

                // Only the catalog's /Version entry is written; the getter reads the same entry
                // back.
                this.File.Catalog[PdfNames.Version] = new PdfCosName(versionName);
            }
        }

        /// <summary>
        /// Gets or sets extension for PDF specification. Value null means that document does not use any extensions for the PDF specification.
        /// </summary>
        public PdfVersionExtension VersionExtension
        {
            get
            {
                return this.extension;
            }
            set
            {
                // Assigning the value already held is a no-op, so the catalog is not touched
                // again.
                if (this.extension != value)
                {
                    this.extension = value;
                    PdfCosDictionary extensions;
                    PdfCosDictionary adbeExtension;
                    if (this.extension != null)
                    {
                        extensions = this.File.Catalog[PdfNames.Extensions] as PdfCosDictionary;
                        if (extensions == null)
                        {
                            extensions = new PdfCosDictionary();
                            this.File.Catalog[PdfNames.Extensions] = extensions;
                        }

                        // A new extension dictionary is stored as is when /ADBE is absent.
                        // Otherwise only /ExtensionLevel and /BaseVersion are copied into the
                        // existing dictionary, which keeps its other keys.
                        adbeExtension = extensions[PdfNames.ADBE] as PdfCosDictionary;

                        if (adbeExtension == null)
                        {
                            extensions[PdfNames.ADBE] = this.extension.CosDictionary;
                        }
                        else
                        {
                            adbeExtension[PdfNames.ExtensionLevel] = this.extension.CosDictionary[PdfNames.ExtensionLevel];
                            adbeExtension[PdfNames.BaseVersion] = this.extension.CosDictionary[PdfNames.BaseVersion];
                        }
                    }
                    else
                    {
                        extensions = this.File.Catalog[PdfNames.Extensions] as PdfCosDictionary;
                        if (extensions != null)
                        {
                            // Setting null clears the two keys but leaves both the /ADBE
                            // dictionary and /Extensions in the catalog.
                            adbeExtension = extensions[PdfNames.ADBE] as PdfCosDictionary;

                            if (adbeExtension != null)
                            {
                                adbeExtension[PdfNames.ExtensionLevel] = null;
                                adbeExtension[PdfNames.BaseVersion] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets collection of embedded files.
        /// </summary>
        public PdfPortfolioItemCollection Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// Gets or sets PDF portfolio display mode.
        /// </summary>
        public PdfPortfolioDisplayMode DisplayMode
        {
            get
            {
                // DisplayMode, StartupDocument, SortInformation and AttributeDefinitions all
                // forward to collectionSettings, so their values reach the catalog through the
                // /Collection dictionary it wraps.
                return this.collectionSettings.DisplayMode;
            }
            set
            {
                this.collectionSettings.DisplayMode = value;
            }
        }

        /// <summary>
        /// Gets or sets document displayed will be displayed when PDF portfolio opened in PDF viewer.
        /// </summary>
        public PdfPortfolioItem StartupDocument
        {
            get
            {
                return this.collectionSettings.StartupDocument;
            }
            set
            {
                this.collectionSettings.StartupDocument = value;
            }
        }

        /// <summary>
        /// Gets or sets PDF portfolio sort settings.
        /// </summary>
        public PdfPortfolioSortInformation SortInformation
        {
            get
            {
                return this.collectionSettings.SortInformation;
            }
            set
            {
                this.collectionSettings.SortInformation = value;
            }
        }

        /// <summary>
        /// Gets or sets PDF portfolio attribute definitions.
        /// </summary>
        public PdfPortfolioAttributeDefinitions AttributeDefinitions
        {
            get
            {
                return this.collectionSettings.AttributeDefinitions;
            }
            set
            {
                this.collectionSettings.AttributeDefinitions = value;
            }
        }

        /// <summary>
        /// Gets dictionary of portfolio folders.
        /// </summary>
        public PdfPortfolioFolderCollection Folders
        {
            get
            {
                // Throws when the collection has no folder tree, since RootFolder is
                // dereferenced unchecked.
                return this.collectionSettings.RootFolder.Folders;
            }
        }

        /// <summary>
        /// Updates file attachments.
        /// </summary>
        protected override void UpdateFileAttachments()
        {
            // The counter starts at 0 and is passed by reference, so the folder IDs embedded in
            // the keys below come from this numbering pass and are fresh on every save.
            if (this.collectionSettings.RootFolder != null)
            {
                int index = 0;
                this.collectionSettings.RootFolder.AssignIDs(ref index);
            }

            // Without items, neither /Names nor /EmbeddedFiles is created or changed.
            if (this.items != null && this.items.Count > 0)
            {
                var names = this.File.Catalog[PdfNames.Names] as PdfCosDictionary;

                if (names == null)
                {
                    names = new PdfCosDictionary();
                    this.File.Catalog[PdfNames.Names] = names;
                }

                var embeddedFiles = names[PdfNames.EmbeddedFiles] as PdfCosDictionary;

                if (embeddedFiles == null)
                {
                    embeddedFiles = new PdfCosDictionaryContainer();
                    names[PdfNames.EmbeddedFiles] = embeddedFiles;
                }

                // NameArray is a flat name-tree array of name/value pairs, so i steps by 2 and
                // item i/2 owns entries i and i+1.
                for (int i = 0; i < this.items.NameArray.Length; i += 2)
                {
                    string folderPath = string.Empty;

                    if (this.items[i / 2].Folder != null)
                    {
                        // Example: an item "a.pdf" in a folder with ID 2 gets the key "<2>a.pdf";
                        // an item with no folder keeps the bare file name. LoadCollection parses
                        // this form back into a folder.
                        folderPath = "<" + this.items[i / 2].Folder.ID + ">";
                    }

                    var fileName = new PdfCosString(folderPath + this.items[i / 2].FileName);
                    // The same key object is kept on the item and placed in the array, so both
                    // refer to the key just built.
                    this.items[i / 2].NameTreeKey = fileName;
                    this.items.NameArray[i] = fileName;

                    // The value entry is compared by reference with the startup item's
                    // embedded-file dictionary; on a match its key becomes the collection's /D
                    // entry.
                    if (this.collectionSettings != null && this.collectionSettings.StartupDocument != null && this.items.NameArray[i + 1] == 
                        this.collectionSettings.StartupDocument.EmbeddedFile.Dictionary)
                    {
                        this.collectionSettings.Dictionary[PdfNames.D] = fileName;
                    }
                }

                // Sorting happens after every key is rebuilt, because name-tree keys are kept in
                // order. The sorted array then replaces /Names under /EmbeddedFiles.
                this.items.SortByName();
                embeddedFiles[PdfNames.Names] = this.items.NameArray;
            }
        }

        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // Runs before writing, so the saved catalog carries current keys, folder IDs and /D;
            // this.id is passed as the file identifier.
            this.UpdateFileAttachments();
            this.pdfFile.Save(stream, this.id, securityHandler, enableObjectCompression);
        }

        // creates defaults and initializes class members.
        protected override void InitDocument(PdfFile file)
        {
            base.InitDocument(file);
            // Each of the 16 ID bytes comes from rnd.Next(256), giving values 0 to 255.
            Random rnd = new Random();
            this.id = new byte[16];
            for (int i = 0; i < this.id.Length; i++)
            {
                this.id[i] = (byte)rnd.Next(256);
            }

            var versionExtension = new PdfVersionExtension();
            versionExtension.Level = 3;
            versionExtension.PdfVersion = PdfVersion.Version17;
            // Assigning through the property, not the field, is what writes the extension into the
            // catalog's /Extensions.
            this.VersionExtension = versionExtension;
            file.Catalog[PdfNames.PageMode] = PdfNames.UseAttachments;
            file.Catalog[PdfNames.Perms] = null;
            // The page tree must exist before collection loading; Parser is then cleared, so
            // pages are not loaded as a list.
            this.CreateDefaultPageTree();
            this.LoadCollection();
            this.pdfFile.Parser = null;
        }

        /// <summary>
        /// Creates /Pages when it is missing. When /Count is absent or 0, it installs a fresh /Kids
        /// holding one page with a [0 0 612 792] MediaBox, empty /Resources and a /Parent link
        /// back, and sets /Count to 1.
        /// </summary>
        private void CreateDefaultPageTree()
        {
            var pages = this.pdfFile.Catalog[PdfNames.Pages] as PdfCosDictionary;

            if (pages == null)
            {
                pages = new PdfCosDictionaryContainer();
                pages[PdfNames.Type] = PdfNames.Pages;
                this.pdfFile.Catalog[PdfNames.Pages] = pages;
            }

            int count = pages.GetIntValue("/Count", 0);

            if (count == 0)
            {
                pages[PdfNames.Count] = new PdfCosNumber(1);
                var kids = new PdfCosArray();
                pages[PdfNames.Kids] = kids;
                var page = new PdfCosDictionaryContainer();
                page[PdfNames.Type] = PdfNames.Page;
                page[PdfNames.MediaBox] = new PdfCosArray(new double[] { 0, 0, 612, 792 });
                page[PdfNames.Resources] = new PdfCosDictionary();
                page[PdfNames.Parent] = pages;
                kids.Add(page);
            }
        }

        private void LoadCollection()
        {
            // Items are built first, because resolving the startup document and folders below
            // indexes them as i / 2.
            this.items = new PdfPortfolioItemCollection(this.pdfFile.Catalog);
            var collection = this.pdfFile.Catalog[PdfNames.Collection] as PdfCosDictionary;

            if (collection != null)
            {
                this.collectionSettings = new PortfolioCollection(collection);
                // /D is read as a string; an empty value means no startup document is resolved.
                string startupName = this.collectionSettings.Dictionary.GetStringValue("/D", string.Empty);

                if (startupName != string.Empty)
                {
                    // The loop does not stop at a match, so if several keys equal /D, the last one
                    // wins.
                    for (int i = 0; i < this.items.NameArray.Length; i += 2)
                    {
                        var name = this.items.NameArray[i] as PdfCosString;

                        if (name != null && name.Value == startupName)
                        {
                            this.collectionSettings.StartupDocument = this.items[i / 2];
                        }
                    }
                }

                if (this.collectionSettings.RootFolder != null)
                {
                    for (int i = 0; i < this.items.NameArray.Length; i += 2)
                    {
                        var name = this.items.NameArray[i] as PdfCosString;

                        if (name != null)
                        {
                            string fileName = name.Value;
                            // Example: "<12>a.pdf" gives indexes 0 and 3, and 0 < 2 holds, so "12"
                            // is parsed with the invariant culture and FindFolder(12) sets the
                            // folder. "<>a.pdf" fails the check, and a non-numeric ID leaves
                            // Folder unset.
                            int folderIndex1 = fileName.IndexOf("<");
                            int folderIndex2 = fileName.IndexOf(">");

                            if (folderIndex1 != -1 && folderIndex2 != -1 && folderIndex1 < folderIndex2 - 1)
                            {
                                string folderName = fileName.Substring(folderIndex1 + 1, folderIndex2 - folderIndex1 -1);
                                int folderIndex = -1;

                                if (int.TryParse(folderName, NumberStyles.Integer, CultureInfo.InvariantCulture, out folderIndex))
                                {
                                    this.items[i / 2].Folder = this.collectionSettings.RootFolder.FindFolder(folderIndex);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without /Collection, a new one in Details mode is created and stored in the
                // catalog, so it is written on save.
                this.collectionSettings = new PortfolioCollection();
                this.collectionSettings.DisplayMode = PdfPortfolioDisplayMode.Details;
                this.pdfFile.Catalog[PdfNames.Collection] = this.collectionSettings.Dictionary;
            }
        }
    }
}
