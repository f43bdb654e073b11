/*
 * Renders a pesticide usage report as a PDF into a caller's stream. Generate works out a reporting
 * window from year, month and range, keeps the applications inside it, and draws a technician
 * certification table followed by a grouped material application table. Each drawing step takes
 * the current page and a running vertical position by ref. When a section passes y 690, it adds a
 * page, repeats the header and its column headings, and passes the new page and position on to the
 * next step. Page numbers are added last, once the page count is final.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model;

namespace TorleMex.PDF
{
    public class PesticideUsageReport : ReportBase
    {
        PdfPngImage cpnLogo;
        PdfPngImage rtLogo;
        /// <summary>
        /// Set by each DrawHeaderAndFooter call and read by DrawTechCertSectionDetail when it
        /// starts a new page, so a header must be drawn before any rows are.
        /// </summary>
        Location location;
        
       
        /// <summary>
        /// These constructor dates are only printed in the header. Generate filters applications
        /// with its own window computed from year, month and range.
        /// </summary>
        DateTime _startdate;
        DateTime _enddate;

        
        public PdfPngImage DallanixLogo
        {
            get { return cpnLogo; }
            set { cpnLogo = value;}
        }
        public PdfPngImage TorleMexLogo
        {
            get {return rtLogo;}
            set { rtLogo = value;}
        }
       
        PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 1);
        PdfBrush brush = new PdfBrush();
        PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
        PdfStandardFont largefont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 14);
        PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        PdfStandardFont fontBoldMedium = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12);

        public PesticideUsageReport() { }

        public PesticideUsageReport(byte[] dallanixLogo, byte[] torleMexLogo, DateTime startDate, DateTime endDate)
        {
            _startdate = startDate;
            _enddate = endDate;
            DallanixLogo = new PdfPngImage(new MemoryStream(dallanixLogo));
            TorleMexLogo = new PdfPngImage(new MemoryStream(torleMexLogo));
        }

        /// <summary>
        /// Call order matters: the header, the technician section, then the material header and
        /// rows. The ref page and currentLine values carry each page break forward into the next
        /// step.
        /// </summary>
        public void Generate(
            int year, int month, string range, 
            Location location,
            ApplicationDetail applications,
            MemoryStream pdfMS)
        {
            DateTime startDate = new DateTime(year, month, 1);
            DateTime endDate = startDate;

            // Each window ends one second before the next period begins. For example, month 4 with
            // "Qtr" runs to one second before the first of month 7. Any range other than "Year" or
            // "Month" is treated as a quarter.
            switch (range)
            {
                case "Year": endDate = startDate.AddMonths(12).Subtract(new TimeSpan(0, 0, 1));
                    break;
                case "Month": endDate = startDate.AddMonths(1).Subtract(new TimeSpan(0, 0, 1));
                    break;
                case "Qtr": endDate = startDate.AddMonths(3).Subtract(new TimeSpan(0, 0, 1));
                    break;
                default: endDate = startDate.AddMonths(3).Subtract(new TimeSpan(0, 0, 1));
                    break;
            }

            PdfFixedDocument pdfDocument = new PdfFixedDocument();
            PdfPage page = pdfDocument.Pages.Add();

            // Both bounds are strict, so an application stamped exactly at the window's first
            // instant or its last second is left out.
            var filteredApps = applications.Applications.Where(d => d.AppliedDate > startDate && d.AppliedDate < endDate).ToList();
            DrawHeaderAndFooter(ref page, location);

            // 55 is just below the header rule drawn at y 50.
            int currentLine = 55;

            DrawTechCertSection(ref page, ref currentLine);
            DrawTechCertSectionDetail(applications.Technicians,ref page,ref pdfDocument, ref currentLine);
            DrawMaterialApplicationDetailSection(ref pdfDocument, ref page, ref currentLine, location);
            DrawMaterialApplicationDetailSectionDetail(ref pdfDocument, ref page, ref currentLine, filteredApps, location);

            AddPageNumbers(pdfDocument);

            pdfDocument.Save(pdfMS);
        }

        /// <summary>
        /// Uses Pages.Count for the total, so it must run after every page has been added. Each
        /// page gets "Page n of N" at y 767.
        /// </summary>
        public void AddPageNumbers(PdfFixedDocument pdfDocument)
        {
            int count = 1;
            PdfStandardFont footer = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
           
            foreach (PdfPage page in pdfDocument.Pages)
            {
               
                page.Graphics.DrawString("Page " + count++ + " of " + pdfDocument.Pages.Count, footer, brush, 255, 767);
            }
        }
     
        /// <summary>
        /// Also records location so that later page breaks can redraw this same header. The header
        /// occupies y 0 to 50 and the footer logo sits at y 760.
        /// </summary>
        public void DrawHeaderAndFooter(ref PdfPage page, Location location)
        {           
            this.location = location;           
            page.Graphics.DrawString("Pesticide Usage Report", largefont, brush, 240, 5);
            page.Graphics.DrawString("From: " + _startdate.ToString("d") + " T0: " + _enddate.ToString("d") , fontBold, brush, 260, 20);
            page.Graphics.DrawImage(DallanixLogo, 0, 0, 179, 49);
            page.Graphics.DrawString(location.Name, fontBold, brush, 485, 5);
            page.Graphics.DrawString(location.StreetAddress1, fontBold, brush, 485, 15);
            page.Graphics.DrawString(location.City + ", " + location.State + "  " + location.Zip, fontBold, brush, 485, 25);           
            page.Graphics.DrawLine(blackPen, 5, 50, 595, 50);
            page.Graphics.DrawImage(TorleMexLogo, 468, 760, 132, 20);
        }
       
        /// <summary>
        /// Advances currentLine by 35 in all. Starting from 55, the title lands at 65, the column
        /// labels at 80 and the rule at 90.
        /// </summary>
        public void DrawTechCertSection(ref PdfPage page, ref int currentLine)
        {
            currentLine += 10;

            page.Graphics.DrawString("License/Certifications", largefont, brush, 5, currentLine);
            currentLine += 15;
           
            page.Graphics.DrawString("Technician Number", font, brush, 25, currentLine);
            page.Graphics.DrawString("Name", font, brush, 132, currentLine);
            page.Graphics.DrawString("State", font, brush, 275, currentLine);
            page.Graphics.DrawString("Number", font, brush, 325, currentLine);
            page.Graphics.DrawString("Description", font, brush, 425, currentLine);
            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
        }

        /// <summary>
        /// With null technicians no rows are drawn, but the trailing 15-unit gap is still added.
        /// </summary>
        public void DrawTechCertSectionDetail(IEnumerable<TechnicianDetail> techDetails, ref PdfPage page, ref PdfFixedDocument doc, ref int currentLine)
        {
            if (techDetails != null)
            {
                currentLine += 3;
                foreach (var t in techDetails)
                {       
                    page.Graphics.DrawString(t.TechnicianNumber ?? "-", font, brush, 25, currentLine);
                    page.Graphics.DrawString(t.TechnicianName ?? "-", font, brush, 132, currentLine);
                    page.Graphics.DrawString(t.CertificateState ?? "-", font, brush, 275, currentLine);
                    page.Graphics.DrawString(t.CertificateNumber ?? "-", font, brush, 325, currentLine);
                    page.Graphics.DrawString(t.CertificateDescription ?? "-", font, brush, 425, currentLine);
                    currentLine += 10;

                    // Past 690 the rows move to a fresh page with the header and column labels
                    // repeated. The stored location from the last header call is reused here.
                    if (currentLine >= 690)
                    {
                        page = doc.Pages.Add();
                        DrawHeaderAndFooter(ref page, this.location);
                        currentLine = 55;
                        DrawTechCertSection(ref page, ref currentLine);
                    }

                }
            }

            currentLine += 15;
        }

        /// <summary>
        /// Starts a new page first if the previous section ended too low. The heading adds 34 units
        /// in total.
        /// </summary>
        public void DrawMaterialApplicationDetailSection(ref PdfFixedDocument doc, ref PdfPage page, ref int currentLine, Location location)
        {
            if (currentLine >= 690)
            {
                page = doc.Pages.Add();
                DrawHeaderAndFooter(ref page, location);
                currentLine = 55;
            }

            currentLine += 10;

            page.Graphics.DrawString("Material Application Detail", font, brush, 5, currentLine);
            // The headings form two rows: headerline holds the upper labels and currentLine the
            // lower ones, matching the two-line material block below.
            int headerline = currentLine;

            currentLine += 10;

            page.Graphics.DrawString("EPA #", font, brush, 25, currentLine);
            page.Graphics.DrawString("Material Applied", font, brush, 130, headerline);
            page.Graphics.DrawString("Lot #", font, brush, 130, currentLine);
            page.Graphics.DrawString("Active Ingredient", font, brush, 330, headerline);
            page.Graphics.DrawString("AI Concentration", font, brush, 330, currentLine);
            page.Graphics.DrawString("Application Method", font, brush, 460, currentLine);

            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
            currentLine += 4;
        }

        public void DrawMaterialApplicationDetailSectionDetail(ref PdfFixedDocument doc, ref PdfPage page, 
            ref int currentLine, IEnumerable<PesticideApplication> apps, Location location)
        {
            // The marker means "no group printed yet on this page". Comparing against it forces
            // the first row to print its material block and target-pest heading.
            string tempGrp1 = "~````";
            string tempGrp2 = "~````";

            // Rows are sorted by the three sort groups so that equal SortGroup1 and SortGroup2
            // values arrive together. That lets each block heading be printed once per run.
            foreach (var app in apps.OrderBy(o1 => o1.SortGroup1).ThenBy(o2 => o2.SortGroup2).ThenBy(o3 => o3.SortGroup3))
            {
                // A new SortGroup1 starts a material block. It gets a 20-unit gap unless it is the
                // first block on the page. Resetting tempGrp2 forces its target-pest heading to
                // print too.
                if (tempGrp1 != app.SortGroup1)
                {
                    if (tempGrp1 != "~````") { currentLine += 20; }
                    tempGrp1 = app.SortGroup1;
                    tempGrp2 = "~````";
                    int line1 = currentLine;
                    currentLine += 10;

                    page.Graphics.DrawString(app.EPANumber != null ? app.EPANumber : "", fontBold, brush, 25, line1);
                    page.Graphics.DrawString(app.Material, fontBold, brush, 130, line1);
                    page.Graphics.DrawString(app.LotNumber ?? "", fontBold, brush, 130, currentLine);
                    DrawLongText(app.LotNumber ?? "", page, brush, fontBold, 130, currentLine, 180);
                    page.Graphics.DrawString(string.IsNullOrWhiteSpace(app.ActiveIngredient) ? "-" : app.ActiveIngredient, font, brush, 330, line1);
                    page.Graphics.DrawString(app.Dosage.ToString(), font, brush, 330, currentLine);
                    page.Graphics.DrawString(app.ApplicationMethod ?? "-", font, brush, 460, line1);
                    // The block's height is at least 10, or the lot number's wrapped height at
                    // width 180 if that is taller.
                    currentLine += Math.Max(10, (int)GetTextHeight(app.LotNumber ?? "", font, 180));
                }

                if (tempGrp2 != app.SortGroup2)
                {
                    tempGrp2 = app.SortGroup2;
                    
                    // The empty case is handled separately because Aggregate without a seed throws
                    // on an empty list.
                    if (app.TargetPests == null || app.TargetPests.Count < 1)
                    {
                        page.Graphics.DrawString("Target Pest:   -", font, brush, 55, currentLine);
                        currentLine += 10;
                    }
                    else
                    {

                        // Pests are joined with ", " and wrapped at width 545. The line advances
                        // by the measured height plus 2.
                        string targetpests = "Target Pest:   " + app.TargetPests.Aggregate((b, c) => b + ", " + c);
                        double pestHeight = GetTextHeight(targetpests, font, 545)+2;
                        DrawLongText(targetpests, page, brush, font, 55, currentLine, 545);
                        currentLine += (int)pestHeight;
                    }

                    page.Graphics.DrawString("Area/Device Name", font, brush, 70, currentLine);
                    page.Graphics.DrawString("Finished Quantity", font, brush, 300, currentLine);
                    page.Graphics.DrawString("Technician Name", font, brush, 385, currentLine);
                    page.Graphics.DrawString("Date", font, brush, 525, currentLine);
                    currentLine += 10;
                    page.Graphics.DrawLine(blackPen, 70, currentLine, 595, currentLine);
                    currentLine += 4;
                }
               
                // The row's location text is the site path, followed by " / device" only when a
                // device is given. It wraps at width 220, and the row advances by the larger of 10
                // and the measured height plus 2.
                string device =((app.SitePath) + (string.IsNullOrWhiteSpace(app.Device) ?"":( " / " + app.Device))).Trim();
                double deviceHeight = GetTextHeight(device, font, 220) +2;
                DrawLongText(device, page, brush, font, 70, currentLine, 220);
                page.Graphics.DrawString(app.Amount.ToString() + " " + app.UnitOfMeasure, font, brush, 300, currentLine);
                page.Graphics.DrawString(app.AppliedBy, font, brush, 385, currentLine);
                page.Graphics.DrawString(app.AppliedDate.ToString("MM/dd/yy h:mm tt"), font, brush, 525, currentLine);
                currentLine += (int)Math.Max(10,deviceHeight);

                // A comment is printed only when it has visible text, wrapped at width 525 on its
                // own line under the row.
                if (!string.IsNullOrWhiteSpace(app.Comments))
                {
                    string com = "Comment: " + app.Comments;
                    double comHeight = GetTextHeight(com, font, 525) + 2;
                    DrawLongText(com, page, brush, font, 75, currentLine, 525);
                    currentLine += (int)comHeight;
                }

                // The break check comes after the whole row, so a tall row can extend below 690.
                // Both group markers are reset so the material block and target-pest heading
                // repeat at the top of the new page.
                if (currentLine >= 690)
                {
                    tempGrp1 = "~````";
                    tempGrp2 = "~````";

                    page = doc.Pages.Add();
                    DrawHeaderAndFooter(ref page, location);
                    currentLine = 55;
                    DrawMaterialApplicationDetailSection(ref doc, ref page, ref currentLine, location);
                }
            }
           
        }

        /// <summary>
        /// Returns at most maxLength leading characters. For example, a 12-character value with
        /// maxLength 10 yields its first 10 characters.
        /// </summary>
        private string TruncateString(string value, int maxLength)
        {
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }

            return value;
        }
    }
}
