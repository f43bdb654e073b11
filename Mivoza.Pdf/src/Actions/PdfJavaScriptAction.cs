/*
 * Wraps a /JavaScript action and keeps its script as a stream under /JS. Loading turns a string
 * /JS, or a missing one, into a stream, so the Script getter only reads streams. Script text is
 * encoded as UTF-16BE with a leading byte order mark and is flate-compressed when the encoded
 * bytes exceed 64.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// The class represents JavaScript action.
    /// </summary>
    public class PdfJavaScriptAction : PdfAction
    {
        /// <summary>
        /// Creates blank PdfJavaScriptAction.
        /// </summary>
        public PdfJavaScriptAction()
        {
            CosAction[PdfNames.S] = PdfNames.JavaScript;
        }

        internal PdfJavaScriptAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            PdfCosStream streamObject = cosAction[PdfNames.JS] as PdfCosStream;
            // An existing /JS stream is kept as it is. A missing /JS becomes an empty stream,
            // because an empty string skips the encoding.
            if (streamObject == null)
            {
                streamObject = new PdfCosStream();

                string textString = cosAction.GetStringValue("/JS", "");
                if (textString != "")
                {
                    // Prefixing U+FEFF yields the FE FF marker that PDF uses for UTF-16BE text
                    // strings.
                    byte[] textBytes = System.Text.Encoding.BigEndianUnicode.GetBytes("\xFEFF" + textString);
                    // The limit counts encoded bytes: 31 characters give 2 + 62 = 64 bytes and are
                    // stored raw, while 32 characters give 66 bytes and are compressed.
                    if (textBytes.Length > 64)
                    {
                        streamObject.InternalStream = StreamFilters.FlateEncode(new MemoryStream(textBytes));
                        streamObject[PdfNames.Filter] = PdfNames.FlateDecode;
                    }
                    else
                    {
                        streamObject.Stream = textBytes;
                    }
                }

                cosAction[PdfNames.JS] = streamObject;
            }
        }

        /// <summary>
        /// Gets or sets JavaScript code that is executed.
        /// </summary>
        public string Script
        {
            get
            {
                PdfCosStream streamObject = CosAction[PdfNames.JS] as PdfCosStream;
                if (streamObject == null)
                {
                    return "";
                }
                // DecodedStream is read as a PdfBlockStream; its bytes, marker included, go to
                // DecodeTextString.
                byte[] streamBytes = ((PdfBlockStream)streamObject.DecodedStream).ToArray();
                return PdfStrings.DecodeTextString(streamBytes, 0, streamBytes.Length);
            }
            set
            {
                if (value == null)
                {
                    // A null script is stored as an empty one, which is just the 2 marker bytes.
                    value = "";
                }

                PdfCosStream streamObject = CosAction[PdfNames.JS] as PdfCosStream;
                if (streamObject == null)
                {
                    streamObject = new PdfCosStream();
                    CosAction[PdfNames.JS] = streamObject;
                }

                byte[] stringBytes = System.Text.Encoding.BigEndianUnicode.GetBytes("\xFEFF" + value);
                // This branch reuses the current stream, so its other entries stay and /Filter is
                // set to FlateDecode.
                if (stringBytes.Length > 64)
                {
                    // use flate compression.
                    streamObject.InternalStream = StreamFilters.FlateEncode(new MemoryStream(stringBytes));
                    streamObject[PdfNames.Filter] = PdfNames.FlateDecode;
                }
                else
                {
                    // The short branch stores a fresh stream, so a /Filter from a value that was
                    // compressed earlier is not kept.
                    streamObject = new PdfCosStream();
                    CosAction[PdfNames.JS] = streamObject;
                    streamObject.InternalStream = new PdfBlockStream();
                    streamObject.InternalStream.Write(stringBytes, 0, stringBytes.Length);
                }
            }
        }
    }
}
