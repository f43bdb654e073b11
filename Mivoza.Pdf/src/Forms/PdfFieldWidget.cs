/*
 * Represents the on-page widget of a form field and keeps its look in the annotation dictionary.
 * The border and background colours and the rotation live in /MK, the border width in /BS, and the
 * font and text colour in the /DA string with its font in /DR. Focus and blur actions live under
 * /AA. Most appearance setters write the dictionary and then call CreateAppearanceStream, so every
 * change rebuilds the appearance. Font and TextColor share the /DA string, so each one rewrites it
 * while carrying the other's current value. Loading an existing widget reads its actions in the
 * constructor and recovers its font from /DA and /DR in LoadAppearance. DrawBackground and
 * DrawBorder are overridable helpers that paint into a given appearance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    public class PdfFieldWidget : PdfAnnotation
    {
        /// <summary>
        /// The field that owns this widget. Flatten uses it to decide whether to remove the whole
        /// field or only this widget.
        /// </summary>
        private PdfField field;
        /// <summary>
        /// Cached focus action, kept in step with the /Fo entry of /AA by the Focus setter and
        /// LoadActions.
        /// </summary>
        private PdfAction focus;
        private PdfAction blur;
        /// <summary>
        /// Only read and written through AppearanceFont in this class; subclasses can reach it
        /// directly.
        /// </summary>
        protected PdfFont appearanceFont;
        /// <summary>
        /// The font named in /DA. It is set by the Font setter or rebuilt by LoadAppearance, and
        /// the TextColor setter reuses it so the font part of /DA survives a colour change.
        /// </summary>
        private PdfFont font;

        /// <summary>
        /// Initializes new instance of the PdfFieldWidget class.
        /// </summary>
        internal PdfFieldWidget()
        {
            // A new widget gets its subtype and a border style dictionary whose /W of 1 matches
            // the default that BorderWidth reports when no width is stored.
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;
            PdfCosDictionary bsDictionary=new PdfCosDictionary();
            bsDictionary[PdfNames.S] = PdfNames.S;
            bsDictionary[PdfNames.W] = new PdfCosNumber(1);
            AnnotationDictionary[PdfNames.BS] = bsDictionary;

            annotationType = PdfAnnotationType.Widget;
        }

        /// <summary>
        /// Initializes new instance of the PdfFieldWidget class.
        /// </summary>
        internal PdfFieldWidget(PdfCosDictionary widgetDictionary)
            : base(widgetDictionary)
        {
            // Reading the actions here means Focus and Blur return the stored /Fo and /Bl actions
            // of a loaded widget without ever being set.
            annotationType = PdfAnnotationType.Widget;
            LoadActions();
        }

        /// <summary>
        /// Specifies field that contains this widget.
        /// </summary>
        public PdfField Field
        {
            get{return this.field;}
            internal set { this.field = value; }
        }

        public PdfAction Focus
        {
            get { return focus; }

            set
            {
                focus = value;

                // Setting the property also updates the document, so the cached field and /AA
                // never drift apart.
                SetAdditionalAction("/Fo", focus);
            }
        }

        /// <summary>
        /// Specifies the additional-actions dictionary that defines an action to be performed when the field loses the input focus.
        /// </summary>
        public PdfAction Blur
        {
            get { return blur; }

            set
            {
                blur = value;

                // Same pairing as Focus, under the /Bl key that LoadActions reads back.
                SetAdditionalAction("/Bl", blur);
            }
        }

        /// <summary>
        /// Specifies field annotation border color.
        /// </summary>
        public PdfColor BorderColor
        {
            get
            {
                PdfColor value = null;
                // The colour is rebuilt from /MK /BC on every read rather than cached, so edits
                // made directly to the dictionary show up here.
                PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                if (mkDictionary != null)
                {
                    PdfCosArray bcArray = mkDictionary.GetArrayValue("/BC", null);
                    if (bcArray != null)
                    {
                        double[] values = bcArray.ToDoubleArray();
                        switch (values.Length)
                        {
                            case 1: value = new PdfGrayColor(values[0]); break;
                            // Stored components are fractions, scaled to bytes with rounding. For
                            // example, 0.5 gives 255 × 0.5 + 0.5 = 128, and 1 gives 255.
                            case 3: value = new PdfRgbColor((byte)(255d * values[0] + .5), (byte)(255d * values[1] + .5), (byte)(255d * values[2] + .5)); break;
                            case 4: value = new PdfCmykColor(values[0], values[1], values[2], values[3]); break;
                            // An array with 0, 2 or more than 4 entries gives no colour, and the
                            // getter returns null.
                            default: break;
                        }
                    }
                }

                return value;
            }

            set
            {
                if (value != null)
                {
                    // Only these three colour spaces map back to a 1, 3 or 4 entry array that the
                    // getter can read.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");

                    PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary == null)
                    {
                        mkDictionary = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.MK] = mkDictionary;
                    }

                    // The colour's own components are written as they are, so an RGB colour stores
                    // three numbers that the getter later rescales to bytes.
                    double[] values = value.Components;
                    PdfCosArray bcArray = new PdfCosArray(values);
                    mkDictionary[PdfNames.BC] = bcArray;
                }
                else
                {
                    PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary != null)
                    {
                        // Null clears /BC. If /MK is then empty, it is dropped as well, so no
                        // empty /MK is left behind.
                        mkDictionary[PdfNames.BC] = null;

                        if (mkDictionary.Count == 0)
                            AnnotationDictionary[PdfNames.MK] = null;
                    }
                }

                // The appearance is rebuilt on every set, even when the colour did not change.
                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Specifies field annotation border width.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // 1 is returned both when /BS is missing and when it has no /W.
                double value = 1;
                PdfCosDictionary bsDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bsDictionary != null)
                {
                    value = bsDictionary.GetNumberValue("/W", 1);
                }

                return value;
            }

            set
            {
                // Zero is accepted; DrawBorder then paints no border and reports zero insets.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("BorderWidth");

                // An unchanged width writes nothing and does not call CreateAppearanceStream.
                if (value != BorderWidth)
                {
                    PdfCosDictionary bsDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                    if (bsDictionary == null)
                    {
                        bsDictionary = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = bsDictionary;
                        // /S is written only when /BS is created here; an existing /BS keeps its
                        // style.
                        bsDictionary[PdfNames.S] = PdfNames.S;
                    }

                    bsDictionary[PdfNames.W] = new PdfCosNumber(value);

                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Specifies field annotation background color.
        /// </summary>
        public PdfColor BackgroundColor
        {
            get
            {
                PdfColor value = null;
                PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                if (mkDictionary != null)
                {
                    // Read from /MK /BG with the same length rules as BorderColor: 1 is gray, 3 is
                    // RGB in bytes, 4 is CMYK, and anything else is null.
                    PdfCosArray bgArray = mkDictionary.GetArrayValue("/BG", null);
                    if (bgArray != null)
                    {
                        double[] values = bgArray.ToDoubleArray();
                        switch (values.Length)
                        {
                            case 1: value = new PdfGrayColor(values[0]); break;
                            case 3: value = new PdfRgbColor((byte)(255d * values[0] + .5), (byte)(255d * values[1] + .5), (byte)(255d * values[2] + .5)); break;
                            case 4: value = new PdfCmykColor(values[0], values[1], values[2], values[3]); break;
                            default: break;
                        }
                    }
                }

                return value;
            }

            set
            {
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        throw new ArgumentOutOfRangeException("BackgroundColor", "BackgroundColor must be Gray, RGB or CMYK.");

                    PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary == null)
                    {
                        mkDictionary = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.MK] = mkDictionary;
                    }

                    double[] values = value.Components;
                    PdfCosArray bgArray = new PdfCosArray(values);
                    mkDictionary[PdfNames.BG] = bgArray;
                }
                else
                {
                    PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                    if (mkDictionary != null)
                    {
                        // Null clears /BG and removes /MK once it holds nothing else.
                        mkDictionary[PdfNames.BG] = null;

                        if (mkDictionary.Count == 0)
                            AnnotationDictionary[PdfNames.MK] = null;
                    }
                }

                // As with BorderColor, the appearance is rebuilt on every set.
                CreateAppearanceStream();
            }
        }

        /// <summary>
        /// Specifies field annotation text color.
        /// </summary>
        public PdfColor TextColor
        {
            get
            {
                PdfColor value = null;
                // The text colour is not stored on its own; it is read back from the operators in
                // the /DA string each time.
                string daString = FormFieldHelper.GetDefaultAppearance(AnnotationDictionary);

                if (daString != "")
                {
                    // Splitting also on line breaks lets a /DA string written across several lines
                    // still yield separate tokens.
                    string[] daTokens = daString.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

                    // Scanning from the end finds the last colour operator in the string, which is
                    // the one in effect. For example, "/Helv 12 Tf 0 0 1 rg" has rg at index 6, so
                    // b = 1, g = 0, r = 0, giving RGB(0, 0, 255).
                    for (int i = daTokens.Length - 1; i >= 0; i--)
                    {
                        switch (daTokens[i])
                        {
                            case "g":
                                {
                                    double gray = double.Parse(daTokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    value = new PdfGrayColor(gray);
                                }
                                break;

                            case "rg":
                                {
                                    // Operands are read backwards from the operator, so the token
                                    // just before "rg" is blue and the one three back is red.
                                    double b = double.Parse(daTokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double g = double.Parse(daTokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double r = double.Parse(daTokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    value = new PdfRgbColor((byte)(r * 255 + .5), (byte)(g * 255 + .5), (byte)(b * 255 + .5));
                                }
                                break;

                            case "k":
                                {
                                    double k = double.Parse(daTokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double y = double.Parse(daTokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double m = double.Parse(daTokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    double c = double.Parse(daTokens[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture);
                                    value = new PdfCmykColor(c, m, y, k);
                                }
                                break;

                            case "sc":
                                {
                                    // For "sc", every numeric token directly before it is
                                    // collected, stopping at the first token that is not a number.
                                    // With "/F 12 Tf 0.5 sc" the walk stops at "Tf" and collects
                                    // only 0.5.
                                    List<double> operands = new List<double>();
                                    for (int j = i - 1; j >= 0; j--)
                                    {
                                        double result = 0;
                                        if (double.TryParse(daTokens[j], NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                                        {
                                            operands.Insert(0, result);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }

                                    // An operand count other than 1, 3 or 4 leaves the value null,
                                    // so the scan goes on to earlier tokens.
                                    switch (operands.Count)
                                    {
                                        case 1: value = new PdfGrayColor(operands[0]); break;
                                        case 3: value = new PdfRgbColor((byte)(operands[0] * 255 + .5), (byte)(operands[1] * 255 + .5), (byte)(operands[2] * 255 + .5)); break;
                                        case 4: value = new PdfCmykColor(operands[0], operands[1], operands[2], operands[3]); break;
                                        default: break;
                                    }
                                }
                                break;

                            default:
                                break;
                        }

                        // The first colour found from the end wins; earlier colour operators are
                        // ignored.
                        if (value != null)
                            break;
                    }
                }

                return value;
            }

            set
            {
                if (value != null && value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                    value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                    value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");

                // The whole /DA string is rebuilt from the cached font and the new colour, so any
                // other operators in it are replaced. A null colour leaves only the font part.
                SetDefaultAppearance(font, value);

                CreateAppearanceStream();
            }
        }

        public override int Rotation
        {
            get
            {
                int value = 0;
                PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
                if (mkDictionary != null)
                {
                    // Rotation is stored in /MK /R rather than in the annotation's own rotation,
                    // and defaults to 0.
                    value = mkDictionary.GetIntValue("/R", 0);
                }

                return value;
            }

            set
            {
                // Only quarter turns are accepted; any other angle throws before anything is
                // written.
                switch (value)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                        {
                            // Setting the current angle writes nothing and does not rebuild the
                            // appearance.
                            if (value != Rotation)
                            {
                                PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                                if (mkDictionary == null)
                                {
                                    mkDictionary = new PdfCosDictionary();
                                    AnnotationDictionary[PdfNames.MK] = mkDictionary;
                                }

                                mkDictionary[PdfNames.R] = new PdfCosNumber(value);

                                CreateAppearanceStream();
                            }
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("Rotation");
                }
            }
        }

        public PdfFont Font
        {
            get { return font; }

            set
            {
                font = value;
                // For a TrueType font the IsSubset flag is cleared before the font is
                // recorded in the resources.
                PdfTrueTypeFont trueTypefont = font as PdfTrueTypeFont;
                if (trueTypefont != null)
                    trueTypefont.IsSubset = false;

                // TextColor is read from the old /DA before SetDefaultAppearance overwrites it,
                // which is how the existing text colour carries over into the new string.
                SetDefaultAppearance(font, TextColor);

                CreateAppearanceStream();
            }
        }

        public PdfFont AppearanceFont
        {
            get { return appearanceFont; }
            // This setter only stores the value; unlike Font, it does not touch /DA or rebuild the
            // appearance.
            set { appearanceFont = value; }
        }

        /// <summary>
        /// Gets/sets the field annotation visibility.
        /// </summary>
        public PdfFieldWidgetVisibility Visibility
        {
            get
            {
                PdfFieldWidgetVisibility value = PdfFieldWidgetVisibility.Visible;

                // These are local codes from 0 to 3, checked in priority order: Hidden, then
                // NoView, then Print. They are not the /F bits themselves.
                int flags = 3;
                if (Hidden)
                    flags = 0;
                else if (NoView)
                    flags = 1;
                else if (Print)
                    flags = 3;
                else
                    flags = 2;

                switch(flags)
                {
                    case 0: value = PdfFieldWidgetVisibility.Hidden; break;
                    case 1: value = PdfFieldWidgetVisibility.HiddenPrintable; break;
                    case 2: value = PdfFieldWidgetVisibility.VisibleNonPrintable; break;
                    case 3: value = PdfFieldWidgetVisibility.Visible; break;
                }

                return value;
            }

            set
            {
                // The enum's number replaces the whole /F entry, so any other flag bits stored
                // there are overwritten.
                AnnotationDictionary[PdfNames.F] = new PdfCosNumber((int)value);
            }
        }

        internal int PageWidgetIndex
        {
            get
            {
                // Counts the widgets up to and including this one, starting from -1, so the first
                // widget on the page is 0. For [Link, A, Text, B], B gets 1. With no page the
                // result is -1.
                int value = -1;
                if (page != null)
                {
                    for (int i = 0; i < page.Annotations.Count; i++)
                    {
                        if (page.Annotations[i].Type == PdfAnnotationType.Widget) value++;
                        if ((object)page.Annotations[i] == (object)this) break;
                    }
                }

                return value;
            }

            set
            {
                // A negative target is treated as 0, which means the first widget on the page.
                if (value < 0) value = 0;

                int index = PageWidgetIndex;
                if (index != value && page != null)
                {
                    // n is how many widgets to pass, negative for moving toward the front.
                    // movedIndex counts every annotation stepped over, widgets or not.
                    int n = value - index;
                    int movedIndex = 0;
                    int pageIndex = page.Annotations.IndexOf(this);

                    if (n < 0)
                    {
                        // Example with [Link, A, Text, B], moving B from 1 to 0. With n = -1, Text
                        // gives movedIndex -1, then A gives -2 and n = 0, so the walk stops.
                        for (int i = pageIndex - 1; i >= 0; i--)
                        {
                            movedIndex--;
                            if (page.Annotations[i].Type == PdfAnnotationType.Widget) n++;
                            if (n == 0) break;
                        }
                    }
                    else
                    {
                        // If the target is past the last widget, the walk simply runs to the end
                        // of the list.
                        for (int i = pageIndex + 1; i < page.Annotations.Count; i++)
                        {
                            movedIndex++;
                            if (page.Annotations[i].Type == PdfAnnotationType.Widget) n--;
                            if (n == 0) break;
                        }
                    }

                    // The offset passed is counted in annotation list positions, not in widget
                    // positions.
                    page.Annotations.MoveAnnotation(this, movedIndex);
                }
            }
        }

        public override void Flatten()
        {
            // The page is captured before base.Flatten and assigned back after it, so that p keeps
            // the page for the field bookkeeping that follows.
            PdfPage p = Page;
            base.Flatten();
            page = p;

            // When this is the field's only widget, the whole field is removed from the page's
            // fields; otherwise only this widget is detached from the field.
            if (field.Widgets.Count == 1)
                p.Fields.Remove(field);
            else
                field.Widgets.Remove(this);

            // Afterwards the widget is no longer tied to any page.
            page = null;
        }

        internal override void LoadAppearance()
        {
            base.LoadAppearance();

            // Empty name and zero size mean no "Tf" was found, in which case the font is left
            // unchanged.
            string fontName = "";
            double fontSize = 0;
            string daString = FormFieldHelper.GetDefaultAppearance(AnnotationDictionary);
            if (daString != "")
            {
                // Unlike the TextColor getter, only spaces split tokens here.
                string[] daTokens = daString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // The loop runs to the start without stopping, so the earliest "Tf" in the string
                // sets the final name and size. For example, "/Helv 10 Tf 0 g" gives "/Helv" and
                // 10.
                for (int i = daTokens.Length - 1; i >= 0; i--)
                {
                    if (daTokens[i] == "Tf")
                    {
                        if (i - 2 >= 0) fontName = daTokens[i - 2];
                        // A failed parse sets fontSize to 0, even if an earlier match had set it.
                        double.TryParse(daTokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize);
                    }
                }
            }

            if (fontName != "")
            {
                // The name is resolved through the font resources linked to this annotation; with
                // no matching dictionary, the font stays as it was.
                PdfCosDictionary drDictionary = FormFieldHelper.FindFontDictionary(AnnotationDictionary, fontName);
                if (drDictionary != null)
                {
                    font = PdfFont.CreateFromDictionary(drDictionary);
                    if (font != null)
                        font.Size = fontSize;
                }
            }
        }

        internal override void LoadActions()
        {
            base.LoadActions();

            // Only /Fo and /Bl are read here, after the base class has loaded its own actions.
            PdfCosDictionary additionalAction = AnnotationDictionary[PdfNames.AA] as PdfCosDictionary;
            if (additionalAction != null)
            {
                InitAdditionalAction(additionalAction, "/Fo", ref focus);
                InitAdditionalAction(additionalAction, "/Bl", ref blur);
            }
        }

        internal virtual string BuildDefaultAppearance(PdfFont font, PdfColor color)
        {
            string daString = "";
            if (font != null)
            {
                // Up to six decimals are kept in invariant culture. For example, resource "/F1" at
                // size 12 gives "/F1 12 Tf ".
                daString = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.ResourceName, font.Size);
            }

            string colorString = "";
            if (color != null)
            {
                // The component count returned by WriteComponents picks the operator. Other counts
                // add no colour part.
                switch (color.WriteComponents(doubleBuffer, 0))
                {
                    // One component gives a gray operator, three give rg and four give k, matching
                    // what the TextColor getter parses back.
                    case 1: colorString = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", doubleBuffer[0]); break;
                    case 3: colorString = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2]); break;
                    case 4: colorString = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2], doubleBuffer[3]); break;
                }
            }

            // With neither a font nor a colour the result is empty. Otherwise each part ends with
            // a space, for example "/F1 12 Tf 1 0 0 rg ".
            return daString + colorString;
        }

        internal void SetDefaultAppearance(PdfFont font, PdfColor color)
        {
            string daString = BuildDefaultAppearance(font, color);

            // /DA is always replaced, even with an empty string.
            AnnotationDictionary[PdfNames.DA] = new PdfCosString(daString);

            if (font != null)
            {
                PdfCosDictionary drDictionary = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
                if (drDictionary == null)
                {
                    drDictionary = new PdfCosDictionary();
                    AnnotationDictionary[PdfNames.DR] = drDictionary;
                }

                // A new font dictionary holding only this font replaces /DR /Font, so any other
                // fonts listed there are dropped. With a null font, /DR is left as it was.
                PdfCosDictionary fontDictionary = new PdfCosDictionary();
                fontDictionary[font.ResourceName] = font.FontDictionary;

                drDictionary[PdfNames.Font] = fontDictionary;
            }
        }

        internal virtual void DrawBackground(PdfAnnotationAppearance widgetAppearance)
        {
            // Nothing is drawn when there is no background colour, leaving the appearance
            // transparent there.
            PdfColor color = BackgroundColor;

            if (color != null)
            {
                double width = widgetAppearance.Width;
                double height = widgetAppearance.Height;

                // The fill covers the full appearance box from (0, 0) to (width, height), before
                // anything else is drawn over it.
                ContentStreamWriter.MoveTo(widgetAppearance.Graphics.ContentStream.InternalStream, 0, 0);
                ContentStreamWriter.LineTo(widgetAppearance.Graphics.ContentStream.InternalStream, width, 0);
                ContentStreamWriter.LineTo(widgetAppearance.Graphics.ContentStream.InternalStream, width, height);
                ContentStreamWriter.LineTo(widgetAppearance.Graphics.ContentStream.InternalStream, 0, height);
                ContentStreamWriter.ClosePath(widgetAppearance.Graphics.ContentStream.InternalStream);

                // The colour space is set before the colour, and the component count from
                // WriteComponents tells SetFillColor how many values to emit.
                ContentStreamWriter.SetFillColorSpace(widgetAppearance.Graphics.ContentStream.InternalStream, color.ColorSpace.Name);

                int tokenCount = color.WriteComponents(doubleBuffer, 0);
                ContentStreamWriter.SetFillColor(widgetAppearance.Graphics.ContentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, tokenCount);

                ContentStreamWriter.FillPath(widgetAppearance.Graphics.ContentStream.InternalStream);
            }
        }

        internal virtual double[] DrawBorder(PdfAnnotationAppearance widgetAppearance, bool pressed)
        {
            PdfColor color = BorderColor;
            double borderWidth = BorderWidth;

            double border1 = 0;
            double border2 = 0;
            double border3 = 0;
            double border4 = 0;

            // A border is drawn only when there is a colour and a positive width.
            if (color != null && borderWidth > 0)
            {
                double width = widgetAppearance.Width;
                double height = widgetAppearance.Height;

                // The path is inset by half the width, so a stroke centred on it stays inside the
                // box. For a 100 × 20 box with width 2, the corners are (1, 1), (99, 1), (99, 19)
                // and (1, 19).
                ContentStreamWriter.MoveTo(widgetAppearance.Graphics.ContentStream.InternalStream, borderWidth / 2, borderWidth / 2);
                ContentStreamWriter.LineTo(widgetAppearance.Graphics.ContentStream.InternalStream, width - borderWidth / 2, borderWidth / 2);
                ContentStreamWriter.LineTo(widgetAppearance.Graphics.ContentStream.InternalStream, width - borderWidth / 2, height - borderWidth / 2);
                ContentStreamWriter.LineTo(widgetAppearance.Graphics.ContentStream.InternalStream, borderWidth / 2, height - borderWidth / 2);
                ContentStreamWriter.ClosePath(widgetAppearance.Graphics.ContentStream.InternalStream);

                ContentStreamWriter.SetStrokeColorSpace(widgetAppearance.Graphics.ContentStream.InternalStream, color.ColorSpace.Name);

                // Stroke colour is set the same way as the background fill colour, through the
                // shared buffer and its returned count.
                int tokenCount = color.WriteComponents(doubleBuffer, 0);
                ContentStreamWriter.SetStrokeColor(widgetAppearance.Graphics.ContentStream.InternalStream, color.ColorSpace, doubleBuffer, 0, tokenCount);

                ContentStreamWriter.SetLineWidth(widgetAppearance.Graphics.ContentStream.InternalStream, borderWidth);
                ContentStreamWriter.StrokePath(widgetAppearance.Graphics.ContentStream.InternalStream);

                // When a border is drawn, all four sides take the full border width.
                double wbBorder = borderWidth;
                border4 = wbBorder;
                border3 = wbBorder;
                border2 = wbBorder;
                border1 = wbBorder;
            }

            // The four values give the space the border takes on each side. They are all zero when
            // no border was drawn.
            return new double[] { border1, border2, border3, border4 };
        }
    }
}
