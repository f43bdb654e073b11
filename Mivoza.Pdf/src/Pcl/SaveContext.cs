/*
 * Carries what the writers of one save share: the output stream and save id, fixed at
 * construction, and the security handler, which can be replaced later. It also holds a per-object
 * offset table and a stream position. The table must be assigned or sized with ResizeObjectOffsets
 * before any writer stores into it. SignatureDictionaryWriter.WriteObject indexes it by its own
 * object number.
 */
using Mivoza.Pdf.Standards;
using Mivoza.Pdf.Core.Security;
using System;
using System.IO;
namespace Mivoza.Pdf.Pcl {
    /// <summary>
    /// Holds the state shared while a document is written: save id, target stream, security
    /// handler and per-object stream lengths.
    /// </summary>
    internal class SaveContext {
        private PdfStandardFormatter standardFormatter;
        private int saveId;
        private Stream outputStream;
        private PdfSecurityHandler securityHandler;
        /// <summary>
        /// Indexed by object number; stays null until assigned or resized by ResizeObjectOffsets.
        /// </summary>
        private long[] streamObjectsLengths;
        private long currentStreamPointer;
        private bool newlineAfterContent;

        internal SaveContext (int saveId, Stream outputStream, PdfSecurityHandler securityHandler, bool newlineAfterContent) {
            this.saveId = saveId;
            this.outputStream = outputStream;
            this.newlineAfterContent = newlineAfterContent;
            this.securityHandler = securityHandler;
        }

        internal PdfStandardFormatter StandardFormatter {
            get { return this.standardFormatter; }
            set { this.standardFormatter = value; }
        }

        internal int SaveId {
            get { return this.saveId; }
        }

        internal Stream OutputStream {
            get { return this.outputStream; }
        }

        internal PdfSecurityHandler SecurityHandler {
            get { return this.securityHandler; }
            set { this.securityHandler = value; }
        }

        /// <summary>
        /// Holds, per object number, the output position where that object starts, as
        /// SignatureDictionaryWriter.WriteObject stores it.
        /// </summary>
        internal long[] ObjectOffsets {
            get { return this.streamObjectsLengths; }
            set { this.streamObjectsLengths = value; }
        }

        internal long CurrentStreamPointer {
            get { return this.currentStreamPointer; }
            set { this.currentStreamPointer = value; }
        }

        internal bool NewlineAfterContent {
            get { return this.newlineAfterContent; }
        }

        /// <summary>
        /// Sizes the table to val + 1 entries so that object number val itself is a valid index;
        /// val 12 gives indices 0 to 12. Array.Resize keeps the existing entries, drops any beyond
        /// the new size, and creates a new array when the field is still null.
        /// </summary>
        internal void ResizeObjectOffsets (long val) {
            Array.Resize<long> (ref this.streamObjectsLengths, (int) (val + 1));
        }

    }
}
