using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents the PDF annotation appearance that describes the appearance of the annotation in the normal state.
    /// </summary>
	public class PdfAnnotationAppearance : PdfFormXObject
    {
        /// <summary>
        /// Initializes a new instance of the PdfAnnotationAppearance class.
        /// </summary>
        /// <param name="width">The width of the appearance.</param>
        /// <param name="height">The height of the appearance.</param>
		public PdfAnnotationAppearance(double width, double height)
            : base(width, height)
        {
        }

        internal PdfAnnotationAppearance(PdfCosStream cosAppearanceStream)
            : base(cosAppearanceStream)
        {
        }

        /// <summary>
        /// Reading always gives 0. Setting the value writes a /Matrix that turns the /BBox by the
        /// given angle and moves it back to the origin.
        /// </summary>
        internal virtual int Rotation
        {
			get 
            {
                return 0;
            }
            set
            {
                double[] bbox = (ContentStreamContainer[PdfNames.BBox] as PdfCosArray).ToDoubleArray();

                double[] Matrix = null;

                // Values other than 0 and ±90, ±180, ±270 leave Matrix null, and that null is
                // passed to PdfCosArray.
                switch (value)
                {
                    case 0:
                        Matrix = new double[] { 1, 0, 0, 1, -bbox[0], -bbox[1] };
                        break;
                    case 90:
                    case -270:
                        // For a 90 degree turn, the point (x, y) moves to (-y + bbox[3], x -
                        // bbox[0]). With /BBox [0 0 100 50], the point (100, 0) goes to (50, 100).
                        Matrix = new double[] { 0, 1, -1, 0, bbox[3], -bbox[0] };
                        break;
                    case 180:
                    case -180:
                        Matrix = new double[] { -1, 0, 0, -1, bbox[2], bbox[3] };
                        break;
                    case 270:
                    case -90:
                        Matrix = new double[] { 0, -1, 1, 0, -bbox[1], bbox[2] };
                        break;
                }

                ContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(Matrix);
            }
        }
    }
}
