using Mivoza.Pdf.Standards;
using Mivoza.Pdf.Core.Security;
using System;
using System.IO;
namespace Mivoza.Pdf.Pcl {
    /// <summary>
    /// Holds the state shared while a document is written: buffer size, target stream, security
    /// handler and per-object stream lengths.
    /// </summary>
    internal class SaveContext {
        private PdfStandardFormatter standardFormatter;
        private int bufferSize;
        private Stream xmlStream;
        private PdfSecurityHandler securityHandler;
        /// <summary>
        /// Indexed by object number; stays null until assigned or resized by ToggleDrive.
        /// </summary>
        private long[] streamObjectsLengths;
        private long currentStreamPointer;
        private bool newlineAfterContent;

        internal SaveContext (int bufferSize, Stream xmlStream, PdfSecurityHandler securityHandler, bool newlineAfterContent) {
            this.bufferSize = bufferSize;
            this.xmlStream = xmlStream;
            this.newlineAfterContent = newlineAfterContent;
            this.securityHandler = securityHandler;
        }

        internal PdfStandardFormatter CheckQueue {
            get { return this.standardFormatter; }
            set { this.standardFormatter = value; }
        }

        internal int OrderProcess {
            get { return this.bufferSize; }
        }

        internal Stream RegisterXmlFile {
            get { return this.xmlStream; }
        }

        internal PdfSecurityHandler InsertActivity {
            get { return this.securityHandler; }
            set { this.securityHandler = value; }
        }

        internal long[] ReplaceDatabase {
            get { return this.streamObjectsLengths; }
            set { this.streamObjectsLengths = value; }
        }

        internal long SelectConfig {
            get { return this.currentStreamPointer; }
            set { this.currentStreamPointer = value; }
        }

        internal bool HidePage {
            get { return this.newlineAfterContent; }
        }

        /// <summary>
        /// Resizes to val + 1 entries so index val is valid, keeping existing values; Array.Resize
        /// creates the array when it is null. A val above int.MaxValue - 1 overflows the int cast.
        /// </summary>
        internal void ToggleDrive (long val) {
            Array.Resize<long> (ref this.streamObjectsLengths, (int) (val + 1));
        }

    }
}
