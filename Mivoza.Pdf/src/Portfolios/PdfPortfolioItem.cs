/*
 * Wraps one embedded file of a portfolio around a FileSpecification, reaching the file's bytes,
 * MIME type and dates through the chain embeddedFile, then EmbeddedFilesEntry, then FileEntry.
 * Getters return null or DateTime.MinValue when a link of that chain is missing, while setters
 * first build any missing link and then write. Payload, MimeType and Description also refresh
 * dates as a side effect, so the order of assignments decides which dates survive. The name-tree
 * key and the /CI attributes are kept beside the file specification and updated by the FileName
 * and Attributes setters.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// A file embedded in the portfolio. Data, MIME type and dates live in the embedded-file object
    /// held by embeddedFile.
    /// </summary>
    public class PdfPortfolioItem
    {
        /// <summary>
        /// Root of the nested chain; every data, MIME type and date accessor goes through its
        /// EmbeddedFilesEntry.FileEntry.
        /// </summary>
        private FileSpecification embeddedFile;
        /// <summary>
        /// Name-tree key kept in step with FileName by its setter; the loading constructor starts
        /// it as a fresh PdfCosString and does not fill it from the dictionary.
        /// </summary>
        private PdfCosString name;
        /// <summary>
        /// Mirrors the /CI entry of the file specification dictionary; null when that entry is
        /// absent.
        /// </summary>
        private PdfPortfolioItemAttributes attributes;

        /// <summary>
        /// Plain back-reference to the containing folder, held only in this object.
        /// </summary>
        private PdfPortfolioFolder folder;

        public PdfPortfolioItem()
        {
            // Builds the nested objects that Payload, MimeType and the dates read through, so the
            // getters below see them as present.
            EmbeddedFileStreamWrapper params0 = new EmbeddedFileStreamWrapper();
            EmbeddedFilesWrapper params1 = new EmbeddedFilesWrapper();
            params1.FileEntry = params0;

            embeddedFile = new FileSpecification();
            embeddedFile.EmbeddedFilesEntry = params1;
            name = new PdfCosString();
            
            // One timestamp is read once so both dates start exactly equal; the date setters find
            // the chain already built above.
            DateTime now = DateTime.Now;
            CreationDate = now;
            ModifyDate = now;
             
        }


        /// <summary>
        /// Wraps a file specification dictionary that already exists, instead of building a new
        /// chain.
        /// </summary>
        internal PdfPortfolioItem(PdfCosDictionary cosObject)
        {
            name = new PdfCosString();

            // Creation and modification dates are set to the current time only when the file has
            // none, so dates read from the file are kept.
            embeddedFile = new FileSpecification(cosObject);

            // The as cast gives null both for a missing /CI and for a value that is not a
            // dictionary, and either case leaves attributes null.
            PdfCosDictionary attrColl = cosObject[PdfNames.CI] as PdfCosDictionary;
            if (attrColl != null)
            {
                attributes = new PdfPortfolioItemAttributes(attrColl);
            }

            DateTime now = DateTime.Now;
            if (CreationDate == DateTime.MinValue)
                CreationDate = now;
            if (ModifyDate == DateTime.MinValue)
                ModifyDate = now;

        }

        /// <summary>
        /// Chains to the parameterless constructor, then the Payload setter stores the bytes and
        /// overwrites both dates with fresh times; a null array throws ArgumentNullException.
        /// </summary>
        internal PdfPortfolioItem(byte[] itemData): this()
        {
            Payload = itemData;
        }

        /// <summary>
        /// Replacing the specification changes the backing object of every accessor at once;
        /// attributes and the name-tree key are not updated to match.
        /// </summary>
        internal FileSpecification EmbeddedFile { get { return embeddedFile; } set { embeddedFile = value; } }

        /// <summary>
        /// Replacing this object breaks the link with FileName until FileName is next changed,
        /// because the FileName setter writes into whatever object is held here.
        /// </summary>
        internal PdfCosString NameTreeKey { get { return name; } set { name = value; } }

        public byte[] Payload
        {
            get
            {
                byte[] buf = null;
                // Returns null when the nested objects are missing, instead of throwing.
                if (embeddedFile != null && embeddedFile.EmbeddedFilesEntry != null && embeddedFile.EmbeddedFilesEntry.FileEntry != null)
                {
                    buf = embeddedFile.EmbeddedFilesEntry.FileEntry.FileData;
                }
                return buf;
            }
            set
            {
                // The check runs before any nested object is created, so a rejected null leaves
                // the chain as it was.
                if (value == null)
                {
                    throw new ArgumentNullException("Data");
                }

                // Each setter creates any missing nested objects before writing to them.
                if (embeddedFile == null)
                {
                    embeddedFile = new FileSpecification();
                }
                if (embeddedFile.EmbeddedFilesEntry == null)
                {
                    embeddedFile.EmbeddedFilesEntry = new EmbeddedFilesWrapper();
                }
                if (embeddedFile.EmbeddedFilesEntry.FileEntry == null)
                {
                    embeddedFile.EmbeddedFilesEntry.FileEntry = new EmbeddedFileStreamWrapper();
                }

                embeddedFile.EmbeddedFilesEntry.FileEntry.FileData = value;
                // Setting the data also resets both creation and modification dates to now.
                embeddedFile.EmbeddedFilesEntry.FileEntry.FileCreationDate = DateTime.Now;
                embeddedFile.EmbeddedFilesEntry.FileEntry.FileModificationDate = DateTime.Now;
            }
        }

        public string FileName
        {
            get
            {
                return embeddedFile.FileSpecString;
            }
            set
            {
                // The file name is stored in two places, embeddedFile and name; the equality
                // check skips both writes when the value is unchanged.
                if (value != this.FileName)
                {
                    embeddedFile.FileSpecString = value;
                    // Writes into the existing PdfCosString object, so code holding the object
                    // returned by NameTreeKey sees the new name.
                    name.Value = value;
                }
            }
        }

        public string MimeType
        {
            get
            {
                string mimeType = null;
                if (embeddedFile != null && embeddedFile.EmbeddedFilesEntry != null && embeddedFile.EmbeddedFilesEntry.FileEntry != null)
                {
                    // The MIME type is read from the Subtype of the embedded-file stream wrapper.
                    mimeType = embeddedFile.EmbeddedFilesEntry.FileEntry.Subtype;
                }
                return mimeType;
            }
            set
            {
                if (embeddedFile == null)
                {
                    embeddedFile = new FileSpecification();
                }
                if (embeddedFile.EmbeddedFilesEntry == null)
                {
                    embeddedFile.EmbeddedFilesEntry = new EmbeddedFilesWrapper();
                }
                if (embeddedFile.EmbeddedFilesEntry.FileEntry == null)
                {
                    embeddedFile.EmbeddedFilesEntry.FileEntry = new EmbeddedFileStreamWrapper();
                }
                embeddedFile.EmbeddedFilesEntry.FileEntry.Subtype = value;
                // Changing the MIME type counts as a modification and updates the modification
                // date.
                embeddedFile.EmbeddedFilesEntry.FileEntry.FileModificationDate = DateTime.Now;
            }
        }

        public string Description
        {
            get
            {
                return embeddedFile.DescriptionText;
            }
            set
            {
                // ModifyDate's setter builds any missing link of the chain before writing the
                // date, so this line needs no guard of its own.
                embeddedFile.DescriptionText = value;
                // Changing the description also updates the modification date.
                ModifyDate = DateTime.Now;
            }
        }

        public DateTime CreationDate
        {
            get
            {
                DateTime creationDate = DateTime.MinValue;
                if (embeddedFile != null && embeddedFile.EmbeddedFilesEntry != null && embeddedFile.EmbeddedFilesEntry.FileEntry != null)
                {
                    creationDate = embeddedFile.EmbeddedFilesEntry.FileEntry.FileCreationDate;
                }
                return creationDate;
            }
            set
            {
                if (embeddedFile == null)
                {
                    embeddedFile = new FileSpecification();
                }
                if (embeddedFile.EmbeddedFilesEntry == null)
                {
                    embeddedFile.EmbeddedFilesEntry = new EmbeddedFilesWrapper();
                }
                if (embeddedFile.EmbeddedFilesEntry.FileEntry == null)
                {
                    embeddedFile.EmbeddedFilesEntry.FileEntry = new EmbeddedFileStreamWrapper();
                }

                // Only the creation date is written; the modification date keeps its value, unlike
                // the Payload setter, which resets both.
                embeddedFile.EmbeddedFilesEntry.FileEntry.FileCreationDate = value;
            }
        }

        public DateTime ModifyDate
        {
            get
            {
                DateTime modificationDate = DateTime.MinValue;
                if (embeddedFile != null && embeddedFile.EmbeddedFilesEntry != null && embeddedFile.EmbeddedFilesEntry.FileEntry != null)
                {
                    modificationDate = embeddedFile.EmbeddedFilesEntry.FileEntry.FileModificationDate;
                }
                return modificationDate;
            }
            set
            {
                if (embeddedFile == null)
                {
                    embeddedFile = new FileSpecification();
                }
                if (embeddedFile.EmbeddedFilesEntry == null)
                {
                    embeddedFile.EmbeddedFilesEntry = new EmbeddedFilesWrapper();
                }
                if (embeddedFile.EmbeddedFilesEntry.FileEntry == null)
                {
                    embeddedFile.EmbeddedFilesEntry.FileEntry = new EmbeddedFileStreamWrapper();
                }
                embeddedFile.EmbeddedFilesEntry.FileEntry.FileModificationDate = value;
            }
        }

        public PdfPortfolioItemAttributes Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                // The /CI entry is written only when the attributes object actually changes.
                if (attributes != value)
                {
                    attributes = value;
                    if (attributes != null)
                    {
                        // This is the same dictionary and key the loading constructor reads
                        // attributes from, so the two stay consistent.
                        embeddedFile.Dictionary[PdfNames.CI] = attributes.CosObject;
                    }
                    else
                    {
                        embeddedFile.Dictionary[PdfNames.CI] = null;
                    }
                }
            }
        }
        public PdfPortfolioFolder Folder
        {
            get
            {
                return folder;
            }
            set
            {
                // No check or bookkeeping is done, and nothing is written to the item's or the
                // folder's dictionary.
                folder = value;
            }
        }
    }
}
