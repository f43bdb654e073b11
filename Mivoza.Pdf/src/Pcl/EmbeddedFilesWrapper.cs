/*
 * Wraps a file specification dictionary and keeps a stream helper paired with its /F entry. The
 * dictionary constructor builds the helper only from an existing /F stream, and FileEntry writes
 * the helper's stream back under /F or sets /F to null.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl {
    internal class EmbeddedFilesWrapper {
        PdfCosDictionary dictionary;
        EmbeddedFileStreamWrapper fileStream;

        internal EmbeddedFilesWrapper() {
            dictionary = new PdfCosDictionary();
        }

        internal EmbeddedFilesWrapper(PdfCosDictionary dictionary) {
            this.dictionary = dictionary;
            // The helper exists only when /F is a stream; otherwise FileEntry stays null.
            PdfCosStream stream = dictionary[PdfNames.F] as PdfCosStream;
            if (stream != null) {
                fileStream = new EmbeddedFileStreamWrapper(stream);
            }
        }

        internal PdfCosDictionary Dictionary {
            get {
                return dictionary;
            }
        }

        internal EmbeddedFileStreamWrapper FileEntry {
            get {
                return fileStream;
            }
            set {
                // The field and /F change together, so afterwards FileEntry.Stream and /F refer to
                // the same stream object.
                fileStream = value;
                if (fileStream != null) {
                    dictionary[PdfNames.F] = fileStream.Stream;
                } else {
                    dictionary[PdfNames.F] = null;
                }
            }
        }
    }
}
