/*
 * Builds the normal appearance of a combo box widget: a background, a border, a clip to the inner
 * box and, when a font is set and the field has a selection, the selected item's display name on
 * one line. The widget rectangle gives the size, with width and height swapped for quarter-turn
 * rotations, and a flip matrix is stored on the appearance stream. The font is registered both in
 * the annotation's DR resources and in the stream's own Resources, and the DA string is rewritten
 * each time. The text comes from the owning field, reached through ComboBoxField.
 */
using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    public class PdfComboBoxWidget : PdfFieldWidget
    {
        public PdfComboBoxWidget()
            : base()
        {
        }
        internal PdfComboBoxWidget(PdfCosDictionary fieldWidgetData)
            : base(fieldWidgetData)
        {
        }

        /// <summary>
        /// An "as" cast, so this is null when the widget belongs to a field of another type or to
        /// none.
        /// </summary>
        internal PdfComboBoxField ComboBoxField
        {
            get { return Field as PdfComboBoxField; }
        }

        /// <summary>
        /// PdfListField calls this on every widget whenever the selection changes, so the drawn
        /// text follows the selected item.
        /// </summary>
        internal override void CreateAppearanceStream()
        {
            // An empty rectangle produces no new appearance; whatever appearance existed is left
            // as it was.
            if (StandardRectangle.IsEmpty)
            {
                return;
            }

            PdfStandardRectangle rect = StandardRectangle;
            int rotation = Rotation;
            double width = rect.Width;
            double height = rect.Height;

            // Both signs of a quarter turn are handled; e.g. a 100×20 widget at rotation 90 or
            // -270 gets a 20×100 appearance.
            if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
            {
                double alfaWidth = width;
                width = height;
                height = alfaWidth;
            }

            NormalAppearance = new PdfAnnotationAppearance(width, height);
            NormalAppearance.Graphics.Clear();

            // The matrix goes into the form stream's Matrix entry, which a PDF viewer applies when
            // it places the appearance on the widget.
            PdfCosArray matrix = GetFlipTransformMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            DrawBackground(appearance);

            // DrawBorder returns four insets read as left, bottom, right, top: with insets of 1 on
            // a 100×20 box the clip rectangle starts at (1,1) and is 98×18.
            double[] widgetDimensions = DrawBorder(appearance, false);

            ContentStreamWriter.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, widgetDimensions[0], widgetDimensions[1], width - widgetDimensions[0] - widgetDimensions[2], height - widgetDimensions[1] - widgetDimensions[3], 0);

            // Clipping to the inner rectangle keeps long item names from being painted over the
            // border.
            ContentStreamWriter.ClipPath(appearance.Graphics.ContentStream.InternalStream);

            // With no font or with SelectedIndex -1 only the background and border are drawn.
            if (Font != null && ComboBoxField.SelectedIndex != -1)
            {
                PdfCosDictionary dr = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;

                if (dr == null)
                {
                    dr = new PdfCosDictionary();
                    AnnotationDictionary[PdfNames.DR] = dr;
                }

                // A new Font dictionary replaces any previous one in DR, so DR ends up holding
                // just this widget's font.
                PdfCosDictionary fontRes = new PdfCosDictionary();
                dr[PdfNames.Font] = fontRes;
                fontRes[Font.ResourceName] = Font.FontDictionary;

                // DA is the PDF default-appearance string naming the font, size and text colour of
                // the field.
                string daString = BuildDefaultAppearance(Font, TextColor);
                AnnotationDictionary[PdfNames.DA] = new PdfCosString(daString);

                PdfCosDictionary resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

                if (resources == null)
                {
                    resources = new PdfCosDictionary();
                    appearance.ContentStreamContainer[PdfNames.Resources] = resources;
                }

                // Unlike DR, an existing Font dictionary in the stream's resources is kept and the
                // font is added to it.
                PdfCosDictionary fontDictionary = resources[PdfNames.Font] as PdfCosDictionary;

                if (fontDictionary == null)
                {
                    fontDictionary = new PdfCosDictionary();
                    resources[PdfNames.Font] = fontDictionary;
                }

                fontDictionary[Font.ResourceName] = Font.FontDictionary;

                PdfCosArray procSetArray = new PdfCosArray();
                procSetArray.Add(PdfNames.PDF);
                procSetArray.Add(PdfNames.Text);
                procSetArray.Add(PdfNames.ImageC);
                procSetArray.Add(PdfNames.ImageB);
                procSetArray.Add(PdfNames.ImageI);
                resources[PdfNames.ProcSet] = procSetArray;

                // Text is wrapped in /Tx marked content, the tag PDF uses for the variable text of
                // a field appearance.
                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

                string fontData = BuildDefaultAppearance(Font, TextColor);

                // Sometimes font size is 0 and viewers do not draw text.
                // If this is the case we will set default font size.
                if (Font.Size == 0)
                {
                    // Size 0 would give an automatic size that viewers may not draw; the stream
                    // gets an explicit 10 while Font.Size is restored to 0, so the DA written
                    // above keeps 0.
                    Font.Size = 10;
                    fontData = BuildDefaultAppearance(Font, TextColor);
                    Font.Size = 0;
                }

                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, fontData);
                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");

                // Centres one line vertically; e.g. height 20 and line height 12 give 4. When the
                // line is taller than the box the offset becomes 1 rather than negative.
                double textY = (height - Font.LineHeight) / 2;

                if (textY < 0)
                {
                    textY = 1;
                }

                // The left offset is twice the left border inset and at least 2; an inset of 3
                // gives 6, an inset of 0 gives 2.
                double textX = Math.Max(widgetDimensions[0] * 2, 2);

                PdfTokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { textX, textY });
                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                // The display Name is drawn, not the export Value; the font encodes it into the
                // bytes written before Tj.
                byte[] textData = Font.GetEncodedStringData(ComboBoxField.SelectedItem.Name);

                appearance.Graphics.ContentStream.InternalStream.Write(textData, 0, textData.Length);

                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
            }

            // Runs on both paths, so a text-less appearance is finished the same way.
            appearance.Graphics.CompressAndClose();
        }
    }
}
