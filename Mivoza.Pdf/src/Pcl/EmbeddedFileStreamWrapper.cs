/*
 * Wraps one PDF stream that holds an embedded file's bytes and exposes its content, subtype name,
 * and the creation and modification dates kept in the stream's /Params dictionary. Every property
 * reads or writes that one stream in place, so whichever dictionary holds the stream sees each
 * change. Setting FileData also stamps the modification date with the current time, so
 * FileModificationDate must be set after FileData for its value to stick.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl {
    internal class EmbeddedFileStreamWrapper {
        PdfCosStream stream;

        internal EmbeddedFileStreamWrapper() {
            this.stream = new PdfCosStream();
        }

        internal EmbeddedFileStreamWrapper(PdfCosStream stream) {
            this.stream = stream;
        }
        internal PdfCosStream Stream {
            get {
                return stream;
            }
        }

        internal byte[] FileData {
            get {
                // Returns the bytes after the stream's filters are undone, so a Flate-encoded file
                // comes back uncompressed; the decoded stream must be a PdfBlockStream for the
                // cast to hold.
                byte[] data = (stream.DecodedStream as PdfBlockStream).ToArray();
                return data;
            }
            set {
                if(value == null) throw new ArgumentNullException("fileData", "fileData cannot be null.");
                // The stored stream is always Flate-compressed, and /Filter is set to match so
                // readers decode it.
                stream.InternalStream = StreamFilters.FlateEncode(new System.IO.MemoryStream(value));
                stream[PdfNames.Filter] = PdfNames.FlateDecode;
                // /DL and /Params /Size both hold the uncompressed length: for a 1000-byte file
                // both become 1000, whatever the compressed size.
                stream[PdfNames.DL] = new PdfCosNumber((double)value.Length);
                PdfCosDictionary parameters = stream[PdfNames.Params] as PdfCosDictionary;
                if (parameters == null)
                {
                    parameters = new PdfCosDictionary();
                    stream[PdfNames.Params] = parameters;
                }

                parameters[PdfNames.Size] = new PdfCosNumber((double)value.Length);

                FileModificationDate = DateTime.Now;
            }
        }
        internal string Subtype {
            get {
		    // The name is stored with its leading slash. The getter drops the slash and unescapes
		    // the rest, so /text comes back as text, and a missing /Subtype gives an empty string.
		    string subtype = stream.GetStringValue("/Subtype", "");
		    if(subtype.Length > 0) {
			    subtype = PdfSyntaxHelper.UnescapeName(subtype.Substring(1));
		    }
		    return subtype;
	        }
            set {
		    PdfSyntaxHelper.EscapeName(value);
		    stream[PdfNames.Subtype] = new PdfCosName("/" + value);
	        }
        }

        internal DateTime FileCreationDate {
            get {
                // DateTime.MinValue stands for no date and is returned when /Params or its
                // /CreationDate entry is missing.
                DateTime result = DateTime.MinValue;
                PdfCosDictionary parameters = stream[PdfNames.Params] as PdfCosDictionary;
                if (parameters != null) {
                    string date = parameters.GetStringValue("/CreationDate", "");
                    if (date != "") {
                        result = PdfStrings.ParseDate(date);
                    }
                }
                return result;
            }
            set {
                PdfCosDictionary parameters = stream[PdfNames.Params] as PdfCosDictionary;
                if (parameters == null) {
                    parameters = new PdfCosDictionary();
                    stream[PdfNames.Params] = parameters;
                }
                parameters[PdfNames.CreationDate] = new PdfCosString(PdfStrings.FormatDate(value));
            }
        }

        public DateTime FileModificationDate {
            get {
                DateTime result = DateTime.MinValue;
                PdfCosDictionary parameters = stream[PdfNames.Params] as PdfCosDictionary;
                if (parameters != null) {
                    string date = parameters.GetStringValue("/ModDate", "");
                    if (date != "") {
                        result = PdfStrings.ParseDate(date);
                    }
                }
                return result;
            }
            set {
                PdfCosDictionary parameters = stream[PdfNames.Params] as PdfCosDictionary;
                if (parameters == null) {
                    parameters = new PdfCosDictionary();
                    stream[PdfNames.Params] = parameters;
                }
                parameters[PdfNames.ModDate] = new PdfCosString(PdfStrings.FormatDate(value));
            }
        }

    }
}
