using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using System;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents document information, such as Author, Creator, Producer, etc. using a dictionary.
    /// </summary>
    public class PdfDocumentInformation
    {
        PdfCosDictionaryContainer information;

        /// <summary>
        /// Creates a new instance of the PdfDocumentInformation class.
        /// </summary>
        public PdfDocumentInformation() : this(new PdfCosDictionaryContainer())
        {
            // The public constructor fills in defaults; the internal one wraps an existing
            // dictionary unchanged.
            Creator = "Mivoza.Pdf (http://www.pdf-library.example)";
            Producer = "Mivoza.Pdf (http://www.pdf-library.example)";
            CreationDate = DateTime.Now;
            ModifyDate = DateTime.Now;
        }
        internal PdfDocumentInformation(PdfCosDictionaryContainer information)
        {
            this.information = information;
        }

        internal PdfCosDictionaryContainer InfoDictionary
        {
            get
            {
                return information;
            }
        }

        /// <summary>
        /// Gets the underlying dictionary.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return this.information;
            }
        }

        /// <summary>
        /// Gets or sets the title of the document.
        /// </summary>
        public string Title
        {
            get
            {
                // Missing keys read as an empty string rather than null.
                return information.GetStringValue("/Title", "");
            }
            set
            {
                SetString(PdfNames.Title, value);
            }
        }
        /// <summary>
        /// Gets or sets the author of the document.
        /// </summary>
        public string Author
        {
            get
            {
                return information.GetStringValue("/Author", "");
            }
            set
            {
                SetString(PdfNames.Author, value);
            }
        }
        /// <summary>
        /// Gets or sets the subject of the document.
        /// </summary>
        public string Subject
        {
            get
            {
                return information.GetStringValue("/Subject", "");
            }
            set
            {
                SetString(PdfNames.Subject, value);
            }
        }
        /// <summary>
        /// Gets or sets keywords associated with the document. 
        /// </summary>
        public string Keywords
        {
            get
            {
                return information.GetStringValue("/Keywords", "");
            }
            set
            {
                SetString(PdfNames.Keywords, value);
            }
        }
        /// <summary>
        /// Gets or sets application that created the original document from which the PDF document was converted.
        /// </summary>
        public string Creator
        {
            get
            {
                return information.GetStringValue("/Creator", "");
            }
            set
            {
                SetString(PdfNames.Creator, value);
            }
        }
        /// <summary>
        /// Gets or sets application that converted the document to PDF.
        /// </summary>
        public string Producer
        {
            get
            {
                return information.GetStringValue("/Producer", "");
            }
            set
            {
                SetString(PdfNames.Producer, value);
            }
        }
        /// <summary>
        /// Gets or sets the date and time the document was created, in human-readable form. 
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                string cosDate = information.GetStringValue("/CreationDate", "");
                // A missing or empty date reads as DateTime.MinValue, which the setter treats as
                // "no date".
                if (cosDate.Length == 0) return DateTime.MinValue;
                return PdfStrings.ParseDate(cosDate);
            }
            set
            {
                // Setting DateTime.MinValue removes the key, so a read straight after gives
                // MinValue again.
                string date = value == DateTime.MinValue ? null : PdfStrings.FormatDate(value);
                SetString(PdfNames.CreationDate, date);
            }
        }

        /// <summary>
        /// Gets or sets the date and time the document was most recently modified, in human-readable form.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                string cosDate = information.GetStringValue("/ModDate", "");
                if (cosDate.Length == 0) return DateTime.MinValue;
                return PdfStrings.ParseDate(cosDate);
            }
            set
            {
                string date = value == DateTime.MinValue ? null : PdfStrings.FormatDate(value);
                SetString(PdfNames.ModDate, date);
            }
        }

        void SetString(PdfCosName key, string value)
        {
            if (value == null)
            {
                // Null removes the key from the dictionary instead of storing an empty string.
                this.information[key] = null;
                return;
            }

            this.information[key] = new PdfCosString(value);
        }
    }
}
