/*
 * Builds a two-page device map PDF and writes it into a stream the caller supplies. Generate puts
 * the captions, the optional review and signature blocks, the header and footer and the scaled map
 * image on the first page. It then adds a second page for the colour legend, numbers the pages and
 * saves. The page field is shared state: DrawLegend draws on whatever page it holds, so Generate
 * must point it at the second page before calling DrawLegend.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Mapping;

namespace TorleMex.PDF
{
    public class DeviceMap : ReportBase
    {
		/// <summary>
		/// Current drawing target, shared by Generate and DrawLegend; it is reassigned by ref
		/// through DrawHeaderAndFooter and by Pages.Add.
		/// </summary>
		PdfPage page;
		PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        PdfStandardFont fontBoldLarge = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 14);
        PdfBrush black = new PdfBrush(new PdfRgbColor(0,0,0));

        public DeviceMap(byte[] dallanixLogo, byte[] torleMexLogo)
        {
            DallanixLogo = new PdfPngImage(new MemoryStream(dallanixLogo));
            TorleMexLogo = new PdfPngImage(new MemoryStream(torleMexLogo));
        }

        /// <summary>
        /// The map bytes are decoded as JPEG. Width and height are the source image's size and are
        /// used only for its aspect ratio.
        /// </summary>
        public void Generate(string activityType, string devicesInView, MapHistory history,
            byte[] signature, 
            DateTime startDate, DateTime endDate,  
            Location location, byte[] mapImage,
            List<DeviceLegendItem> deviceTypes, MemoryStream pdf, int width, int height)
        {
            PdfFixedDocument pdfDocument = new PdfFixedDocument();
            page = pdfDocument.Pages.Add();
            // A null activityType also passes this test, since only the empty string is excluded,
            // and then prints an empty caption value.
            if (activityType != string.Empty)
            {
                page.Graphics.DrawString("Activity Type: " + activityType, fontBold, black, 270, 15);
                page.Graphics.DrawString(startDate.ToString("d") + " - " + endDate.ToString("d"), fontBold, black, 275, 25);
            }
            page.Graphics.DrawString("Devices: " + devicesInView, fontBold, black, 275, 35);

            // With no history the reviewer and review-date lines are left out.
            if (history != null)
            {
                page.Graphics.DrawString("Reviewed By: " + history.ReviewerName, fontBold, black, 20, 760);
                page.Graphics.DrawString(" Review Date: " + history.MapDate.ToString("d"), fontBold, black, 20, 770);
            }
            // The signature bytes are read as JPEG, placed in a 200 by 45 box, and underlined at y
            // 752 just below it.
            if (signature != null)
            {
                PdfJpegImage signatureImage = new PdfJpegImage(new MemoryStream(signature));
                page.Graphics.DrawImage( signatureImage,5,700,200,45);
                page.Graphics.DrawLine(new PdfPen(PdfRgbColor.Black,3), 5, 752, 200, 752);
            }

			DrawHeaderAndFooter(ref page, location);
            PdfJpegImage jpgImage = new PdfJpegImage(new MemoryStream(mapImage));           
            // Keeps the map's aspect ratio at a fixed width of 580. For example, width 800 and
            // height 600 give 580 * 0.75 = 435. A zero width would divide by zero, so it falls
            // back to a fixed 580 by 439 box.
            if (width != 0)
            {
                int scaledHeight = (int)(580 * (height / (1.0 * width)));
                page.Graphics.DrawImage(jpgImage, 10, 55, 580, scaledHeight);
            }
            else
            {
                page.Graphics.DrawImage(jpgImage, 10, 55, 580, 439);
            }
            // The legend goes on its own page. This reassignment must come before DrawLegend,
            // which reads the page field.
            page = pdfDocument.Pages.Add();
            DrawHeaderAndFooter(ref page, location);
            DrawLegend(deviceTypes);
            // Runs after both pages exist, so the page totals are final.
            AddPageNumbers(pdfDocument);
            pdfDocument.Save(pdf);
		}

        /// <summary>
        /// Each legend entry takes 20 units: a 15-unit colour circle at line, its label 5 lower,
        /// then 15 more. Entries start at 75, so the second circle sits at 95. All entries go on
        /// the current page.
        /// </summary>
        void DrawLegend(List<DeviceLegendItem> types)
        {
            int line = 60;
           
            page.Graphics.DrawString("Device Type Legend:", fontBoldLarge, black, 20, line);
            line += 15;
            foreach (var t in types)
            {
                PdfBrush b = new PdfBrush(new PdfRgbColor(t.Red, t.Green, t.Blue));
                page.Graphics.DrawEllipse(b, 20, line, 15, 15);
                line += 5;
                page.Graphics.DrawString(t.DeviceType, fontBold, black, 38, line);
                line += 15;
                
            }

        }
    }
}
