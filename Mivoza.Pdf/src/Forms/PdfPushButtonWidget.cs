/*
 * Implements a push button form widget whose properties live in the annotation dictionary.
 * Appearance streams are kept under /AP as /N, /R and /D. Caption, icon and layout are kept under
 * /MK, and /H and /Q sit directly on the annotation. Setters for caption, icon, icon size, icon
 * layout and alignment write their entry and then rebuild the normal appearance through
 * CreateAppearanceStream. That method sizes a fresh stream from the widget rectangle and hands it
 * to DrawButtonAppearance, which paints the background, border, icon and caption. LoadAppearance
 * does the reverse: it reads existing /AP and /MK entries back into the appearance wrappers, the
 * icon and the icon size that drawing relies on.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Specifies a push button widget.
    /// </summary>
    public class PdfPushButtonWidget : PdfFieldWidget
    {
        /// <summary>
        /// Rollover look, written to the /R entry of the appearance dictionary. It is loaded from
        /// the existing dictionary in LoadAppearance.
        /// </summary>
        private PdfAnnotationAppearance _rolloverAppearance;

        /// <summary>
        /// Pressed look, stored under /D in the appearance dictionary and reloaded from there by
        /// LoadAppearance.
        /// </summary>
        private PdfAnnotationAppearance _downAppearance;

        /// <summary>
        /// Icon drawn by DrawButtonAppearance and stored under /I in the /MK dictionary.
        /// </summary>
        private PdfFormXObject _icon;

        /// <summary>
        /// Size at which the icon is drawn. It stays null until an icon is assigned or loaded, and
        /// is then taken from the icon's own width and height unless a non-zero size is already
        /// set.
        /// </summary>
        private PdfSize _iconSize;

        public PdfPushButtonWidget() : base()
        {

        }

        /// <summary>
        /// Wraps an existing annotation dictionary instead of creating a new one.
        /// </summary>
        internal PdfPushButtonWidget(PdfCosDictionary cosDictionary) : base(cosDictionary)
        {

        }

        /// <summary>
        /// Yields null when the owning field is not a PdfPushButtonField, because the cast uses as.
        /// </summary>
        internal PdfPushButtonField PushButtonField
        {
            get
            {
                return Field as PdfPushButtonField;
            }
        }

        public PdfAnnotationAppearance RolloverAppearance
        {
            get
            {
                return _rolloverAppearance;
            }
            set
            {
                // Compares references, so assigning the same instance again leaves the dictionary
                // untouched; this setter stores the stream without redrawing the normal
                // appearance.
                if (_rolloverAppearance != value)
                {
                    _rolloverAppearance = value;
                    if (_rolloverAppearance != null)
                    {
                        // /AP is created on demand so the /R entry always has a parent dictionary.
                        PdfCosDictionary apDictionary = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

                        if (apDictionary == null)
                        {
                            apDictionary = new PdfCosDictionary();

                            this.AnnotationDictionary[PdfNames.AP] = apDictionary;
                        }

                        apDictionary[PdfNames.R] = _rolloverAppearance.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary apDictionary = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

                        if (apDictionary != null)
                        {
                            // After /R is cleared, an /AP that has no entries left is removed from
                            // the annotation as well.
                            apDictionary[PdfNames.R] = null;

                            if (apDictionary.Count == 0)
                            {
                                this.AnnotationDictionary[PdfNames.AP] = null;
                            }
                        }
                    }
                }
            }
        }

        public PdfAnnotationAppearance DownAppearance
        {
            get
            {
                return _downAppearance;
            }
            set
            {
                if (_downAppearance != value)
                {
                    _downAppearance = value;

                    if (_downAppearance != null)
                    {
                        PdfCosDictionary apDictionary = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

                        if (apDictionary == null)
                        {
                            apDictionary = new PdfCosDictionary();

                            this.AnnotationDictionary[PdfNames.AP] = apDictionary;
                        }

                        // Stores the pressed stream under /D; as with /R, /AP is created first if
                        // missing and removed below once empty.
                        apDictionary[PdfNames.D] = _downAppearance.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary apDictionary = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

                        if (apDictionary != null)
                        {
                            apDictionary[PdfNames.D] = null;

                            if (apDictionary.Count == 0)
                            {
                                this.AnnotationDictionary[PdfNames.AP] = null;
                            }
                        }
                    }
                }
            }
        }

        public PdfPushButtonHighlightMode HighlightMode
        {
            get
            {
                PdfPushButtonHighlightMode highlightMode = PdfPushButtonHighlightMode.None;

                // A missing /H, or any name other than /I, /O or /P, reads back as None.
                string strHighlightMode = this.AnnotationDictionary.GetStringValue("/H", "");

                switch (strHighlightMode)
                {
                    case "/I": highlightMode = PdfPushButtonHighlightMode.Invert; break;
                    case "/O": highlightMode = PdfPushButtonHighlightMode.Outline; break;
                    case "/P": highlightMode = PdfPushButtonHighlightMode.Push; break;
                }

                return highlightMode;
            }
            set
            {
                // Writes a slash plus the first letter of the enum name: Invert gives "/I",
                // Outline "/O", Push "/P", and None gives "/N", which the getter maps back to None
                // through its default.
                this.AnnotationDictionary[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
            }
        }

        public string Caption
        {
            get
            {
                // Empty when /MK or its /CA entry is absent.
                string caption = "";

                PdfCosDictionary mkDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                if (mkDictionary != null)
                {
                    caption = mkDictionary.GetStringValue("/CA", "");
                }

                return caption;
            }
            set
            {
                // A null or empty caption removes /CA, and an /MK left empty is removed as well.
                if (string.IsNullOrEmpty(value) == false)
                {
                    PdfCosDictionary mkDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                    if (mkDictionary == null)
                    {
                        mkDictionary = new PdfCosDictionary();

                        this.AnnotationDictionary[PdfNames.MK] = mkDictionary;
                    }

                    mkDictionary[PdfNames.CA] = new PdfCosString(value);
                }
                else
                {
                    PdfCosDictionary mkDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                    if (mkDictionary != null)
                    {
                        mkDictionary[PdfNames.CA] = null;

                        if (mkDictionary.Count == 0)
                        {
                            this.AnnotationDictionary[PdfNames.MK] = null;
                        }
                    }
                }

                // Redraws on every assignment, even when the caption is unchanged.
                CreateAppearanceStream();
            }
        }

        public PdfFormXObject Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                if (_icon != value)
                {
                    _icon = value;

                    if (_icon != null)
                    {
                        // A size the caller set beforehand is kept; otherwise it comes from the
                        // icon, so a 20 by 10 icon with no size set is drawn at 20 by 10.
                        if (_iconSize == null || (_iconSize.Height == 0 && _iconSize.Width == 0))
                        {
                            _iconSize = new PdfSize(_icon.Width, _icon.Height);
                        }

                        PdfCosDictionary mkDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                        if (mkDictionary == null)
                        {
                            mkDictionary = new PdfCosDictionary();

                            this.AnnotationDictionary[PdfNames.MK] = mkDictionary;
                        }

                        // The icon's stream is stored under /MK /I so readers can find it, and
                        // LoadAppearance restores it from there.
                        mkDictionary[PdfNames.I] = value.ContentStreamContainer;
                    }
                    else
                    {
                        PdfCosDictionary mkDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                        if (mkDictionary != null)
                        {
                            mkDictionary[PdfNames.I] = null;

                            if (mkDictionary.Count == 0)
                            {
                                this.AnnotationDictionary[PdfNames.MK] = null;
                            }
                        }
                    }

                    // Only a different icon instance triggers the redraw, whether it is set or
                    // cleared.
                    CreateAppearanceStream();
                }
            }
        }

        public PdfSize IconSize
        {
            get
            {
                return _iconSize;
            }
            set
            {
                if (_iconSize != value)
                {
                    _iconSize = value;

                    CreateAppearanceStream();
                }
            }
        }

        public PdfPushButtonIconLayout IconLayout
        {
            get
            {
                PdfPushButtonIconLayout iconLayout = PdfPushButtonIconLayout.NoIcon;

                PdfCosDictionary mkDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                if (mkDictionary != null)
                {
                    // Casts the raw /TP integer to the enum, using 0 when /TP is absent; without
                    // /MK the result is NoIcon.
                    iconLayout = (PdfPushButtonIconLayout)mkDictionary.GetIntValue("/TP", 0);
                }

                return iconLayout;
            }
            set
            {
                // Compares with the stored layout, so writing the current value causes neither a
                // write nor a redraw.
                if (this.IconLayout != value)
                {
                    PdfCosDictionary mkDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

                    if (mkDictionary == null)
                    {
                        mkDictionary = new PdfCosDictionary();

                        this.AnnotationDictionary[PdfNames.MK] = mkDictionary;
                    }

                    mkDictionary[PdfNames.TP] = new PdfCosNumber((int)value);

                    CreateAppearanceStream();
                }
            }
        }

        public PdfStringHorizontalAlign Align
        {
            get
            {
                // Reads /Q as an integer and casts it, defaulting to 1 when the entry is absent.
                return (PdfStringHorizontalAlign)this.AnnotationDictionary.GetIntValue("/Q", 1);
            }
            set
            {
                if (value != this.Align)
                {
                    this.AnnotationDictionary[PdfNames.Q] = new PdfCosNumber((int)value);

                    CreateAppearanceStream();
                }
            }
        }

        /// <summary>
        /// Each wrapper is replaced only when its stream is present, so an entry missing from /AP
        /// or /MK leaves the corresponding field as it was.
        /// </summary>
        internal override void LoadAppearance()
        {
            base.LoadAppearance();

            PdfCosDictionary apDictionary = this.AnnotationDictionary[PdfNames.AP] as PdfCosDictionary;

            if (apDictionary != null)
            {
                PdfCosStream normalAppearance = apDictionary[PdfNames.N] as PdfCosStream;

                if (normalAppearance != null)
                {
                    // Fills the base class appearance field, which CreateAppearanceStream and
                    // DrawButtonAppearance use as the normal appearance.
                    appearance = new PdfAnnotationAppearance(normalAppearance);
                }

                PdfCosStream rolloverAppearance = apDictionary[PdfNames.R] as PdfCosStream;

                if (rolloverAppearance != null)
                {
                    _rolloverAppearance = new PdfAnnotationAppearance(rolloverAppearance);
                }

                PdfCosStream downAppearance = apDictionary[PdfNames.D] as PdfCosStream;

                if (downAppearance != null)
                {
                    _downAppearance = new PdfAnnotationAppearance(downAppearance);
                }
            }

            PdfCosDictionary mkDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;

            if (mkDictionary != null)
            {
                PdfCosStream iconStreamContainer = mkDictionary[PdfNames.I] as PdfCosStream;

                if (iconStreamContainer != null)
                {
                    _icon = new PdfFormXObject(iconStreamContainer);

                    // Uses the same rule as the Icon setter: an already non-zero icon size wins
                    // over the loaded icon's dimensions.
                    if (_iconSize == null || (_iconSize.Height == 0 && _iconSize.Width == 0))
                    {
                        _iconSize = new PdfSize(_icon.Width, _icon.Height);
                    }
                }
            }
        }

        internal override void CreateAppearanceStream()
        {
            // Nothing is drawn when the widget rectangle reports IsEmpty.
            if (this.StandardRectangle.IsEmpty)
            {
                return;
            }

            // Only the normal appearance is rebuilt here; any rollover or down streams stay as
            // they are.
            PdfStandardRectangle rc = this.StandardRectangle;

            int rotation = this.Rotation;

            double width = rc.Width;

            double height = rc.Height;

            // For quarter-turn rotations the stream is laid out in rotated space, so a 100 by 20
            // rectangle at 90 degrees yields a stream 20 wide and 100 high.
            if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
            {
                double temp = width;

                width = height;

                height = temp;
            }

            // A new stream replaces the old normal appearance on every call, and its graphics
            // start empty.
            this.NormalAppearance = new PdfAnnotationAppearance(width, height);
            this.NormalAppearance.Graphics.Clear();

            // The matrix from GetFlipTransformMatrix is written to /Matrix of the new normal stream.
            var matrix = this.GetFlipTransformMatrix();

            this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            // Passing "/N" makes DrawBorder draw the unpressed border.
            DrawButtonAppearance(appearance, "/N");
        }

        /// <summary>
        /// Draws the background, border, icon and caption into the given appearance and then closes
        /// its graphics. The state "/D" asks DrawBorder for the pressed border.
        /// </summary>
        private void DrawButtonAppearance(PdfAnnotationAppearance appearance, string appearanceState)
        {
            // These are the stream's dimensions, already swapped for rotation by
            // CreateAppearanceStream.
            double width = appearance.Width;
            double height = appearance.Height;

            this.DrawBackground(appearance);

            // The four returned widths act as left, bottom, right and top insets; with all four at
            // 1 on a 100 by 20 stream, the clip rectangle starts at (1, 1) and is 98 by 18.
            double[] borderWidth = DrawBorder(appearance, appearanceState == "/D");

            ContentStreamWriter.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, borderWidth[0], borderWidth[1], width - borderWidth[0] - borderWidth[2], height - borderWidth[1] - borderWidth[3], 0d);
            // Clipping to the inner rectangle keeps the icon and caption from painting over the
            // border.
            ContentStreamWriter.ClipPath(appearance.Graphics.ContentStream.InternalStream);

            string strCaption = this.Caption;

            // With no font or no caption, only the icon is drawn, centred, before the graphics
            // are closed.
            if (this.Font == null || string.IsNullOrEmpty(strCaption) == true)
            {
                // The icon is drawn only with a positive size and a layout other than NoIcon.
                if (_icon != null && _iconSize != null && _iconSize.Width > 0 && _iconSize.Height > 0 && this.IconLayout != PdfPushButtonIconLayout.NoIcon)
                {
                    appearance.Graphics.DrawFormXObject(_icon, (appearance.Width - _iconSize.Width) / 2, (appearance.Height - _iconSize.Height) / 2, _iconSize.Width, _iconSize.Height);
                }
                appearance.Graphics.CompressAndClose();
                return;
            }

            // The appearance font is preferred for the text, while the placement below measures
            // with Font's line height and string width.
            PdfFont font = this.appearanceFont != null ? this.appearanceFont : this.Font;
            // The caption's characters are recorded with the font before its encoded bytes are
            // written.
            font.AddUsedCharacters(strCaption);

            PdfCosDictionary appearanceResources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (appearanceResources == null)
            {
                appearanceResources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = appearanceResources;
            }

            var fontDictionary = appearanceResources[PdfNames.Font] as PdfCosDictionary;

            if (fontDictionary == null)
            {
                fontDictionary = new PdfCosDictionary();
                appearanceResources[PdfNames.Font] = fontDictionary;
            }

            // Registers the font under its resource name, so that the font-selection commands
            // produced by BuildDefaultAppearance can resolve it in this stream's resources.
            fontDictionary[font.ResourceName] = font.FontDictionary; 

            // A new ProcSet array replaces any earlier one on every draw.
            var procSetArray = new PdfCosArray();

            procSetArray.Add(PdfNames.PDF);
            procSetArray.Add(PdfNames.Text);
            procSetArray.Add(PdfNames.ImageC);
            procSetArray.Add(PdfNames.ImageB);
            procSetArray.Add(PdfNames.ImageI);

            appearanceResources[PdfNames.ProcSet] = procSetArray;

            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "BT\n");

            string fontCommands = BuildDefaultAppearance(font, this.TextColor);

            // A size of 0 is replaced by 10 on the font object itself, so later users of that font
            // see 10, and the commands are rebuilt with it.
            if (font.Size == 0)
            {
                font.Size = 10;
                fontCommands = BuildDefaultAppearance(font, this.TextColor);
            }

            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, fontCommands + "\n");


            // Centres one line vertically, so a height of 20 with a line height of 12 gives 4; a
            // line taller than the box falls back to 1.
            double textLocationY = (height - Font.LineHeight) / 2;

            if (textLocationY < 0)
            {
                textLocationY = 1.0d;
            }

            // Every one of the four listed alignments overwrites this value, so it survives only
            // for other Align values.
            double textLocationX = (width - (borderWidth[0] + 2) - (borderWidth[1] + 2) - Font.GetStringWidth(strCaption)) / 2;

            switch (Align)
            {
                case PdfStringHorizontalAlign.Left:
                case PdfStringHorizontalAlign.Justified:
                    // Keeps at least 2 units, or twice the left border width, from the left edge.
                    textLocationX = System.Math.Max(borderWidth[0] * 2, 2);
                    break;
                case PdfStringHorizontalAlign.Center:
                    // Centring ignores the borders: a width of 100 and a caption 40 wide give 30.
                    textLocationX = (width - Font.GetStringWidth(strCaption)) / 2;
                    break;
                case PdfStringHorizontalAlign.Right:
                    // A width of 100, a right border of 1 and a caption 40 wide give 57.
                    textLocationX = width - (borderWidth[2] + 2) - Font.GetStringWidth(strCaption);
                    break;
            }

            // Icons are drawn before the caption's Td/Tj, so the caption paints over them.
            if (_icon != null && _iconSize.Width > 0 && _iconSize.Height > 0)
            {
                double iconLocationY;

                switch (this.IconLayout)
                {
                    case PdfPushButtonIconLayout.NoIcon:
                        break;
                    case PdfPushButtonIconLayout.IconTop:
                        // With a height of 60, a line height of 12 and an icon 20 high, the icon
                        // sits at 14 and the text at 14 + 20 + 12 + 1 = 47.
                        iconLocationY = (height - Font.LineHeight - _iconSize.Height) / 2;
                        appearance.Graphics.DrawFormXObject(_icon, (appearance.Width - _iconSize.Width) / 2, iconLocationY, _iconSize.Width, _iconSize.Height);
                        textLocationY = iconLocationY + _iconSize.Height + Font.LineHeight + 1;
                        break;
                    case PdfPushButtonIconLayout.IconBottom:
                        // With the same numbers, the icon sits at 14 + 12 + 1 = 27 and the text at
                        // 27 - 12 = 15.
                        iconLocationY = (height - Font.LineHeight - _iconSize.Height) / 2 + Font.LineHeight + 1;
                        appearance.Graphics.DrawFormXObject(_icon, (appearance.Width - _iconSize.Width) / 2, iconLocationY, _iconSize.Width, _iconSize.Height);
                        textLocationY = iconLocationY - Font.LineHeight;
                        break;
                    case PdfPushButtonIconLayout.IconLeft:
                        // The icon is centred vertically, and the caption's x position is adjusted
                        // according to alignment.
                        iconLocationY = (height - _iconSize.Height) / 2;
                        switch (Align)
                        {
                            case PdfStringHorizontalAlign.Left:
                            case PdfStringHorizontalAlign.Justified:
                                appearance.Graphics.DrawFormXObject(_icon, textLocationX, iconLocationY, _iconSize.Width, _iconSize.Height);
                                textLocationX = textLocationX + _iconSize.Width + 1;
                                break;
                            case PdfStringHorizontalAlign.Center:
                                // Centre case: text at 30 with an icon 20 wide puts the icon at 20
                                // and moves the text to 41.
                                appearance.Graphics.DrawFormXObject(_icon, textLocationX - _iconSize.Width / 2, iconLocationY, _iconSize.Width, _iconSize.Height);
                                textLocationX = textLocationX + _iconSize.Width / 2 + 1;
                                break; 
                            case PdfStringHorizontalAlign.Right:
                                // Right alignment keeps the text in place and puts the icon one
                                // unit before it.
                                appearance.Graphics.DrawFormXObject(_icon, textLocationX - _iconSize.Width - 1, iconLocationY, _iconSize.Width, _iconSize.Height);
                                break;
                        }
                        break;
                    case PdfPushButtonIconLayout.IconRight:
                        // The icon follows the caption's end by one unit; centre and right
                        // alignments first shift the text left by half or all of the icon width.
                        iconLocationY = (height - _iconSize.Height) / 2;
                        switch (Align)
                        {
                            case PdfStringHorizontalAlign.Left:
                            case PdfStringHorizontalAlign.Justified:
                                appearance.Graphics.DrawFormXObject(_icon, textLocationX + Font.GetStringWidth(strCaption) + 1, iconLocationY, _iconSize.Width, _iconSize.Height);
                                break;
                            case PdfStringHorizontalAlign.Center:
                                textLocationX = textLocationX - _iconSize.Width / 2;
                                appearance.Graphics.DrawFormXObject(_icon, textLocationX + Font.GetStringWidth(strCaption) + 1, iconLocationY, _iconSize.Width, _iconSize.Height);
                                break;
                            case PdfStringHorizontalAlign.Right:
                                // With the text at 57, a caption 40 wide and an icon 20 wide, the
                                // text moves to 37 and the icon lands at 37 + 40 + 1 = 78.
                                textLocationX = textLocationX - _iconSize.Width;
                                appearance.Graphics.DrawFormXObject(_icon, textLocationX + Font.GetStringWidth(strCaption) + 1, iconLocationY, _iconSize.Width, _iconSize.Height);
                                break;
                        }
                        break;
                    case PdfPushButtonIconLayout.IconOnly:
                    case PdfPushButtonIconLayout.IconOverlay:
                        // Both layouts centre the icon in the whole stream, ignoring the caption's
                        // position.
                        appearance.Graphics.DrawFormXObject(_icon, (appearance.Width - _iconSize.Width) / 2, (appearance.Height - _iconSize.Height) / 2, _iconSize.Width, _iconSize.Height);
                        break;
                }
            }

            // With IconOnly no text is shown; the text block is still closed below.
            if (this.IconLayout != PdfPushButtonIconLayout.IconOnly)
            {
                // Td moves to the computed position, and Tj shows the caption's font-encoded
                // bytes, which are written to the stream as they are.
                PdfTokenWriter.WriteNumbers((System.IO.Stream)appearance.Graphics.ContentStream.InternalStream, new double[] { textLocationX, textLocationY });
                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                byte[] contentText = font.GetEncodedStringData(strCaption);
                appearance.Graphics.ContentStream.InternalStream.Write(contentText, 0, contentText.Length);
                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");
            }

            // Closes the text object opened after the resources were set up, then compresses and
            // closes the graphics.
            PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\n");

            appearance.Graphics.CompressAndClose();
        }
    }
}
