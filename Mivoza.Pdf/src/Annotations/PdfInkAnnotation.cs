/*
 * Models an ink annotation whose strokes live in the InkList array of its dictionary, each stroke
 * being a flat list of x, y numbers. The Points setter converts the caller's points into page
 * coordinates, writes InkList, recomputes Rect with padding and rebuilds the appearance. InkColor
 * and InkWidth write the C array and the BS dictionary, and they rebuild the appearance too.
 * CreateAppearanceStream reads InkList, C, BS, Opacity and Rotation from that shared dictionary
 * and stores a compressed form XObject as the normal appearance. Points can only be set once the
 * annotation is on a page, because the conversion needs page geometry.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a PDF ink annotation.
    /// </summary>
    public class PdfInkAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Initializes a new ink annotation.
        /// </summary>
        public PdfInkAnnotation() : base()
        {
            // A new annotation starts with an empty stroke list, a placeholder 1 by 1 Rect at the
            // origin and a three-component color, which InkColor reads back as RGB (255, 0, 0).
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Ink;
            AnnotationDictionary[PdfNames.InkList] = new PdfCosArray();            
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(0, 0, 1, 1);
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(1, 0, 0);
            annotationType = PdfAnnotationType.Ink;
        }

        /// <summary>
        /// Wraps an existing dictionary without touching its entries; only the annotation type is
        /// set.
        /// </summary>
        internal PdfInkAnnotation(PdfCosDictionary annotationDictionary) : base(annotationDictionary)
        {
            annotationType = PdfAnnotationType.Ink;
        }

        /// <summary>
        /// Gets or sets the vertices of the annotation.
        /// </summary>
        public PdfPoint[][] Points
        {
            get
            {
                // Returns null rather than an empty array when InkList is missing, is not an array
                // or is empty.
                PdfPoint[][] result = null;
                PdfCosArray inkList = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
                if (inkList != null && inkList.Length > 0)
                {
                    result = new PdfPoint[inkList.Length][];
                    for (int i = 0; i < result.Length; i++)
                    {
                        // A non-array entry leaves a null stroke at that index instead of being
                        // skipped, so result indices match InkList indices.
                        PdfCosArray inkItem = inkList[i] as PdfCosArray;
                        if (inkItem != null)
                        {
                            // Integer division pairs up the numbers, so an odd trailing number is
                            // dropped; for example, 5 numbers give 2 points.
                            result[i] = new PdfPoint[inkItem.Length / 2];
                            for (int j = 0; j < result[i].Length; j++)
                            {
                                double x = inkItem.GetElementAsNumber(2 * j);
                                double y = inkItem.GetElementAsNumber(2 * j + 1);
                                // Stored coordinates are converted back through the page with
                                // PageGeometry.ToVisualPoint, so Points returns the same form that the
                                // setter accepted.
                                if (Page != null)
                                {
                                    result[i][j] = PageGeometry.ToVisualPoint(new PdfPoint(x, y), Page);
                                }
                                else
                                {
                                    // Without a page there is nothing to convert against, so the
                                    // raw stored coordinates are returned.
                                    result[i][j] = new PdfPoint(x, y);
                                }
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                // The setter converts each point with PageGeometry.ToStandardPoint against the page, so
                // the annotation must already belong to a page; otherwise it throws before
                // anything is changed.
                if (Page == null)
                {
                    throw new System.ArgumentException("You must add the annotation to a page before setting the Points property.");
                }
                if (value == null)
                {
                    // A null value removes InkList, leaving Rect untouched, and rebuilds the
                    // appearance so that no strokes are drawn.
                    AnnotationDictionary[PdfNames.InkList] = null;
                    CreateAppearanceStream();
                    return;
                }
                else
                {
                    // These are sentinel bounds that any real point narrows; hasPoints guards
                    // against using them when no point was seen.
                    double xmin = 999999;
                    double ymin = 999999;
                    double xmax = -999999;
                    double ymax = -999999;
                    bool hasPoints = false;

                    PdfCosArray inkList = new PdfCosArray();
                    // InkList is replaced before the loop, so the old strokes are gone even when
                    // the new value yields no points.
                    AnnotationDictionary[PdfNames.InkList] = inkList;
                    for (int i = 0; i < value.Length; i++)
                    {
                        // Null or empty strokes are skipped entirely, so the getter's indices can
                        // differ from the array that was set.
                        if (value[i] != null && value[i].Length > 0)
                        {
                            PdfCosArray points = new PdfCosArray();
                            for (int j = 0; j < value[i].Length; j++)
                            {
                                // Null points are skipped; a stroke whose points are all null
                                // still adds an empty array to InkList.
                                if (value[i][j] != null)
                                {
                                    PdfPoint splitPoint = PageGeometry.ToStandardPoint(value[i][j], Page);
                                    points.Add(new PdfCosNumber(splitPoint.X));
                                    points.Add(new PdfCosNumber(splitPoint.Y));
                                    if (splitPoint.X < xmin)
                                    {
                                        xmin = splitPoint.X;
                                    }
                                    if (splitPoint.X > xmax)
                                    {
                                        xmax = splitPoint.X;
                                    }
                                    if (splitPoint.Y < ymin)
                                    {
                                        ymin = splitPoint.Y;
                                    }
                                    if (splitPoint.Y > ymax)
                                    {
                                        ymax = splitPoint.Y;
                                    }
                                    hasPoints = true;
                                }
                            }
                            inkList.Add(points);
                        }
                    }

                    if (hasPoints)
                    {
                        // The bounding box is padded by 25 units on each side; for example, points
                        // (100, 200) and (150, 260) give Rect [75 175 175 285]. When no point was
                        // found, Rect keeps its previous value.
                        AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(xmin - 25, ymin - 25, xmax + 25, ymax + 25);
                    }
                }
                // The appearance is rebuilt after Rect is updated, because CreateAppearanceStream
                // positions the strokes relative to StandardRectangle.
                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets the stroke color of the annotation.
        /// </summary>
        public PdfColor InkColor
        {
            get
            {
                PdfColor result = null;
                PdfCosArray colorComps = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (colorComps != null)
                {
                    double[] colorDoubles = colorComps.ToDoubleArray();
                    // The component count alone picks the color kind; any other count yields null.
                    switch (colorDoubles.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(colorDoubles[0]);
                            break;
                        case 3:
                            // Components in the range 0 to 1 are scaled to bytes with rounding;
                            // for example, 0.5 gives 127.5 + 0.5, which is 128.
                            result = new PdfRgbColor((byte)(255 * colorDoubles[0] + 0.5), (byte)(255 * colorDoubles[1] + 0.5), (byte)(255 * colorDoubles[2] + 0.5));
                            break;
                        case 4:
                            result = new PdfCmykColor(colorDoubles[0], colorDoubles[1], colorDoubles[2], colorDoubles[3]);
                            break;
                    }
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    PdfColorSpaceType type = value.ColorSpace.Type;
                    // Only these three spaces are accepted because C keeps just the raw
                    // components, and the getter rebuilds the color from their count.
                    if (type != PdfColorSpaceType.Gray && type != PdfColorSpaceType.Rgb && type != PdfColorSpaceType.Cmyk)
                    {
                        throw new System.ArgumentOutOfRangeException("InkColor", "InkColor must be Gray, RGB or CMYK.");
                    }
                    double[] components = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
                }
                else
                {
                    // A null color removes C; the appearance then draws no strokes, since InkColor
                    // reads back null.
                    AnnotationDictionary[PdfNames.C] = null;
                }
                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets the stroke width of the annotation.
        /// </summary>
        public double InkWidth
        {
            get
            {
                // The width defaults to 1 when there is no BS dictionary, and 1 is also passed as
                // the fallback for a missing W entry.
                double result = 1;
                PdfCosDictionary BS = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (BS != null)
                {
                    result = BS.GetNumberValue("/W", 1);
                }
                return result;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("BorderWidth");
                }
                // An unchanged width returns without touching the dictionary or rebuilding the
                // appearance.
                if (value != InkWidth)
                {
                    PdfCosDictionary BS = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (BS == null)
                    {
                        // BS is created on first use and attached to the annotation before W is
                        // written into it.
                        BS = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = BS;
                        BS[PdfNames.S] = PdfNames.S;
                    }
                    // A width of 0 is accepted, but it makes CreateAppearanceStream skip all
                    // drawing.
                    BS[PdfNames.W] = new PdfCosNumber(value);
                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Sets or gets the visual rectangle of the annotation.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">VisualRectangle property cannot be set for ink annotations.</exception>
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }
            set 
            {
                // Rect is derived from the stroke bounds in the Points setter, so setting it
                // directly is refused; reading still returns the base value.
                throw new System.InvalidOperationException("VisualRectangle property cannot be set for ink annotations, use the Points property instead.");            
            }
        }

        /// @exclude
        internal override void CreateAppearanceStream()
        {
            // Builds a fresh form XObject on every call: optional opacity state, an optional
            // rotation scale, then color and width, then one path per stroke. The result is
            // compressed and stored as the /N appearance, replacing any earlier AP dictionary.
            PdfCosStream apStream = new PdfCosStream();
            apStream[PdfNames.Type] = PdfNames.XObject;
            apStream[PdfNames.Subtype] = PdfNames.Form;
            apStream[PdfNames.FormType] = new PdfCosNumber(1);
            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;
            string opacitySetter = "";

            // An opacity in the range 0 up to but not including 1 adds an ExtGState named Opacity
            // with equal stroke and fill alpha, plus a gs call. Fully opaque or out-of-range
            // values emit nothing.
            if (Opacity < 1 && Opacity >= 0)
            {
                PdfCosDictionaryContainer opcDictionayCat = new PdfCosDictionaryContainer();
                opcDictionayCat[PdfNames.Type] = PdfNames.ExtGState;
                opcDictionayCat[PdfNames.CA] = new PdfCosNumber(Opacity);
                opcDictionayCat[PdfNames.ca] = new PdfCosNumber(Opacity);

                PdfCosDictionary opcCatalog = new PdfCosDictionary();
                opcCatalog["/Opacity"] = opcDictionayCat;

                resources[PdfNames.ExtGState] = opcCatalog;
                opacitySetter = "/Opacity gs\n";
            }
            apStream[PdfNames.Resources] = resources;
            apStream.InternalStream = new PdfBlockStream();

            PdfTokenWriter.WriteText(apStream.InternalStream, opacitySetter);
            PdfStandardRectangle pageRect = StandardRectangle;
            double width = pageRect.Width;
            double height = pageRect.Height;

            int angle = Rotation;
            // For quarter turns the box dimensions swap and a scale matrix is written; for
            // example, a 200 by 100 rectangle gives width 100 and height 200, and the stream gets
            // "0.5 0 0 2 0 0 cm".
            if (angle == 90 || angle == -90 || angle == 270 || angle == -270)
            {
                width = pageRect.Height;
                height = pageRect.Width;

                double xrscmx = pageRect.Width / width;
                double yrscmy = pageRect.Height / height;
                PdfTokenWriter.WriteNumbers(apStream.InternalStream, yrscmy, 0, 0, xrscmx);
                PdfTokenWriter.WriteText(apStream.InternalStream, "0 0 cm\n");
            }

            double[] BBox = new double[] { 0, 0, width, height };
            apStream[PdfNames.BBox] = new PdfCosArray(BBox);

            double[] Matrix = ContentStreamWriter.GetNormalizationMatrix(BBox, angle);
            apStream[PdfNames.Matrix] = new PdfCosArray(Matrix);

            double weight = InkWidth;
            // Nothing is drawn without a color or with zero width, which leaves only the opacity
            // and rotation setup in the stream.
            if (InkColor != null && weight > 0)
            {
                // Components pass through doubleBuffer, and colorLength tells WriteColor how many
                // of its slots to use.
                int colorLength = InkColor.WriteComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(apStream.InternalStream, this.doubleBuffer, 0, colorLength, true);
                PdfTokenWriter.WriteNumbers(apStream.InternalStream, weight);
                PdfTokenWriter.WriteText(apStream.InternalStream, "w\n");

                PdfCosArray items = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
                if (items != null)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        PdfCosArray item = items[i] as PdfCosArray;
                        if (item != null && item.Length > 0)
                        {
                            double[] itemArray = item.ToDoubleArray();
                            if (itemArray.Length > 1)
                            {
                                // Coordinates are shifted by the rectangle's lower-left corner
                                // because the form's BBox starts at 0, 0; for example, point (100,
                                // 200) with Rect starting at (75, 175) is drawn at (25, 25).
                                double x = itemArray[0] - pageRect.LLX;
                                double y = itemArray[1] - pageRect.LLY;

                                PdfTokenWriter.WriteNumbers(apStream.InternalStream, x, y);
                                PdfTokenWriter.WriteText(apStream.InternalStream, "m\n");
                            }

                            // Only complete x, y pairs are drawn, so an odd trailing number is
                            // ignored.
                            for (int j = 2; j + 1 < itemArray.Length; j += 2)
                            {
                                double x = itemArray[j] - pageRect.LLX;
                                double y = itemArray[j + 1] - pageRect.LLY;

                                PdfTokenWriter.WriteNumbers(apStream.InternalStream, x, y);
                                PdfTokenWriter.WriteText(apStream.InternalStream, "l\n");
                            }

                            // Stroking needs at least two points; a one-point stroke leaves just a
                            // moveto and no visible mark.
                            if (itemArray.Length > 3)
                            {
                                PdfTokenWriter.WriteText(apStream.InternalStream, "S\n");
                            }
                        }
                    }
                }
            }

            // The content is Flate-compressed, and Filter is set to match so readers can decode
            // it.
            apStream.InternalStream = StreamFilters.FlateEncode(apStream.InternalStream);
            apStream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary ap = new PdfCosDictionary();
            ap[PdfNames.N] = apStream;
            AnnotationDictionary[PdfNames.AP] = ap;
            // The cached appearance object is replaced so it reflects the newly built stream.
            appearance = new PdfAnnotationAppearance(apStream);
        }

    }
}
