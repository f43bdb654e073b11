using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations {
    /// <summary>
    /// Represents a polygon PDF annotation.
    /// </summary>
    public class PdfPolygonAnnotation : PdfPolylineAnnotation {
        #region public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPolygonAnnotation"/> class.
        /// </summary>
        public PdfPolygonAnnotation() {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Polygon;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            // The type must be Polygon before CreateAppearanceStream runs, because only that type closes the
            // path.
            annotationType = PdfAnnotationType.Polygon;
            CreateAppearanceStream();
        }

        #endregion

        #region internal constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPolygonAnnotation"/> class.
        /// </summary>
        /// <param name="annotationDictionary">The dictionary object that represents the annotation.</param>
        internal PdfPolygonAnnotation(PdfCosDictionary annotationDictionary)
            : base(annotationDictionary) {
            // Setting this after the base constructor makes later rebuilds close the path.
            annotationType = PdfAnnotationType.Polygon;
        }

        #endregion
    }
}
