/*
 * Builds a paged PDF assessment of pest activity at one location between two dates. Generate walks
 * the pest groups. For each group it draws up to three chart images fetched through a callback,
 * then a table on the next page. The table's rows nest pest group, site path, device type and
 * device name. Each row shows capture and sighting quantity sums, an evidence record count and a
 * count of device-days over the catch threshold. The table methods pass a vertical cursor by ref
 * and move it down; past a limit they add a page and redraw header and footer from the location
 * cached by DrawHeaderAndFooter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf;
using System.IO;
using Mivoza.Pdf.Graphics;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Model.Mobile;

namespace TorleMex.PDF
{

    public class AssessmentReport
    {
        private PdfPngImage cpnLogo;

        public PdfPngImage DallanixLogo
        {
            get { return this.cpnLogo; }
            set { this.cpnLogo = value; }
        }
        private PdfPngImage rtLogo;
        /// <summary>
        /// Set by DrawHeaderAndFooter on every call and read by the page-break paths, which have no
        /// location parameter of their own; it stays null until that first call.
        /// </summary>
        private Location location = null;
        public PdfPngImage TorleMexLogo
        {
            get { return this.rtLogo; }
            set { this.rtLogo = value; }
        }
        private PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 1);
        private PdfBrush brush = new PdfBrush();
        /// <summary>
        /// Light gray fill for the 14-unit bands drawn behind header and total rows.
        /// </summary>
        private PdfBrush brushShade = new PdfBrush(PdfRgbColor.LightGray);
        private PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
        private PdfStandardFont largefont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 14);
        private PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        private PdfStandardFont fontBoldMedium = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12);
        private PdfStandardFont fontTitle = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 16);
        /// <summary>
        /// Report window: a record counts only when NotedDate is at or after the start and before
        /// the end; the constructor always overwrites both defaults.
        /// </summary>
        private DateTime _startdate = DateTime.MinValue;
        private DateTime _enddate = DateTime.MaxValue;
        /// <summary>
        /// Every total and threshold count queries the PestFinds, PestSightings and PestEvidence
        /// lists of this object again for each row drawn.
        /// </summary>
        private PestActivity _pa;
        /// <summary>
        /// Per-device catch limits, matched on Id against a find's DeviceId; they are queried
        /// without a null check, so the list must be non-null whenever a matching find exists.
        /// </summary>
        private List<DeviceThresholds> _thresholds = null;

        /// <summary>
        /// Both logos are expected as PNG bytes, each wrapped in its own MemoryStream, and the
        /// resulting images are reused on every page.
        /// </summary>
        public AssessmentReport(byte[] dallanixLogo, byte[] torleMexLogo, DateTime startDate, DateTime endDate, PestActivity pa, List<DeviceThresholds> thresholds)
        {
            _pa = pa;
            _thresholds = thresholds;
            _startdate = startDate;
            _enddate = endDate;
            this.DallanixLogo = new PdfPngImage(new MemoryStream(dallanixLogo));
            this.TorleMexLogo = new PdfPngImage(new MemoryStream(torleMexLogo));
        }
        /// <summary>
        /// getCharts must return at least three entries per group: index 0 is the capture chart, 1
        /// the sighting chart, 2 the evidence chart, each JPEG bytes or null. A null pdfDocument is
        /// replaced by a new one; a null pdf skips numbering and saving.
        /// </summary>
        public void Generate(GetChartsHandler getCharts, Location location, List<string> activityPestGroups, MemoryStream pdf, PdfFixedDocument pdfDocument)
        {
            if (pdfDocument == null)
                pdfDocument = new PdfFixedDocument();
            var page = pdfDocument.Pages.Add();
            // 600 by 800 matches the size set at every later page break and the coordinates the
            // header, footer and 720 row limit assume.
            page.Width = 600;
            page.Height = 800;
            DrawHeaderAndFooter(ref page, location);
            // 55 is just below the header rule drawn at y 50.
            int currentLine = 55;
            // Entries equal to "Activity" are skipped and a null list is treated as empty.
            foreach (string g in (activityPestGroups ?? new List<string>()).Where(w => w != "Activity"))
            {
                if (g != null)
                {
                    var bytesa = getCharts(g);
                    // A group whose three charts are all null is left out entirely, table
                    // included.
                    if (bytesa[0] != null || bytesa[1] != null || bytesa[2] != null)
                    {
                        // Each group's charts start at the top of the current page; the previous
                        // group left a fresh page behind, so resetting the cursor is enough.
                        currentLine = 55;
                        if (bytesa[0] != null)
                        {
                            var imagea = new PdfJpegImage(new MemoryStream(bytesa[0]));
                            DrawChartViewAndroid(imagea, ref page, "Pest Captures: " + g, ref currentLine);
                        }
                        else
                        {
                            // A missing chart still prints a title and reserves 245 units, the
                            // space a 200-high chart takes, so the charts after it keep their
                            // places.
                            DrawChartViewTitle(ref page, "No Pest Captures: " + g, ref currentLine);
                        }
                        if (bytesa[1] != null)
                        {
                            var imageb = new PdfJpegImage(new MemoryStream(bytesa[1]));
                            DrawChartViewAndroid(imageb, ref page, "Pest Sightings: " + g, ref currentLine);
                        }
                        else
                        {
                            DrawChartViewTitle(ref page, "No Pest Sightings: " + g, ref currentLine);
                        }

                        if (bytesa[2] != null)
                        {
                            var imagec = new PdfJpegImage(new MemoryStream(bytesa[2]));
                            DrawChartViewAndroid(imagec, ref page, "Pest Evidence: " + g, ref currentLine);
                        }
                        else
                        {
                            DrawChartViewTitle(ref page, "No Pest Evidence: " + g, ref currentLine);
                        }

                        // The table gets its own page after the charts and starts with the column
                        // headers.
                        page = pdfDocument.Pages.Add();
                        DrawHeaderAndFooter(ref page, location);
                        currentLine = 55;
                        this.DrawReportColumnHeaders(ref page, ref pdfDocument, ref currentLine);
                        this.ProcessGroup(ref page, ref pdfDocument, g, ref currentLine);
                        // A fresh page is opened after the table; the next group's charts draw
                        // onto it.
                        page = pdfDocument.Pages.Add();
                        DrawHeaderAndFooter(ref page, location);
                    }
                }
            }
            // The message goes on the current page only when the list is null or empty; a list
            // holding only skipped entries gets no message.
            if (activityPestGroups == null || activityPestGroups.Count == 0)
            {
                DrawChartViewTitle(ref page, "No Pest Activity in Current Date Range", ref currentLine);
            }
            // Numbering comes after all pages exist, because each label reads the final page
            // count.
            if (pdf != null)
            {
                AddPageNumbers(pdfDocument);
                pdfDocument.Save(pdf);
            }
        }

        /// <summary>
        /// Draws "Page n of N" at y 767 on each page, counting from 1 in page order. N is read as
        /// each label is drawn, so this must run after the last page is added, and only once, since
        /// each call draws over earlier labels.
        /// </summary>
        public void AddPageNumbers(PdfFixedDocument pdfDocument)
        {
            var num = 1;
            PdfStandardFont fontpages = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            foreach (var page in pdfDocument.Pages)
            {
                page.Graphics.DrawString("Page " + num++ + " of " + pdfDocument.Pages.Count, fontpages, this.brush, 255, 767);
            }
        }

        /// <summary>
        /// Draws the title, the date range in the current culture's short date format, the top-left
        /// logo, three address lines and a rule at y 50. The footer logo at 468,760 is 132 wide, so
        /// it reaches the 600 right edge. It also caches location for later page breaks, so it must
        /// run before any of them.
        /// </summary>
        public void DrawHeaderAndFooter(ref PdfPage page, Location location)
        {
            this.location = location;
            page.Graphics.DrawString("Facility Assessment Report", this.largefont, this.brush, 245, 5);
            page.Graphics.DrawString("From: " + _startdate.ToString("d") + " T0: " + _enddate.ToString("d"), this.fontBold, this.brush, 265, 20);
            page.Graphics.DrawImage(this.DallanixLogo, 0, 0, 179, 49);
            page.Graphics.DrawString(location.Name, this.fontBold, this.brush, 450, 5);
            page.Graphics.DrawString(location.StreetAddress1, this.fontBold, this.brush, 450, 15);
            page.Graphics.DrawString(location.City + ", " + location.State + "  " + location.Zip, this.fontBold, this.brush, 450, 25);
            page.Graphics.DrawLine(this.blackPen, 5, 50, 580, 50);
            page.Graphics.DrawImage(this.TorleMexLogo, 468, 760, 132, 20);
        }

        /// <summary>
        /// Breaks at 550, not the 720 used for rows, so headers starting at 549 still have about
        /// 170 units below them for rows. Label x positions sit a few units left of the row values
        /// at 385, 425, 465 and 520.
        /// </summary>
        public void DrawReportColumnHeaders(ref PdfPage page, ref PdfFixedDocument doc, ref int currentLine)
        {
            if (currentLine >= 550)
            {
                page = doc.Pages.Add();
                page.Height = 800;
                page.Width = 600;
                DrawHeaderAndFooter(ref page, location);
                currentLine = 55;
            }
            // The band runs from 4 above the text line to 10 below it, ending exactly at the rule
            // drawn after the cursor moves 10.
            var xline = currentLine - 4;
            page.Graphics.DrawRectangle(this.brushShade, 5, xline, 575, 14);
            page.Graphics.DrawString("Pest Group", this.fontBold, this.brush, 5, currentLine);
            page.Graphics.DrawString("Captures", this.fontBold, this.brush, 380, currentLine);
            page.Graphics.DrawString("Sightings", this.fontBold, this.brush, 420, currentLine);
            page.Graphics.DrawString("Evidence", this.fontBold, this.brush, 460, currentLine);
            page.Graphics.DrawString("Threshold Exceeded", this.fontBold, this.brush, 507, currentLine);
            currentLine = currentLine + 10;
            page.Graphics.DrawLine(this.blackPen, 5, currentLine, 580, currentLine);
            currentLine = currentLine + 10;
        }

        /// <summary>
        /// A break here uses the cached location, so DrawHeaderAndFooter must have run first. A
        /// 25-unit gap follows the group and its details.
        /// </summary>
        public void ProcessGroup(ref PdfPage page, ref PdfFixedDocument doc, string g, ref int currentLine)
        {
            if (currentLine >= 720)
            {
                page = doc.Pages.Add();
                page.Height = 800;
                page.Width = 600;
                DrawHeaderAndFooter(ref page, location);
                currentLine = 55;
            }
            DrawGroupHeader(ref page,ref doc, g, ref currentLine);
            DrawPestFindDetail(ref page, ref doc, g, ref currentLine);
            currentLine = currentLine + 25;
        }

        private void DrawGroupHeader(ref PdfPage page,ref PdfFixedDocument doc, string g, ref int currentLine)
        {
            var xline = currentLine - 4;
            page.Graphics.DrawRectangle(this.brushShade, 8, xline, 572, 14);
            // The group name is drawn as given, so the "(Continued)" rows repeated after a page
            // break show the suffixed name.
            page.Graphics.DrawString(g, this.fontBold, this.brush, 10, currentLine);
            // The start bound is inclusive and the end exclusive, so a record noted at the end
            // instant is left out of every total in this report.
            var captures = _pa.PestFinds.Where(t => t.PestGroup == g && t.NotedDate >= _startdate && t.NotedDate < _enddate).Sum(c => c.Quantity);
            var sightings = _pa.PestSightings.Where(t => t.PestGroup == g && t.NotedDate >= _startdate && t.NotedDate < _enddate).Sum(c => c.Quantity);
            // Captures and sightings sum Quantity while evidence counts records, so three evidence
            // records of any quantity show 3.
            var evidence = _pa.PestEvidence.Where(t => t.PestGroup == g && t.NotedDate >= _startdate && t.NotedDate < _enddate).Count();
            page.Graphics.DrawString(captures.ToString(), this.font, this.brush, 385, currentLine);
            page.Graphics.DrawString(sightings.ToString(), this.font, this.brush, 425, currentLine);
            page.Graphics.DrawString(evidence.ToString(), this.font, this.brush, 465, currentLine);
            // Count of device-days in this group whose catches exceeded the device's limit.
            page.Graphics.DrawString(CalculatePestGroupThresholds(g).ToString(), this.font, this.brush, 520, currentLine);
            currentLine = currentLine + 10;
            page.Graphics.DrawLine(this.blackPen, 8, currentLine, 580, currentLine);
            currentLine = currentLine + 10;
        }
        /// <summary>
        /// The site list takes finds first, then evidence, then sightings, keeping each path where
        /// it first appears and dropping repeats, so a site with only sightings still gets a row.
        /// Null site paths are skipped when drawing.
        /// </summary>
        private void DrawPestFindDetail(ref PdfPage page,ref PdfFixedDocument doc, string pestGroup, ref int currentLine)
        {
            var fl = _pa.PestFinds.Where(g => g.PestGroup == pestGroup && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.SitePath).Distinct().ToList();
            foreach (var i in _pa.PestEvidence.Where(g => g.PestGroup == pestGroup && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.SitePath).Distinct().ToList())
            {
                if (!fl.Contains(i))
                    fl.Add(i);
            }
            foreach (var i in _pa.PestSightings.Where(g => g.PestGroup == pestGroup && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.SitePath).Distinct().ToList())
            {
                if (!fl.Contains(i))
                    fl.Add(i);
            }

            foreach (var s in fl)
            {
                if (s != null)
                {
                    // A break here repeats the column headers and a "(Continued)" group row on the
                    // new page before the site row.
                    if (currentLine >= 720)
                    {
                        page = doc.Pages.Add();
                        page.Height = 800;
                        page.Width = 600;
                        DrawHeaderAndFooter(ref page, location);
                        currentLine = 55;
                        this.DrawReportColumnHeaders(ref page, ref doc, ref currentLine);
                        this.DrawGroupHeader(ref page, ref doc, pestGroup + " (Continued)", ref currentLine);
                    }
                    var xline = currentLine - 4;
                    page.Graphics.DrawRectangle(this.brushShade, 13, xline, 567, 14);
                    page.Graphics.DrawString(s, this.fontBold, this.brush, 15, currentLine);
                    // Site totals use the same sums and count as the group row, narrowed to this
                    // site path.
                    var captures = _pa.PestFinds.Where(i => i.PestGroup == pestGroup && i.SitePath == s && i.NotedDate >= _startdate && i.NotedDate < _enddate).Sum(c => c.Quantity);
                    var sightings = _pa.PestSightings.Where(i => i.PestGroup == pestGroup && i.SitePath == s && i.NotedDate >= _startdate && i.NotedDate < _enddate).Sum(c => c.Quantity);
                    var evidence = _pa.PestEvidence.Where(i => i.PestGroup == pestGroup && i.SitePath == s && i.NotedDate >= _startdate && i.NotedDate < _enddate).Count();
                    page.Graphics.DrawString(captures.ToString(), this.font, this.brush, 385, currentLine);
                    page.Graphics.DrawString(sightings.ToString(), this.font, this.brush, 425, currentLine);
                    page.Graphics.DrawString(evidence.ToString(), this.font, this.brush, 465, currentLine);
                    page.Graphics.DrawString(CalculateSitePestGroupThresholds(pestGroup, s).ToString(), this.font, this.brush, 520, currentLine);
                    currentLine = currentLine + 10;
                    page.Graphics.DrawLine(this.blackPen, 13, currentLine, 580, currentLine);
                    currentLine = currentLine + 10;
                    // Device types are gathered from finds, then sightings, then evidence, an
                    // order that differs from the site list, again keeping first appearance and
                    // dropping repeats.
                    var list = _pa.PestFinds.Where(g => g.PestGroup == pestGroup && g.SitePath == s && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.DeviceType).Distinct().ToList();

                    foreach (var i in _pa.PestSightings.Where(g => g.PestGroup == pestGroup && g.SitePath == s && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.DeviceType).Distinct().ToList())
                    {
                        if (!list.Contains(i))
                            list.Add(i);
                    }
                    foreach (var i in _pa.PestEvidence.Where(g => g.PestGroup == pestGroup && g.SitePath == s && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.DeviceType).Distinct().ToList())
                    {
                        if (!list.Contains(i))
                            list.Add(i);
                    }
                    foreach (var t in list)
                    {
                        if (t != null)
                        {
                            // Same break as for site rows, so a device type row never starts at or
                            // below 720.
                            if (currentLine >= 720)
                            {
                                page = doc.Pages.Add();
                                page.Height = 800;
                                page.Width = 600;
                                DrawHeaderAndFooter(ref page, location);
                                currentLine = 55;
                                this.DrawReportColumnHeaders(ref page, ref doc, ref currentLine);
                                this.DrawGroupHeader(ref page, ref doc, pestGroup + " (Continued)", ref currentLine);
                            }
                            xline = currentLine - 4;
                            page.Graphics.DrawRectangle(this.brushShade, 25, xline, 555, 14);
                            page.Graphics.DrawString(t, this.fontBold, this.brush, 25, currentLine);
                            // Totals for this device type use the same sums and count, narrowed to
                            // site path and device type.
                            var findcount = _pa.PestFinds.Where(i => i.DeviceType == t && i.PestGroup == pestGroup && i.SitePath == s && i.NotedDate >= _startdate && i.NotedDate < _enddate).Sum(c => c.Quantity);
                            var sightingcount = _pa.PestSightings.Where(i => i.DeviceType == t && i.PestGroup == pestGroup && i.SitePath == s && i.NotedDate >= _startdate && i.NotedDate < _enddate).Sum(c => c.Quantity);
                            var evidencecount = _pa.PestEvidence.Where(i => i.DeviceType == t && i.PestGroup == pestGroup && i.SitePath == s && i.NotedDate >= _startdate && i.NotedDate < _enddate).Count();
                            page.Graphics.DrawString(findcount.ToString(), this.font, this.brush, 385, currentLine);
                            page.Graphics.DrawString(sightingcount.ToString(), this.font, this.brush, 425, currentLine);
                            page.Graphics.DrawString(evidencecount.ToString(), this.font, this.brush, 465, currentLine);
                            page.Graphics.DrawString(CalculateDeviceTypePestGroupThresholds(pestGroup, s, t).ToString(), this.font, this.brush, 520, currentLine);
                            currentLine = currentLine + 10;
                            page.Graphics.DrawLine(this.blackPen, 25, currentLine, 580, currentLine);
                            currentLine = currentLine + 10;
                            // Device names are gathered within this site and device type. The
                            // totals printed for each one are limited to them as well.
                            var listp = _pa.PestFinds.Where(g => g.PestGroup == pestGroup && g.SitePath == s && g.DeviceType == t && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.DeviceName).Distinct().ToList();
                            foreach (var device in _pa.PestSightings.Where(g => g.PestGroup == pestGroup && g.SitePath == s && g.DeviceType == t && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.DeviceName).Distinct().ToList())
                            {
                                if (!listp.Contains(device))
                                    listp.Add(device);
                            }
                            foreach (var device in _pa.PestEvidence.Where(g => g.PestGroup == pestGroup && g.SitePath == s && g.DeviceType == t && g.NotedDate >= _startdate && g.NotedDate < _enddate).Select(d => d.DeviceName).Distinct().ToList())
                            {
                                if (!listp.Contains(device))
                                    listp.Add(device);
                            }
                            foreach (var d in listp)
                            {
                                if (d != null)
                                {
                                    if (currentLine >= 720)
                                    {
                                        page = doc.Pages.Add();
                                        page.Height = 800;
                                        page.Width = 600;
                                        DrawHeaderAndFooter(ref page, location);
                                        currentLine = 55;
                                        this.DrawReportColumnHeaders(ref page, ref doc, ref currentLine);
                                        this.DrawGroupHeader(ref page, ref doc, pestGroup + " (Continued)", ref currentLine);
                                    }
                                    // Device rows get no band and no rule and move the cursor only
                                    // 10, so the names stack tightly until one rule closes the
                                    // block after the loop.
                                    page.Graphics.DrawString(d, this.fontBold, this.brush, 30, currentLine);
                                    // Device totals match on device name, pest group, site and
                                    // device type, so each row shows only its own counts.
                                    var dcount = _pa.PestFinds.Where(i => i.DeviceName == d && i.PestGroup == pestGroup && i.SitePath == s && i.DeviceType == t && i.NotedDate >= _startdate && i.NotedDate < _enddate).Sum(c => c.Quantity);
                                    var dscount = _pa.PestSightings.Where(i => i.DeviceName == d && i.PestGroup == pestGroup && i.SitePath == s && i.DeviceType == t && i.NotedDate >= _startdate && i.NotedDate < _enddate).Sum(c => c.Quantity);
                                    var devecount = _pa.PestEvidence.Where(i => i.DeviceName == d && i.PestGroup == pestGroup && i.SitePath == s && i.DeviceType == t && i.NotedDate >= _startdate && i.NotedDate < _enddate).Count();
                                    page.Graphics.DrawString(dcount.ToString(), this.font, this.brush, 385, currentLine);
                                    page.Graphics.DrawString(dscount.ToString(), this.font, this.brush, 425, currentLine);
                                    page.Graphics.DrawString(devecount.ToString(), this.font, this.brush, 465, currentLine);
                                    page.Graphics.DrawString(CalculateDevicePestGroupThresholds(pestGroup, s, t, d).ToString(), this.font, this.brush, 520, currentLine);
                                    currentLine = currentLine + 10;
                                }
                            }
                            // Closes the device block, then leaves a 20-unit gap before the next
                            // device type.
                            page.Graphics.DrawLine(this.blackPen, 25, currentLine, 580, currentLine);
                            currentLine = currentLine + 20;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The line is taken by value, so the caller's cursor does not move; the legend is drawn 30
        /// below it at x 470, 100 by 25.
        /// </summary>
        public void DrawLegendView(PdfImage image,  ref PdfPage page, int currentline)
        {
            currentline += 30;
            page.Graphics.DrawImage(image, 470, currentline, 100, 25);
        }
        /// <summary>
        /// Draws the image at a fixed 400 by 200 at x 50 and always reserves 245 units: 20 for the
        /// title, 225 for the chart.
        /// </summary>
        public void DrawChartView(PdfImage image, ref PdfPage page, string title, ref int currentline)
        {
            page.Graphics.DrawString(title, this.fontTitle, this.brush, 15, currentline);
            currentline = currentline + 20;
            page.Graphics.DrawImage(image, 50, currentline, 400, 200);
            currentline = currentline + 225;
        }
        /// <summary>
        /// Requests 550 by 200 at x 50, which reaches the right page edge, and advances by 20 for
        /// the title plus the height DrawImage returns plus 5. With a 200-high result three charts
        /// run from 55 to 730, above the footer at 760.
        /// </summary>
        public void DrawChartViewAndroid(PdfImage image, ref PdfPage page, string title, ref int currentline)
        {
            page.Graphics.DrawString(title, this.fontTitle, this.brush, 15, currentline);
            currentline = currentline + 20;
            var size = page.Graphics.DrawImage(image, 50, currentline, 550, 200);
            currentline = currentline + ((int)size.Height + 5);
        }
        /// <summary>
        /// Reserves the same 245 units as DrawChartView so a missing chart's slot keeps its size.
        /// </summary>
        public void DrawChartViewTitle(ref PdfPage page, string title, ref int currentline)
        {
            page.Graphics.DrawString(title, this.fontTitle, this.brush, 15, currentline);
            currentline = currentline + 20;
            currentline = currentline + 225;
        }
        /// <summary>
        /// Returns the number of distinct device and calendar-day pairs, among this group's
        /// in-range finds, whose day total beat the device's catch limit.
        /// </summary>
        private int CalculatePestGroupThresholds(string pestGroup)
        {
            List<VisitThresholdActivity> vts = new List<VisitThresholdActivity>();
            // Threshold counts look at the finds in the group within the report date range, the
            // same From/To dates shown in the header.
            foreach (var pf in _pa.PestFinds.Where(g => g.PestGroup == pestGroup && g.NotedDate >= _startdate && g.NotedDate < _enddate))
            {
                // The first threshold entry whose Id equals the find's DeviceId; a missing entry
                // or a limit of zero or less means the find adds nothing.
                var thres = _thresholds.Where(i => i.Id == pf.DeviceId).FirstOrDefault();
                // Skips the find when its device already has an entry for the same calendar day,
                // compared by year, month and day so the time of day is ignored.
                if (thres != null && thres.VisitCatchThreshold > 0 && vts.Where(d => d.DeviceId == pf.DeviceId && d.VisitDate.Month == pf.NotedDate.Month && d.VisitDate.Year == pf.NotedDate.Year && d.VisitDate.Day == pf.NotedDate.Day).FirstOrDefault() == null)
                {
                    // The day total adds every find of that device on that day across the whole
                    // PestFinds list, with no pest group or date window filter.
                    int perday = _pa.PestFinds.Where(f => f.DeviceId == pf.DeviceId && f.NotedDate.Month == pf.NotedDate.Month && f.NotedDate.Year == pf.NotedDate.Year && f.NotedDate.Day == pf.NotedDate.Day).ToList().Sum(t => t.Quantity);
                    // The total must exceed the limit. With a limit of 5, finds of 3 and 4 on one
                    // day total 7 and add one entry, and the second find is then skipped. Finds of
                    // 3 and 2 total 5 and add none, and each later find that day recomputes the
                    // same total.
                    if (perday > thres.VisitCatchThreshold)
                        vts.Add(new VisitThresholdActivity() { DeviceId = pf.DeviceId, ActivityType = "PestFind", DeviceType = pf.DeviceTypeId.ToString(), Quantity = pf.Quantity, ThresholdSetting = thres.VisitCatchThreshold, VisitDate = pf.NotedDate });

                }

            }
            // Only the number of entries is used; the fields stored on each entry are not read
            // here.
            return vts.Count;
        }
        /// <summary>
        /// Same device-day count as the group version, with the finds also limited to one site
        /// path; the day total still spans all of that device's finds that day.
        /// </summary>
        private int CalculateSitePestGroupThresholds(string pestGroup, string sitePath)
        {
            List<VisitThresholdActivity> vts = new List<VisitThresholdActivity>();
            foreach (var pf in _pa.PestFinds.Where(g => g.PestGroup == pestGroup && g.SitePath == sitePath && g.NotedDate >= _startdate && g.NotedDate < _enddate))
            {
                var thres = _thresholds.Where(i => i.Id == pf.DeviceId).FirstOrDefault();
                if (thres != null && thres.VisitCatchThreshold > 0 && vts.Where(d => d.DeviceId == pf.DeviceId && d.VisitDate.Month == pf.NotedDate.Month && d.VisitDate.Year == pf.NotedDate.Year && d.VisitDate.Day == pf.NotedDate.Day).FirstOrDefault() == null)
                {
                    int perday = _pa.PestFinds.Where(f => f.DeviceId == pf.DeviceId && f.NotedDate.Month == pf.NotedDate.Month && f.NotedDate.Year == pf.NotedDate.Year && f.NotedDate.Day == pf.NotedDate.Day).ToList().Sum(t => t.Quantity);
                    if (perday > thres.VisitCatchThreshold)
                        vts.Add(new VisitThresholdActivity() { DeviceId = pf.DeviceId, ActivityType = "PestFind", DeviceType = pf.DeviceTypeId.ToString(), Quantity = pf.Quantity, ThresholdSetting = thres.VisitCatchThreshold, VisitDate = pf.NotedDate });

                }

            }
            return vts.Count;
        }
        /// <summary>
        /// Same device-day count, narrowed to one site path and device type.
        /// </summary>
        private int CalculateDeviceTypePestGroupThresholds(string pestGroup, string sitePath, string deviceType)
        {
            List<VisitThresholdActivity> vts = new List<VisitThresholdActivity>();
            foreach (var pf in _pa.PestFinds.Where(g => g.PestGroup == pestGroup && g.SitePath == sitePath && g.DeviceType == deviceType && g.NotedDate >= _startdate && g.NotedDate < _enddate))
            {
                var thres = _thresholds.Where(i => i.Id == pf.DeviceId).FirstOrDefault();
                if (thres != null && thres.VisitCatchThreshold > 0 && vts.Where(d => d.DeviceId == pf.DeviceId && d.VisitDate.Month == pf.NotedDate.Month && d.VisitDate.Year == pf.NotedDate.Year && d.VisitDate.Day == pf.NotedDate.Day).FirstOrDefault() == null)
                {
                    int perday = _pa.PestFinds.Where(f => f.DeviceId == pf.DeviceId && f.NotedDate.Month == pf.NotedDate.Month && f.NotedDate.Year == pf.NotedDate.Year && f.NotedDate.Day == pf.NotedDate.Day).ToList().Sum(t => t.Quantity);
                    if (perday > thres.VisitCatchThreshold)
                        vts.Add(new VisitThresholdActivity() { DeviceId = pf.DeviceId, ActivityType = "PestFind", DeviceType = pf.DeviceTypeId.ToString(), Quantity = pf.Quantity, ThresholdSetting = thres.VisitCatchThreshold, VisitDate = pf.NotedDate });

                }

            }
            return vts.Count;
        }
        /// <summary>
        /// Same device-day count, narrowed to one device name within the site and type. Because
        /// entries are keyed by DeviceId, a name shared by several device ids can add one entry per
        /// id for a qualifying day.
        /// </summary>
        private int CalculateDevicePestGroupThresholds(string pestGroup, string sitePath, string deviceType, string device)
        {
            List<VisitThresholdActivity> vts = new List<VisitThresholdActivity>();
            foreach (var pf in _pa.PestFinds.Where(g => g.PestGroup == pestGroup && g.SitePath == sitePath && g.DeviceType == deviceType && g.DeviceName == device && g.NotedDate >= _startdate && g.NotedDate < _enddate))
            {
                var thres = _thresholds.Where(i => i.Id == pf.DeviceId).FirstOrDefault();
                if (thres != null && thres.VisitCatchThreshold > 0 && vts.Where(d => d.DeviceId == pf.DeviceId && d.VisitDate.Month == pf.NotedDate.Month && d.VisitDate.Year == pf.NotedDate.Year && d.VisitDate.Day == pf.NotedDate.Day).FirstOrDefault() == null)
                {
                    int perday = _pa.PestFinds.Where(f => f.DeviceId == pf.DeviceId && f.NotedDate.Month == pf.NotedDate.Month && f.NotedDate.Year == pf.NotedDate.Year && f.NotedDate.Day == pf.NotedDate.Day).ToList().Sum(t => t.Quantity);
                    if (perday > thres.VisitCatchThreshold)
                        vts.Add(new VisitThresholdActivity() { DeviceId = pf.DeviceId, ActivityType = "PestFind", DeviceType = pf.DeviceTypeId.ToString(), Quantity = pf.Quantity, ThresholdSetting = thres.VisitCatchThreshold, VisitDate = pf.NotedDate });

                }
            }
            return vts.Count;
        }
    }
}
