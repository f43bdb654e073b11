namespace TorleMex.PDF
{
    using TorleMex.Mobile.Model;
    using TorleMex.Mobile.Model.Audit;
    using TorleMex.Mobile.Model.Mobile;
    using TorleMex.Mobile.Model.Partner;
    using TorleMex.Mobile.Model.V3.Activity;
    using TorleMex.Mobile.Model.V3.Mobile;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Mivoza.Pdf;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Graphics.Text;

    public class AuditReport : ReportBase
    {
        /// <summary>
        /// Pen, brush and fonts are created once and shared by every string and line this report
        /// draws.
        /// </summary>
        private PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 1);
        private PdfBrush brush = new PdfBrush();
        private PdfStandardFont largefont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 14);
        private PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        private PdfStandardFont fontBoldMedium = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 12);
        private PdfStandardFont fontMedium = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);


        //_________________________________________________________________
        /// <summary>
        /// Creates an audit report
        /// </summary>
        public AuditReport(byte[] dallanixLogo, byte[] torleMexLogo)
        {
            // The logo bytes are decoded as PNG images and stored in the inherited logo
            // properties.
            this.DallanixLogo = new PdfPngImage(new MemoryStream(dallanixLogo));
            this.TorleMexLogo = new PdfPngImage(new MemoryStream(torleMexLogo));
        }

        /// <summary>
        /// The logo arrays are decoded here by the constructor and are also passed on to
        /// AssessmentReport. The finished PDF is written into the pdf stream.
        /// </summary>
        public void Generate(GetChartsHandler getCharts, Location location, AuditWrapper selectedAudit , System.DateTime startDate, System.DateTime endDate, List<string> activityPestGroups, PestActivity pa, List<DeviceThresholds> thresholds, byte[] dallanixLogo, byte[] torleMexLogo, byte[] clientSignature, byte[] auditorSignature, MemoryStream pdf)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // 55 is the first line below the header area, and 695 is the lowest line that content
            // may reach on any page.
            int currentLine = 55;
            this.DrawHeaderAndFooter(ref page, location);
            DrawReportTitle(ref page, selectedAudit.AuditDetail.AuditType, selectedAudit.AuditDetail.AuditDateLocal.ToString("g"));

            // Uses the partner whose Id matches AuditPartnerId, or else the first partner in the
            // list. The name stays empty when there are no partners or when any exception is
            // thrown while looking it up.
            string partnerName = "";
            try {
                if (selectedAudit.Partners != null && selectedAudit.Partners.Count > 0) {
                    var partner = selectedAudit.Partners.Where(w => w.Id == selectedAudit.AuditDetail.AuditPartnerId).FirstOrDefault();
                    if (partner != null) partnerName = partner.Name; 
                    else partnerName = selectedAudit.Partners[0].Name;
                }
            } catch (Exception ex) {
            }

            // DrawAuditInformation may move page to a continuation page when the notes overflow. A
            // reference to the first page is kept here because the signatures belong at fixed
            // positions on that page.
            PdfPage firstPage = page;
            DrawAuditInformation(ref document, ref page, ref currentLine,
                                        selectedAudit.AuditDetail.FacilityAuditContact,
                                        selectedAudit.AuditDetail.FacilityAuditContactPhone,
                                        selectedAudit.AuditDetail.TechnicianName,
                                        selectedAudit.AuditDetail.ReferenceNumber,
                                        selectedAudit.AuditDetail.Notes,
                                        partnerName);
            // The signature boxes use fixed coordinates from 55 to 145 and ignore currentLine.
            // They sit to the right of the detail lines, which are drawn at x 10.
            DrawSignatures(ref document, ref firstPage, clientSignature, auditorSignature, selectedAudit.AuditDetail.AuditorName);
            DrawQuestions(ref document, ref page, ref currentLine, new WeakReference<AuditWrapper>(selectedAudit), location);

            // AssessmentReport receives this document before it is numbered and saved, so any
            // pages it adds are counted and saved with the rest.
            AssessmentReport assessmentReport = new AssessmentReport(dallanixLogo, torleMexLogo, startDate, endDate, pa, thresholds);
            assessmentReport.Generate(getCharts, location, activityPestGroups,null,document);
                
            // Page numbers must come after every page exists, because each label includes the
            // final page count.
            AddPageNumbers(document);
            document.Save(pdf);
        }
        //_________________________________________________________________
        private void AddPageNumbers(PdfFixedDocument pdfDocument)
        {
            // Pages are numbered from 1 in collection order. With three pages the labels read
            // "Page 1 of 3" through "Page 3 of 3", each drawn at (255, 767).
            int pageNumber = 1;
            foreach (PdfPage p in pdfDocument.Pages) {
                p.Graphics.DrawString("Page " + (pageNumber++) + " of " + pdfDocument.Pages.Count, fontMedium, this.brush, 255, 767);
            }
        }

        /// <summary>
        /// Draws the given title on the page
        /// </summary>
        public void DrawReportTitle( ref PdfPage page, string auditTypeName, string auditDateString)
        {
            // Draws the type and date at fixed positions at the top of the page. DrawQuestions and
            // ContinueSection call it again on each continuation page.
            page.Graphics.DrawString(auditTypeName, this.largefont, this.brush, 235, 5);
            page.Graphics.DrawString(auditDateString, this.fontMedium, this.brush, 255, 25);
        }

        public void DrawPlanLocationAddress(ref PdfPage page, Location location)
        {
            page.Graphics.DrawString(location.Name, this.fontBold, this.brush, 245, 20);
            page.Graphics.DrawString(location.StreetAddress1, this.fontBold, this.brush, 245, 30);
            // The third line joins the fields as "City, State  Zip", with two spaces before the
            // zip code.
            page.Graphics.DrawString(location.City + ", " + location.State + "  " + location.Zip, this.fontBold, this.brush, 245, 40);
        }

        /// <summary>
        /// Advances currentLine past five 10-point detail lines, a 40-point gap, the notes heading
        /// and the notes text. Notes that do not fit above line 695 continue on new pages, and the
        /// page ref is left on the last page used.
        /// </summary>
        public void DrawAuditInformation( ref PdfFixedDocument doc, ref PdfPage page, ref int currentLine, string contactName, string contactPhone,string technician, string referenceNumber, string notes, string partnerName)
        {

            currentLine += 10;
            page.Graphics.DrawString("Location Contact: " + contactName,fontBold, this.brush, 10, currentLine);
            currentLine += 10;
            page.Graphics.DrawString("Contact Phone: " + contactPhone, fontBold, this.brush, 10, currentLine);
            currentLine += 10;
            page.Graphics.DrawString("Technician: " + technician, fontBold, this.brush, 10, currentLine);
            currentLine += 10;
            page.Graphics.DrawString("Reference Number: " + referenceNumber, fontBold, this.brush, 10, currentLine);
            currentLine += 10;
            page.Graphics.DrawString("Partner: " + partnerName, fontBold, this.brush, 10, currentLine);
             // A 40-point gap separates the five detail lines from the notes heading.
             currentLine += 40;

            page.Graphics.DrawString("Audit Notes: ", this.fontBoldMedium, this.brush, 10, currentLine);
            currentLine += 15;

            // The notes are drawn justified and top-aligned in a box 550 points wide at x 45. Y is
            // reset for each chunk that is drawn.
            PdfStringLayoutOptions options = new PdfStringLayoutOptions();
            options.HorizontalAlign = PdfStringHorizontalAlign.Justified;
            options.VerticalAlign = PdfStringVerticalAlign.Top;
            options.X = 45;
            options.Y = currentLine;
            options.Width = 550;

            PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions();
            sao.Brush = this.brush;
            sao.Font = this.fontMedium;
            // When notes is null only the heading is drawn, and currentLine stays just below it.
            // An empty string runs one pass that draws an empty chunk, after which the loop ends.
            if (notes != null)
            {
                int startIndex = 0;
                do
                {
                    // The longest part that fits above 695 is found by halving, at least one character.
                    int endIndex = notes.Length, fits = startIndex + 1;
                    // The first character is always taken, so fits starts at startIndex + 1 and
                    // endIndex never falls below it. The midpoint rounds up so the range always
                    // shrinks. Example with 10 characters left: the midpoint 6 fits, so fits
                    // becomes 6. Then 8 does not fit, so endIndex becomes 7. Then 7 fits, so the
                    // loop stops with 7 characters.
                    while (fits < endIndex)
                    {
                        int middle = (fits + endIndex + 1) / 2;
                        if (PdfTextEngine.GetStringHeight(notes.Substring(startIndex, middle - startIndex), sao.Font, 550) + currentLine < 695)
                            fits = middle;
                        else
                            endIndex = middle - 1;
                    }
                    options.Y = currentLine;
                    page.Graphics.DrawString(notes.Substring(startIndex, endIndex - startIndex), sao, options);
                    // The chunk height is measured again and truncated to whole points to advance
                    // currentLine.
                    double noteshght = PdfTextEngine.GetStringHeight(notes.Substring(startIndex, endIndex - startIndex), sao.Font, 550);
                    currentLine += (int)noteshght;
                    startIndex = endIndex;
                    // If text remains, a new page gets the header (through the one-argument
                    // overload) and a repeated notes heading, but no report title. The text
                    // continues at 55 + 10 + 15 = 80.
                    if (startIndex < notes.Length)
                    {
                        page = doc.Pages.Add();
                        this.DrawHeaderAndFooter(ref page);
                        currentLine = 55;
                        currentLine += 10;
                        page.Graphics.DrawString("Audit Notes: ", this.fontBoldMedium, this.brush, 10, currentLine);
                        currentLine += 15;
                    }
                } while (startIndex < notes.Length);
                // A 10-point gap follows the notes.
                currentLine += 10;
            }
        }

        public void DrawSignatures(ref PdfFixedDocument doc, ref PdfPage page, byte[] clientSig, byte[] auditorSig, string auditorName)
        {

            // Each box is 75 points high, running from 65 to 140. The boxes span x 180–380 for the
            // client and 400–600 for the auditor, with their labels at y 55 just above.
            int middleofsigtop = 65;
            int middleofsigbottom = middleofsigtop + 75;

            page.Graphics.DrawLine(this.blackPen, 180, middleofsigtop, 380, middleofsigtop);
            page.Graphics.DrawLine(this.blackPen, 180, middleofsigbottom, 380, middleofsigbottom);
            page.Graphics.DrawLine(this.blackPen, 180, middleofsigtop, 180, middleofsigbottom);
            page.Graphics.DrawLine(this.blackPen, 380, middleofsigtop, 380, middleofsigbottom);

            page.Graphics.DrawLine(this.blackPen, 400, middleofsigtop, 600, middleofsigtop);
            page.Graphics.DrawLine(this.blackPen, 400, middleofsigbottom, 600, middleofsigbottom);
            page.Graphics.DrawLine(this.blackPen, 400, middleofsigtop, 400, middleofsigbottom);
            page.Graphics.DrawLine(this.blackPen, 600, middleofsigtop, 600, middleofsigbottom);

            page.Graphics.DrawString("Client Signature", this.fontBold, this.brush, 180, 55);
            page.Graphics.DrawString("Auditor Signature", this.fontBold, this.brush, 400, 55);

            // Each signature is decoded as JPEG inside its own try, so a bad client image does not
            // stop the auditor image from being drawn. A null array leaves its box empty.
            try {
                if (clientSig != null) {
                    try {
                        PdfJpegImage img2 = new PdfJpegImage(new MemoryStream(clientSig));
                        // Each image is scaled to 200 × 65, which fills the box width from its top
                        // edge.
                        page.Graphics.DrawImage(img2, 180, 65, 200, 65);
                    } catch (Exception ex) { }
                }
                if (auditorSig != null) {
                    try {
                        PdfJpegImage img3 = new PdfJpegImage(new MemoryStream(auditorSig));
                        page.Graphics.DrawImage(img3, 400, 65, 200, 65);
                    }catch ( Exception ex) { }
                }
                // The auditor name goes just below the auditor box, and a null name is drawn as an
                // empty string.
                page.Graphics.DrawString(auditorName??"", this.fontBold, this.brush, 405, 145);
            } catch (Exception ex) {

            }
        }
    
        /// <summary>
        /// Walks every question group and draws the group name, then each question according to its
        /// ValueType string. Int32 and Bool questions appear only when answered, as one line
        /// "question - answer". String questions always show their text followed by the answer, or
        /// an empty answer. Any other ValueType draws nothing. Every question group ends with a
        /// 15-point gap.
        /// </summary>
        public void DrawQuestions(ref PdfFixedDocument doc, ref PdfPage page, ref int currentLine, WeakReference<AuditWrapper> weakaudit, Location location)
        {
            currentLine += 15;
            AuditWrapper audit;
            weakaudit.TryGetTarget(out audit);
            //load question questiongroups and grab answers
            foreach (var qg in audit.QuestionGroups){
                // Does this even fit on the page?
                if (currentLine >= 695) {
                    page = doc.Pages.Add();
                    currentLine = this.DrawHeaderAndFooter(ref page);
                    currentLine = 55;
                    currentLine = this.DrawHeaderAndFooter(ref page);
                    this.DrawReportTitle(ref page, audit.AuditDetail.AuditType, audit.AuditDetail.AuditDateLocal.ToString("g"));
                    currentLine += 10;
                }
                page.Graphics.DrawString("Question Group: " + qg.Name, this.fontBoldMedium, this.brush, 25, currentLine);
                currentLine += 15;

                foreach (var q in qg.Questions){
                    if (q.ValueType == "Int32") {
                        if (currentLine >= 695) {
                            page = doc.Pages.Add();
                            DrawHeaderAndFooter(ref page, location);
                            currentLine = 55;
                            DrawHeaderAndFooter(ref page, location);
                            DrawReportTitle(ref page, audit.AuditDetail.AuditType, audit.AuditDetail.AuditDateLocal.ToString("g"));
                            currentLine += 10;
                            page.Graphics.DrawString("Question Group: " + qg.Name, this.fontBoldMedium, this.brush, 25, currentLine);
                            currentLine += 15;
                        }
                        if (q.Answer != null) {
                            // FormatAnswer turns the raw values "True" and "False" into "Yes" and
                            // "No". The text is 500 points wide at x 45, and its measured height
                            // plus 15 moves currentLine down.
                            DrawLongText(q.QuestionText + " - " + this.FormatAnswer(q.Answer.RawValue), page, this.brush, this.fontBold, 45, currentLine, 500);
                            currentLine += (int)GetTextHeight(q.QuestionText + " - " + this.FormatAnswer(q.Answer.RawValue),this.fontBold,500);
                            currentLine += 15;
                        }
                    }
                    if (q.ValueType == "Bool") {
                        if (currentLine >= 695) {
                            page = doc.Pages.Add();
                            DrawHeaderAndFooter(ref page, location);
                            currentLine = 55;
                            DrawHeaderAndFooter(ref page, location);
                            DrawReportTitle(ref page, audit.AuditDetail.AuditType, audit.AuditDetail.AuditDateLocal.ToString("g"));
                            currentLine += 10;
                            page.Graphics.DrawString("Question Group: " + qg.Name, this.fontBoldMedium, this.brush, 25, currentLine);
                            currentLine += 15;
                        }
                        if (q.Answer != null) {
                            DrawLongText(q.QuestionText + " - " + this.FormatAnswer(q.Answer.RawValue), page, this.brush, this.fontBold, 45, currentLine, 500);
                            currentLine += (int)GetTextHeight(q.QuestionText + " - " + this.FormatAnswer(q.Answer.RawValue), this.fontBold, 500);
                            currentLine += 15;
                        }
                        
                    }
                    // A String question needs a line near the top of the page, so ContinueSection
                    // runs first whenever the position is already at or below 695.
                    if (q.ValueType == "String") {
                        if (currentLine >= 695) {
                            currentLine = ContinueSection(ref page, "Question Group: " + qg.Name, doc, location, audit, currentLine);
                        }
                        // AddColon makes sure the question ends with a colon. Its measured height
                        // plus a 10-point gap places the answer below it.
                        DrawLongText(AddColon(q.QuestionText), page, this.brush, this.fontBold, 45, currentLine, 500);
                        currentLine += (int)GetTextHeight(AddColon(q.QuestionText), this.fontBold, 500);
                        currentLine += 10;
                        string Answer = "";
                        if (q.Answer != null && q.Answer.RawValue != null) {
                            Answer = q.Answer.RawValue;
                        }
                            // The answer is drawn 200 points wide at x 120 and may run across
                            // several pages. Each continuation page repeats the group heading.
                            currentLine = DrawLongString(ref page, "Question Group: " + qg.Name, doc, location, audit, Answer, currentLine, 200);
                            currentLine += 15;
                        

                    }
                }
                currentLine += 15;
            }
        }
        /// <summary>
        /// Example: "Comments" becomes "Comments:", while "Notes:" is returned unchanged. text must
        /// not be null.
        /// </summary>
        public string AddColon(string text)
        {
            if (text.EndsWith(":"))return text;
            return text + ":";
        }

        /// <summary>
        /// Adds a page with header, footer and report title, then draws header at (25, 65). The
        /// return value is always 80 (55 + 10 + 15), whatever currentLine was passed in.
        /// </summary>
        public int ContinueSection(ref PdfPage page, string header, PdfFixedDocument doc, Location location, AuditWrapper audit, int currentLine)
        {
            page = doc.Pages.Add();
            DrawHeaderAndFooter(ref page, location);
            currentLine = 55;
            DrawHeaderAndFooter(ref page, location);
            DrawReportTitle(ref page, audit.AuditDetail.AuditType, audit.AuditDetail.AuditDateLocal.ToString("g"));
            currentLine += 10;

            page.Graphics.DrawString(header, this.fontBoldMedium, this.brush, 25, currentLine);
            currentLine += 15;
            return currentLine;
        }
        public int DrawLongString(ref PdfPage page, string header, PdfFixedDocument doc, Location location, AuditWrapper audit, string text, int currentLine, int width)
        {
            // The answer text is measured and drawn in this local 8-point regular Helvetica, not
            // in the bold fonts held as fields.
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions()
            {
                Brush = this.brush,
                Font = font
            };

            PdfStringLayoutOptions options = new PdfStringLayoutOptions()
            {
                HorizontalAlign = PdfStringHorizontalAlign.Justified,
                VerticalAlign = PdfStringVerticalAlign.Top,
                X = 120,
                Y = currentLine,
                Width = width,
            };
            // When the starting position is already at or below 695, drawing begins on a new page.
            if (currentLine >= 695) {
                currentLine = ContinueSection(ref page, header, doc, location, audit, currentLine);
            }

            int startIndex = 0; 
            int endIndex = text.Length;
            // Each pass finds the longest chunk that ends above 695. It first grows step in jumps
            // of 100 characters while the next jump still lies inside the text and fits. Then it
            // removes one character at a time until the chunk fits. Example: 250 characters with
            // plenty of room. Step goes 100, then 200, then 300, and stops because 300 is not less
            // than 250. endIndex is clamped to 250 and the whole text is drawn in one pass.
            do
            {
                endIndex = text.Length;
                int step =0;
                do
                {
                    step += 100;
                }
                while (startIndex + step < endIndex && PdfTextEngine.GetStringHeight(text.Substring(startIndex, step), sao.Font, width) + currentLine < 695);

                // The larger step lies past the end of the text, so the chunk is clamped to the
                // remaining characters.
                if (startIndex + step > endIndex)
                {
                    endIndex = text.Length;
                }
                else
                {
                    endIndex = startIndex + step;
                }
                // This shrink loop also trims the chunk when a 100-character step overshot the
                // available space.
                while (PdfTextEngine.GetStringHeight(text.Substring(startIndex, endIndex - startIndex), sao.Font, width) + currentLine >= 695)
                {
                    endIndex--;
                }
                options.Y = currentLine; 
                page.Graphics.DrawString(text.Substring(startIndex, endIndex - startIndex), sao, options);
                double newlineheight = PdfTextEngine.GetStringHeight(text.Substring(startIndex, endIndex - startIndex), sao.Font, width);
                // An empty answer draws one empty chunk and only advances by its measured height.
                currentLine += (int)newlineheight;
                if (endIndex < text.Length)
                {
                    currentLine = ContinueSection(ref page, header, doc, location, audit, currentLine);
                }
               
                startIndex = endIndex;
            } while (endIndex < text.Length);
            return currentLine;
        }

        /// <summary>
        /// Packs space-separated words into lines, adding a word while the current length plus the
        /// word's length stays below length. Each line keeps a trailing space. Example with "aa bb
        /// cc" and length 6: "aa " and then "aa bb " fit. "cc" would make 8, so "aa bb " is stored
        /// and "cc " starts a new line, giving two lines.
        /// </summary>
        public string[] SplitByLength(string text, int length)
        {
            List<string> lines = new List<string>();
            string[] words = text.Split(' ');
            string line = "";
            foreach (string word in words)
            {
                if (line.Length + word.Length < length)
                {
                    line = line + word + " ";
                }
                else
                {
                    lines.Add(line);
                    line = word + " ";
                }
            }
            // A final line that holds only whitespace is dropped.
            if (!string.IsNullOrWhiteSpace(line))
            {
                lines.Add(line);
            }
            return lines.ToArray();
        }

        private string FormatAnswer(string value)
        {
            string formatted = "";
            // Only the exact strings "True" and "False" are mapped. Any other value is returned as
            // is, and null comes back as null.
            switch (value)
            {
                case "True":
                    formatted = "Yes";
                    break;
                case "False":
                    formatted = "No";
                    break;
                default:
                    formatted = value;
                    break;
            }
            return formatted;
        }
       
    }
}
