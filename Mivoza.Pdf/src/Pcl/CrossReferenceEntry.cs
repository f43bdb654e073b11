/*
 * Holds one cross-reference record: object number, generation, a one-character usage flag and,
 * once set, the object it resolves to.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl {
    internal class CrossReferenceEntry {
        private long numbers;
        private int generation;
        private char usage;
        private PdfCosObject reference;

        internal CrossReferenceEntry (long numbers, int generation, char usage) {
            this.numbers = numbers;
            this.generation = generation;
            this.usage = usage;
        }

        /// <summary>
        /// Unlike the other constructor, this one also carries over the resolved object, which
        /// otherwise stays null until ResolvedObject is set.
        /// </summary>
        internal CrossReferenceEntry (CrossReferenceEntry value) {
            this.numbers = value.numbers;
            this.generation = value.generation;
            this.usage = value.usage;
            this.reference = value.ResolvedObject;
        }

        internal long ObjectNumber {
            get { return this.numbers; }
        }

        internal int Generation {
            get { return this.generation; }
        }

        internal char Usage {
            get { return this.usage; }
        }

        internal PdfCosObject ResolvedObject {
            get { return this.reference; }
            set { this.reference = value; }
        }
    }
}
