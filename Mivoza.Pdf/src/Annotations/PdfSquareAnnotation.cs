/*
 * Models a PDF square annotation: a rectangle drawn from the annotation's bounds with an optional
 * stroked border and a filled interior. The border color lives in C, the interior color in IC, and
 * the border width in the BS dictionary. The setters for these, and the StandardRectangle setter,
 * call CreateAppearanceStream so the stored appearance is regenerated from current values. That
 * method reads opacity, bounds, rotation, colors and width, writes drawing operators into a new
 * Flate-compressed form XObject, and stores it both as the N appearance and in the appearance
 * field.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a square annotation, whose rectangle defines the boundaries of a square on the page.
    /// </summary>
    public class PdfSquareAnnotation : PdfMarkupAnnotation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSquareAnnotation"/> class.
        /// </summary>
        public PdfSquareAnnotation()
            : base()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Square;
            // A default 1 by 1 box with a red border, set before CreateAppearanceStream so the
            // first appearance uses them.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            annotationType = PdfAnnotationType.Square;
            CreateAppearanceStream();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSquareAnnotation"/> class.
        /// </summary>
        /// <param name="container">The pdf cos dictionary container.</param>
        internal PdfSquareAnnotation(PdfCosDictionary container)
            : base(container)
        {
            // A loaded annotation keeps its existing AP entry; nothing is rebuilt until a property
            // setter runs.
            annotationType = PdfAnnotationType.Square;
        }

        #endregion Constructors
        #region Public Properties

        /// <summary>
        /// Gets or sets the interior color.
        /// </summary>
        /// <value>The interior color.</value>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;
                PdfCosArray colorArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;

                if (colorArray != null)
                {
                    double[] components = colorArray.ToDoubleArray();

                    switch (components.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(components[0]);
                            break;

                        case 3:
                            color = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                // Only a differing value rewrites IC and regenerates the appearance.
                if (InteriorColor != value)
                {
                    if (value != null)
                    {
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] components = value.Components;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(components);
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.IC] = null;
                    }

                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        /// <value>The color of the border.</value>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor color = null;
                PdfCosArray colorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;

                if (colorArray != null)
                {
                    double[] components = colorArray.ToDoubleArray();

                    switch (components.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(components[0]);
                            break;

                        case 3:
                            color = new PdfRgbColor((byte)((255 * components[0]) + 0.5), (byte)((255 * components[1]) + 0.5), (byte)((255 * components[2]) + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
                            break;
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }

                    double[] components = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
                }
                else
                {
                    // With C cleared, CreateAppearanceStream emits no stroking color and paints
                    // the interior only, if one is set.
                    AnnotationDictionary[PdfNames.C] = null;
                }

                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets the width of the border.
        /// </summary>
        /// <value>The width of the border.</value>
        public double BorderWidth
        {
            get
            {
                // Defaults to 1 when BS or its W entry is missing.
                double borderWidth = 1;
                PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                if (borderStyle != null)
                {
                    borderWidth = borderStyle.GetNumberValue("/W", 1);
                }

                return borderWidth;
            }

            set
            {
                // Zero is allowed and yields an appearance with no border stroke.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                if (value != BorderWidth)
                {
                    PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                    // BS is created on first use, and its style entry gets the name S, the PDF
                    // solid border style.
                    if (borderStyle == null)
                    {
                        borderStyle = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = borderStyle;
                        borderStyle[PdfNames.S] = PdfNames.S;
                    }

                    borderStyle[PdfNames.W] = new PdfCosNumber(value);
                    CreateAppearanceStream();
                }
            }
        }
        /// <summary>
        /// Moving or resizing the annotation regenerates the appearance, so the drawn square
        /// matches the new bounds.
        /// </summary>
        internal override PdfStandardRectangle StandardRectangle
        {
           get
            {
                return base.StandardRectangle;
            }

            set
            {
                base.StandardRectangle = value;
                CreateAppearanceStream();
            }
        }

        #endregion Public Properties
        #region Internal Methods

        /// <summary>
        /// Builds a form XObject sized to the current bounds and replaces both the AP entry and the
        /// appearance field with it; any earlier appearance, including one set through
        /// NormalAppearance, is discarded.
        /// </summary>
        internal override void CreateAppearanceStream()
        {
            PdfCosStream appearanceStream = new PdfCosStream();
            appearanceStream[PdfNames.Type] = PdfNames.XObject;
            appearanceStream[PdfNames.Subtype] = PdfNames.Form;
            appearanceStream[PdfNames.FormType] = new PdfCosNumber(1);
            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSet;
            string graphicsStateOperator = string.Empty;

            // Opacity in the range [0, 1) adds an ExtGState named Opacity that sets both stroke
            // and fill alpha, selected by a gs operator at the start of the content; opacity 1
            // writes no graphics state.
            if (Opacity < 1 && Opacity >= 0)
            {
                PdfCosDictionaryContainer extGState = new PdfCosDictionaryContainer();
                extGState[PdfNames.Type] = PdfNames.ExtGState;
                extGState[PdfNames.CA] = new PdfCosNumber(Opacity);
                extGState[PdfNames.ca] = new PdfCosNumber(Opacity);
                PdfCosDictionary extGStates = new PdfCosDictionary();
                extGStates["/Opacity"] = extGState;
                resources[PdfNames.ExtGState] = extGStates;
                graphicsStateOperator = "/Opacity gs\r\n";
            }

            appearanceStream[PdfNames.Resources] = resources;
            PdfStandardRectangle rectangle = StandardRectangle;
            double width = rectangle.Width;
            double height = rectangle.Height;
            int rotation = Rotation;

            // For quarter-turn rotations, the box is laid out unrotated, so width and height swap:
            // a 100x40 rectangle with Rotation 90 gets a 40x100 BBox.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = rectangle.Height;
                height = rectangle.Width;
            }

            double[] boundingBox = new double[] { 0, 0, width, height };
            appearanceStream[PdfNames.BBox] = new PdfCosArray(boundingBox);
            double[] matrix = ContentStreamWriter.GetNormalizationMatrix(boundingBox, rotation);
            appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);
            appearanceStream.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, graphicsStateOperator);
            double borderWidth = BorderWidth;
            // paintMode indexes paintOperators: 0 paints nothing, 1 fills (f), 2 strokes (S), and
            // 3 fills and strokes (B). The border sets 2 and the interior adds 1.
            string[] paintOperators = new string[] { string.Empty, "f", "S", "B" };
            int paintMode = 0;

            // The border color is written only when the width is positive; doubleBuffer is shared
            // scratch space for the color components.
            if (BorderColor != null && borderWidth > 0)
            {
                int borderColorLength = BorderColor.WriteComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, borderColorLength, true);
                paintMode = 2;
            }

            if (InteriorColor != null)
            {
                int interiorColorLength = InteriorColor.WriteComponents(doubleBuffer, 0);
                // The final argument selects a fill color here, whereas the border above used a
                // stroking color.
                PdfTokenWriter.WriteColor(appearanceStream.InternalStream, doubleBuffer, 0, interiorColorLength, false);
                paintMode++;
            }

            if (borderWidth > 0)
            {
                PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { borderWidth });
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "w\n");
            }

            // The rectangle is inset by half the line width so the stroke stays inside the box;
            // width 2 in a 100x40 box gives 1 1 98 38 re.
            PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, new double[] { borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth });
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, "re\n");
            // With neither a border nor an interior, only an empty line follows re, so the path is
            // built but never painted.
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, paintOperators[paintMode] + "\n");
            appearanceStream.InternalStream = StreamFilters.FlateEncode(appearanceStream.InternalStream);
            appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = appearanceStream;
            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
            // The appearance field is kept in step with the AP entry just written.
            appearance = new PdfAnnotationAppearance(appearanceStream);
        }

        #endregion Internal Methods
    }
}
