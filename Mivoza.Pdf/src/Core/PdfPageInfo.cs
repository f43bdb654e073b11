using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;
using System;
namespace Mivoza.Pdf.Core {
    /// <summary>
    /// Represents some page info such as size, borders;
    /// </summary>
    public class PdfPageInfo {
        private PdfStandardRectangle mediaBox;
        private PdfStandardRectangle cropBox;
        private PdfStandardRectangle artBox;
        private PdfStandardRectangle trimBox;
        private PdfStandardRectangle bleedBox;
        private int rotation;
        /// <summary>
        /// Each box stays null when the dictionary lacks its key or holds a non-array value;
        /// callers of the box properties must allow for null.
        /// </summary>
        internal PdfPageInfo (PdfCosDictionary dict) {
            PdfCosArray mediaBoxArray = PageGeometry.FindInheritedValue (dict, PdfNames.MediaBox) as PdfCosArray;

            if (mediaBoxArray != null) {
            this.mediaBox = new PdfStandardRectangle (mediaBoxArray);
            }

            PdfCosArray cropBoxArray = PageGeometry.FindInheritedValue (dict, PdfNames.CropBox) as PdfCosArray;

            if (cropBoxArray != null) {
            this.cropBox = new PdfStandardRectangle (cropBoxArray);
            }

            PdfCosArray artBoxArray = PageGeometry.FindInheritedValue (dict, PdfNames.ArtBox) as PdfCosArray;

            if (artBoxArray != null) {
            this.artBox = new PdfStandardRectangle (artBoxArray);
            }

            PdfCosArray trimBoxArray = PageGeometry.FindInheritedValue (dict, PdfNames.TrimBox) as PdfCosArray;

            if (trimBoxArray != null) {
            this.trimBox = new PdfStandardRectangle (trimBoxArray);
            }

            PdfCosArray bleedBoxArray = PageGeometry.FindInheritedValue (dict, PdfNames.BleedBox) as PdfCosArray;

            if (bleedBoxArray != null) {
            this.bleedBox = new PdfStandardRectangle (bleedBoxArray);
            }

            // Rotate is truncated to int and passed through the Rotation setter, which brings
            // the stored value into 0..359.
            PdfCosNumber rotationNumber = PageGeometry.FindInheritedValue (dict, PdfNames.Rotate) as PdfCosNumber;

            if (rotationNumber != null) {
            this.Rotation = (int) rotationNumber.Value;
            }
        }
        /// <summary>
        /// Returns page media box.
        /// </summary>
        public PdfStandardRectangle MediaBox {
            get { return this.mediaBox; }
        }

        /// <summary>
        /// Returns page crop box.
        /// </summary>
        public PdfStandardRectangle CropBox {
            get { return this.cropBox; }
        }

        /// <summary>
        /// Returns page art box.
        /// </summary>
        public PdfStandardRectangle ArtBox {
            get { return this.artBox; }
        }

        /// <summary>
        /// Returns page trim box.
        /// </summary>
        public PdfStandardRectangle TrimBox {
            get { return this.trimBox; }
        }

        /// <summary>
        /// Returns page bleed box.
        /// </summary>
        public PdfStandardRectangle BleedBox {
            get { return this.bleedBox;  }
        }

        /// <summary>
        /// Returns page width.
        /// </summary>
        public double Width {
            get {
                // Math.Abs makes -90 and 90 alike, but any value other than 0 or 180, such as 45,
                // falls to the swapped branch.
                int rotation = Math.Abs (Rotation);

                // Crop box wins over media box; if both are null the switch below throws
                // NullReferenceException.
                PdfStandardRectangle cropBox = this.CropBox;

                if (cropBox == null) {
                cropBox = this.MediaBox;
                }

                switch (rotation) {
                    case 0:
                    case 180:
                        // Unrotated or upside-down pages keep their box width, e.g. a 612x792 box
                        // at 180 reports width 612.
                        return cropBox.Width;
                    default:
                        // Quarter turns swap the axes, e.g. a 612x792 box at 90 or 270 reports
                        // width 792.
                        return cropBox.Height;
                }
            }
        }

        /// <summary>
        /// Returns page height.
        /// </summary>
        public double Height {
            get {
                // Mirrors Width with the axes exchanged so the two always agree on one
                // orientation.
                int rotation = Math.Abs (Rotation);

                PdfStandardRectangle cropBox = this.CropBox;

                if (cropBox == null) {
                cropBox = this.MediaBox;
                }

                switch (rotation) {
                    case 0:
                    case 180:
                        return cropBox.Height;
                    default:
                        return cropBox.Width;
                }
            }
        }

        /// <summary>
        /// Returns page rotation.
        /// </summary>
        public int Rotation {
            get { return this.rotation;  }
            internal set {
                rotation = value;

                // Brings the value into 0..359, e.g. -90 becomes 270 and 450 becomes 90; the loops
                // step by 360, so very large magnitudes take many passes.
                while (rotation < 0) {
                    rotation = rotation + 360;
                }

                while (rotation >= 360) {
                    rotation = rotation - 360;
                }

            }
        }
    }
}
