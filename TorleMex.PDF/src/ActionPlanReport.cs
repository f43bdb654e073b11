/*
 * Renders an action plan as a PDF into a caller-supplied stream. Generate creates the document and
 * first page, then draws the base-class header and footer, the report title, the location address,
 * the plan header with its plan notes, and each action item with its notes, then numbers the pages
 * and saves. A single y position, currentLine, grows downward and is passed by reference through
 * the drawing methods; when it exceeds 650 before a block, a new page is added, the header, footer
 * and title are redrawn, and drawing resumes at 55. The page is also passed by reference, so a
 * page added inside DrawPlanHeader is the page DrawActionItems continues on.
 */
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.ActionPlan;
using TorleMex.Mobile.Model.ActionPlans;
using TorleMex.Mobile.Model.V3.ActionPlan;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace TorleMex.PDF
{
    public class ActionPlanReport : ReportBase
    {
        /// <summary>
        /// Both arrays must hold PNG data: each is read through its own MemoryStream into a
        /// PdfPngImage and assigned to a base-class property.
        /// </summary>
        public ActionPlanReport(byte[] dallanixLogo, byte[] torleMexLogo)
        {
            this.DallanixLogo = new PdfPngImage(new MemoryStream(dallanixLogo));
            this.TorleMexLogo = new PdfPngImage(new MemoryStream(torleMexLogo));
        }

        /// <summary>
        /// Lets pages added while drawing plan notes and action item notes repeat the address.
        /// Generate sets it, and the WeakReference overload of DrawPlanLocationAddress writes to
        /// it.
        /// </summary>
        TorleMex.Mobile.Model.Location location;

        /// <summary>
        /// Shared drawing resources: a 1-point black pen for rules, a default brush for all text,
        /// and Helvetica at 8 and 14 points plus bold at 8 and 12 points.
        /// </summary>
        Mivoza.Pdf.Graphics.PdfPen blackPen = new Mivoza.Pdf.Graphics.PdfPen(PdfRgbColor.Black, 1);
        Mivoza.Pdf.Graphics.PdfBrush brush = new Mivoza.Pdf.Graphics.PdfBrush();
        
        Mivoza.Pdf.Graphics.PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
        Mivoza.Pdf.Graphics.PdfStandardFont largefont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 14);
        Mivoza.Pdf.Graphics.PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        Mivoza.Pdf.Graphics.PdfStandardFont fontBoldMedium = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12);


        /// <summary>
        /// The only output is doc.Save into ms at the end. currentLine starts at 55 but is replaced
        /// at once by the value DrawHeaderAndFooter returns.
        /// </summary>
        public void Generate(ActionPlan plan, Location location, List<ActionPlanDetail> details, MemoryStream ms)
        {
            var currentLine = 55;
            var doc = new PdfFixedDocument();
            var page1 = doc.Pages.Add();

            // The returned value becomes the starting y for the plan header.
            currentLine = DrawHeaderAndFooter(ref page1, 0, 0, false);
            
            DrawReportTitle(ref page1);

            DrawPlanLocationAddress(ref page1, location);
            // The field is set before DrawPlanHeader, whose page breaks wrap this field in a
            // WeakReference to redraw the address.
            this.location = location;

            DrawPlanHeader(plan, ref page1, ref currentLine);

            // page1 may already be a later page here, because DrawPlanHeader reassigns it through
            // ref when the plan notes overflow.
            DrawActionItems(details,ref doc,ref page1, ref currentLine);

            // Runs after every page has been added and before the document is written to ms.
            AddPageNumbers(doc);
            doc.Save(ms);
        }

        public void DrawReportTitle(ref PdfPage page)
        {
            // The title sits at x 245, y 5. The y axis grows downward, so this is the top of the
            // page.
            page.Graphics.DrawString("Action Plan Summary", largefont, brush, (double)245, (double)5);
        }

        /// <summary>
        /// TryGetTarget writes straight into the location field. Callers here wrap that same field,
        /// so the field's strong reference keeps the target alive. If the target were gone, the
        /// field would become null and the next overload would throw on location.Name.
        /// </summary>
        public void DrawPlanLocationAddress(ref PdfPage page, WeakReference<Location> weakloc)
        {
            weakloc.TryGetTarget(out this.location);
            DrawPlanLocationAddress(ref page, this.location);
        }
        /// <summary>
        /// Draws three bold lines at x 245, at y 20, 30 and 40, below the title. City and state are
        /// joined by a comma, and two spaces come before the zip.
        /// </summary>
        public void DrawPlanLocationAddress(ref PdfPage page, Location location)
        {
            page.Graphics.DrawString(location.Name, fontBold, brush, (double)245, (double)20);
            page.Graphics.DrawString(location.StreetAddress1, fontBold, brush, (double)245, (double)30);
            page.Graphics.DrawString(location.City + ", " + location.State + "  " + location.Zip, fontBold, brush, (double)245, (double)40);
        }


        /// <summary>
        /// Draws labels at x 5 and 250 with their values at x 65 and 310, moving down 10 points per
        /// row. It then draws the completion notes, the description and instructions side by side,
        /// and the plan notes band with its notes. It may add pages and replaces page through ref
        /// when it does.
        /// </summary>
        public void DrawPlanHeader(ActionPlan plan, ref PdfPage page, ref int currentLine)
        {
            currentLine += 10;
            page.Graphics.DrawString("Plan Name: ", fontBold, brush, 5, currentLine);
            //Plan Name
            page.Graphics.DrawString(plan.Name, font, brush, 65, currentLine);

            currentLine += 10;
            page.Graphics.DrawString("Created By: ", fontBold, brush, 5, currentLine);
            //Created By
            page.Graphics.DrawString(plan.CreatedByName, font, brush, 65, currentLine);

            page.Graphics.DrawString("Created: ", fontBold, brush, 250, currentLine);

            //Creation Date
            page.Graphics.DrawString(plan.CreatedDate.ToString("f"), font, brush, 310, currentLine);

            currentLine += 10;
            page.Graphics.DrawString("Start By: ", fontBold, brush, 5, currentLine);
            //Start By
            page.Graphics.DrawString(plan.StartByDate.ToString("f"), font, brush, 65, currentLine);


            page.Graphics.DrawString("Complete By: ", fontBold, brush, 250, currentLine);
            //Due By
            page.Graphics.DrawString(plan.CompleteByDate.ToString("f"), font, brush, 310, currentLine);

            currentLine += 10;
            page.Graphics.DrawString("Complete: ", fontBold, brush, 5, currentLine);
            //Complete
            page.Graphics.DrawString(plan.IsComplete == true ? "Yes" : "No", font, brush, 65, currentLine);

            page.Graphics.DrawString("Resolved: ", fontBold, brush, 250, currentLine);
            //Resolved
            page.Graphics.DrawString(plan.IsResolved == true ? "Yes" : "No", font, brush, 310, currentLine);

            currentLine += 10;
            page.Graphics.DrawString("Completed By: ", fontBold, brush, 5, currentLine);
            //Completed By
            page.Graphics.DrawString(plan.IsComplete == true ? plan.CompletedByName : "", font, brush, 65, currentLine);

            page.Graphics.DrawString("Completed On: ", fontBold, brush, 250, currentLine);
            //Completion Date
            page.Graphics.DrawString((plan.IsComplete == true && plan.CompletedDate.HasValue) ? plan.CompletedDate.ToString() : "", font, brush, 310, currentLine);

            currentLine = currentLine + 10;
            page.Graphics.DrawString("Completion Notes: ", fontBold, brush, 5, currentLine);
            //Completion Notes

            this.DrawLongText(plan.CompletionNotes == null ? " " : plan.CompletionNotes, page, brush, font, (double)80, currentLine, 500);

            // The height measured for the same text, font and width moves the cursor below the
            // notes, so the next row starts under them.
            currentLine += (int)GetTextHeight(plan.CompletionNotes == null ? " " : plan.CompletionNotes, font, (double)500);

            var appearance = new PdfStringAppearanceOptions();
            appearance.Brush = brush;
            appearance.Font = font;

            page.Graphics.DrawString("Description: ", fontBold, brush, 5, currentLine);
            page.Graphics.DrawString("Plan Instructions: ", fontBold, brush, 250, currentLine);


            currentLine = currentLine + 10;
            var layoutOptions = new PdfStringLayoutOptions();
            layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Justified;
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
            layoutOptions.X = 15;
            layoutOptions.Y = currentLine;
            layoutOptions.Width = 220;

            //Description

            page.Graphics.DrawString(plan.Description, appearance, layoutOptions);

            layoutOptions.X = 265;
            layoutOptions.Y = currentLine;
            layoutOptions.Width = 220;
            //Plan Instructions
            page.Graphics.DrawString(plan.ActionPlanInstructions, appearance, layoutOptions);

            // Both columns start at the same y and are 220 wide, so the cursor advances by the
            // taller one. Example: a description 30 tall and instructions 50 tall move currentLine
            // down by 50, and then by 5 more.
            var heightDescription = PdfTextEngine.GetStringHeight(plan.Description, appearance.Font, (double)220);
            var heightActionPlanInstructions = PdfTextEngine.GetStringHeight(plan.ActionPlanInstructions, appearance.Font, (double)220);

            if (heightDescription > heightActionPlanInstructions)
                currentLine = currentLine + (int)heightDescription;
            else
                currentLine = currentLine + (int)heightActionPlanInstructions;

            currentLine = currentLine + 5;
            var grayBrush = new Mivoza.Pdf.Graphics.PdfBrush(PdfRgbColor.LightGray);
            // Two light gray bands are drawn at the same y, one from x 5 that is 595 wide and one
            // from x 20 that is 570 wide. The label sits 5 below the band's top, and content
            // resumes 29 below it.
            page.Graphics.DrawRectangle(grayBrush, 5, currentLine, 595, 20);
            var linecenter = currentLine;
            linecenter = linecenter + 5;

            page.Graphics.DrawRectangle(grayBrush, 20, currentLine, 570, 20);
            linecenter = currentLine = currentLine + 5;
            page.Graphics.DrawString("Plan Notes:", fontBoldMedium, this.brush, (double)23 + 5, (double)linecenter);
            currentLine = currentLine + 24;


            // Plan notes are listed newest first. The page check runs before each note, so a note
            // that starts at or above 650 is drawn whole even if it runs lower.
            foreach (var item in plan.ActionPlan_PlanNote.OrderByDescending(o => o.CreatedDate))
            {
                if (currentLine > 650)
                {
                    page = page.Document.Pages.Add();
                    currentLine = DrawHeaderAndFooter(ref page, 0, 0, false);
                    DrawReportTitle(ref page);
                    // Wraps the location field, which the overload then writes back into itself
                    // before drawing the address.
                    DrawPlanLocationAddress(ref page, new WeakReference<Location>(location));
                    // Content restarts at 55 on the new page, replacing the value returned by
                    // DrawHeaderAndFooter.
                    currentLine = 55;
                }

                layoutOptions.Y = currentLine;

                page.Graphics.DrawString("Created: ", fontBold, brush, 23 + 5, (double)currentLine);

                // A blank or null author becomes empty, which leaves the two spaces in front of
                // the date.
                page.Graphics.DrawString((String.IsNullOrWhiteSpace(item.CreatedByUser) ? "" : item.CreatedByUser) + "  " + item.CreatedDate.ToString("f"), font, brush, 85, (double)currentLine);

                currentLine += 10;

                DrawLongText(item.Note == null ? " " : item.Note, page, brush, font, 85, currentLine, 400);

                currentLine += (int)GetTextHeight(item.Note == null ? " " : item.Note, font, (double)400);

                // Adds a 6-point gap between plan notes.
                currentLine += 6;

            }
        }

       
        /// <summary>
        /// Resolves the weak reference and delegates. If the list has been collected, items is
        /// null, and the OrderBy call in the main overload throws ArgumentNullException after the
        /// section band is drawn.
        /// </summary>
        public void DrawActionItems(WeakReference<List<ActionPlanDetail>> weakitems, ref PdfFixedDocument doc, ref PdfPage page, ref int currentLine)
        {
            List<ActionPlanDetail> items;
            weakitems.TryGetTarget(out items);
            DrawActionItems(items, ref doc, ref page,ref currentLine);
        }

        /// <summary>
        /// Draws the Action Items band and then each item, oldest first: its title, action detail,
        /// dates, responsibility, completion fields, optional metric result and its notes. A page
        /// break is checked before each item, after the action detail and before each note.
        /// </summary>
        public void DrawActionItems(List<ActionPlanDetail> items, ref PdfFixedDocument doc, ref PdfPage page, ref int currentLine)
        {
            currentLine = currentLine + 10;
            var grayBrush = new Mivoza.Pdf.Graphics.PdfBrush(PdfRgbColor.LightGray);
            page.Graphics.DrawRectangle(grayBrush, 5, currentLine, 595, 20);
            var linecenter = currentLine;
            linecenter = linecenter + 5;
            page.Graphics.DrawString("Action Items", fontBoldMedium, this.brush, (double)10, (double)linecenter);

            var appearance = new PdfStringAppearanceOptions();
            appearance.Brush = brush;
            appearance.Font = fontBold;

            var layoutOptions = new PdfStringLayoutOptions();
            layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Justified;
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
            layoutOptions.X = 20;
            layoutOptions.Y = currentLine;
            layoutOptions.Width = 580;
            // Items start 24 below the band's top; this Y replaces the one set two lines above.
            currentLine = currentLine + 24;
            layoutOptions.Y = currentLine;

            foreach (var item in items.OrderBy(o => o.CreatedDate))
            {
                // Breaks at this point redraw the title but not the location address, unlike the
                // break before each note below.
                if (currentLine > 650)
                {
                    page = doc.Pages.Add();
                    currentLine = DrawHeaderAndFooter(ref page, 0, 0, false);
                    DrawReportTitle(ref page);
                    currentLine = 55;
                }
                layoutOptions.Y = currentLine;

                //Action Item Title
                page.Graphics.DrawString(item.Action.Name + " - " + item.Name, appearance, layoutOptions);

                // The title is bold, justified and 580 wide. Its measured height at that width
                // moves the cursor, so a title that wraps does not overlap the next row.
                currentLine = currentLine + (int)PdfTextEngine.GetStringHeight(item.Action.Name + " - " + item.Name, appearance.Font, layoutOptions.Width);
                currentLine = currentLine + 5;

                page.Graphics.DrawString("Action Detail: ", fontBold, brush, (double)20, (double)currentLine);

                DrawLongText(item.ActionInstructions == null ? " " : item.ActionInstructions, page, brush, font, 110, currentLine, 400);

                currentLine += (int)GetTextHeight(item.ActionInstructions == null ? " " : item.ActionInstructions, font, (double)400);

                // A second check after the action detail, which can be long, moves the remaining
                // fields to a new page.
                if (currentLine > 650)
                {
                    page = doc.Pages.Add();
                    currentLine = DrawHeaderAndFooter(ref page, 0, 0, false); ;
                    DrawReportTitle(ref page);
                    currentLine = 55;
                }

                currentLine = currentLine + 10;
                page.Graphics.DrawString("Is Performance Metric: ", fontBold, brush, (double)20, (double)currentLine);
                page.Graphics.DrawString(item.IsKPI ? "Yes" : "No", font, brush, (double)110, (double)currentLine);

                currentLine = currentLine + 10;

                page.Graphics.DrawString("Start By: ", fontBold, brush, (double)20, (double)currentLine);
                page.Graphics.DrawString(item.StartByDate.ToString("f"), font, brush, (double)110, (double)currentLine);

                page.Graphics.DrawString("Complete By: ", fontBold, brush, (double)300, (double)currentLine);
                // Complete By shows only its label when there is no date; Completed below works
                // the same way.
                if (item.CompleteByDate.HasValue)
                    page.Graphics.DrawString(item.CompleteByDate.Value.ToString("f"), font, brush, (double)360, (double)currentLine);

                currentLine = currentLine + 10;
                page.Graphics.DrawString("Responsibility: ", fontBold, brush, (double)20, (double)currentLine);
                page.Graphics.DrawString(item.Responsibility, font, brush, (double)110, (double)currentLine);

                currentLine = currentLine + 10;
                page.Graphics.DrawString("Responsibility Detail: ", fontBold, brush, (double)20, (double)currentLine);

                if (item.ResponsibilityDetail != null)
                    page.Graphics.DrawString(item.ResponsibilityDetail, font, brush, (double)110, (double)currentLine);

                currentLine = currentLine + 10;
                page.Graphics.DrawString("Complete: ", fontBold, brush, (double)20, (double)currentLine);
                page.Graphics.DrawString(item.IsComplete ? "Yes" : "No", font, brush, (double)110, (double)currentLine);
                page.Graphics.DrawString("Completed: ", fontBold, brush, (double)300, (double)currentLine);
                if (item.CompletedDate.HasValue)
                    page.Graphics.DrawString(item.CompletedDate.Value.ToString("f"), font, brush, (double)360, (double)currentLine);

                currentLine = currentLine + 10;
                page.Graphics.DrawString("Completed By: ", fontBold, brush, (double)20, (double)currentLine);
                page.Graphics.DrawString(item.IsComplete ? item.CompletedByName : "", font, brush, (double)110, (double)currentLine);

                currentLine = currentLine + 10;
                page.Graphics.DrawString("Completion Notes: ", fontBold, brush, (double)20, (double)currentLine);
                // A null completion note becomes an empty string here. It is drawn from x 110 and
                // measured at width 500.
                DrawLongText(item.CompletionNotes == null ? "" : item.CompletionNotes, page, brush, font, 110, currentLine, 500);

                currentLine += (int)GetTextHeight(item.CompletionNotes == null ? "" : item.CompletionNotes, font, (double)500);

                // Metric Achieved is drawn only for items whose IsKPI is true, and it takes one
                // more 10-point row.
                if (item.IsKPI)
                {
                    page.Graphics.DrawString("Metric Achieved: ", fontBold, brush, (double)20, (double)currentLine);
                    page.Graphics.DrawString(item.IsKPIMet ? "Yes" : "No", font, brush, (double)110, (double)currentLine);
                    currentLine = currentLine + 10;
                }

                // A single band at x 20 that is 570 wide heads the item's notes, indented from the
                // full-width section band.
                page.Graphics.DrawRectangle(grayBrush, 20, currentLine, 570, 20);
                linecenter = currentLine = currentLine + 5;
                page.Graphics.DrawString("Notes:", fontBoldMedium, this.brush, (double)23 + 5, (double)linecenter);
                currentLine = currentLine + 24;

                // Item notes are listed newest first. Nothing separates one note from the next
                // except the note's measured height.
                foreach (var sub in item.ActionPlanNotes.OrderByDescending(o => o.CreatedDate))
                {
                    if (currentLine > 650)
                    {
                        page = doc.Pages.Add();
                        currentLine = DrawHeaderAndFooter(ref page, 0, 0, false); ;
                        DrawReportTitle(ref page);
                        DrawPlanLocationAddress(ref page, new WeakReference<Location>(location));
                        currentLine = 55;
                    }

                    layoutOptions.Y = currentLine;

                    page.Graphics.DrawString("Created: ", fontBold, brush, 23 + 5, (double)currentLine);

                    page.Graphics.DrawString((String.IsNullOrWhiteSpace(sub.CreatedByUser) ? "" : sub.CreatedByUser) + " - " + sub.CreatedDate.ToString("f"), font, brush, 85, (double)currentLine);

                    currentLine += 10;

                    layoutOptions.Y = currentLine;

                    // The height is measured with the same font and width 500 before drawing and
                    // is added to the cursor after the note is drawn.
                    var height = GetTextHeight(sub.Note, font, 500);

                    DrawLongText(sub.Note, page, brush, font, 85, currentLine, 500);

                    currentLine = currentLine + (int)height;
                }

                // A rule at y 50 is drawn on the current page once per item, so a page holding
                // several items gets the same line drawn more than once.
                page.Graphics.DrawLine(blackPen, 5, (double)50, 595, (double)50);

                // A separator from x 28 to 595 closes the item at the cursor, and the next item
                // starts 10 below it.
                page.Graphics.DrawLine(blackPen, 23 + 5, (double)currentLine, 595, (double)currentLine);
                currentLine = currentLine + 10;
                layoutOptions.Y = currentLine;
            }
        }
    }
}
