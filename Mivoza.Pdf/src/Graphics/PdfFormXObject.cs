using System;
using System.ComponentModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Spatial;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF form xobject that could be used as a single element on the page.
    /// </summary>
	public class PdfFormXObject : PdfContentStreamContainer
    {
        private PdfGraphics graphics;
        private PdfMeasure measure;
        private PdfPointData pointData;
        private PdfGroupXObject transparencyGroup;

        /// <summary>
        /// Initializes a new instance of the PdfFormXObject class.
        /// </summary>
        /// <param name="width">The width of the xobject.</param>
        /// <param name="height">The height of the xobject.</param>
        public PdfFormXObject(double width, double height)
            : base(new PdfCosStream())
        {
            // A new form is built with the origin at zero, so Width and Height equal the given
            // sizes.
            contentStreamContainer[PdfNames.Type] = PdfNames.XObject;
            contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

            var BBox = new PdfCosArray(new double[] { 0, 0, width, height });
            contentStreamContainer[PdfNames.BBox] = BBox;

            // The /ProcSet entry lists every procedure set up front, so later text or image
            // drawing needs no change to it.
            var procSet = new PdfCosArray();
            procSet.Add(new PdfCosName("/PDF"));
            procSet.Add(new PdfCosName("/Text"));
            procSet.Add(new PdfCosName("/ImageB"));
            procSet.Add(new PdfCosName("/ImageC"));

            var resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;

            contentStreamContainer[PdfNames.Resources] = resources;

            graphics = new PdfGraphics(this);
            graphics.ContentStream = contentStreamContainer as PdfCosStream;
            graphics.ContentStream.InternalStream = new PdfBlockStream();
            // Sets up the stream for the full width by height area.
            ContentStreamWriter.WriteRotation(graphics.ContentStream.InternalStream, 0, 0, width, height, 0);
        }

        /// <summary>
        /// Initializes a new instance of the PdfFormXObject class.
        /// </summary>
        /// <param name="cosFormXObject">The PDF stream which represents a form xobject.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfFormXObject(PdfCosStream cosFormXObject)
            : base(cosFormXObject)
        {
            // /Subtype is forced to /Form even on a wrapped stream. /Type is left as it is.
            contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

            graphics = new PdfGraphics(this);
            graphics.ContentStream = contentStreamContainer as PdfCosStream;

            // A /Group entry already present is read into TransparencyGroup, so that the property
            // matches the stream.
            PdfCosDictionary group = contentStreamContainer[PdfNames.Group] as PdfCosDictionary;
            if (group != null)
            {
                transparencyGroup = PdfGroupXObject.CreateFromDictionary(group);
            }
        }

        internal PdfFormXObject(PdfImage image)
            : base(new PdfCosStream())
        {
            contentStreamContainer[PdfNames.Type] = PdfNames.XObject;
            contentStreamContainer[PdfNames.Subtype] = PdfNames.Form;

            // Width and height come from the image's own DrawnWidth and DrawnHeight values.
            double width = image.DrawnWidth;
            double height = image.DrawnHeight;

            var BBox = new PdfCosArray(new double[] { 0, 0, width, height });
            contentStreamContainer[PdfNames.BBox] = BBox;

            var procSet = new PdfCosArray();
            procSet.Add(new PdfCosName("/PDF"));
            procSet.Add(new PdfCosName("/Text"));
            procSet.Add(new PdfCosName("/ImageB"));
            procSet.Add(new PdfCosName("/ImageC"));

            var resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;

            contentStreamContainer[PdfNames.Resources] = resources;

            this.graphics = new PdfGraphics(this);
            this.graphics.ContentStream = contentStreamContainer as PdfCosStream;
            this.graphics.ContentStream.InternalStream = new PdfBlockStream();
            ContentStreamWriter.WriteRotation(this.graphics.ContentStream.InternalStream, 0, 0, width, height, 0);

            var RotationMode = image.RotationMode;
            // The image's RotationMode is cleared while it is drawn, so that its orientation is
            // applied only once, here. The stored value is put back afterwards.
            image.RotationMode = ImageOrientation.TopLeft;

            // Each case sets the origin and angle so that the turned image still fits in the box
            // from (0, 0) to (width, height). For example, at 180 degrees it is drawn from (width,
            // height).
            switch (RotationMode)
            {
                // Unknown values are drawn unrotated, the same as TopLeft.
                default:
                case ImageOrientation.TopLeft:
                    this.graphics.DrawImage(image, 0, 0, width, height);
                    break;
                case ImageOrientation.TopRight:
                    this.graphics.DrawImage(image, 0, 0, width, height, 0, PdfFlipDirection.HorizontalFlip);
                    break;
                case ImageOrientation.BottomRight:
                    this.graphics.DrawImage(image, width, height, width, height, 180);
                    break;
                case ImageOrientation.BottomLeft:
                    this.graphics.DrawImage(image, width, height, width, height, 180, PdfFlipDirection.HorizontalFlip);
                    break;
                case ImageOrientation.LeftTop:
                    this.graphics.DrawImage(image, width, 0, width, height, -90, PdfFlipDirection.HorizontalFlip);
                    break;
                case ImageOrientation.RightTop:
                    this.graphics.DrawImage(image, width, 0, height, width, -90);
                    break;
                case ImageOrientation.RightBottom:
                    this.graphics.DrawImage(image, 0, height, width, height, 90, PdfFlipDirection.HorizontalFlip);
                    break;
                case ImageOrientation.LeftBottom:
                    this.graphics.DrawImage(image, 0, height, width, height, 90);
                    break;
            }

            image.RotationMode = RotationMode;
        }

        internal override void ResetPdfCoordinateSystem()
        {
            // The second transform adds a vertical flip on top of the move by Height.
            ContentStreamWriter.ConcatenateMatrix(graphics.ContentStream.InternalStream, 1, 0, 0, 1, 0, Height);
            ContentStreamWriter.ConcatenateMatrix(graphics.ContentStream.InternalStream, 1, 0, 0, -1, 0, 0);
        }

        internal override void RestoreVisualCoordinateSystem()
        {
            // Assumes that /BBox holds an array of at least four numbers. If it is missing, a null
            // reference exception is thrown.
            PdfCosArray bbox = contentStreamContainer[PdfNames.BBox] as PdfCosArray;

            double x = bbox.GetElementAsNumber(0);
            double y = bbox.GetElementAsNumber(1);
            double w = bbox.GetElementAsNumber(2);
            double h = bbox.GetElementAsNumber(3);

            ContentStreamWriter.WriteRotation(graphics.ContentStream.InternalStream, x, y, w, h, 0);
        }

        /// <summary>
        /// Gets the CosDictionary which represents information associated with the xobject.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return contentStreamContainer;
            }
        }

        /// <summary>
        /// Gets the width of the xobject.
        /// </summary>
        public virtual double Width
        {
            get
            {
                PdfCosArray bbox = contentStreamContainer[PdfNames.BBox] as PdfCosArray;

                double x = bbox.GetElementAsNumber(0);
                double w = bbox.GetElementAsNumber(2);
                // With /BBox set to [10 20 110 70], Width is 100 and Height is 50.
                return w - x;
            }
        }

        /// <summary>
        /// Gets the height of the xobject.
        /// </summary>
        public virtual double Height
        {
            get
            {
                PdfCosArray bbox = contentStreamContainer[PdfNames.BBox] as PdfCosArray;

                double y = bbox.GetElementAsNumber(1);
                double h = bbox.GetElementAsNumber(3);
                return h - y;
            }
        }
        
        /// <summary>
        /// Gets the PdfGraphics that represents a drawing context the xobject.
        /// </summary>
        public PdfGraphics Graphics
        {
            get
            {
                return graphics;
            }
        }
        
        /// <summary>
        /// Gets or sets the measurement which represents a measurement specification for this xobject.
        /// </summary>
        public PdfMeasure Measure
        {
            get
            {
                return this.measure;
            }
            set
            {
                this.measure = value;
                // Setting this to null removes /Measure from the stream. Otherwise the entry
                // always follows the property.
                if (this.measure != null)
                {
                    contentStreamContainer[PdfNames.Measure] = this.measure.CosDictionary;
                }
                else
                {
                    contentStreamContainer[PdfNames.Measure] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets point data which represents dictionary containing registered point data used to associate the selected geospatial points within the image with corresponding locations in the real world. 
        /// </summary>
        public PdfPointData PointData
        {
            get
            {
                return this.pointData;
            }
            set
            {
                this.pointData = value;
                if (this.pointData != null)
                {
                    contentStreamContainer[PdfNames.PtData] = this.pointData.CosDictionary;
                }
                else
                {
                    contentStreamContainer[PdfNames.PtData] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the transparency group which represents a group attributes for this xobject.
        /// </summary>
        public PdfGroupXObject TransparencyGroup
        {
            get
            {
                return this.transparencyGroup;
            }
            set
            {
                this.transparencyGroup = value;
                if (this.transparencyGroup != null)
                {
                    contentStreamContainer[PdfNames.Group] = this.transparencyGroup.CosDictionary;
                }
                else
                {
                    contentStreamContainer[PdfNames.Group] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a mapping which represents the form matrix used to map the form space into the current user space.
        /// </summary>
        public PdfMatrix Matrix
        {
            get
            {
                PdfMatrix result = null;

                PdfCosArray matrix = contentStreamContainer[PdfNames.Matrix] as PdfCosArray;
                // A /Matrix entry that does not have exactly six numbers is read as null.
                if (matrix != null && matrix.Length == 6)
                {
                    result = new PdfMatrix(matrix.ToDoubleArray());
                }

                return result;
            }
            set
            {
                if (value != null)
                {
                    // The entries are written in PDF order: a b c d e f.
                    contentStreamContainer[PdfNames.Matrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
                }
                else
                {
                    contentStreamContainer[PdfNames.Matrix] = null;
                }
            }
        }
    }
}
