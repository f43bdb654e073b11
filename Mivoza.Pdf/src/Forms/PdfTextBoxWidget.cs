/*
 * Builds the normal appearance stream of a text-box widget from its field's text, font, colours,
 * alignment, comb and multiline flags. CreateAppearanceStream sizes the appearance box and draws
 * the background and border. It then clips to the border's inner rectangle and writes a marked
 * text object, placing lines or comb characters with relative Td moves. Align reads the Q quadding
 * value up the parent chain, and setting a new value rebuilds the appearance. When the field font
 * has size 0 a fitting size is picked, and 0 is put back afterwards so the field stays auto-sized.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms;

public class PdfTextBoxWidget : PdfFieldWidget
{
    public PdfTextBoxWidget()
    {
    }

    internal PdfTextBoxWidget(PdfCosDictionary dictionary)
        : base(dictionary)
    {
    }

    /// <summary>
    /// Null when the attached field is not a text-box field; CreateAppearanceStream dereferences
    /// it, so it expects a text-box field.
    /// </summary>
    internal PdfTextBoxField TextBoxField => Field as PdfTextBoxField;

    public PdfStringHorizontalAlign Align
    {
        // The widget's own Q wins; otherwise each ancestor reached through Parent is tried in turn
        // until one has Q, and 0 is used when none does. For example, a widget without Q under a
        // parent with Q 2 returns 2 as the enum value.
        get
        {
            PdfCosDictionary pdfCosDictionary = AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;
            int num = AnnotationDictionary.GetIntValue(PdfNames.Q, -1);
            while (num == -1 && pdfCosDictionary != null)
            {
                num = pdfCosDictionary.GetIntValue(PdfNames.Q, -1);
                pdfCosDictionary = pdfCosDictionary[PdfNames.Parent] as PdfCosDictionary;
            }

            if (num == -1)
            {
                num = 0;
            }

            return (PdfStringHorizontalAlign)num;
        }
        set
        {
            // Writing the current value, even an inherited one, leaves the dictionary and
            // appearance untouched. A new value is stored on the widget itself and the appearance
            // is rebuilt at once.
            if (value != Align)
            {
                AnnotationDictionary[PdfNames.Q] = new PdfCosNumber((int)value);
                CreateAppearanceStream();
            }
        }
    }

    /// <summary>
    /// Returns without drawing when the rectangle is empty; every other path ends with
    /// CompressAndClose on the appearance graphics.
    /// </summary>
    internal override void CreateAppearanceStream()
    {
        if (StandardRectangle.IsEmpty)
        {
            return;
        }

        PdfStandardRectangle pdfStandardRectangle = StandardRectangle;
        int rotation = Rotation;
        var num = pdfStandardRectangle.Width;
        var num2 = pdfStandardRectangle.Height;
        // For quarter turns, positive or negative, width and height swap, and all later layout
        // uses the swapped values. For example, a 100 by 20 rectangle at rotation 90 gives an
        // appearance 20 wide and 100 high.
        switch (rotation)
        {
            case 90:
            case 270:
            case -90:
            case -270:
                {
                    var num3 = num;
                    num = num2;
                    num2 = num3;
                    break;
                }
        }

        NormalAppearance = new Annotations.PdfAnnotationAppearance(num, num2);
        NormalAppearance.Graphics.Clear();
        PdfCosArray matrix = GetFlipTransformMatrix();
        appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
        DrawBackground(appearance);
        // The same insets later shift the text: index 0 sets the left margin and gates the comb
        // dividers, and index 2 sets the right margin.
        double[] array = DrawBorder(appearance, false);
        // The clip rectangle is the box inset by the four values from DrawBorder, taken as
        // left, bottom, right and top.
        Pcl.ContentStreamWriter.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, array[0], array[1],
            num - array[0] - array[2], num2 - array[1] - array[3], 0);
        Pcl.ContentStreamWriter.ClipPath(appearance.Graphics.ContentStream.InternalStream);
        double num4 = 0;
        if (TextBoxField.Comb && TextBoxField.MaxLength > 0)
        {
            // Each comb cell is the full width divided by MaxLength, so a width of 100 with
            // MaxLength 5 gives cells 20 wide; with no MaxLength the field is drawn as plain text.
            num4 = num / TextBoxField.MaxLength;
            // Dividers between cells are drawn only when the field dictionary has an /XFld entry
            // and the left inset is positive. In the width-100, MaxLength-5 example, four lines
            // are drawn at 20, 40, 60 and 80.
            if (TextBoxField.CosDictionary["/XFld"] != null && array[0] > 0)
            {
                PdfPen pen = new PdfPen(BorderColor, 1);
                for (int i = 1; i < TextBoxField.MaxLength; i++)
                {
                    appearance.Graphics.DrawLine(pen, i * num4, 0, i * num4, num2);
                }
            }
        }

        // Without a font only the background, border and comb dividers are written before the
        // stream is closed.
        if (Font == null)
        {
            appearance.Graphics.CompressAndClose();
            return;
        }

        // The widget's DR gets a new Font subdictionary holding just the field font, replacing any
        // Font entry it had. DA is then rebuilt from the field font and text colour.
        PdfCosDictionary dictionary = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;

        if (dictionary == null)
        {
            dictionary = new PdfCosDictionary();
            AnnotationDictionary[PdfNames.DR] = dictionary;
        }

        PdfCosDictionary dictionary1 = new PdfCosDictionary();
        dictionary[PdfNames.Font] = dictionary1;
        dictionary1[Font.ResourceName] = Font.FontDictionary;
        var text = BuildDefaultAppearance(Font, TextColor);
        AnnotationDictionary[PdfNames.DA] = new PdfCosString(text);
        var text2 = TextBoxField.Text ?? "";
        // A set appearanceFont is used as it is and told which characters the text needs.
        // Otherwise the field font is used, unless it is TrueType and cannot show the text.
        PdfFont pdfFont = appearanceFont;
        if (pdfFont == null)
        {
            pdfFont = Font;
            PdfTrueTypeFont trueTypeFont = pdfFont as PdfTrueTypeFont;
            if (trueTypeFont != null)
            {
                bool flag = false;
                // Any character above 255 needs a font that is not limited to single-byte codes,
                // so the TrueType font is swapped for the one CreateEmbeddedCopy returns.
                for (int j = 0; j < text2.Length; j++)
                {
                    if (text2[j] > 255)
                    {
                        flag = true;
                        break;
                    }
                }

                // The copy is also used when every character is at most 255 but the font's
                // encoding rejects the text.
                if (flag || !trueTypeFont.FontEncoding.CanEncode(text2))
                {
                    pdfFont = trueTypeFont.CreateEmbeddedCopy();
                    pdfFont.AddUsedCharacters(text2);
                }
            }
        }
        else
        {
            pdfFont.AddUsedCharacters(text2);
        }

        // The appearance's own Resources get the font actually used, and text3 below is built from
        // this font rather than the field font.
        PdfCosDictionary pdfCosDictionary = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        if (pdfCosDictionary == null)
        {
            pdfCosDictionary = new PdfCosDictionary();
            appearance.ContentStreamContainer[PdfNames.Resources] = pdfCosDictionary;
        }

        PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[PdfNames.Font] as PdfCosDictionary;
        if (pdfCosDictionary2 == null)
        {
            pdfCosDictionary2 = new PdfCosDictionary();
            pdfCosDictionary[PdfNames.Font] = pdfCosDictionary2;
        }

        pdfCosDictionary2[pdfFont.ResourceName] = pdfFont.FontDictionary;
        PdfCosArray pdfCosArray = new PdfCosArray();
        pdfCosArray.Add(PdfNames.PDF);
        pdfCosArray.Add(PdfNames.Text);
        pdfCosArray.Add(PdfNames.ImageC);
        pdfCosArray.Add(PdfNames.ImageB);
        pdfCosArray.Add(PdfNames.ImageI);
        pdfCosDictionary[PdfNames.ProcSet] = pdfCosArray;
        // "/Tx BMC" with the closing "EMC" brackets the variable text as marked content. BT starts
        // the text object that the Td and Tj operators below move within.
        Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");
        string text3 = BuildDefaultAppearance(pdfFont, TextColor);
        // Size 0 means auto size. Starting at 10, non-empty single-line text is scaled so its
        // width fills the box less 4 points, but not below size 4. If the font's bounding-box
        // height at that size reaches the box height, the size is cut so that height becomes 80
        // percent of the box. Example: width 104 and text 50 wide at size 10 give size 20; a
        // 1000-unit bounding box is then 20 high, so a 15-high box gives 20 * 12 / 20 = 12.
        // Multiline or empty text keeps size 10.
        var flag2 = Font.Size == 0;
        if (flag2)
        {
            pdfFont.Size = 10;
            if (!TextBoxField.Multiline && text2 != "")
            {
                var num5 = pdfFont.GetStringWidth(text2);
                var num6 = (num - 4) / num5;
                pdfFont.Size *= num6;
                if (pdfFont.Size < 4)
                {
                    pdfFont.Size = 4;
                }

                var num7 = (pdfFont.Metrics.BoundingBox.URY - pdfFont.Metrics.BoundingBox.LLY) * pdfFont.Size / 1000;
                if (num7 >= num2)
                {
                    pdfFont.Size = pdfFont.Size * (0.8 * num2) / num7;
                }
            }

            text3 = BuildDefaultAppearance(pdfFont, TextColor);
        }

        Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, text3);
        Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");
        // True when the field's form has an XFA entry. It only changes where the first multiline
        // baseline goes.
        bool flag3 = Field.Form != null && !(Field.Form.CosDictionary[PdfNames.XFA] == null);
        List<string> activityQueue = null;
        double num8 = 0;
        // Line-spacing factor: after the first line each Td moves down by 1.2 times the font size,
        // e.g. 12 points at size 10. It also places the first multiline baseline when there is no
        // XFA.
        var num9 = 1.2f;
        if (TextBoxField.Multiline)
        {
            PdfStringLayoutOptions pdfStringLayoutOptions = new PdfStringLayoutOptions();
            pdfStringLayoutOptions.Width = num - 4;
            pdfStringLayoutOptions.ForceLongWordsWrap = true;
            // Lines are wrapped to the box width less 4, and words longer than a line are broken.
            activityQueue = Pcl.StringLayout.WrapLines(text2, pdfFont, pdfStringLayoutOptions);
            if (!flag3)
            {
                num8 = num2 - 2 - pdfFont.Size * num9;
            }
            else
            {
                num8 = num2 - 1 - pdfFont.LineHeight;
            }
        }
        else
        {
            activityQueue = new List<string>();
            activityQueue.Add(text2);
            // A single line is centred vertically by the value LineHeight returns.
            num8 = (num2 - pdfFont.LineHeight) / 2;
        }

        // A baseline that would fall below the box, as with text taller than the field, is put 1
        // point above the bottom instead.
        if (num8 < 0)
        {
            num8 = 1;
        }

        // num10 is the vertical Td move: the absolute baseline for the first line, then relative
        // steps.
        var num10 = num8;
        var num11 = array[0] * 2;
        double num12 = 0;
        if (TextBoxField.Comb == false || TextBoxField.MaxLength <= 0)
        {
            for (int k = 0; k < activityQueue.Count; k++)
            {
                // Td moves relative to the previous line's start, so each x is written as its
                // difference from the last one (num12). Justified is laid out as Left, and Left
                // uses twice the left inset but at least 2. Center uses the whole width and
                // ignores the insets, while Right leaves the right inset plus 2.
                switch (Align)
                {
                    case PdfStringHorizontalAlign.Left:
                    case PdfStringHorizontalAlign.Justified:
                        {
                            num11 = Math.Max(array[0] * 2, 2);
                            break;
                        }
                    case PdfStringHorizontalAlign.Center:
                        {
                            num11 = (num - pdfFont.GetStringWidth(activityQueue[k])) / 2;
                            break;
                        }
                    case PdfStringHorizontalAlign.Right:
                        {
                            num11 = num - (array[2] + 2) - pdfFont.GetStringWidth(activityQueue[k]);
                            break;
                        }
                }

                Pcl.PdfTokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { num11 - num12, num10 });
                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");
                // Trailing CR and LF are dropped from each line before encoding, so line-break
                // characters are not drawn.
                byte[] buffer = pdfFont.GetEncodedStringData(activityQueue[k].TrimEnd(new char[] { '\r', '\n' }));
                appearance.Graphics.ContentStream.InternalStream.Write(buffer, 0, buffer.Length);
                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");
                num12 = num11;
                num10 = -pdfFont.Size * num9;
            }
        }
        else
        {
            int num13 = 0;
            // Right alignment shifts the first character past the empty cells, MaxLength minus the
            // text length; every other alignment starts at cell 0.
            switch (Align)
            {
                case PdfStringHorizontalAlign.Left:
                    {
                        num13 = 0;
                        break;
                    }
                case PdfStringHorizontalAlign.Right:
                    {
                        num13 = TextBoxField.MaxLength - text2.Length;
                        break;
                    }
            }

            double num14 = 0;
            for (int l = 0; l < text2.Length; l++)
            {
                string text4 = TextBoxField.Text.Substring(l, 1);
                double num15 = pdfFont.GetStringWidth(text4);
                // Each character is centred in its cell and written as an offset from the previous
                // character. With 20-wide cells, right alignment, MaxLength 5 and text "AB", "A"
                // lands in cell 3 at 60 + (20 - w) / 2. After the first character the vertical
                // move is 0, so all characters stay on the first baseline.
                var num16 = (num13 + l) * num4 + (num4 - num15) / 2;
                var num17 = num16 - num14;
                Pcl.PdfTokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { num17, num10 });
                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");
                byte[] buffer2 = pdfFont.GetEncodedStringData(text2.Substring(l, 1));
                appearance.Graphics.ContentStream.InternalStream.Write(buffer2, 0, buffer2.Length);
                Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");
                num14 = num16;
                num10 = 0;
            }
        }

        // Only when the field font itself was resized does its size go back to 0, so the next
        // rebuild auto-sizes again. An embedded copy or an appearanceFont keeps the computed size.
        if (flag2 && (object)Font == pdfFont)
        {
            Font.Size = 0;
        }

        Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
        appearance.Graphics.CompressAndClose();
    }
}
