/*
 * Wraps a PDF file specification dictionary and reads and writes its file name, description and
 * embedded-file entry. The parameterless constructor builds a new dictionary typed /Filespec. The
 * other constructor wraps an existing dictionary and, when /EF holds a dictionary, keeps an
 * EmbeddedFilesWrapper over it.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl {
    internal class FileSpecification {
        PdfCosDictionary fileSpec;
        EmbeddedFilesWrapper embeddedFile;

        internal FileSpecification() : this(new PdfCosDictionaryContainer()) {
            fileSpec[PdfNames.Type] = PdfNames.Filespec;
        }
        internal FileSpecification(PdfCosDictionary fileSpec) {
            this.fileSpec = fileSpec;
            PdfCosDictionary embeddedFiles = fileSpec[PdfNames.EF] as PdfCosDictionary;
            if (embeddedFiles != null) {
                embeddedFile = new EmbeddedFilesWrapper(embeddedFiles);
            }
        }

        internal PdfCosDictionary Dictionary {
            get {
                return fileSpec;
            }
        }

        /// <summary>
        /// Reads /UF first, falls back to /F, and then to an empty string. The setter rejects null
        /// or empty text and writes the same text to both keys.
        /// </summary>
        internal string FileSpecString {
            get {
                string name = fileSpec.GetStringValue("/UF", null);
                if (name == null)
                {
                    name = fileSpec.GetStringValue("/F", "");
                }
                return name;
            }
            set {
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("FileName");
                fileSpec[PdfNames.F] = new PdfCosString(value);
                fileSpec[PdfNames.UF] = new PdfCosString(value);
            }
        }

        internal string DescriptionText {
            get {
                return fileSpec.GetStringValue("/Desc", "");
            }
            set {
                if (value != null)
                {
                    fileSpec[PdfNames.Desc] = new PdfCosString(value);
                }
                else {
                    // A null description assigns null to /Desc instead of storing an empty string.
                    fileSpec[PdfNames.Desc] = null;
                }
            }
        }

        /// <summary>
        /// The wrapper comes from the constructor or from the setter, which also keeps /EF in step.
        /// /EF is not read again on get.
        /// </summary>
        internal EmbeddedFilesWrapper EmbeddedFilesEntry {
            get {
                return embeddedFile;
            }
            set {
                embeddedFile = value;
                if (embeddedFile != null) {
                    fileSpec[PdfNames.EF] = embeddedFile.Dictionary;
                } else {
                    fileSpec[PdfNames.EF] = null;
                }
            }
        }
    }
}
