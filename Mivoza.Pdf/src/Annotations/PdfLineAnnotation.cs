/*
 * Models a PDF line annotation. Its endpoints, colors, width and end symbols live only in the
 * annotation dictionary and are read back from it on every access. Setters that change something
 * visible write their entry, recompute Rect when the endpoints or width affect it, and call
 * CreateAppearanceStream. That method reads the same properties, shifts the L endpoints into form
 * space, and writes the end-symbol subpaths through DrawStartSymbol and DrawEndSymbol. It then
 * writes one line segment, ending with a single painting operator. The endpoint setters need a
 * page, because they convert between visual and standard page coordinates.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// L holds the two endpoints as x1 y1 x2 y2 in standard page coordinates. Rect is kept as their
    /// bounding box padded by five line widths on each side whenever an endpoint or the width is
    /// set.
    /// </summary>
    public class PdfLineAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Creates a red line from (0,0) to (1,1) in a unit Rect. The appearance is built at once,
        /// so the annotation has an AP entry before any property is set.
        /// </summary>
        public PdfLineAnnotation() : base()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Line;
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1d, 0d, 0d });
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0d, 0d, 1d, 1d });
            AnnotationDictionary[PdfNames.L] = new PdfCosArray(new double[] { 0d, 0d, 1d, 1d });

            annotationType = PdfAnnotationType.Line;
            CreateAppearanceStream();
        }

        /// <summary>
        /// Wraps an existing dictionary. Its current appearance is left as is and is rebuilt only
        /// when a setter runs.
        /// </summary>
        internal PdfLineAnnotation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            annotationType = PdfAnnotationType.Line;
        }

        /// <summary>
        /// Fill color from the IC array. The fill operator paints the areas enclosed by the
        /// end-symbol subpaths, since a bare line segment encloses none.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;

                // The number of components selects the color space: 1 is gray, 3 is RGB and 4 is
                // CMYK. Any other length, or a missing IC array, gives null.
                PdfCosArray icArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (icArray != null)
                {
                    double[] comps = icArray.ToDoubleArray();

                    switch (comps.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(comps[0]);
                            break;

                        case 3:
                            // Components in 0..1 are scaled to bytes with rounding, e.g. 0.5 gives
                            // 127.5 + 0.5 = 128.
                            color = new PdfRgbColor((byte)(255 * comps[0] + 0.5), (byte)(255 * comps[1] + 0.5), (byte)(255 * comps[2] + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(comps[0], comps[1], comps[2], comps[3]);
                            break;
                    }
                }

                return color;
            }
            set
            {
                // When the != comparison with the current value reports no change, nothing is
                // written and the appearance is not rebuilt.
                if (InteriorColor != value)
                {
                    if (value != null)
                    {
                        // Only gray, RGB and CMYK can be stored, because the getter recognizes
                        // only arrays of 1, 3 or 4 components.
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                            value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                            value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] comps = value.Components;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(comps);
                    }
                    else
                    {
                        // With IC cleared, the getter returns null, so CreateAppearanceStream
                        // writes no fill color and drops the fill part of the painting operator.
                        AnnotationDictionary[PdfNames.IC] = null;
                    }

                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Stroke color for the line and symbols, read from C using the same component-count rules
        /// as InteriorColor.
        /// </summary>
        public PdfColor LineColor
        {
            get
            {
                PdfColor color = null;

                PdfCosArray cArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (cArray != null)
                {
                    double[] comps = cArray.ToDoubleArray();

                    switch (comps.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(comps[0]);
                            break;

                        case 3:
                            color = new PdfRgbColor((byte)(255 * comps[0] + 0.5), (byte)(255 * comps[1] + 0.5), (byte)(255 * comps[2] + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(comps[0], comps[1], comps[2], comps[3]);
                            break;
                    }
                }

                return color;
            }
            set
            {
                // There is no comparison with the current value here, so every assignment rebuilds
                // the appearance, even an unchanged color.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
                    }

                    double[] comps = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(comps);
                }
                else
                {
                    // With no line color, CreateAppearanceStream writes no stroke color and leaves
                    // the stroke out of the painting operator.
                    AnnotationDictionary[PdfNames.C] = null;
                }

                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Width comes from the W entry of the BS dictionary. It is 1.0 when BS or W is absent.
        /// </summary>
        public double LineWidth
        {
            get
            {
                double lineWidth = 1.0;

                PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bs != null)
                {
                    lineWidth = bs.GetNumberValue("/W", 1.0);
                }

                return lineWidth;
            }
            set
            {
                // Zero is accepted: the appearance then has no stroke and no w operator, and both
                // symbol sizes shrink to zero because they are capped at multiples of the width.
                if (value < 0d)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                if (value != LineWidth)
                {
                    PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    // A missing BS dictionary is created and stored before W is written, so the
                    // following reads see the new width.
                    if (bs == null)
                    {
                        bs = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = bs;

                        bs[PdfNames.S] = PdfNames.S;
                    }
                    bs[PdfNames.W] = new PdfCosNumber(value);

                    // Rect depends on the width, so it is rebuilt from the stored endpoints. For
                    // example, L 10 20 100 50 with width 2 gives Rect 0 10 110 60. The five-width
                    // margin exceeds the largest symbol reach, a circle of radius at most three
                    // widths, so symbols stay inside.
                    PdfCosArray lArray = AnnotationDictionary[PdfNames.L] as PdfCosArray;
                    if (lArray != null && lArray.Length == 4)
                    {
                        double tx = lArray.GetElementAsNumber(0);
                        double ty = lArray.GetElementAsNumber(1);
                        double rx = lArray.GetElementAsNumber(2);
                        double ry = lArray.GetElementAsNumber(3);

                        // lw is read through LineWidth after W has been written, so the padding
                        // uses the new width.
                        double lw = LineWidth;
                        AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[]
                                                                         {
                                                                             Math.Min(tx, rx) - (5d * lw),
                                                                             Math.Min(ty, ry) - (5d * lw),
                                                                             Math.Max(tx, rx) + (5d * lw),
                                                                             Math.Max(ty, ry) + (5d * lw)
                                                                         });
                    }

                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Symbol at the start point, from the first name in LE. An unrecognized name or a missing
        /// LE gives None.
        /// </summary>
        public PdfLineEndSymbol StartLineSymbol
        {
            get
            {
                PdfLineEndSymbol startLineStyle = PdfLineEndSymbol.None;

                PdfCosArray leArray = AnnotationDictionary.GetArrayValue("/LE", null);
                if (leArray != null)
                {
                    PdfCosName startLineSymbolCosName = leArray[0] as PdfCosName;
                    string startLineSymbolName = startLineSymbolCosName.Value;

                    // Names are compared with their leading slash, matching the form the setter
                    // writes.
                    if (startLineSymbolName == "/None")
                    {
                        startLineStyle = PdfLineEndSymbol.None;
                    }
                    else if (startLineSymbolName == "/Circle")
                    {
                        startLineStyle = PdfLineEndSymbol.Circle;
                    }
                    else if (startLineSymbolName == "/ClosedArrow")
                    {
                        startLineStyle = PdfLineEndSymbol.ClosedArrow;
                    }
                    else if (startLineSymbolName == "/OpenArrow")
                    {
                        startLineStyle = PdfLineEndSymbol.OpenArrow;
                    }
                }

                return startLineStyle;
            }
            set
            {
                if (value != StartLineSymbol)
                {
                    // When LE is missing, it is created with both ends set to /None, so setting
                    // one end leaves the other reading as None.
                    PdfCosArray leArray = AnnotationDictionary[PdfNames.LE] as PdfCosArray;
                    if (leArray == null)
                    {
                        leArray = new PdfCosArray();
                        leArray.Add(new PdfCosName("/None"));
                        leArray.Add(new PdfCosName("/None"));
                        AnnotationDictionary[PdfNames.LE] = leArray;
                    }

                    // The enum member name becomes the PDF name, e.g. ClosedArrow is stored as
                    // /ClosedArrow, which the getter maps back.
                    leArray[0] = new PdfCosName("/" + value.ToString());

                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Symbol at the end point, from the second name in LE, read like StartLineSymbol.
        /// </summary>
        public PdfLineEndSymbol EndLineSymbol
        {
            get
            {
                PdfLineEndSymbol endLineStyle = PdfLineEndSymbol.None;

                PdfCosArray leArray = AnnotationDictionary.GetArrayValue("/LE", null);
                if (leArray != null)
                {
                    PdfCosName endLineSymbolCosName = leArray[1] as PdfCosName;
                    string endLineSymbolName = endLineSymbolCosName.Value;

                    if (endLineSymbolName == "/None")
                    {
                        endLineStyle = PdfLineEndSymbol.None;
                    }
                    else if (endLineSymbolName == "/Circle")
                    {
                        endLineStyle = PdfLineEndSymbol.Circle;
                    }
                    else if (endLineSymbolName == "/ClosedArrow")
                    {
                        endLineStyle = PdfLineEndSymbol.ClosedArrow;
                    }
                    else if (endLineSymbolName == "/OpenArrow")
                    {
                        endLineStyle = PdfLineEndSymbol.OpenArrow;
                    }
                }

                return endLineStyle;
            }
            set
            {
                if (value != EndLineSymbol)
                {
                    PdfCosArray leArray = AnnotationDictionary[PdfNames.LE] as PdfCosArray;
                    if (leArray == null)
                    {
                        leArray = new PdfCosArray();
                        leArray.Add(new PdfCosName("/None"));
                        leArray.Add(new PdfCosName("/None"));
                        AnnotationDictionary[PdfNames.LE] = leArray;
                    }

                    // Only index 1 is replaced, keeping whatever start symbol is stored at index
                    // 0.
                    leArray[1] = new PdfCosName("/" + value.ToString());

                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Reading works as in the base class, but writing always throws, because here Rect is
        /// derived from the endpoints and the width.
        /// </summary>
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }
            set
            {
                throw new InvalidOperationException("VisualRectangle property cannot be set for line annotations, use the StartPoint / EndPoint properties instead.");
            }
        }

        /// <summary>
        /// Start point from the first two L numbers. It is converted to visual coordinates when the
        /// annotation is on a page and returned in raw standard coordinates otherwise. It is null
        /// when L is absent or does not hold four numbers.
        /// </summary>
        public PdfPoint StartPoint
        {
            get
            {
                PdfPoint point = null;

                PdfCosArray lArray = AnnotationDictionary[PdfNames.L] as PdfCosArray;
                if (lArray != null && lArray.Length == 4)
                {
                    point = new PdfPoint();
                    point.X = lArray.GetElementAsNumber(0);
                    point.Y = lArray.GetElementAsNumber(1);

                    if (Page != null)
                    {
                        point = PageGeometry.ToVisualPoint(point, Page);
                    }
                }

                return point;
            }
            set
            {
                // A page is required because the incoming visual point is converted to standard
                // coordinates relative to it.
                if (Page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the StartPoint property.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("StartPoint");
                }

                PdfCosArray lArray = AnnotationDictionary[PdfNames.L] as PdfCosArray;
                // A missing or malformed L is replaced by the default diagonal 0 0 1 1, so the new
                // start point is then paired with an end point of (1,1).
                if (lArray == null || lArray.Length != 4)
                {
                    lArray = new PdfCosArray();
                    lArray.Add(new PdfCosNumber(0d));
                    lArray.Add(new PdfCosNumber(0d));
                    lArray.Add(new PdfCosNumber(1d));
                    lArray.Add(new PdfCosNumber(1d));
                    AnnotationDictionary[PdfNames.L] = lArray;
                }

                // L and Rect are stored in standard coordinates, so the visual point is converted
                // before it is written.
                value = PageGeometry.ToStandardPoint(value, Page);

                lArray[0] = new PdfCosNumber(value.X);
                lArray[1] = new PdfCosNumber(value.Y);

                // The stored end point and the new start point give the padded Rect. For example,
                // start (0,0), end (100,0) and width 1 give Rect -5 -5 105 5.
                double rx = lArray.GetElementAsNumber(2);
                double ry = lArray.GetElementAsNumber(3);

                double lw = LineWidth;
                AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[]
                                                                         {
                                                                             Math.Min(value.X, rx) - (5d * lw),
                                                                             Math.Min(value.Y, ry) - (5d * lw),
                                                                             Math.Max(value.X, rx) + (5d * lw),
                                                                             Math.Max(value.Y, ry) + (5d * lw)
                                                                         });

                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// End point from the last two L numbers; it mirrors StartPoint in every rule.
        /// </summary>
        public PdfPoint EndPoint
        {
            get
            {
                PdfPoint point = null;

                PdfCosArray lArray = AnnotationDictionary[PdfNames.L] as PdfCosArray;
                if (lArray != null && lArray.Length == 4)
                {
                    point = new PdfPoint();
                    point.X = lArray.GetElementAsNumber(2);
                    point.Y = lArray.GetElementAsNumber(3);

                    if (Page != null)
                    {
                        point = PageGeometry.ToVisualPoint(point, Page);
                    }
                }

                return point;
            }
            set
            {
                if (Page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the EndPoint property.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("EndPoint");
                }

                PdfCosArray lArray = AnnotationDictionary[PdfNames.L] as PdfCosArray;
                if (lArray == null || lArray.Length != 4)
                {
                    lArray = new PdfCosArray();
                    lArray.Add(new PdfCosNumber(0d));
                    lArray.Add(new PdfCosNumber(0d));
                    lArray.Add(new PdfCosNumber(1d));
                    lArray.Add(new PdfCosNumber(1d));
                    AnnotationDictionary[PdfNames.L] = lArray;
                }

                value = PageGeometry.ToStandardPoint(value, Page);

                lArray[2] = new PdfCosNumber(value.X);
                lArray[3] = new PdfCosNumber(value.Y);

                // Pads around the new end point and the stored start point, like the StartPoint
                // setter does from the other side.
                double tx = lArray.GetElementAsNumber(0);
                double ty = lArray.GetElementAsNumber(1);

                double lw = LineWidth;
                AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[]
                                                                         {
                                                                             Math.Min(value.X, tx) - (5d * lw),
                                                                             Math.Min(value.Y, ty) - (5d * lw),
                                                                             Math.Max(value.X, tx) + (5d * lw),
                                                                             Math.Max(value.Y, ty) + (5d * lw)
                                                                         });

                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Rebuilds the normal appearance as a Flate-compressed form XObject. The content is
        /// written in a fixed order: optional opacity state, optional rotation scale, colors,
        /// width, symbol subpaths and line. The whole path is closed by one painting operator.
        /// </summary>
        internal override void CreateAppearanceStream()
        {
            PdfCosStream formStream = new PdfCosStream();

            formStream[PdfNames.Type] = PdfNames.XObject;
            formStream[PdfNames.Subtype] = PdfNames.Form;
            formStream[PdfNames.FormType] = new PdfCosNumber(1d);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;

            string opacityStr = "";
            // An ExtGState named /Opacity, with CA for stroking and ca for non-stroking alpha, is
            // added only for opacities in [0, 1). At 1.0 or outside that range, no gs operator is
            // written.
            if ((Opacity < 1.0) && (Opacity >= 0.0))
            {
                PdfCosDictionaryContainer opacity = new PdfCosDictionaryContainer();
                opacity[PdfNames.Type] = PdfNames.ExtGState;
                opacity[PdfNames.CA] = new PdfCosNumber(Opacity);
                opacity[PdfNames.ca] = new PdfCosNumber(Opacity);

                PdfCosDictionary extGState = new PdfCosDictionary();
                extGState["/Opacity"] = opacity;
                resources[PdfNames.ExtGState] = extGState;
                opacityStr = "/Opacity gs\r\n";
            }

            formStream[PdfNames.Resources] = resources;

            formStream.InternalStream = new PdfBlockStream();

            PdfTokenWriter.WriteText(formStream.InternalStream, opacityStr);

            PdfStandardRectangle annotationRect = StandardRectangle;

            double width = annotationRect.Width;
            double height = annotationRect.Height;

            int rotation = Rotation;

            // For quarter-turn rotations, the BBox swaps width and height and a scaling cm is
            // written. For example, a 100 by 50 rectangle gives sx 2 and sy 0.5, written as 0.5 0
            // 0 2 0 0 cm.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = annotationRect.Height;
                height = annotationRect.Width;

                double sx = annotationRect.Width / annotationRect.Height;
                double sy = annotationRect.Height / annotationRect.Width;

                PdfTokenWriter.WriteNumbers(formStream.InternalStream, new double[] { sy, 0d, 0d, sx });
                PdfTokenWriter.WriteText(formStream.InternalStream, "0 0 cm\n");
            }

            double[] bbox = new double[] { 0d, 0d, width, height };
            formStream[PdfNames.BBox] = new PdfCosArray(bbox);

            double[] matrix = ContentStreamWriter.GetNormalizationMatrix(bbox, rotation);
            formStream[PdfNames.Matrix] = new PdfCosArray(matrix);

            double lineWidth = LineWidth;
            // lineOp indexes lineOps: 0 means no operator, 1 means fill (f), 2 means stroke (S)
            // and 3 means fill and stroke (B). A drawable line color sets 2 and an interior color
            // adds 1, so a red line with a yellow interior gives B.
            string[] lineOps = new string[] { "", "f", "S", "B" };

            int lineOp = 0;

            if (LineColor != null && lineWidth > 0d)
            {
                int lineIndex = LineColor.WriteComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(formStream.InternalStream, doubleBuffer, 0, lineIndex, true);
                lineOp = 2;
            }

            if (InteriorColor != null)
            {
                int interiorIndex = InteriorColor.WriteComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(formStream.InternalStream, doubleBuffer, 0, interiorIndex, false);
                lineOp++;
            }

            if (lineWidth > 0)
            {
                PdfTokenWriter.WriteNumbers(formStream.InternalStream, new double[] { lineWidth });
                PdfTokenWriter.WriteText(formStream.InternalStream, "w\n");
            }

            // Endpoints are shifted by the rectangle's lower-left corner so they are relative to
            // the form origin. For example, L 10 20 100 50 with Rect 0 10 110 60 gives (10,10) and
            // (100,40).
            PdfCosArray lArray = AnnotationDictionary[PdfNames.L] as PdfCosArray;
            if (lArray != null && lArray.Length == 4)
            {
                PdfPoint point1 = new PdfPoint(lArray.GetElementAsNumber(0) - annotationRect.LLX,
                                               lArray.GetElementAsNumber(1) - annotationRect.LLY);

                PdfPoint point2 = new PdfPoint(lArray.GetElementAsNumber(2) - annotationRect.LLX,
                                               lArray.GetElementAsNumber(3) - annotationRect.LLY);

                // Symbols are written before the line. Each call returns where the line should
                // begin or end: the endpoint itself for None and open arrows, and the arrow base
                // or the circle edge otherwise, so the segment does not cross a closed shape.
                PdfPoint lineP1 = DrawStartSymbol(formStream.InternalStream, point1, point2);
                PdfPoint lineP2 = DrawEndSymbol(formStream.InternalStream, point1, point2);


                // No painting operator comes between the symbol subpaths and this segment, so the
                // single operator after l paints symbols and line together with the same colors.
                PdfTokenWriter.WriteNumbers(formStream.InternalStream, new double[] { lineP1.X, lineP1.Y });
                PdfTokenWriter.WriteText(formStream.InternalStream, "m\n");

                PdfTokenWriter.WriteNumbers(formStream.InternalStream, new double[] { lineP2.X, lineP2.Y });
                PdfTokenWriter.WriteText(formStream.InternalStream, "l " + lineOps[lineOp] + "\n");
            }

            // Compression runs only after all content is written, and the Filter entry tells
            // readers to inflate it.
            formStream.InternalStream = StreamFilters.FlateEncode(formStream.InternalStream);

            formStream[PdfNames.Filter] = PdfNames.FlateDecode;

            // N is the normal appearance; any AP from an earlier call is replaced whole.
            PdfCosDictionary apDict = new PdfCosDictionary();
            apDict[PdfNames.N] = formStream;

            AnnotationDictionary[PdfNames.AP] = apDict;
            appearance = new PdfAnnotationAppearance(formStream);
        }

        /// <summary>
        /// Draws the start symbol anchored at the start point, using the end point for direction.
        /// It returns the point from which the line should be drawn.
        /// </summary>
        private PdfPoint DrawStartSymbol(Stream stream, PdfPoint startPoint, PdfPoint endPoint)
        {
            PdfLineEndSymbol startLineSymbol = StartLineSymbol;

            PdfPoint linePoint = null;
            switch (startLineSymbol)
            {
                case PdfLineEndSymbol.None:
                    linePoint = startPoint;
                    break;
                case PdfLineEndSymbol.Circle:
                    linePoint = DrawCircle(stream, startPoint, endPoint);
                    break;
                case PdfLineEndSymbol.ClosedArrow:
                    linePoint = DrawArrow(stream, startPoint, endPoint, false);
                    break;
                case PdfLineEndSymbol.OpenArrow:
                    linePoint = DrawArrow(stream, startPoint, endPoint, true);
                    break;
            }
            return linePoint;
        }

        /// <summary>
        /// The arguments are swapped compared with DrawStartSymbol, so the symbol sits at the end
        /// point and faces away from the start.
        /// </summary>
        private PdfPoint DrawEndSymbol(Stream stream, PdfPoint startPoint, PdfPoint endPoint)
        {
            PdfLineEndSymbol endLineSymbol = EndLineSymbol;

            PdfPoint linePoint = null;
            switch (endLineSymbol)
            {
                case PdfLineEndSymbol.None:
                    linePoint = endPoint;
                    break;
                case PdfLineEndSymbol.Circle:
                    linePoint = DrawCircle(stream, endPoint, startPoint);
                    break;
                case PdfLineEndSymbol.ClosedArrow:
                    linePoint = DrawArrow(stream, endPoint, startPoint, false);
                    break;
                case PdfLineEndSymbol.OpenArrow:
                    linePoint = DrawArrow(stream, endPoint, startPoint, true);
                    break;
            }

            return linePoint;
        }

        /// <summary>
        /// Writes an arrowhead subpath with its point at tip and its base toward otherPoint, so the
        /// arrow points outward from the line.
        /// </summary>
        private PdfPoint DrawArrow(Stream stream, PdfPoint tip, PdfPoint otherPoint, bool isOpen)
        {
            double lineWidth = LineWidth;

            double d = Math.Sqrt((tip.X - otherPoint.X) * (tip.X - otherPoint.X) + (tip.Y - otherPoint.Y) * (tip.Y - otherPoint.Y));
            // The arrow length is a third of the line length, capped at five widths. For example,
            // a 90-unit line with width 1 gives r = min(30, 5) = 5.
            double r = Math.Min(d / 3d, lineWidth * 5d);

            // The Y difference is taken tip minus other while X is other minus tip, and y3
            // subtracts the sine. Together these place (x3, y3) r units from the tip toward
            // otherPoint. For example, tip (0,0), other (10,0) and r 5 give (5,0).
            double lAngle = Math.Atan2(tip.Y - otherPoint.Y, otherPoint.X - tip.X);

            double x3 = tip.X + r * Math.Cos(lAngle);
            double y3 = tip.Y - r * Math.Sin(lAngle);

            // The base corners sit r/2 on either side of (x3, y3), perpendicular to the line. In
            // the example above they are (5,-2.5) and (5,2.5), so the base is r wide.
            double x1 = x3 - (r / 2d) * Math.Sin(lAngle);
            double y1 = y3 - (r / 2d) * Math.Cos(lAngle);

            double x2 = x3 + (r / 2d) * Math.Sin(lAngle);
            double y2 = y3 + (r / 2d) * Math.Cos(lAngle);

            PdfTokenWriter.WriteNumbers(stream, new double[] { x1, y1 });
            PdfTokenWriter.WriteText(stream, "m ");

            PdfTokenWriter.WriteNumbers(stream, new double[] { tip.X, tip.Y });
            PdfTokenWriter.WriteText(stream, "l ");

            PdfTokenWriter.WriteNumbers(stream, new double[] { x2, y2 });
            PdfTokenWriter.WriteText(stream, "l ");

            // A closed arrow gets h to close the triangle; an open arrow stays a two-segment
            // chevron.
            if (!isOpen)
            {
                PdfTokenWriter.WriteText(stream, "h ");
            }

            // An open arrow has no base for the line to stop at, so the line runs to the tip; a
            // closed arrow's line stops at the base midpoint.
            PdfPoint linePoint = isOpen ? tip : new PdfPoint(x3, y3);

            return linePoint;
        }


        /// <summary>
        /// Writes a full circle centered on the endpoint and returns the point on its edge facing
        /// otherPoint, where the line starts.
        /// </summary>
        private PdfPoint DrawCircle(Stream stream, PdfPoint center, PdfPoint otherPoint)
        {
            double lineWidth = LineWidth;

            double d = Math.Sqrt((center.X - otherPoint.X) * (center.X - otherPoint.X) + (center.Y - otherPoint.Y) * (center.Y - otherPoint.Y));
            // The radius is a third of the line length, capped at three widths. For example,
            // length 30 and width 2 give r = min(10, 6) = 6. With the center at the origin and
            // other at (30,0), the returned point is (6,0).
            double r = Math.Min(d / 3d, lineWidth * 3d);

            double lAngle = Math.Atan2(center.Y - otherPoint.Y, otherPoint.X - center.X);
            double x3 = center.X + r * Math.Cos(lAngle);
            double y3 = center.Y - r * Math.Sin(lAngle);

            // Control-point factor for approximating a quarter circle with one cubic Bézier curve.
            double k = 0.5522999763488770d;

            // Starts at the rightmost point and adds four quarter arcs counterclockwise through
            // the top, left and bottom, back to the start.
            PdfTokenWriter.WriteNumbers(stream, new double[] { center.X + r, center.Y });
            PdfTokenWriter.WriteText(stream, "m\n");

            PdfTokenWriter.WriteNumbers(stream, new double[] { center.X + r, center.Y + r * k, center.X + r * k, center.Y + r, center.X, center.Y + r });
            PdfTokenWriter.WriteText(stream, "c\n");

            PdfTokenWriter.WriteNumbers(stream, new double[] { center.X - r * k, center.Y + r, center.X - r, center.Y + r * k, center.X - r, center.Y });
            PdfTokenWriter.WriteText(stream, "c\n");

            PdfTokenWriter.WriteNumbers(stream, new double[] { center.X - r, center.Y - r * k, center.X - r * k, center.Y - r, center.X, center.Y - r });
            PdfTokenWriter.WriteText(stream, "c\n");

            PdfTokenWriter.WriteNumbers(stream, new double[] { center.X + r * k, center.Y - r, center.X + r, center.Y - r * k, center.X + r, center.Y });
            PdfTokenWriter.WriteText(stream, "c\n");

            return new PdfPoint(x3, y3);
        }
    }
}
