/*
 * Keeps a polyline or polygon annotation's PDF dictionary entries (vertices, stroke and interior
 * colors, border width, Rect) and rebuilds its appearance form whenever one of them changes. The
 * public properties convert between the caller's visual page coordinates and the dictionary's
 * standard coordinates through PageGeometry when a page is attached. Each setter writes the
 * dictionary first and then calls CreateAppearanceStream, which reads the values back through the
 * same getters. That method writes a Flate-compressed content stream that applies opacity, colors
 * and width, then traces the vertices relative to the Rect's lower-left corner, and stores it as
 * the /AP /N entry. Whether the path is closed depends on annotationType, so that field must be
 * set before any rebuild.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations {
    /// <summary>
    /// Represents a polyline PDF annotation.
    /// </summary>
    public class PdfPolylineAnnotation : PdfMarkupAnnotation {
        #region public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPolylineAnnotation"/> class.
        /// </summary>
        public PdfPolylineAnnotation() {
            // Starts from a unit Rect and a three-component stroke color; LineColor reads [1, 0,
            // 0] back as RGB (255, 0, 0).
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.PolyLine;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            // Set before the rebuild below because CreateAppearanceStream checks annotationType to
            // decide whether to close the path; Polyline leaves it open.
            annotationType = PdfAnnotationType.Polyline;
            // No Vertices exist yet, so this first appearance holds only the color and width
            // operators and no path.
            CreateAppearanceStream();
        }

        #endregion

        #region internal constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPolylineAnnotation"/> class.
        /// </summary>
        /// <param name="annotationDictionary">The dictionary object that represents the annotation.</param>
        internal PdfPolylineAnnotation(PdfCosDictionary annotationDictionary)
            : base(annotationDictionary) {
            // Wraps an existing dictionary and does not call CreateAppearanceStream, so the
            // dictionary's appearance is left untouched here.
            annotationType = PdfAnnotationType.Polyline;
        }

        #endregion

        #region public properties

        #region Points

        /// <summary>
        /// Gets or sets a array of vertices that determine the path of the polyline.
        /// Line and arrow endings from one point to the next.
        /// Setting the  Points  property automatically calculates the value of the  Rect  (VisualRectangle) property.
        /// </summary>
        public PdfPoint[] Points {
            get {
                PdfPoint[] result = null;

                // Vertices is a flat array of x, y pairs in standard page coordinates.
                PdfCosArray points = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;
                if (points != null && points.Length > 0) {
                    // Integer division drops a trailing unpaired number: 5 numbers give 2 points.
                    result = new PdfPoint[points.Length / 2];

                    for (int i = 0; i < result.Length; i++) {
                        double x = points.GetElementAsNumber(2 * i);
                        double y = points.GetElementAsNumber(2 * i + 1);

                        // Converts to visual coordinates only when the annotation is on a page;
                        // otherwise the raw stored coordinates are returned.
                        if (Page != null) {
                            result[i] = PageGeometry.ToVisualPoint(new PdfPoint(x, y), Page);
                        }
                        else {
                            result[i] = new PdfPoint(x, y);
                        }
                    }
                }

                // Null when Vertices is missing, is not an array, or is empty.
                return result;
            }
            set {
                // A page is required because each point is converted to standard coordinates
                // against that page.
                if (Page == null) {
                    throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
                }

                if (value == null) {
                    // Clearing the vertices rebuilds the appearance, which then draws no path.
                    AnnotationDictionary[PdfNames.Vertices] = null;
                }
                else {
                    // Sentinel bounds that the first real point replaces on every side.
                    double left = 999999d, bottom = 999999d, right = -999999d, top = -999999d;

                    bool atLeastOnePoint = false;
                    PdfCosArray points = new PdfCosArray();
                    // The new array is attached before it is filled and then filled in place, so
                    // earlier vertices are discarded even if every new entry is null.
                    AnnotationDictionary[PdfNames.Vertices] = points;

                    for (int i = 0; i < value.Length; i++) {
                        // Null entries are skipped, so the stored vertex count can be smaller than
                        // value.Length.
                        if (value[i] != null) {
                            PdfPoint p = PageGeometry.ToStandardPoint(value[i], Page);
                            points.Add(new PdfCosNumber(p.X));
                            points.Add(new PdfCosNumber(p.Y));

                            if (p.X < left) left = p.X;
                            if (p.X > right) right = p.X;
                            if (p.Y < bottom) bottom = p.Y;
                            if (p.Y > top) top = p.Y;

                            atLeastOnePoint = true;
                        }
                    }

                    // Rect is updated only when a point was written, with a 25-unit margin: points
                    // (100, 200) and (300, 50) give [75, 25, 325, 225]. With no points, the old
                    // Rect stays.
                    if (atLeastOnePoint) {
                        AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { left - 25, bottom - 25, right + 25, top + 25 });
                    }
                }

                // Runs for both branches, so clearing or replacing the vertices always redraws the
                // appearance.
                CreateAppearanceStream();
            }
        }

        #endregion

        #region VisualRectangle

        /// <summary>
        /// Gets or sets the visual rectangle that encloses the visible elements of the annotation on the page and is
        /// used during page rendering to determine whether any part of the annotation appears.
        /// This property cannot be set for polyline / polygon annotations, use the Points property instead.
        /// </summary>
        public override PdfVisualRectangle VisualRectangle {
            get { return base.VisualRectangle; }
            // Rect is derived from Points in the Points setter, so a direct assignment is
            // rejected.
            set { throw new InvalidOperationException("VisualRectangle property cannot be set for polyline / polygon annotations, use the Points property instead."); }
        }

        #endregion

        #region InteriorColor

        /// <summary>
        /// Gets or sets the interior color that should be used to fill the annotation’s visible rectangle or ellipse
        /// when drawing the polyline.
        /// </summary>
        public PdfColor InteriorColor {
            get {
                PdfColor result = null;

                PdfCosArray icArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (icArray != null) {
                    double[] components = icArray.ToDoubleArray();
                    // The component count picks the color type; any other count, such as 2, yields
                    // null.
                    switch (components.Length) {
                        case 1:
                            result = new PdfGrayColor(components[0]);
                            break;
                        case 3:
                            // Components in 0..1 are scaled and rounded to bytes: 0.5 gives
                            // (byte)(128.0) = 128.
                            result = new PdfRgbColor((byte)(255 * components[0] + 0.5), (byte)(255 * components[1] + 0.5), (byte)(255 * components[2] + 0.5));
                            break;
                        case 4:
                            result = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                            break;
                    }
                }

                return result;
            }
            set {
                // Skips the write and the rebuild when the new value compares equal to the current
                // one under !=.
                if (InteriorColor != value) {
                    if (value != null) {
                        // Only these three spaces are accepted because the getter can read back
                        // only 1-, 3- or 4-component arrays.
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk) {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] components = value.Components;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(components);
                    }
                    else {
                        // Removing IC leaves the appearance without a fill operator.
                        AnnotationDictionary[PdfNames.IC] = null;
                    }

                    CreateAppearanceStream();
                }
            }
        }

        #endregion

        #region LineColor

        /// <summary>
        /// Gets or sets the color that should be used to draw the polyline.
        /// </summary>
        public PdfColor LineColor {
            get {
                PdfColor result = null;

                PdfCosArray cArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (cArray != null) {
                    double[] components = cArray.ToDoubleArray();
                    switch (components.Length) {
                        case 1:
                            result = new PdfGrayColor(components[0]);
                            break;
                        case 3:
                            result = new PdfRgbColor((byte)(255 * components[0] + 0.5), (byte)(255 * components[1] + 0.5), (byte)(255 * components[2] + 0.5));
                            break;
                        case 4:
                            result = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                            break;
                    }
                }

                return result;
            }
            set {
                // Unlike InteriorColor, this setter has no equality check and rebuilds the
                // appearance on every assignment.
                if (value != null) {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk) {
                        throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
                    }

                    double[] components = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
                }
                else {
                    AnnotationDictionary[PdfNames.C] = null;
                }

                CreateAppearanceStream();
            }
        }

        #endregion

        #region LineWidth

        /// <summary>
        /// Gets or sets the width of the polyline border.
        /// </summary>
        public double LineWidth {
            get {
                double result = 1;

                PdfCosDictionary bsDict = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bsDict != null) {
                    // Defaults to 1 when there is no BS dictionary or no /W entry in it.
                    result = bsDict.GetNumberValue("/W", 1d);
                }

                return result;
            }
            set {
                // Zero is allowed; CreateAppearanceStream then writes neither the stroke color nor
                // the w operator.
                if (value < 0) {
                    throw new ArgumentOutOfRangeException("LineWidth");
                }

                if (value != LineWidth) {
                    PdfCosDictionary bsDict = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (bsDict == null) {
                        bsDict = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = bsDict;

                        // A newly created border-style dictionary gets style /S (solid) before its
                        // width is set.
                        bsDict[PdfNames.S] = PdfNames.S;
                    }

                    bsDict[PdfNames.W] = new PdfCosNumber(value);
                    CreateAppearanceStream();
                }
            }
        }

        #endregion

        #endregion

        #region internal methods

        /// <summary>
        /// Updates the annotation’s appearance stream.
        /// </summary>
        internal override void CreateAppearanceStream() {
            // create form dictionary for static field
            PdfCosStream appearanceStream = new PdfCosStream();
            // Describes the appearance as a form XObject.
            appearanceStream[PdfNames.Type] = PdfNames.XObject;
            appearanceStream[PdfNames.Subtype] = PdfNames.Form;
            appearanceStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSetArray = new PdfCosArray();
            procSetArray.Add(PdfNames.PDF);

            PdfCosDictionary resourcesDict = new PdfCosDictionary();
            resourcesDict[PdfNames.ProcSet] = procSetArray;

            string resourceOperators = "";
            // Opacity outside [0, 1) writes no graphics state; inside it, CA and ca apply the same
            // value to stroking and filling.
            if (Opacity < 1 && Opacity >= 0) {
                PdfCosDictionaryContainer extGStateDict = new PdfCosDictionaryContainer();
                extGStateDict[PdfNames.Type] = PdfNames.ExtGState;
                extGStateDict[PdfNames.CA] = new PdfCosNumber(Opacity);
                extGStateDict[PdfNames.ca] = new PdfCosNumber(Opacity);
                //add extGState dictionary to resource dictionary
                PdfCosDictionary extGStateItem = new PdfCosDictionary();
                extGStateItem["/Opacity"] = extGStateDict;
                resourcesDict[PdfNames.ExtGState] = extGStateItem;
                // The gs operator is the first text in the stream, so the opacity applies to
                // everything drawn after it.
                resourceOperators = "/Opacity gs\r\n";
            }
            appearanceStream[PdfNames.Resources] = resourcesDict;

            appearanceStream.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, resourceOperators);

            // The Rect in standard coordinates; every vertex below is shifted by its lower-left
            // corner into form space.
            PdfStandardRectangle pdfRect = StandardRectangle;

            double width = pdfRect.Width;
            double height = pdfRect.Height;

            // calculate scale factor and rotation matrix in case of page rotation
            int rotateValue = Rotation;
            // A quarter-turn rotation swaps width and height. For a 100 x 50 Rect: width 50,
            // height 100, scaleX 2, scaleY 0.5, which writes "0.5 0 0 2 0 0 cm".
            if (rotateValue == 90 || rotateValue == -90 || rotateValue == 270 || rotateValue == -270) {
                width = pdfRect.Height;
                height = pdfRect.Width;

                double scaleX = pdfRect.Width / width;
                double scaleY = pdfRect.Height / height;
                PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { scaleY, 0, 0, scaleX });
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "0 0 cm\n");
            }

            // BBox uses the possibly swapped dimensions, so it matches the rotated form space.
            double[] redCollection = new double[] { 0, 0, width, height };
            appearanceStream[PdfNames.BBox] = new PdfCosArray(redCollection);

            // The form Matrix is derived from the BBox and the rotation value.
            double[] collection = ContentStreamWriter.GetNormalizationMatrix(redCollection, rotateValue);
            appearanceStream[PdfNames.Matrix] = new PdfCosArray(collection);

            double width2 = LineWidth;
            // Indexed by fillStrokeState: a stroke adds 2 and a fill adds 1, so 0 is nothing, 1 is
            // f, 2 is S and 3 is B.
            string[] styleOperators = new string[] { "", "f", "S", "B" };

            int fillStrokeState = 0;
            // The stroke color is written only when a line will be visible; WriteComponents fills
            // the shared doubleBuffer and returns the component count, and true selects the
            // stroking color.
            if (LineColor != null && width2 > 0) {
                int offset = LineColor.WriteComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, offset, true);
                fillStrokeState = 2;
            }

            if (InteriorColor != null) {
                int offset = InteriorColor.WriteComponents(doubleBuffer, 0);
                // false selects the non-stroking color, used by the fill operators.
                PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, offset, false);
                fillStrokeState++;
            }

            // A zero width writes no w operator, leaving the graphics state's default width.
            if (width2 > 0) {
                PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { width2 });
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "w\n");
            }

            PdfCosArray points = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;
            if (points != null && points.Length > 0) {
                double[] polygonPoints = points.ToDoubleArray();

                // Needs at least one x, y pair before a moveto can be written.
                if (polygonPoints.Length > 1) {
                    double pX = polygonPoints[0] - pdfRect.LLX;
                    double pY = polygonPoints[1] - pdfRect.LLY;

                    PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { pX, pY });
                    PdfTokenWriter.WriteText(appearanceStream.InternalStream, "m\n");
                }

                // The i + 1 bound ignores a trailing unpaired number, matching the Points getter.
                for (int i = 2; i + 1 < polygonPoints.Length; i += 2) {
                    double pX = polygonPoints[i] - pdfRect.LLX;
                    double pY = polygonPoints[i + 1] - pdfRect.LLY;

                    PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { pX, pY });
                    PdfTokenWriter.WriteText(appearanceStream.InternalStream, "l\n");
                }

                // The painting operator needs at least two vertices (4 numbers); a single vertex
                // leaves only a moveto. Only Polygon closes the path with h.
                if (polygonPoints.Length > 3) {
                    if (annotationType == PdfAnnotationType.Polygon) {
                        PdfTokenWriter.WriteText(appearanceStream.InternalStream, "h ");
                    }

                    // With fillStrokeState 0 this writes just a newline.
                    PdfTokenWriter.WriteText(appearanceStream.InternalStream, styleOperators[fillStrokeState] + "\n");
                }
            }

            // Compression runs after every operator is written, and the Filter entry is set to
            // match the encoded bytes.
            appearanceStream.InternalStream = StreamFilters.FlateEncode(appearanceStream.InternalStream); //create filter
            appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

            // create dictionary for N entry
            PdfCosDictionary nDict = new PdfCosDictionary();
            // The new stream becomes the normal (/N) appearance.
            nDict[PdfNames.N] = appearanceStream;

            // This replaces the whole AP dictionary, dropping any other appearance entries it
            // held.
            AnnotationDictionary[PdfNames.AP] = nDict;

            // Keeps the cached appearance object in step with the dictionary entry just written.
            appearance = new PdfAnnotationAppearance(appearanceStream);
        }

        #endregion
    }
}
