/*
 * Draws the normal appearance of a list box widget from its owning field's items and selection.
 * CreateAppearanceStream sizes the appearance to the widget rectangle, swapping the sides for
 * quarter-turn rotations. It then paints the background and border and clips to the area inside
 * the border. If a font is set, it records the font in the annotation's /DR and /DA entries and in
 * the stream's own resources. It then picks the window of items that fits, highlights the selected
 * rows and writes one text line per visible item.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents widget annotation for list box field.
    /// </summary>
    public class PdfListBoxWidget: PdfFieldWidget
    {
        /// <summary>
        /// Creates widget.
        /// </summary>
        public PdfListBoxWidget()
        {
        }

        internal PdfListBoxWidget(PdfCosDictionary widgetdict)
            : base(widgetdict)
        {
        }


        /// <summary>
        /// Field is cast with as, so this is null when the owning field is not a list box.
        /// </summary>
        internal PdfListBoxField ListBoxField
        {
            get
            {
                return Field as PdfListBoxField;
            }
        }


        /// <summary>
        /// Updates widget's annotation appearance.
        /// </summary>
        internal override void CreateAppearanceStream()
        {
                PdfStandardRectangle rect = StandardRectangle;
                // Nothing is drawn for a rectangle for which IsEmpty is true.
                if (rect.IsEmpty)
                {
                    return;
                }

                double w = rect.Width;
                double h = rect.Height;

                int rotation = Rotation;
                // At 90 or 270 degrees, of either sign, the box is laid out unrotated with its
                // sides swapped, so a 200 by 50 widget gets a 50 by 200 appearance.
                if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
                {
                    double temp = w;
                    w = h;
                    h = temp;
                }

                NormalAppearance = new PdfAnnotationAppearance(w, h);

         
                NormalAppearance.Graphics.Clear();
              

                // The matrix from GetFlipTransformMatrix is stored on the appearance stream so that the
                // drawing follows the widget's rotation.
                PdfCosArray matrix = GetFlipTransformMatrix();

                appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

                DrawBackground(appearance);


              
                double[] border = DrawBorder(appearance, false);
                // The border array holds left, bottom, right and top insets, and the path drawn
                // here is the area left inside them, which ClipPath then takes as the clip.
                Mivoza.Pdf.Pcl.ContentStreamWriter.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, border[0], border[1], w - border[0] - border[2], h - border[1] - border[3], 0);

               
                Mivoza.Pdf.Pcl.ContentStreamWriter.ClipPath(appearance.Graphics.ContentStream.InternalStream);

                // Without a font only the background and border are kept, and the stream is closed
                // here.
                if (Font == null)
                {
                    appearance.Graphics.CompressAndClose();
                    return;
                }

                PdfCosDictionary dr = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
                if (dr == null)
                {
                    dr = new PdfCosDictionary();
                    AnnotationDictionary[PdfNames.DR] = dr;
                }

                // A new font dictionary replaces any earlier /Font entry in /DR, so it lists only
                // the current font.
                PdfCosDictionary drfonts = new PdfCosDictionary();
                dr[PdfNames.Font] = drfonts;

                drfonts[Font.ResourceName] = Font.FontDictionary;


                string fontRes = BuildDefaultAppearance(Font, TextColor);

                AnnotationDictionary[PdfNames.DA] = new PdfCosString(fontRes);

                // Resouces in appearance...
                PdfCosDictionary resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                if (resources == null)
                {
                    resources = new PdfCosDictionary();
                    appearance.ContentStreamContainer[PdfNames.Resources] = resources;
                }

                PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
                if (fonts == null)
                {
                    fonts = new PdfCosDictionary();
                    resources[PdfNames.Font] = fonts;
                }

                fonts[Font.ResourceName] = Font.FontDictionary;

                PdfCosArray procSet = new PdfCosArray();
                procSet.Add(PdfNames.PDF);
                procSet.Add(PdfNames.Text);
                procSet.Add(PdfNames.ImageC);
                procSet.Add(PdfNames.ImageB);
                procSet.Add(PdfNames.ImageI);

                resources[PdfNames.ProcSet] = procSet;




                // Text lines
                double leading = 1.2f;
                // Lines are spaced 1.2 times the font size; with height 100, top and bottom insets
                // of 1 and size 10, offset is 12, the first baseline is at 89, and maxLines is
                // 98/12 truncated to 8.
                double offset = Font.Size * leading;
                double zero = h - border[3] - Font.Size;
                // A font taller than the box would put the baseline below zero, so it is pinned at
                // 1.
                if (zero < 0)
                {
                    zero = 1;
                }

                int maxLines = (int)((h - border[1] - border[3]) / offset);


                int topIndex = 0;


                int stop = ListBoxField.Items.Count - 1;

                // When not all items fit and the selection lies past the first page, the window
                // ends at the selected item; with 20 items, 8 lines and selection 12 it shows
                // items 5 to 12, and otherwise items 0 to maxLines-1.
                if (maxLines < ListBoxField.Items.Count)
                {
                    if ((ListBoxField.SelectedIndex != -1) && (ListBoxField.SelectedIndex >= maxLines))
                    {
                        stop = ListBoxField.SelectedIndex;
                        topIndex = stop - (maxLines - 1);
                    }
                    else
                    {
                        stop = maxLines - 1;
                    }
                }

                // /Tx BMC opens the marked variable-text section that EMC closes after the text
                // object.
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\n");

                int[] indexes = ListBoxField.SelectedIndexes;

                // Highlight selected..
                if (indexes == null && ListBoxField.SelectedIndex != -1)
                {
                    // When no multiple selection is recorded, the single SelectedIndex is
                    // highlighted instead.
                    indexes = new int[] { ListBoxField.SelectedIndex };
                }

                if (indexes != null)
                {
                    for (int j = 0; j < indexes.Length; j++)
                    {
                        int pos = indexes[j] - topIndex;
                        // Rows count down from the top relative to topIndex; with height 100, top
                        // inset 1 and offset 12 the first row starts at 86, and selection 12 with
                        // topIndex 5 lands at 86 - 7*12 = 2.
                        double curpos = h - border[3] * 2 - offset;

                        double current = curpos - (pos * offset);

                        PdfBrush hbrush = new PdfBrush(new PdfRgbColor(0, 0, 224));
                        appearance.Graphics.DrawRectangle(hbrush, 0, current, w, offset);
                    }
                }


                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "BT\n");

                // Write text...

                string tfc = BuildDefaultAppearance(Font, TextColor);
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, tfc);
                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "\n");

                double off = zero;
                // The first Td sets the absolute start, indented twice the left inset but at least
                // 2 units.
                double first = Math.Max(border[0] * 2, 2);
                for (int i = topIndex; i <= stop; i++)
                {
                    Mivoza.Pdf.Pcl.PdfTokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[] { first, off });
                    Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "Td\n");
                    // GetEncodedStringData encodes the item's visible name into content bytes, written
                    // straight between Td and Tj.
                    byte[] lineText = Font.GetEncodedStringData(ListBoxField.Items[i].Name);

                    appearance.Graphics.ContentStream.InternalStream.Write(lineText, 0, lineText.Length);
                    Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                    // Td moves relative to the previous line start, so later lines use x 0 and
                    // step down by one line height.
                    first = 0;
                    off = -Font.Size * leading;

                }

                Mivoza.Pdf.Pcl.PdfTokenWriter.WriteText(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");

                appearance.Graphics.CompressAndClose();
            
        }
    }
}
