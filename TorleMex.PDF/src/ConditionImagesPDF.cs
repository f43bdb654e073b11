/*
 * Builds a multi-page PDF report of the recorded conditions at one location, newest first. Each
 * condition gets its text, its site path, a row with status, type and noted date, its comments,
 * and any attached JPEG or PNG images. Generate lays everything out with a running vertical
 * cursor, currentline, which it shares by ref with CreatePage and DrawImage. CreatePage adds a
 * page, draws the logos, rules, location block and title, and resets the cursor. Page footers are
 * drawn in a second pass, once the total page count is known, and then the document is saved into
 * the caller's stream.
 */
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Mobile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace TorleMex.PDF
{
    public class ConditionImagesPDF : ReportBase
    {
        /// <summary>
        /// Pens, brush and fonts are shared by every drawing method of an instance; the red and
        /// green pens are picked only through GetAppearance.
        /// </summary>
        PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 1) { };
        PdfPen blackPenSmall = new PdfPen(PdfRgbColor.Black, 0.5) { };
        PdfPen redPen = new PdfPen(PdfRgbColor.Red, 0.5) { };
        PdfPen greenPen = new PdfPen(PdfRgbColor.ForestGreen, 0.5) { };
        PdfBrush brush = new PdfBrush();
        PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        PdfStandardFont fontTitle = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 16);

        /// <summary>
        /// Both arrays are read as PNG data; each logo is wrapped once here and reused on every
        /// page.
        /// </summary>
        public ConditionImagesPDF(byte[] dallanixLogo, byte[] torleMexLogo)
        {
            DallanixLogo = new PdfPngImage(new MemoryStream(dallanixLogo));
            TorleMexLogo = new PdfPngImage(new MemoryStream(torleMexLogo));
        }

        /// <summary>
        /// images is keyed by condition Id, so a condition with no entry prints no images; the
        /// finished document is written into pdf by the Save at the end.
        /// </summary>
        public void Generate(Location location, List<FacilityCondition> conditions, Dictionary<Guid, List<ConditionImageWithImage>> images, MemoryStream pdf)
        {
            int labelAccessX = 20;
            int labelTypeX = 200;
            int labelNotedX = 350;

            PdfFixedDocument pdfDocument = new PdfFixedDocument();
            // 55 is the same value CreatePage resets to, just below the header rule at y=50.
            int currentline = 55;

            var activePage = CreatePage(pdfDocument, location, ref currentline);

            // LINQ ordering is stable, so conditions with equal NotedDate keep their input order.
            foreach (FacilityCondition fc in conditions.OrderByDescending(o => o.NotedDate))
            {
                activePage.Graphics.DrawString("Condition:", fontBold, brush, 20, currentline);
                currentline += 10;
                DrawLongText(fc.Condition, activePage, brush, font, 30, currentline, 570);
                // The cursor moves by the wrapped height at width 570; the cast drops the
                // fraction, so a height of 23.6 advances it by 23.
                currentline += (int)GetTextHeight(fc.Condition, font, 570);
                currentline += 5;
                activePage.Graphics.DrawString("Location:", fontBold, brush, 20, currentline);
                currentline += 10;
                // SitePath "A/B" with Device "Pump" prints "A/B -> Pump"; a blank or whitespace
                // Device leaves the path alone.
                string location1 = fc.SitePath;
                if (!string.IsNullOrWhiteSpace(fc.Device))
                {
                    location1 += " -> " + fc.Device;
                }
                activePage.Graphics.DrawString(location1, font, brush, 30, currentline);
                currentline += 15;
                // Status, Type and Noted share one row at x 20, 200 and 350, and each value sits
                // 30 points right of its label.
                activePage.Graphics.DrawString("Status:", fontBold, brush, labelAccessX, currentline);
                activePage.Graphics.DrawString(fc.ResolvedText, font, brush, labelAccessX + 30, currentline);
                activePage.Graphics.DrawString("Type:", fontBold, brush, labelTypeX, currentline);
                activePage.Graphics.DrawString(fc.Type, font, brush, labelTypeX + 30, currentline);
                activePage.Graphics.DrawString("Noted:", fontBold, brush, labelNotedX, currentline);
                activePage.Graphics.DrawString(fc.NotedDate.ToString("d"), font, brush, labelNotedX + 30, currentline);
                currentline += 15;
                activePage.Graphics.DrawString("Comments:", fontBold, brush, labelAccessX, currentline);
                currentline += 10;
                // A null list and an empty list both print "No comments".
                if (fc.Comments == null || fc.Comments.Count < 1)
                {
                    activePage.Graphics.DrawString("No comments", font, brush, labelAccessX + 30, currentline);
                    currentline += 15;
                }
                else
                {
                    foreach (var comment in fc.Comments)
                    {
                        DrawLongText(comment.Comment, activePage, brush, font, 30, currentline, 570);
                        currentline += (int)GetTextHeight(comment.Comment, font, 570);
                        currentline += 5;
                    }
                    currentline += 15;
                }

                // 690 is the page-break threshold; it is tested only after the whole text block is
                // drawn, so that block is never split across pages.
                if (currentline > 690)
                {
                    activePage = CreatePage(pdfDocument, location, ref currentline);
                }

                if (images.ContainsKey(fc.Id))
                {
                    foreach (ConditionImageWithImage image in images[fc.Id])
                    {
                        activePage.Graphics.DrawString(image.FileName, font, brush, 50, currentline);
                        currentline += 8;

                        PdfImage pdfImg = null;

                        // The format is chosen from the lower-cased file-name ending, so "jpg" and
                        // "png" match but "jpeg" does not; any other name prints only its
                        // file-name line.
                        if (image.FileName.ToLower().EndsWith("jpg"))
                        {
                            pdfImg = new PdfJpegImage(new MemoryStream(image.Data));
                        }
                        else if (image.FileName.ToLower().EndsWith("png"))
                        {
                            pdfImg = new PdfPngImage(new MemoryStream(image.Data));
                        }
                        if (pdfImg != null)
                        {
                            // DrawImage may start a new page, which is why both the page and the
                            // cursor go by ref.
                            DrawImage(pdfImg, pdfDocument, location, ref activePage, ref currentline);
                            currentline += 15;
                        }

                        if (currentline > 690)
                        {
                            activePage = CreatePage(pdfDocument, location, ref currentline);
                        }
                    }
                }

                // Right after a page break the cursor is 55, so no separator rule is drawn at the
                // top of a fresh page.
                if (currentline > 100)
                {
                    activePage.Graphics.DrawLine(blackPen, 5, currentline, 590, currentline);
                    currentline += 15;
                }
            }

            //add Page Footers
            int pgNum = 1;
            // Footers need the final page count, so they are drawn after all pages exist, numbered
            // 1..N in page order; the text sits at Height-18, below the rule that
            // DrawHeaderAndFooterAuto draws at Height-29.
            var fontFooter = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            foreach (var page in pdfDocument.Pages)
            {
                PdfPageGraphics graphics = page.Graphics;
                graphics.DrawString("Page " + pgNum++ + " of " + pdfDocument.Pages.Count + "   Generated: " + DateTime.Now, fontFooter, brush, 20, page.Height - 18);

            }

            pdfDocument.Save(pdf);

        }

        /// <summary>
        /// The new page is appended at the end of the document, and the caller's cursor is reset to
        /// 55 so drawing resumes below the header.
        /// </summary>
        PdfPage CreatePage(PdfFixedDocument pdfDocument, Location location, ref int currentLine)
        {
            var page = pdfDocument.Pages.Add();
            currentLine = 55;

            //draw header and footer
            DrawHeaderAndFooterAuto(ref page);

            // Four location lines are stacked 10 points apart, anchored 120 points in from the
            // right edge.
            page.Graphics.DrawString(location.Number, fontBold, brush, page.Width - 120, 5);
            page.Graphics.DrawString(location.Name, fontBold, brush, page.Width - 120, 15);
            page.Graphics.DrawString(location.StreetAddress1, fontBold, brush, page.Width - 120, 25);
            page.Graphics.DrawString(location.CityStateZip, fontBold, brush, page.Width - 120, 35);
            DrawTitle(ref page, ref currentLine, "Location Conditions");

            return page;
        }

        /// <summary>
        /// The first logo fills 179x49 at the top left, above the rule at y=50; the second, 132x20,
        /// sits bottom right below the rule at Height-29.
        /// </summary>
        public void DrawHeaderAndFooterAuto(ref PdfPage page)
        {
            page.Graphics.DrawImage(DallanixLogo, 0, 0, 179, 49);
            page.Graphics.DrawLine(blackPen, 5, 50, page.Width - 5, 50);
            page.Graphics.DrawLine(blackPen, 5, page.Height - 29, page.Width - 5, page.Height - 29);
            page.Graphics.DrawImage(TorleMexLogo, page.Width - 135, page.Height - 23, 132, 20);
        }

        public double GetTextHeight(string text, PdfFont font, double width)
        {
            return PdfTextEngine.GetStringHeight(text, font, width);
        }

        public double GetTextWidth(string text, PdfFont font)
        {
            return PdfTextEngine.MeasureString(text, font).Width;
        }

        /// <summary>
        /// Mutates and returns the same options object: a red pen when cnt exceeds avg and a green
        /// pen otherwise, so cnt 5 with avg 5 gives green.
        /// </summary>
        PdfStringAppearanceOptions GetAppearance(PdfStringAppearanceOptions opt, double cnt, double avg)
        {
            if (cnt > avg)
            {
                opt.Pen = redPen;
            }
            else
            {
                opt.Pen = greenPen;
            }
            return opt;
        }

        /// <summary>
        /// The box is 50 wide and right-aligned, so text drawn at X ends at X+50.
        /// </summary>
        PdfStringLayoutOptions GetRightOpt(double X, double Y)
        {
            return new PdfStringLayoutOptions() { HorizontalAlign = PdfStringHorizontalAlign.Right, X = X, Y = Y, Width = 50 };
        }

        /// <summary>
        /// Centers the title horizontally at a fixed y of 10: a page width of 612 and a title width
        /// of 200 give x=206; currentline is not changed.
        /// </summary>
        public void DrawTitle(ref PdfPage page, ref int currentline, string title)
        {
            double titleSize = GetTextWidth(title, fontTitle);
            double startTitle = (page.Width / 2) - (titleSize / 2);
            page.Graphics.DrawString(title, fontTitle, brush, startTitle, 10);
        }

        public void DrawLegendView(PdfImage image, ref PdfPage page, int currentline)
        {
            page.Graphics.DrawImage(image, 450, currentline, 100, 25);
            currentline += 330;
        }

        /// <summary>
        /// Draws the chart at 600x400 and moves the caller's cursor down 330.
        /// </summary>
        public void DrawChartView(PdfImage image, ref PdfPage page, ref int currentline)
        {
            page.Graphics.DrawImage(image, 10, currentline, 600, 400);
            currentline += 330;
        }

        public void DrawPieLegendView(PdfImage image, ref PdfPage page, int currentline)
        {
            currentline += 70;
            page.Graphics.DrawImage(image, 40, currentline, 130, 260);
            currentline += 330;
        }

        /// <summary>
        /// Draws the image at x=200, 475x350, and moves the caller's cursor down 330.
        /// </summary>
        public void DrawPieChartView(PdfImage image, ref PdfPage page, ref int currentline)
        {
            page.Graphics.DrawImage(image, 200, currentline, 475, 350);
            currentline += 330;
        }

        /// <summary>
        /// The longer side is scaled to 300 and the aspect ratio is kept: 800x600 becomes 300x225,
        /// 600x800 becomes 225x300, and a square takes the else branch as 300x300.
        /// </summary>
        public void DrawImage(PdfImage image, PdfFixedDocument pdfDocument, Location location, ref PdfPage page, ref int currentline)
        {
            double widthImg;
            double heightImg;

            if (image.Width > image.Height)
            {
                widthImg = 300;
                heightImg = ((double)image.Height / (double)image.Width) * widthImg;
            }
            else
            {
                heightImg = 300;
                widthImg = ((double)image.Width / (double)image.Height) * heightImg;
            }

            // An image whose bottom would pass 690 goes to a new page, where it starts at y=55.
            if (heightImg + currentline > (690))
            {
                page = CreatePage(pdfDocument, location, ref currentline);
            }

            // The cursor advances by the height the graphics call reports it actually drew,
            // truncated to whole points.
            var s = page.Graphics.DrawImage(image, 50, currentline, widthImg, heightImg);
            currentline += (int)s.Height;
        }
    }
}
