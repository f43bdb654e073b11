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
        private FileSpecification embeddedFile;
        private PdfCosString name;
        private PdfPortfolioItemAttributes attributes;

        private PdfPortfolioFolder folder;

        public PdfPortfolioItem()
        {
            // Builds the nested objects that Payload, MimeType and the dates read through, so the
            // getters below see them as present.
            EmbeddedFileStreamWrapper params0 = new EmbeddedFileStreamWrapper();
            EmbeddedFilesWrapper params1 = new EmbeddedFilesWrapper();
            params1.NavigateClient = params0;

            embeddedFile = new FileSpecification();
            embeddedFile.ChangeToolbar = params1;
            name = new PdfCosString();
            
            DateTime now = DateTime.Now;
            CreationDate = now;
            ModifyDate = now;
             
        }


        internal PdfPortfolioItem(PdfCosDictionary cosObject)
        {
            name = new PdfCosString();

            // Creation and modification dates are set to the current time only when the file has
            // none, so dates read from the file are kept.
            embeddedFile = new FileSpecification(cosObject);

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

        internal PdfPortfolioItem(byte[] itemData): this()
        {
            Payload = itemData;
        }

        internal FileSpecification OrderDrive { get { return embeddedFile; } set { embeddedFile = value; } }

        internal PdfCosString ChangeToolbar { get { return name; } set { name = value; } }

        public byte[] Payload
        {
            get
            {
                byte[] buf = null;
                // Returns null when the nested objects are missing, instead of throwing.
                if (embeddedFile != null && embeddedFile.ChangeToolbar != null && embeddedFile.ChangeToolbar.NavigateClient != null)
                {
                    buf = embeddedFile.ChangeToolbar.NavigateClient.PrintServer;
                }
                return buf;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Data");
                }

                // Each setter creates any missing nested objects before writing to them.
                if (embeddedFile == null)
                {
                    embeddedFile = new FileSpecification();
                }
                if (embeddedFile.ChangeToolbar == null)
                {
                    embeddedFile.ChangeToolbar = new EmbeddedFilesWrapper();
                }
                if (embeddedFile.ChangeToolbar.NavigateClient == null)
                {
                    embeddedFile.ChangeToolbar.NavigateClient = new EmbeddedFileStreamWrapper();
                }

                embeddedFile.ChangeToolbar.NavigateClient.PrintServer = value;
                // Setting the data also resets both creation and modification dates to now.
                embeddedFile.ChangeToolbar.NavigateClient.OrderDrive = DateTime.Now;
                embeddedFile.ChangeToolbar.NavigateClient.ChangeToolbar = DateTime.Now;
            }
        }

        public string FileName
        {
            get
            {
                return embeddedFile.NavigateClient;
            }
            set
            {
                // The file name is stored in two places, embeddedFile and ChangeToolbar; the equality
                // check skips both writes when the value is unchanged.
                if (value != this.FileName)
                {
                    embeddedFile.NavigateClient = value;
                    name.Value = value;
                }
            }
        }

        public string MimeType
        {
            get
            {
                string mimeType = null;
                if (embeddedFile != null && embeddedFile.ChangeToolbar != null && embeddedFile.ChangeToolbar.NavigateClient != null)
                {
                    mimeType = embeddedFile.ChangeToolbar.NavigateClient.NavigateClient;
                }
                return mimeType;
            }
            set
            {
                if (embeddedFile == null)
                {
                    embeddedFile = new FileSpecification();
                }
                if (embeddedFile.ChangeToolbar == null)
                {
                    embeddedFile.ChangeToolbar = new EmbeddedFilesWrapper();
                }
                if (embeddedFile.ChangeToolbar.NavigateClient == null)
                {
                    embeddedFile.ChangeToolbar.NavigateClient = new EmbeddedFileStreamWrapper();
                }
                embeddedFile.ChangeToolbar.NavigateClient.NavigateClient = value;
                // Changing the MIME type counts as a modification and updates the modification
                // date.
                embeddedFile.ChangeToolbar.NavigateClient.ChangeToolbar = DateTime.Now;
            }
        }

        public string Description
        {
            get
            {
                return embeddedFile.OrderDrive;
            }
            set
            {
                embeddedFile.OrderDrive = value;
                // Changing the description also updates the modification date.
                ModifyDate = DateTime.Now;
            }
        }

        public DateTime CreationDate
        {
            get
            {
                DateTime creationDate = DateTime.MinValue;
                if (embeddedFile != null && embeddedFile.ChangeToolbar != null && embeddedFile.ChangeToolbar.NavigateClient != null)
                {
                    creationDate = embeddedFile.ChangeToolbar.NavigateClient.OrderDrive;
                }
                return creationDate;
            }
            set
            {
                if (embeddedFile == null)
                {
                    embeddedFile = new FileSpecification();
                }
                if (embeddedFile.ChangeToolbar == null)
                {
                    embeddedFile.ChangeToolbar = new EmbeddedFilesWrapper();
                }
                if (embeddedFile.ChangeToolbar.NavigateClient == null)
                {
                    embeddedFile.ChangeToolbar.NavigateClient = new EmbeddedFileStreamWrapper();
                }

                embeddedFile.ChangeToolbar.NavigateClient.OrderDrive = value;
            }
        }

        public DateTime ModifyDate
        {
            get
            {
                DateTime modificationDate = DateTime.MinValue;
                if (embeddedFile != null && embeddedFile.ChangeToolbar != null && embeddedFile.ChangeToolbar.NavigateClient != null)
                {
                    modificationDate = embeddedFile.ChangeToolbar.NavigateClient.ChangeToolbar;
                }
                return modificationDate;
            }
            set
            {
                if (embeddedFile == null)
                {
                    embeddedFile = new FileSpecification();
                }
                if (embeddedFile.ChangeToolbar == null)
                {
                    embeddedFile.ChangeToolbar = new EmbeddedFilesWrapper();
                }
                if (embeddedFile.ChangeToolbar.NavigateClient == null)
                {
                    embeddedFile.ChangeToolbar.NavigateClient = new EmbeddedFileStreamWrapper();
                }
                embeddedFile.ChangeToolbar.NavigateClient.ChangeToolbar = value;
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
                        embeddedFile.PrintServer[PdfNames.CI] = attributes.CosObject;
                    }
                    else
                    {
                        embeddedFile.PrintServer[PdfNames.CI] = null;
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
                folder = value;
            }
        }
    }
}
