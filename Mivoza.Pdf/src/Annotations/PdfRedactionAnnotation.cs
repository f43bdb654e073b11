/*
 * Keeps a redaction annotation's state in its annotation dictionary: C holds the border color, IC
 * the overlay fill, BS/W the border width and RO an optional overlay form. Each setter that
 * affects drawing writes the dictionary and then calls CreateAppearanceStream. That method builds
 * the normal appearance as a bordered rectangle. It also calls CreateOverlayAppearance once and
 * uses that one stream for both the rollover and down appearances. The overlay is either the RO
 * form scaled to the rectangle or a rectangle filled with the IC color.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a redaction annotation that identifies content in the document intended for removal.
    /// </summary>
    public class PdfRedactionAnnotation : PdfMarkupAnnotation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="PdfRedactionAnnotation"/> class.
        /// </summary>
        public PdfRedactionAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Redact;

            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[4] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[3] { 0, 0, 0 });
            AnnotationDictionary[PdfNames.IC] = new PdfCosArray(new double[3] { 0, 0, 0 });

            annotationType = PdfAnnotationType.Redaction;

            // Must run after Rect is set, because the appearance's BBox and rectangle path are
            // derived from StandardRectangle.
            CreateAppearanceStream();
        }

        /// <summary>
        /// Wraps a dictionary that already exists and keeps whatever AP it holds; no appearance is
        /// rebuilt here.
        /// </summary>
        internal PdfRedactionAnnotation(PdfCosDictionary annotationDictionary)
            :
            base(annotationDictionary)
        {
            annotationType = PdfAnnotationType.Redaction;

            // RO is used only when it is a stream; anything else leaves overlayAppearance null, so
            // the overlay falls back to the IC fill.
            PdfCosStream ro = annotationDictionary[PdfNames.RO] as PdfCosStream;
            if (ro != null)
            {
                overlayAppearance = new PdfFormXObject(ro);
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// When non-null, CreateOverlayAppearance draws this form instead of the IC-filled
        /// rectangle.
        /// </summary>
        PdfFormXObject overlayAppearance;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the overlay interior color for a redaction annotation.
        /// </summary>
        public PdfRgbColor OverlayInteriorColor
        {
            get
            {
                // Stays null when IC is missing, is not an array, or has a length other than 1, 3
                // or 4 (for example 0 or 2).
                PdfRgbColor result = null;

                PdfCosArray ic = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (ic != null)
                {
                    // Components are taken as 0..1 and scaled to bytes with +0.5 rounding, so 0.5
                    // gives 127.5 + 0.5 = 128. A single gray value fills all three channels.
                    double[] values = ic.ToDoubleArray();
                    switch (values.Length)
                    {
                        case 1:
                            result = new PdfRgbColor((byte)(values[0] * 255 + 0.5), (byte)(values[0] * 255 + 0.5), (byte)(values[0] * 255 + 0.5));
                            break;

                        case 3:
                            result = new PdfRgbColor((byte)(values[0] * 255 + 0.5), (byte)(values[1] * 255 + 0.5), (byte)(values[2] * 255 + 0.5));
                            break;

                        case 4:
                            result = new PdfRgbColor((byte)(values[0] * 255 + 0.5), (byte)(values[1] * 255 + 0.5), (byte)(values[2] * 255 + 0.5));
                            break;
                    }
                }

                return result;
            }

            set
            {
                // Compares against the color read back from IC; when they compare equal, neither
                // the dictionary nor the appearance is touched.
                if (OverlayInteriorColor != value)
                {
                    if (value != null)
                    {
                        // The number of components written decides how the getter decodes IC
                        // later: 3 for RGB.
                        double[] values = value.Components;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(values);
                    }
                    else
                    {
                        // Storing null for IC, read as no fill, leaves the overlay rectangle
                        // unfilled in CreateOverlayAppearance.
                        AnnotationDictionary[PdfNames.IC] = null;
                    }

                    // Rebuilds so the rollover/down stream picks up the new fill color.
                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Gets or sets the border color for a redaction annotation.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Specified value is unsupported. Border color must only be <see cref="Mivoza.Pdf.Graphics.PdfGrayColor"/>,
        /// <see cref="Mivoza.Pdf.Graphics.PdfRgbColor"/> or <see cref="Mivoza.Pdf.Graphics.PdfCmykColor"/>.
        /// </exception>
        public PdfColor BorderColor
        {
            get
            {
                // The array length picks the color type: 1 gives gray, 3 gives RGB rounded to
                // bytes, 4 gives CMYK. Any other length returns null.
                PdfColor result = null;

                PdfCosArray c = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (c != null)
                {
                    double[] values = c.ToDoubleArray();
                    switch (values.Length)
                    {
                        case 1:
                            result = new PdfGrayColor(values[0]);
                            break;

                        case 3:
                            result = new PdfRgbColor((byte)(values[0] * 255 + 0.5), (byte)(values[1] * 255 + 0.5), (byte)(values[2] * 255 + 0.5));
                            break;

                        case 4:
                            result = new PdfCmykColor(values[0], values[1], values[2], values[3]);
                            break;
                    }
                }

                return result;
            }

            set
            {
                // There is no equality check here, so every assignment, even the same color,
                // rebuilds the appearance.
                if (value != null)
                {
                    // Only these three spaces are accepted, matching the component counts (1, 3,
                    // 4) that the getter can decode.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }

                    double[] values = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(values);
                }
                else
                {
                    // With C null, CreateAppearanceStream writes no color and leaves opType at 0,
                    // so the border rectangle gets no painting operator.
                    AnnotationDictionary[PdfNames.C] = null;
                }

                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets the border width in points for a redaction annotation.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Specified value is less than 0.
        /// </exception>
        public double BorderWidth
        {
            get
            {
                // Defaults to 1 point when BS is absent or has no W entry.
                double result = 1;

                PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bs != null)
                {
                    result = bs.GetNumberValue("/W", 1);
                }

                return result;
            }

            set
            {
                // Zero is allowed; it makes CreateAppearanceStream omit both the w operator and
                // the stroke.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                if (value != BorderWidth)
                {
                    PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (bs == null)
                    {
                        // BS is created and attached to the annotation before W is stored into it.
                        bs = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = bs;
                        bs[PdfNames.S] = PdfNames.S;
                    }

                    bs[PdfNames.W] = new PdfCosNumber(value);

                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Gets or sets the overlay content appearance for a redaction annotation.
        /// </summary>
        public PdfFormXObject OverlayAppearance
        {
            get
            {
                return overlayAppearance;
            }

            set
            {
                overlayAppearance = value;

                if (overlayAppearance != null)
                {
                    AnnotationDictionary[PdfNames.RO] = overlayAppearance.ContentStreamContainer;
                }
                else
                {
                    AnnotationDictionary[PdfNames.RO] = null;
                }
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Every rectangle change rebuilds the appearance, because BBox, Matrix and the drawn
        /// rectangle all come from this value.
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

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the normal appearance as the border and uses CreateOverlayAppearance for both the rollover and
        /// down appearances, so the overlay shows on hover and press.
        /// </summary>
        internal override void CreateAppearanceStream()
        {
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Type] = PdfNames.XObject;
            stream[PdfNames.Subtype] = PdfNames.Form;
            stream[PdfNames.FormType] = new PdfCosNumber(1d);

            PdfCosArray procSets = new PdfCosArray();
            procSets.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSets;

            string opacityData = "";

            // An opacity in [0, 1) adds an ExtGState named /Opacity with CA (stroke) and ca (fill)
            // alpha, and starts the content with "/Opacity gs". A value of 1 or one outside that
            // range writes nothing, so drawing stays fully opaque.
            if (Opacity < 1 && Opacity >= 0)
            {
                PdfCosDictionaryContainer state1 = new PdfCosDictionaryContainer();
                state1[PdfNames.Type] = PdfNames.ExtGState;

                state1[PdfNames.CA] = new PdfCosNumber(Opacity);
                state1[PdfNames.ca] = new PdfCosNumber(Opacity);

                PdfCosDictionary states = new PdfCosDictionary();
                states["/Opacity"] = state1;

                resources[PdfNames.ExtGState] = states;

                opacityData = "/Opacity gs\r\n";
            }

            stream[PdfNames.Resources] = resources;

            PdfStandardRectangle visualRectangle = StandardRectangle;
            double width = visualRectangle.Width;
            double height = visualRectangle.Height;
            int angle = Rotation;

            // For quarter turns the sides swap so BBox describes the unrotated content. A 200x50
            // rectangle at Rotation 90 gives BBox [0 0 50 200], while 180 keeps 200x50.
            if (angle == 90 || angle == -90 || angle == 270 || angle == -270)
            {
                width = visualRectangle.Height;
                height = visualRectangle.Width;
            }

            double[] stdRect = new double[] { 0, 0, width, height };
            stream[PdfNames.BBox] = new PdfCosArray(stdRect);

            // The matrix comes from the shared helper for this BBox and angle and is stored as the
            // form's Matrix.
            double[] stdMatrix = ContentStreamWriter.GetNormalizationMatrix(stdRect, angle);
            stream[PdfNames.Matrix] = new PdfCosArray(stdMatrix);

            stream.InternalStream = new PdfBlockStream();

            stream.InternalStream.WriteString(opacityData);

            double borderWidth = BorderWidth;

            // Index 0 writes no painting operator, 1 fills, 2 strokes and 3 fills and strokes. In
            // this method only 0 or 2 is reached.
            string[] ops = { "", "f", "S", "B" };
            int opType = 0;

            // The stroke color and the S operator are used only when there is a color and a
            // positive width. WriteComponents fills the shared doubleBuffer and returns how many
            // entries to emit.
            if (BorderColor != null && borderWidth > 0)
            {
                int length = BorderColor.WriteComponents(doubleBuffer, 0);
                stream.InternalStream.WriteBufferArray(doubleBuffer, 0, length, true);
                opType = 2;
            }

            if (borderWidth > 0)
            {
                stream.InternalStream.WriteDoubles(borderWidth);
                stream.InternalStream.WriteString("w\n");
            }

            // The path is inset by half the border width so the centered stroke stays inside BBox.
            // Width 1 on 100x40 gives "0.5 0.5 99 39 re".
            stream.InternalStream.WriteDoubles(borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth);
            stream.InternalStream.WriteString("re\n");

            stream.InternalStream.WriteString(ops[opType] + "\n");

            // Compression wraps the stream only after all content is written; the Filter entry
            // declares FlateDecode so readers decode it.
            stream.InternalStream = FilterHelpers.FilteringStreamForWriting(stream.InternalStream);
            stream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary ap = new PdfCosDictionary();
            ap[PdfNames.N] = stream;

            // One overlay stream object serves as both R and D.
            PdfCosStream r = CreateOverlayAppearance();
            ap[PdfNames.R] = r;
            ap[PdfNames.D] = r;

            AnnotationDictionary[PdfNames.AP] = ap;
            // Keeps the base class's appearance object pointing at the new normal stream.
            appearance = new PdfAnnotationAppearance(stream);
        }

        /// <summary>
        /// Builds the overlay form. Its BBox and Matrix are computed exactly as in
        /// CreateAppearanceStream, so the overlay lines up with the normal appearance.
        /// </summary>
        internal PdfCosStream CreateOverlayAppearance()
        {
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Type] = PdfNames.XObject;
            stream[PdfNames.Subtype] = PdfNames.Form;
            stream[PdfNames.FormType] = new PdfCosNumber(1d);

            PdfCosArray procSets = new PdfCosArray();
            procSets.Add(PdfNames.PDF);

            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procSets;

            stream[PdfNames.Resources] = resources;

            PdfStandardRectangle visualRectangle = StandardRectangle;
            double width = visualRectangle.Width;
            double height = visualRectangle.Height;
            int angle = Rotation;

            if (angle == 90 || angle == -90 || angle == 270 || angle == -270)
            {
                width = visualRectangle.Height;
                height = visualRectangle.Width;
            }

            double[] stdRect = new double[] { 0, 0, width, height };
            stream[PdfNames.BBox] = new PdfCosArray(stdRect);

            double[] stdMatrix = ContentStreamWriter.GetNormalizationMatrix(stdRect, angle);
            stream[PdfNames.Matrix] = new PdfCosArray(stdMatrix);

            stream.InternalStream = new PdfBlockStream();

            // The RO form is registered as the XObject resource /OverlayAppearance. It is drawn
            // after a cm that scales its size onto the box, so a 100x50 form in a 200x50 box gives
            // "2 0 0 1 0 0 cm".
            if (overlayAppearance != null)
            {
                PdfCosDictionary xObjects = new PdfCosDictionary();
                resources[PdfNames.XObject] = xObjects;
                xObjects["/OverlayAppearance"] = overlayAppearance.ContentStreamContainer;

                stream.InternalStream.WriteDoubles(width / overlayAppearance.Width, 0, 0, height / overlayAppearance.Height, 0, 0);
                stream.InternalStream.WriteString(" cm\n/OverlayAppearance Do");
            }
            else
            {
                // A zero width makes the fill path cover the whole box: "0 0 width height re".
                double borderWidth = 0;

                string[] ops = { "", "f", "S", "B" };
                int opType = 0;

                // Writing the IC color raises opType to 1, which selects the "f" fill operator.
                if (OverlayInteriorColor != null)
                {
                    int length = OverlayInteriorColor.WriteComponents(doubleBuffer, 0);
                    stream.InternalStream.WriteBufferArray(doubleBuffer, 0, length, false);
                    opType += 1;
                }

                stream.InternalStream.WriteDoubles(borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth);
                stream.InternalStream.WriteString("re\n");

                stream.InternalStream.WriteString(ops[opType] + "\n");
            }

            // Compressed the same way as the normal appearance stream.
            stream.InternalStream = FilterHelpers.FilteringStreamForWriting(stream.InternalStream);
            stream[PdfNames.Filter] = PdfNames.FlateDecode;

            return stream;
        }

        #endregion
    }
}
