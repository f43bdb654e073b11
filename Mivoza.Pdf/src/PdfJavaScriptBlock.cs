/*
 * Holds one JavaScript action dictionary (/S /JavaScript) and the string used as its name-tree
 * key. The internal constructor copies only /JS from a parsed action into a fresh dictionary,
 * turning a string script or a missing one into a stream. SourceCode reads the decoded stream as
 * text and writes WinAnsi bytes, compressing them when there are more than 32.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents a JavaScript block.
    /// </summary>
    public class PdfJavaScriptBlock 
    {
        PdfCosDictionary actionDictionary;
        PdfCosString blockName;

        /// <summary>
        /// Creates a new instance of the PdfJavaScriptBlock class.
        /// </summary>
        public PdfJavaScriptBlock()
        {
            PdfCosStream script = new PdfCosStream();
            actionDictionary = new PdfCosDictionaryContainer();
            actionDictionary[PdfNames.S] = PdfNames.JavaScript;
            actionDictionary[PdfNames.JS] = script;
            blockName = new PdfCosString();
        }

        /// <summary>
        /// Creates a new instance of the PdfJavaScriptBlock class.
        /// </summary>
        public PdfJavaScriptBlock(string javaScript) : this() 
        {
            SourceCode = javaScript;
        }

        internal PdfJavaScriptBlock(PdfCosDictionary dictionary) : this()
        {
            // Only /JS is taken from the parsed dictionary; its other entries are not copied into
            // actionDictionary.
            PdfCosObject script = dictionary[PdfNames.JS]; 
            if(script == null) {
                script = new PdfCosStream();
                actionDictionary[PdfNames.JS] = script;
            } else if (script is PdfCosString) {
                PdfCosString scriptText = script as PdfCosString;
                script = new PdfCosStream();
                actionDictionary[PdfNames.JS] = script;
                // A string script is rewritten through SourceCode into the new stream, so it is
                // encoded and compressed by the same rules as any other script.
                SourceCode = scriptText.Value;
            } else {
                // Here the stream object itself is shared with the parsed dictionary, so
                // SourceCode writes reach it.
                actionDictionary[PdfNames.JS] = script;
            }
        }
        internal PdfCosDictionary CosAction {
            get {
                return actionDictionary;
            }
        }

        internal PdfCosString NameTreeKey{ 
            get{
                return blockName;
            }
            set{
                blockName = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the JavaScript block.
        /// </summary>
        public string Name { 
            get{
                return blockName.Value;
            }
            set{
                if(string.IsNullOrEmpty(value)) throw new ArgumentNullException("Name");
                // Changes the shared key string in place, so a collection holding that string as a
                // tree key sees the new name without reinserting the block.
                blockName.Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the script source code.
        /// </summary>
        /// <exception cref="ArgumentNullException">ArgumentNullException</exception>
        public string SourceCode { 
            get {
                string sourceCode = "";
                PdfCosStream cosStream = actionDictionary[PdfNames.JS] as PdfCosStream;
                byte[] fileData = (cosStream.DecodedStream as PdfBlockStream).ToArray();
                sourceCode = PdfStrings.DecodeTextString(fileData, 0, fileData.Length);
                return sourceCode;
            }
            set {
                if(value == null) throw new ArgumentNullException("Script", "script cannot be null.");
                byte[] fileData = WinAnsiEncoding.Instance.GetBytes(value);
                PdfBlockStream ms = new PdfBlockStream();
                ms.Write(fileData, 0, fileData.Length);
                fileData = null;
                PdfCosStream cosStream = actionDictionary[PdfNames.JS] as PdfCosStream;
                // Scripts of 32 bytes or fewer are stored raw with /Filter cleared, and larger
                // ones are Flate-encoded. For example, a 13-byte script stays raw while a 40-byte
                // one is compressed.
                if(ms.Length > 32)
                {
                    ms = StreamFilters.FlateEncode(ms);
                    cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
                }
                else
                {
                    cosStream[PdfNames.Filter] = null;
                }
                   
                cosStream.InternalStream = ms;
            }
        }
    }
}
