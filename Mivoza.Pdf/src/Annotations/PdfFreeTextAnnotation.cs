/*
 * Builds a free-text markup annotation whose text, colors, border and font live in the annotation
 * dictionary, and redraws its normal appearance stream from those entries. Each property setter
 * writes its entry (Contents, C, BS, DA or DR) and then calls CreateAppearanceStream, so once the
 * rectangle is non-empty the appearance follows every change. Font and text color travel through
 * the DA string: FormatDefaultAppearance writes it, while TextColor and LoadAppearance parse it
 * back. CreateAppearanceStream draws, in order, an optional opacity state, the border, a clip, the
 * background fill and the wrapped text lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents the annotation that displays text directly on the page.
    /// </summary>
    public class PdfFreeTextAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Font used for the DA string and for drawing text. It is set by the Font setter or
        /// rebuilt by LoadAppearance from DR. For a loaded annotation it stays null when DA names
        /// no font or DR lacks that font, and then no text is drawn.
        /// </summary>
        private PdfFont font;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFreeTextAnnotation"/> class.
        /// </summary>
        public PdfFreeTextAnnotation()
        {
            // Order matters here: BorderColor goes through TextColor while font is still null, so
            // DA briefly holds only a color. The Font setter then rebuilds DA with both the font
            // and that color. Every setter call ends in CreateAppearanceStream, which returns at
            // once while the rectangle is empty.
            this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.FreeText;
            this.AnnotationDictionary[PdfNames.DA] = new PdfCosString("/Courier 12 Tf 0 0 0 rg");
            this.BorderColor = new PdfRgbColor(0, 0, 0);
            this.BorderWidth = 1;
            this.Font = new PdfStandardFont(PdfStandardFontFace.Courier, 12);
            this.annotationType = PdfAnnotationType.FreeText;
        }

        /// <summary>
        /// Wraps an existing dictionary without redrawing its appearance; LoadAppearance only
        /// recovers the font object from DA and DR.
        /// </summary>
        internal PdfFreeTextAnnotation(PdfCosDictionary annotationDictionary)
            : base(annotationDictionary)
        {
            this.annotationType = PdfAnnotationType.FreeText;
            this.LoadAppearance();
        }

        /// <summary>
        /// Gets or sets text value to display on the page.
        /// </summary>
        public override string Contents
        {
            get
            {
                return base.Contents;
            }
            set
            {
                // An unchanged value skips the redraw. A null value stores null under Contents
                // instead of a string.
                if (value != this.Contents)
                {
                    if (value != null)
                    {
                        this.AnnotationDictionary[PdfNames.Contents] = new PdfCosString(value);
                    }
                    else
                    {
                        this.AnnotationDictionary[PdfNames.Contents] = null;
                    }
                    this.CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the annotation background.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Unexpected color.</exception>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;
                // The number of entries in the C array picks the color model: 1 is gray, 3 is RGB,
                // 4 is CMYK, and any other count gives null.
                PdfCosArray interiorColor = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (interiorColor != null)
                {
                    double[] components = interiorColor.ToDoubleArray();
                    switch (components.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(components[0]);
                            break;

                        case 3:
                            // RGB components in 0..1 are scaled to bytes, and the added 0.5 rounds
                            // before the cast truncates; for example 0.5 gives 127.5 + 0.5 = 128.
                            color = new PdfRgbColor((byte)((255.0 * components[0]) + 0.5), (byte)((255.0 * components[1]) + 0.5), (byte)((255.0 * components[2]) + 0.5));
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
                    // Only gray, RGB and CMYK pass. Null clears the entry, and either branch
                    // redraws even when the value is unchanged.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                    }

                    var components = value.Components;
                    this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
                }
                else
                {
                    this.AnnotationDictionary[PdfNames.C] = null;
                }
                this.CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets the color of the annotation text.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Unexpected color model.</exception>
        public PdfColor BorderColor
        {
            get
            {
                // Border and text share one color: both accessors go through TextColor, so the
                // stroke in DrawBorder uses the color stored in DA.
                return this.TextColor;
            }
            set
            {
                // Null passes the check and clears the DA color through TextColor.
                if (value != null && value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                {
                    throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                }

                this.TextColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the border.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">value</exception>
        public double BorderWidth
        {
            get
            {
                // Defaults to 1 when there is no BS dictionary or it has no W entry.
                double borderWidth = 1;
                var borderStyle = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (borderStyle != null)
                {
                    borderWidth = borderStyle.GetNumberValue("/W", 1.0);
                }
                return borderWidth;
            }
            set
            {
                // Zero is allowed and means no border is drawn, as DrawBorder checks for
                // borderWidth > 0.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // An unchanged width skips the redraw. The first non-default width creates the BS
                // dictionary.
                if (value != this.BorderWidth)
                {
                    var borderStyle = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (borderStyle == null)
                    {
                        borderStyle = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.BS] = borderStyle;
                        borderStyle[PdfNames.S] = PdfNames.S;
                    }

                    borderStyle[PdfNames.W] = new PdfCosNumber(value);
                    this.CreateAppearanceStream();
                }
            }
        }


        /// <summary>
        /// Gets or sets the font used for text display.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return this.font;
            }
            set
            {
                this.font = value;
                // TextColor is read from the old DA before SetDefaultAppearance overwrites it, so
                // the color is kept. A null font leaves DA with only the color operator and leaves
                // DR as it is.
                this.SetDefaultAppearance(this.font, this.TextColor);
                this.CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Gets or sets the color of the annotation text.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Unexpected color model.</exception>
        public PdfColor TextColor
        {
            get
            {
                PdfColor color = null;
                // Splits DA on spaces and line breaks and scans the tokens from the end, so the
                // last color operator wins. For "/Courier 12 Tf 0 0 0 rg", "rg" is token 5 and
                // tokens 4, 3 and 2 give blue, green and red, so the result is black RGB.
                string da = this.AnnotationDictionary.GetDefaultAppearance();
                if (da != "")
                {
                    string[] components = da.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = components.Length - 1; i >= 0; --i)
                    {
                        switch (components[i])
                        {
                            case "g":
                                // Operands sit before their operator, so gray is the one token
                                // before "g" and CMYK takes the four tokens before "k" in reverse
                                // order.
                                double gray = double.Parse(components[i - 1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture);
                                color = new PdfGrayColor(gray);
                                break;

                            case "rg":
                                double blue = double.Parse(components[i - 1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture);
                                double green = double.Parse(components[i - 2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture);
                                double red = double.Parse(components[i - 3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture);

                                color = new PdfRgbColor((byte)((red * 255.0) + 0.5), (byte)((green * 255.0) + 0.5), (byte)((blue * 255.0) + 0.5));
                                break;

                            case "k":
                                double blackness = double.Parse(components[i - 1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture);
                                double yellow = double.Parse(components[i - 2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture);
                                double magenta = double.Parse(components[i - 3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture);
                                double cyan = double.Parse(components[i - 4], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture);

                                color = new PdfCmykColor(cyan, magenta, yellow, blackness);
                                break;

                            // "sc" takes all the numeric tokens directly before it, inserting each
                            // at the front to keep their order. A count of 1, 3 or 4 picks the
                            // model; any other count leaves color null and the scan goes on.
                            case "sc":
                                var operands = new List<double>();
                                for (int j = i - 1; j >= 0; j--)
                                {
                                    double operand = 0;
                                    if (double.TryParse(components[j], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out operand))
                                    {
                                        operands.Insert(0, operand);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                switch (operands.Count)
                                {
                                    case 1:
                                        color = new PdfGrayColor(operands[0]);
                                        break;

                                    case 3:
                                        color = new PdfRgbColor((byte)((operands[0] * 255.0) + 0.5), (byte)((operands[1] * 255.0) + 0.5), (byte)((operands[2] * 255.0) + 0.5));
                                        break;

                                    case 4:
                                        color = new PdfCmykColor(operands[0], operands[1], operands[2], operands[3]);
                                        break;
                                }
                                break;
                        }

                        // Stops at the first operator that produced a color, which is the
                        // rightmost one in the string.
                        if (color != null)
                        {
                            break;
                        }
                    }
                }

                return color;
            }
            set
            {
                if (value != null && value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                {
                    throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
                }

                // Keeps the current font and rebuilds only DA, then redraws.
                this.SetDefaultAppearance(this.font, value);
                this.CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Moving or resizing the rectangle redraws, because the appearance box size comes from it.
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
                this.CreateAppearanceStream();
            }
        }

        internal override void LoadAppearance()
        {
            // Splits DA on spaces and '/', so the font name loses its slash and gets it back
            // below. The loop does not stop, so when DA has several Tf operators the leftmost one
            // is assigned last. For "/Helv 10 Tf 0 g", "Tf" is token 2, giving font "/Helv" and
            // size 10.
            base.LoadAppearance();
            string fontName = string.Empty;
            double fontSize = 0;
            string da = this.AnnotationDictionary.GetDefaultAppearance();
            if (da != "")
            {
                var components = da.Split(new char[] { ' ', '/' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = components.Length - 1; i >= 0; --i)
                {
                    if (components[i] == "Tf")
                    {
                        if (i - 2 >= 0)
                        {
                            fontName = "/" + components[i - 2];
                        }
                        // When parsing fails, TryParse sets fontSize to 0.
                        double.TryParse(components[i - 1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
                    }
                }
            }

            if (fontName != string.Empty)
            {
                // The font is rebuilt only when DR holds an entry for that name, and it gets the
                // size parsed from DA.
                var defaultResources = this.AnnotationDictionary.GetDefaultResourceFont(fontName);
                if (defaultResources != null)
                {
                    this.font = PdfFont.CreateFromDictionary(defaultResources);
                    if (this.font != null)
                    {
                        this.font.Size = fontSize;
                    }
                }
            }
        }

        /// <summary>
        /// Writes DA and, when there is a font, replaces the Font subdictionary of DR with one that
        /// holds only this font under its resource name. Other fonts listed there are dropped,
        /// while other DR entries stay.
        /// </summary>
        private void SetDefaultAppearance(PdfFont font, PdfColor textColor)
        {
            string daContent = this.FormatDefaultAppearance(font, textColor);
            this.AnnotationDictionary[PdfNames.DA] = new PdfCosString(daContent);
            if (font != null)
            {
                var resources = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
                if (resources == null)
                {
                    resources = new PdfCosDictionary();
                    this.AnnotationDictionary[PdfNames.DR] = resources;
                }
                var fonts = new PdfCosDictionary();
                fonts[font.ResourceName] = font.FontDictionary;
                resources[PdfNames.Font] = fonts;
            }
        }

        /// <summary>
        /// Builds the font part and the color part separately, and either may be empty. Numbers use
        /// invariant culture and up to six decimals with no trailing zeros. A size 12 font with RGB
        /// components 1, 0, 0 gives the resource name followed by "12 Tf 1 0 0 rg ". Each part ends
        /// in a space so the parts join cleanly, and a component count other than 1, 3 or 4 writes
        /// no color operator.
        /// </summary>
        private string FormatDefaultAppearance(PdfFont font, PdfColor textColor)
        {
            string fontCommands = string.Empty;
            if (font != null)
            {
                fontCommands = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.ResourceName, font.Size);
            }

            string colorCommands = string.Empty;
            if (textColor != null)
            {
                double[] uriComponents = textColor.Components;
                switch (uriComponents.Length)
                {
                    case 1:
                        colorCommands = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", uriComponents[0]);
                        break;

                    case 3:
                        colorCommands = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", uriComponents[0], uriComponents[1], uriComponents[2]);
                        break;

                    case 4:
                        colorCommands = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", uriComponents[0], uriComponents[1], uriComponents[2], uriComponents[3]);
                        break;
                }
            }

            return fontCommands + colorCommands;
        }

        internal override void CreateAppearanceStream()
        {
            // No appearance is built while the rectangle is empty, which makes the constructor's
            // setter calls no-ops until a rectangle is assigned.
            if (this.StandardRectangle.IsEmpty)
            {
                return;
            }

            var rect = this.StandardRectangle;

            int rotate = this.Rotation;
            double width = rect.Width;
            double height = rect.Height;

            // For quarter-turn rotations the box takes swapped width and height, and the matrix
            // from GetFlipTransformMatrix is stored as the form's Matrix.
            if (rotate == 90 || rotate == 270 || rotate == -90 || rotate == -270)
            {
                double buff = width;
                width = height;
                height = buff;
            }

            // Each call replaces the normal appearance with a new, cleared one of the computed
            // size.
            this.NormalAppearance = new PdfAnnotationAppearance(width, height);
            this.NormalAppearance.Graphics.Clear();
            PdfCosArray matrix = this.GetFlipTransformMatrix();
            this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            var resources = this.appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                this.appearance.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            // Replaces any ProcSet with the full list of PDF, Text and the three image sets.
            var procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            procSet.Add(PdfNames.Text);
            procSet.Add(PdfNames.ImageC);
            procSet.Add(PdfNames.ImageB);
            procSet.Add(PdfNames.ImageI);
            resources[PdfNames.ProcSet] = procSet;

            // Only an opacity in [0, 1) adds an ExtGState named Opacity that sets both stroke (CA)
            // and fill (ca) alpha. Its gs operator is written first so it affects everything drawn
            // after it.
            if (this.Opacity < 1.00 && this.Opacity >= 0)
            {
                var opacigyOption = new PdfCosDictionaryContainer();
                opacigyOption[PdfNames.Type] = PdfNames.ExtGState;
                opacigyOption[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                opacigyOption[PdfNames.ca] = new PdfCosNumber(this.Opacity);

                var extGState = new PdfCosDictionary();
                extGState["/Opacity"] = opacigyOption;

                resources[PdfNames.ExtGState] = extGState;

                this.appearance.Graphics.ContentStream.InternalStream.WriteRaw("/Opacity gs\r\n");
            }

            // DrawBorder returns the left, top, right and bottom insets, and the clip rectangle
            // lies inside them. For a 100 by 50 box with border 1, the clip starts at (1, 1) and
            // is 98 by 48.
            var padding = this.DrawBorder(this.appearance, false);
            this.appearance.Graphics.ContentStream.InternalStream.Rectangle(padding[0], padding[1], width - padding[0] - padding[2], height - padding[1] - padding[3], 0);
            this.appearance.Graphics.ContentStream.InternalStream.ClipPath();

            // The fill comes after the clip, so it covers only the area inside the border and
            // leaves the stroke visible.
            PdfColor fillColor = this.InteriorColor;
            if (fillColor != null)
            {
                this.FillBackground(this.appearance, fillColor);
            }

            if (this.Font != null)
            {
                // DR and DA are rebuilt here from the main font, as in SetDefaultAppearance,
                // before the drawing font is chosen.
                PdfCosDictionary defaultResources = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
                if (defaultResources == null)
                {
                    defaultResources = new PdfCosDictionary();
                    this.AnnotationDictionary[PdfNames.DR] = defaultResources;
                }
                var fonts = new PdfCosDictionary();
                defaultResources[PdfNames.Font] = fonts;
                fonts[this.Font.ResourceName] = this.Font.FontDictionary;

                string daContent = this.FormatDefaultAppearance(this.Font, this.TextColor);
                this.AnnotationDictionary[PdfNames.DA] = new PdfCosString(daContent);


                string text = this.Contents;

                // The font used for drawing may differ from Font. When it does, the text's
                // characters are recorded on it, and it is added to the form's own Font resources
                // next to any fonts already there.
                PdfFont font = FormFieldHelper.GetFontForText(this.Font, text, null);
                if (font != this.Font)
                {
                    font.AddUsedCharacters(text);
                }
                var fonts2 = resources[PdfNames.Font] as PdfCosDictionary;
                if (fonts2 == null)
                {
                    fonts2 = new PdfCosDictionary();
                    resources[PdfNames.Font] = fonts2;
                }
                fonts2[font.ResourceName] = font.FontDictionary;

                // Text goes inside a Tx marked-content section and one text object, and sets the
                // drawing font and the DA color first.
                this.appearance.Graphics.ContentStream.InternalStream.WriteRaw("/Tx BMC\nBT\n");
                string daTextColor = this.FormatDefaultAppearance(font, this.TextColor);
                this.appearance.Graphics.ContentStream.InternalStream.WriteRaw(daTextColor);
                this.appearance.Graphics.ContentStream.InternalStream.WriteRaw("\n");

                List<string> lines = null;
                double lineOffset = 0;
                double lineSpacingFactor = 1.2f;
                PdfStringLayoutOptions options = new PdfStringLayoutOptions();
                // Wrap width is the box width minus the left inset (twice the left padding, at
                // least 2) minus the right padding; a 100 wide box with border 1 gives 100 - 2 - 1
                // = 97.
                options.Width = width - Math.Max(padding[0] * 2, 2) - padding[2];
                lines = StringLayout.WrapLines(text, font, options);
                // The first baseline sits 2 units plus 1.2 line heights below the top. With height
                // 50 and size 12 that is 48 - 14.4 = 33.6, and if the box is too short for one
                // line the result is raised to 1.
                lineOffset = (height - 2) - font.Size * lineSpacingFactor;
                if (lineOffset < 0)
                {
                    lineOffset = 1;//make position as minimum
                }
                double dx = lineOffset;
                double dy2 = padding[0] * 2;
                double xPos = 0;
                // Td moves relative to the start of the previous line. The first line moves to
                // (inset, first baseline). Later lines move by (inset - xPos, -1.2 × size), so x
                // stays the same and y drops 14.4 for size 12.
                for (int i = 0; i < lines.Count; ++i)
                {
                    dy2 = Math.Max(padding[0] * 2, 2);
                    this.appearance.Graphics.ContentStream.InternalStream.WritePoint(dy2 - xPos, dx);
                    this.appearance.Graphics.ContentStream.InternalStream.WriteRaw("Td\n");
                    // Trailing CR and LF are trimmed from each wrapped line before encoding, and
                    // the encoded bytes go straight into the stream ahead of Tj.
                    byte[] binaryData = font.GetEncodedStringData(lines[i].TrimEnd(new char[] { '\r', '\n' }));
                    this.appearance.Graphics.ContentStream.InternalStream.Write(binaryData, 0, binaryData.Length);
                    this.appearance.Graphics.ContentStream.InternalStream.WriteRaw(" Tj\n");
                    xPos = dy2;
                    dx = -font.Size * lineSpacingFactor;
                }
                this.appearance.Graphics.ContentStream.InternalStream.WriteRaw("ET\nEMC\n");

                this.appearance.Graphics.CompressAndClose();
            }
        }

        private double[] DrawBorder(PdfAnnotationAppearance annotationAppearance, bool pressed)
        {
            // Returns zero insets when there is no color or the width is 0, so then the clip and
            // text use the whole box.
            PdfColor borderColor = this.BorderColor;
            double borderWidth = this.BorderWidth;

            double leftMargin = 0;
            double topMargin = 0;
            double rightMargin = 0;
            double bottomMargin = 0;

            if (borderColor != null && borderWidth > 0)
            {
                double width = annotationAppearance.Width;
                double height = annotationAppearance.Height;
                // The path is inset by half the line width so the whole stroke stays inside the
                // box; with width 2 the corners lie 1 unit in from each edge.
                annotationAppearance.Graphics.ContentStream.InternalStream.MoveTo(borderWidth / 2, borderWidth / 2);
                annotationAppearance.Graphics.ContentStream.InternalStream.LineTo(width - borderWidth / 2, borderWidth / 2);
                annotationAppearance.Graphics.ContentStream.InternalStream.LineTo(width - borderWidth / 2, height - borderWidth / 2);
                annotationAppearance.Graphics.ContentStream.InternalStream.LineTo(borderWidth / 2, height - borderWidth / 2);
                annotationAppearance.Graphics.ContentStream.InternalStream.ClosePath();

                annotationAppearance.Graphics.ContentStream.InternalStream.SetStrokeColorSpace(borderColor.ColorSpace.Name);
                // The color components are written into the shared doubleBuffer, and their count
                // tells SetStrokeColor how many to read.
                int numberCount = borderColor.WriteComponents(this.doubleBuffer, 0);
                annotationAppearance.Graphics.ContentStream.InternalStream.SetStrokeColor(borderColor.ColorSpace, this.doubleBuffer, 0, numberCount);
                annotationAppearance.Graphics.ContentStream.InternalStream.SetLineWidth(borderWidth);
                annotationAppearance.Graphics.ContentStream.InternalStream.StrokePath();

                // Every side gets the full border width as its inset, which keeps the clip and
                // text clear of the stroke.
                rightMargin = bottomMargin = topMargin = leftMargin = borderWidth;
            }

            return new[] { leftMargin, topMargin, rightMargin, bottomMargin };
        }

        /// <summary>
        /// Fills the whole appearance box and relies on the clip already set in
        /// CreateAppearanceStream to keep the fill inside the border.
        /// </summary>
        private void FillBackground(PdfAnnotationAppearance annotationAppearance, PdfColor fillColor)
        {
            double width = annotationAppearance.Width;
            double height = annotationAppearance.Height;

            annotationAppearance.Graphics.ContentStream.InternalStream.MoveTo(0, 0);
            annotationAppearance.Graphics.ContentStream.InternalStream.LineTo(width, 0);
            annotationAppearance.Graphics.ContentStream.InternalStream.LineTo(width, height);
            annotationAppearance.Graphics.ContentStream.InternalStream.LineTo(0, height);
            annotationAppearance.Graphics.ContentStream.InternalStream.ClosePath();
            annotationAppearance.Graphics.ContentStream.InternalStream.SetFillColorSpace(fillColor.ColorSpace.Name);
            // Uses the same doubleBuffer and count pattern as DrawBorder, here for the fill color.
            int numberCount = fillColor.WriteComponents(this.doubleBuffer, 0);
            annotationAppearance.Graphics.ContentStream.InternalStream.SetFillColor(fillColor.ColorSpace, this.doubleBuffer, 0, numberCount);
            annotationAppearance.Graphics.ContentStream.InternalStream.FillPath();
        }
    }
}
