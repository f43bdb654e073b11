/*
 * Builds a service report for one service request as a PDF document, then either saves it into a
 * stream or renders each page as a PNG image. The constructor keeps the request data, client,
 * location, status and raw signature images. GenerateInternal draws the sections from top to
 * bottom, passing the current page and a vertical position (currentLine, growing downward) by
 * reference through each Draw method. A method that runs out of room adds a page, redraws the
 * header, footer and its own column headings, and hands the new page back through its ref
 * parameter. The forInvoice flag widens the address block, changes the title and time format, and
 * leaves out the technician, condition and detail sections.
 */
namespace TorleMex.PDF
{
    using TorleMex.Mobile.Data.Models.Native1;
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
    using Mivoza.Pdf.Rendering;

    /// <summary>
    /// Draws every section of the report onto PdfPage graphics using fixed x coordinates, so its
    /// columns line up only while each section keeps the same x values in its header and detail
    /// methods. Header and footer drawing, page numbering, text measuring and long-text drawing
    /// come from ReportBase. The class stores the request state set in the constructor and reads it
    /// each time Generate runs.
    /// </summary>
    public class ServiceReport : ReportBase
    {
        /// <summary>
        /// Location printed in the address block. GenerateInternal wraps it in a WeakReference
        /// before passing it to DrawAddressSection.
        /// </summary>
        private Location _location;
        /// <summary>
        /// Source of almost every value in the report: numbers, charges and tax for the header, and
        /// every list that a section iterates.
        /// </summary>
        private ServiceRequestDetailV2 _serviceRequestDetail;
        /// <summary>
        /// Client whose number, name and billing address appear in the extra invoice column of the
        /// address block.
        /// </summary>
        private Client _client;
        /// <summary>
        /// Status text drawn beside the "Status:" label in the signature area.
        /// </summary>
        private string _status;
        /// <summary>
        /// Raw PNG bytes of the client signature, decoded only when the signature section is drawn;
        /// null leaves the box empty.
        /// </summary>
        private byte[] _clientBytes;
        /// <summary>
        /// Raw PNG bytes of the technician signature; null leaves the technician box empty.
        /// </summary>
        private byte[] _techBytes;
        /// <summary>
        /// 12-point font used only for the report title, so the title stands out from the 8-point
        /// body text.
        /// </summary>
        private PdfStandardFont fontMedium = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
        /// <summary>
        /// One-unit black pen for the section underlines and the signature box borders.
        /// </summary>
        private PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 1);
        /// <summary>
        /// Light gray pen for the separator drawn under each open or resolved condition, lighter
        /// than the black section rules.
        /// </summary>
        private PdfPen grayPen = new PdfPen(PdfRgbColor.LightGray, 1);
        /// <summary>
        /// Single brush shared by every string drawn in the report, directly or through the
        /// appearance options built in the detail methods.
        /// </summary>
        private PdfBrush brush = new PdfBrush();
        /// <summary>
        /// Regular 8-point font for column labels and the smaller detail text, such as summary
        /// counts and comments.
        /// </summary>
        private PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
        /// <summary>
        /// 6-point font used only for the rotated column labels in the pest summary header.
        /// </summary>
        private PdfStandardFont smallfont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 6);
        /// <summary>
        /// Bold 8-point font, the default for most headings and data rows.
        /// </summary>
        private PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);      

        /// <summary>
        /// Wraps both logo byte arrays in memory streams and decodes them as PNG at once, so
        /// invalid logo data fails here rather than while drawing. The signature arrays are only
        /// stored and are decoded later.
        /// </summary>
        public ServiceReport(byte[] dallanixLogo, byte[] torleMexLogo, Location location, Client client, ServiceRequestDetailV2 serviceRequestDetail, string status, byte[] clientBytes, byte[] techBytes)
        {
            DallanixLogo = new PdfPngImage(new MemoryStream(dallanixLogo));
            TorleMexLogo = new PdfPngImage(new MemoryStream(torleMexLogo));
            _location = location;
            _client = client;
            _serviceRequestDetail = serviceRequestDetail;
            _status = status;
            _clientBytes = clientBytes;
            _techBytes = techBytes;
        }

        /// <summary>
        /// Exposes the request number, for example to name the output, without giving out the whole
        /// detail object.
        /// </summary>
        public string ServiceRequestNumber { get { return _serviceRequestDetail.Number; } }

        /// <summary>
        /// Builds the document and rasterizes each page to PNG at 96 x 96 dpi, returning one byte
        /// array per page in page order. Each page gets a fresh MemoryStream, and ToArray copies
        /// its contents, so the entries do not share a buffer.
        /// </summary>
        public List<byte[]> Generate(bool forInvoice)
        {
            List<byte[]> retVal = new List<byte[]>();
            var pdf = GenerateInternal(_location, _serviceRequestDetail, _status, _clientBytes, _techBytes, forInvoice);
            foreach (var page in pdf.Pages)
            {
                var renderer = new PdfPageRenderer(page);
                MemoryStream ms = new MemoryStream();
                renderer.ConvertPageToImage(ms, Mivoza.Pdf.Rendering.PdfPageImageFormat.Png, new PdfRendererSettings(96, 96));
                retVal.Add(ms.ToArray());
            }
            return retVal;
        }

        /// <summary>
        /// Builds the same document as the image overload and writes it as PDF into the stream the
        /// caller supplies. The caller owns the stream and decides when to read or dispose it.
        /// </summary>
        public void Generate(MemoryStream pdfMS, bool forInvoice)
        {
            PdfFixedDocument doc = GenerateInternal(_location, _serviceRequestDetail, _status, _clientBytes, _techBytes, forInvoice);
            doc.Save(pdfMS);
        }

        /// <summary>
        /// Draws the full report by calling section methods in a fixed order. Each title method is
        /// followed by its detail method, with a 10-point gap added after most pairs. Because page
        /// and currentLine are passed by reference, a page added inside any section becomes the
        /// page that the following sections draw on. Page numbers are added last, once the page
        /// count is final.
        /// </summary>
        public PdfFixedDocument GenerateInternal (Location location, ServiceRequestDetailV2 serviceRequestDetail, 
            string status, byte[] clientBytes, byte[] techBytes, bool forInvoice)
        {
            PdfFixedDocument doc = new PdfFixedDocument();
            PdfPage page = doc.Pages.Add();

            // This starting value is replaced on the next line by whatever DrawHeaderAndFooter
            // returns as the first free line below the header.
            int currentLine = 55;

            currentLine = DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
            // The invoice form titles the report with the base number and base type. The normal
            // form uses the request number and its service type.
            if (forInvoice)
                DrawReportTitle(ref page, "Service Summary: " + serviceRequestDetail.BaseNumber, "Service Type: " + serviceRequestDetail.BaseType);
            else
                DrawReportTitle(ref page, "Service Summary: " + serviceRequestDetail.Number, "Service Type: " + serviceRequestDetail.ServiceType);
            currentLine += 10;

            // Location and service office are passed as weak references and read back with
            // TryGetTarget inside the method. The strong references held here keep them reachable
            // during the call.
            DrawAddressSection(ref page, ref currentLine, serviceRequestDetail, _client, new WeakReference<Location>(location), new WeakReference<ServiceOffice>(serviceRequestDetail.ServiceOffice), forInvoice);
            currentLine += 10;

            // The time and status values are drawn in a column to the right of the signature
            // boxes, so they need the y position from before the signature section moves
            // currentLine down. Example: starting at 300, the labels and values both end up at
            // 320, 330 and 340.
            int sigCurrentLine = currentLine;

            DrawSignatureAndTimeSection(ref page, ref currentLine,  clientBytes, techBytes,  serviceRequestDetail.Signatures.FirstOrDefault());

            // Works on its own copy of the start position. Its changes to sigCurrentLine are not
            // read again, so currentLine set by the signature section decides where the orders
            // section begins.
            DrawSignatureAndTimeSectionData(serviceRequestDetail.EventTimes, status, ref page, ref sigCurrentLine, forInvoice);

            currentLine += 10;

            DrawOrdersSection(ref page, ref currentLine,  new WeakReference<List<AssociatedOrders>>(serviceRequestDetail.AssociatedOrders), serviceRequestDetail.Number, serviceRequestDetail.ServiceType,forInvoice);
            currentLine += 10;

            // Technician licence rows appear only on the non-invoice report.
            if (!forInvoice)
            {
                DrawTechCertSection(ref page, ref currentLine);
                DrawTechCertSectionDetail(serviceRequestDetail.TechnicianDetails, ref page, ref currentLine);
                currentLine += 10;
            }

            DrawCommentsSection(ref page, ref currentLine);
            DrawCommentsSectionData(serviceRequestDetail.WorkOrders, ref page, ref currentLine);
            currentLine += 10;

            // These two calls check for page breaks themselves, at 750, before the heading and
            // before the rows. They can therefore replace both doc's page list and page.
            DrawApplicationSummarySection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
            DrawApplicationSummaryDetail(serviceRequestDetail.PesticideApplications,  ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
            currentLine += 10;

            // Open and resolved conditions are left out of the invoice form. Each detail method
            // starts a new page after a condition once the line reaches 700.
            if (!forInvoice)
            {
                DrawOpenConditionsSection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                DrawOpenConditionsSectionDetail(ref doc, ref page, serviceRequestDetail, ref currentLine, serviceRequestDetail.OpenConditions, forInvoice);
                currentLine += 10;

                DrawResolvedConditionsSection(ref page, ref currentLine);
                DrawResolvedConditionsSectionDetail(ref doc, ref page, serviceRequestDetail, ref currentLine, serviceRequestDetail.ResolvedConditions, forInvoice);
                currentLine += 10;
            }

            // DrawActivitySummarySection has no page-break check of its own. A new page is started
            // here when fewer than about 110 points remain, so the header and the first rows start
            // together.
            if (currentLine > 650)
            {
                page = doc.Pages.Add();
                DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                currentLine = 55;
            }

            DrawActivitySummarySection(ref page, ref currentLine);

            // The device summary fills the right-hand columns from the same starting y as the pest
            // rows on the left. It gets its own copy of the position so the two columns can grow
            // to different heights.
            int devCurrentLine = currentLine;

            DrawDeviceInspectionSummaryData(serviceRequestDetail.DeviceInspections, ref page, ref devCurrentLine);

            DrawActivitySummarySectionDetail(ref doc, ref page, serviceRequestDetail, ref currentLine, serviceRequestDetail.PestFinds, serviceRequestDetail.PestEvidence,
                serviceRequestDetail.PestSightings, forInvoice);

            // The next section must start below the taller of the two columns. Example: three pest
            // rows move currentLine by 30, while five device types plus the totals move
            // devCurrentLine by 52, so the larger value is kept.
            if (devCurrentLine > currentLine)
                currentLine = devCurrentLine;

            currentLine += 10;

            if (!forInvoice)
            {
                // The three detail sections below appear only on the non-invoice report. Each one
                // repeats its own heading after a page break.
                DrawAreaInspectionSection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                DrawAreaInspectionSectionDetail(ref doc, ref page, serviceRequestDetail, ref currentLine, serviceRequestDetail.SiteInspections, serviceRequestDetail.PestFinds, serviceRequestDetail.PestSightings, serviceRequestDetail.PestEvidence, forInvoice);
                currentLine += 10;

                DrawDeviceInspectionSection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                DrawDeviceInspectionSectionDetail(ref doc, ref page, serviceRequestDetail, ref currentLine, serviceRequestDetail.DeviceInspections, serviceRequestDetail.PestFinds, serviceRequestDetail.PestSightings, serviceRequestDetail.PestEvidence, forInvoice);
                currentLine += 10;

                DrawMaterialApplicationDetailSection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                DrawMaterialApplicationDetailSectionDetail(ref doc, ref page, serviceRequestDetail, ref currentLine, serviceRequestDetail.PesticideApplications, forInvoice);
            }

            // Runs after all sections have been drawn, so every page that any section added
            // receives a number.
            AddPageNumbers(doc);
            return doc;
        }

        /// <summary>
        /// Draws the Service Location and Service Center columns, with five lines each: heading,
        /// number, name, street and city line. In the invoice form a Client column is drawn at x =
        /// 25, and the other two columns shift 200 points right to make room. Each row advances
        /// currentLine by 10 and moves all columns together, so every column has the same number of
        /// rows. The location and service office are dereferenced without null checks.
        /// </summary>
        public void DrawAddressSection(ref PdfPage page, ref int currentLine, ServiceRequestDetailV2 serviceRequestDetail,
            Client client, WeakReference<Location> weakLocation, WeakReference<ServiceOffice> weakServiceOffice, bool forInvoice)
        {

            // Zero keeps the location at x = 25 and the center at x = 235. In the invoice form
            // they move to 225 and 435.
            int offset = 0;
            if (forInvoice)
            {
                offset = 200;
            }

            Location location;
            weakLocation.TryGetTarget(out location);
            ServiceOffice serviceOffice;
            weakServiceOffice.TryGetTarget(out serviceOffice);
            currentLine += 10;

            if (forInvoice)
                page.Graphics.DrawString("Client:", fontBold, brush, 25, currentLine);

            page.Graphics.DrawString("Service Location:", fontBold, brush, 25 + offset, currentLine);
            page.Graphics.DrawString("Service Center:", fontBold, brush, 235 + offset, currentLine);
            currentLine += 10;

            if (forInvoice)
                page.Graphics.DrawString(client.Number, fontBold, brush, 25, currentLine);

            // The store number is appended only when present. Example: location number 1001 with
            // store 42 prints "1001 Store#: 42". Without a store number it prints "1001".
            string storeStr = "";
            if (!string.IsNullOrWhiteSpace(location.StoreNumber))
                storeStr = string.Format(" Store#: {0}", location.StoreNumber);

            page.Graphics.DrawString(location.Number + storeStr, fontBold, brush, 25 + offset, currentLine);
            // The partner branch number is printed under Service Center when it has a value;
            // otherwise an empty string keeps the row in place.
            page.Graphics.DrawString(serviceRequestDetail.PartnerBranchNumber.HasValue ? serviceRequestDetail.PartnerBranchNumber.ToString() : "", fontBold, brush, 235 + offset, currentLine);
            currentLine += 10;

            if (forInvoice)
                page.Graphics.DrawString(client.Name, fontBold, brush, 25, currentLine);

            page.Graphics.DrawString(location.Name, fontBold, brush, 25 + offset, currentLine);
            // A null office name or address prints as empty. City, state and zip are joined
            // without such a check, so null parts become empty text around the literal ", ".
            page.Graphics.DrawString(serviceOffice.Name ?? "", fontBold, brush, 235 + offset, currentLine);
            currentLine += 10;

            if (forInvoice)
                page.Graphics.DrawString(client.BillingStreetAddress1, fontBold, brush, 25, currentLine);

            page.Graphics.DrawString(location.StreetAddress1, fontBold, brush, 25 + offset, currentLine);
            page.Graphics.DrawString(serviceOffice.Address ?? "", fontBold, brush, 235 + offset, currentLine);
            currentLine += 10;

            if (forInvoice)
                page.Graphics.DrawString(client.BillingCity + ", " + client.BillingState + "  " + client.BillingZip, fontBold, brush, 25, currentLine);

            page.Graphics.DrawString(location.City + ", " + location.State + "  " + location.Zip, fontBold, brush, 25 + offset, currentLine);
            page.Graphics.DrawString(serviceOffice.City + ", " + serviceOffice.State + "  " + serviceOffice.Zip, fontBold, brush, 235 + offset, currentLine);
        }

        /// <summary>
        /// Draws the labelled client and technician signature boxes, each 195 wide and 40 tall,
        /// with signature images scaled to fit inside the borders. It also draws the signer names
        /// below the boxes and the Time In, Time Out and Status labels at x = 445. The labels sit
        /// on the same rows that DrawSignatureAndTimeSectionData later fills at x = 495. On exit
        /// currentLine has moved 50 points, or 60 when a signature record exists, to leave room for
        /// the name line.
        /// </summary>
        public void DrawSignatureAndTimeSection(ref PdfPage page, ref int currentLine,
           byte[] clientSig, byte[] techSig, Signature signature)
        {

            PdfPngImage clientSigPdf = null;
            if (clientSig != null)
                clientSigPdf = new PdfPngImage(new MemoryStream(clientSig));

            PdfPngImage techSigPdf = null;
            if (techSig != null)
                techSigPdf = new PdfPngImage(new MemoryStream(techSig));

            currentLine += 10;

            page.Graphics.DrawString("Client Signature:", fontBold, brush, 25, currentLine);
            page.Graphics.DrawString("Technician Signature:", fontBold, brush, 235, currentLine);
            currentLine += 10;

            // sigStart and sigEnd keep the box's top and bottom fixed while currentLine moves on
            // for the time labels below.
            int sigStart = currentLine;
            int sigEnd = currentLine + 40;

            #region draw client and tech signatures

            page.Graphics.DrawLine(blackPen, 25, currentLine, 220, currentLine);
            page.Graphics.DrawLine(blackPen, 235, currentLine, 430, currentLine);
            page.Graphics.DrawLine(blackPen, 25, sigEnd, 220, sigEnd);
            page.Graphics.DrawLine(blackPen, 235, sigEnd, 430, sigEnd);

            // The image is inset one point from the top-left border and sized 193 x 38, so it sits
            // inside the 195 x 40 box without covering the lines.
            if (clientSigPdf != null)
                page.Graphics.DrawImage(clientSigPdf, 27, currentLine + 1, 193, 38);

            #endregion

            page.Graphics.DrawLine(blackPen, 25, sigStart, 25, sigEnd);
            page.Graphics.DrawLine(blackPen, 235, sigStart, 235, sigEnd);
            page.Graphics.DrawLine(blackPen, 220, sigStart, 220, sigEnd);
            page.Graphics.DrawLine(blackPen, 430, sigStart, 430, sigEnd);

            // Names come only from the first signature record that GenerateInternal passes. They
            // are placed 3 points below the boxes, under the matching box.
            if (signature != null)
            {
                page.Graphics.DrawString(string.Format("{0}", signature.PestPacClientName), fontBold, brush, 25, sigEnd + 3);
                page.Graphics.DrawString(string.Format("{0} ({1})", signature.TechnicianName, signature.TechnicianNumber), fontBold, brush, 237, sigEnd + 3);
            }

            // sigStart equals currentLine at this point, so the technician image lines up with the
            // client image.
            if (techSigPdf != null)
                page.Graphics.DrawImage(techSigPdf, 237, sigStart + 1, 193, 38);

            page.Graphics.DrawString("Time In:", fontBold, brush, 445, currentLine);
            currentLine += 10;
            page.Graphics.DrawString("Time Out:", fontBold, brush, 445, currentLine);
            currentLine += 10;
            page.Graphics.DrawString("Status:", fontBold, brush, 445, currentLine);
            currentLine += 10;

            // The name line drawn under the boxes needs extra room only when a signature record
            // exists.
            if (signature != null)
                currentLine += 10;


        }

        /// <summary>
        /// Fills the time and status values beside the labels. The start position is the one saved
        /// before the signature section, plus 20, which is the heading row and the gap the
        /// signature section adds before its first label. Time In is the earliest StartTime across
        /// all event times, and Time Out is the latest EndTime, so gaps between events are not
        /// shown. With no event times both values are left blank, but the status is still drawn.
        /// </summary>
        public void DrawSignatureAndTimeSectionData(List<EventTime> eventTimes, string status, ref PdfPage page, ref int currentLine, bool forInvoice)
        {
            int startCurrentLine = currentLine;
            startCurrentLine += 20;

            if (eventTimes != null && eventTimes.Count > 0)
            {
                // "g" is the current culture's short date and short time pattern. The invoice form
                // uses an explicit month/day/year pattern with seconds and AM/PM instead.
                string format = "g";
                if (forInvoice)
                    format = "MM/dd/yyyy hh:mm:ss tt";

                DateTime minTime = eventTimes.Min(t => t.StartTime);
                DateTime maxTime = eventTimes.Max(t => t.EndTime);

                page.Graphics.DrawString(minTime.ToString(format), fontBold, brush, 495, startCurrentLine);
                page.Graphics.DrawString(maxTime.ToString(format), fontBold, brush, 495, startCurrentLine + 10);

            }

            // The status goes two rows below the Time In row, skipping the Time Out row whether or
            // not times were drawn.
            startCurrentLine += 20;

            page.Graphics.DrawString(status, fontBold, brush, 495, startCurrentLine);
            currentLine += 10;
        }

        /// <summary>
        /// Lists the request's own number and type first, then each associated order indented 12
        /// points, one 10-point row per order. The associated list is read from the weak reference
        /// and then iterated, so this method requires its target to be a non-null list. An empty
        /// list draws only the parent row.
        /// </summary>
        public void DrawOrdersSection(ref PdfPage page, ref int currentLine, WeakReference<List<AssociatedOrders>> weakAssociated, string parentNumber, string parentType, bool forInvoice)
        {
            List<AssociatedOrders> associatedOrders;
            weakAssociated.TryGetTarget(out associatedOrders);

            currentLine += 10;

            // The extra caption gives the invoice form a heading above the column labels and uses
            // one more row.
            if (forInvoice)
            {
                page.Graphics.DrawString("Services Completed During Same Visit", fontBold, brush, 25, currentLine);
                currentLine += 10;
            }

            page.Graphics.DrawString("Order # / Invoice", fontBold, brush, 25, currentLine);
            page.Graphics.DrawString("Service Description", fontBold, brush, 125, currentLine);
            currentLine += 10;
            page.Graphics.DrawString(parentNumber, fontBold, brush, 25, currentLine);
            page.Graphics.DrawString(parentType, fontBold, brush, 125, currentLine);

            foreach (var associatedOrder in associatedOrders)
            {
                currentLine += 10;
                page.Graphics.DrawString(associatedOrder.Number, fontBold, brush, 37, currentLine);
                page.Graphics.DrawString(associatedOrder.ServiceType, fontBold, brush, 125, currentLine);
            }
        }

        /// <summary>
        /// Draws the title and subtitle at fixed positions near the top of the page, independent of
        /// currentLine. GenerateInternal calls it once, so only the first page carries the title.
        /// </summary>
        public void DrawReportTitle(ref PdfPage page, string title, string subTitile)
        {
            page.Graphics.DrawString(title, fontMedium, brush, 200, 5);
            page.Graphics.DrawString(subTitile, font, brush, 210, 20);
        }

        /// <summary>
        /// Draws the licence heading, five column labels and a rule. The x positions here (25, 132,
        /// 275, 325, 425) must match those used by DrawTechCertSectionDetail.
        /// </summary>
        public void DrawTechCertSection(ref PdfPage page, ref int currentLine)
        {
            currentLine += 10;

            page.Graphics.DrawString("License/Certifications", fontBold, brush, 5, currentLine);
            currentLine += 10;

            page.Graphics.DrawString("Technician Number", fontBold, brush, 25, currentLine);
            page.Graphics.DrawString("Name", fontBold, brush, 132, currentLine);
            page.Graphics.DrawString("State", fontBold, brush, 275, currentLine);
            page.Graphics.DrawString("Number", fontBold, brush, 325, currentLine);
            page.Graphics.DrawString("Description", fontBold, brush, 425, currentLine);
            currentLine += 10;

            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
        }

        /// <summary>
        /// Draws one 10-point row per technician detail. A null list draws nothing, and each null
        /// field prints "-". This method has no page-break check.
        /// </summary>
        public void DrawTechCertSectionDetail(List<TechnicianDetail> techDetails, ref PdfPage page, ref int currentLine)
        {
            if (techDetails != null)
            {
                // Three points of space keep the first row clear of the rule drawn by
                // DrawTechCertSection.
                currentLine = currentLine + 3;
                foreach (TechnicianDetail techDetail in techDetails)
                {
                    page.Graphics.DrawString(techDetail.TechnicianNumber ?? "-", fontBold, brush, 25, currentLine);
                    page.Graphics.DrawString(techDetail.TechnicianName ?? "-", fontBold, brush, 132, currentLine);
                    page.Graphics.DrawString(techDetail.CertificateState ?? "-", fontBold, brush, 275, currentLine);
                    page.Graphics.DrawString(techDetail.CertificateNumber ?? "-", fontBold, brush, 325, currentLine);
                    page.Graphics.DrawString(techDetail.CertificateDescription ?? "-", fontBold, brush, 425, currentLine);
                    currentLine += 10;
                }
            }
        }

        /// <summary>
        /// Draws the General Comments heading and a full-width rule. It leaves currentLine on the
        /// rule, and DrawCommentsSectionData moves down from there.
        /// </summary>
        public void DrawCommentsSection(ref PdfPage page, ref int currentLine)
        {
            currentLine += 10;
            page.Graphics.DrawString("General Comments", fontBold, brush, 5, currentLine);
            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
        }

        /// <summary>
        /// Prints each distinct, non-blank TechNotes value once, in first-seen order, wrapped to a
        /// 580-point width at x = 25. Each note moves currentLine down by its measured wrapped
        /// height, so the next note starts directly below. Example: three work orders whose notes
        /// are "A", "A" and blank print only "A". The work order list must be non-null.
        /// </summary>
        public void DrawCommentsSectionData(List<WorkOrder> wos, ref PdfPage page, ref int currentLine)
        {
            PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();
            appearanceOptions.Brush = brush;
            appearanceOptions.Font = fontBold;

            PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
            layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
            layoutOptions.X = 25;
            // This Y is overwritten inside the loop before any drawing, so the value here is never
            // used for output.
            layoutOptions.Y = currentLine;
            layoutOptions.Width = 580;

            currentLine += 2;

            foreach (string note in wos.Where(w => !string.IsNullOrWhiteSpace(w.TechNotes))
                .Select(s => s.TechNotes).Distinct())
            {
                layoutOptions.Y = currentLine;
                page.Graphics.DrawString(note, appearanceOptions, layoutOptions);
                // The height is measured with the same font and width used for drawing, so the
                // measured space matches the wrapped lines. The cast to int drops the fractional
                // part.
                currentLine += (int)PdfTextEngine.GetStringHeight(note, appearanceOptions.Font, layoutOptions.Width);
            }

        }

        /// <summary>
        /// Draws the Material Application Summary heading and its four column labels. If the line
        /// has reached 750, it first starts a new page below the header.
        /// DrawApplicationSummaryDetail also calls it to repeat the heading after a break.
        /// </summary>
        public void DrawApplicationSummarySection(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, bool forInvoice)
        {
            currentLine += 10;
            if (currentLine >= 750)
            {
                page = doc.Pages.Add();
                DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                currentLine = 55;
            }
            page.Graphics.DrawString("Material Application Summary", fontBold, brush, 5, currentLine);
            currentLine += 10;

            page.Graphics.DrawString("EPA/Reg #", fontBold, brush, 25, currentLine);
            page.Graphics.DrawString("Material Applied", fontBold, brush, 225, currentLine);
            page.Graphics.DrawString("Quantity", fontBold, brush, 500, currentLine);
            page.Graphics.DrawString("UOM", fontBold, brush, 550, currentLine);
            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
        }

        /// <summary>
        /// Combines the applications into one row per pair of EPA number and unit of measure,
        /// adding up their amounts. Example: 2 and 3 of one EPA number in "oz" give a single row of
        /// 5, while the same EPA number in "gal" gets its own row. Material text comes from the
        /// first application of each group. Rows keep first-seen order. A page break is checked
        /// only once, before the first row, so a long list is not split.
        /// </summary>
        public void DrawApplicationSummaryDetail(List<PesticideApplication> pa, ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, bool forInvoice)
        {
            List<PesticideApplicationSummary> paList = new List<PesticideApplicationSummary>();
            foreach (PesticideApplication p in pa)
            {
                // Matching uses ordinary string equality, so two null EPA numbers with the same
                // unit also form one group.
                PesticideApplicationSummary summary = paList.Where(s => s.EPANumber == p.EPANumber && s.UOM == p.UnitOfMeasure).FirstOrDefault();
                if (summary != null)
                {
                    summary.Quantity = summary.Quantity + p.Amount;
                }
                else
                {
                    paList.Add(new PesticideApplicationSummary
                    {
                        EPANumber = p.EPANumber,
                        Material = p.Material,
                        UOM = p.UnitOfMeasure,
                        Quantity = p.Amount
                    });
                }
            }
            currentLine += 2;
            if (currentLine >= 750)
            {
                page = doc.Pages.Add();
                DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                currentLine = 55;
                // The heading is repeated on the new page. The extra 10 matches the spacing
                // GenerateInternal leaves before the rows.
                DrawApplicationSummarySection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                currentLine += 10;
            }
            foreach (PesticideApplicationSummary p in paList)
            {
                // Null EPA, material or unit cells are left empty. The quantity is always printed
                // because it is a value type.
                if (p.EPANumber != null)
                    page.Graphics.DrawString(p.EPANumber, fontBold, brush, 25, currentLine);
                if (p.Material != null)
                    page.Graphics.DrawString(p.Material, fontBold, brush, 225, currentLine);
                page.Graphics.DrawString(p.Quantity.ToString(), fontBold, brush, 500, currentLine);
                if (p.UOM != null)
                    page.Graphics.DrawString(p.UOM, fontBold, brush, 550, currentLine);

                currentLine += 10;
            }
        }

        /// <summary>
        /// Draws the two-row Open Conditions column headings. Customer/Resolved and Opened/Last
        /// Insp are split over two lines, so the first row uses the saved customerStartCurrentLine.
        /// A new page is started first when the line has reached 720, leaving room for the heading
        /// and at least one condition.
        /// </summary>
        public void DrawOpenConditionsSection(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, bool forInvoice)
        {        
            if (currentLine >= 720)
            {
                page = doc.Pages.Add();
                DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                currentLine = 55;
            }
            currentLine += 10;
            int customerStartCurrentLine = currentLine;

            page.Graphics.DrawString("Open Conditions", fontBold, brush, 5, currentLine);
            currentLine += 10;
            page.Graphics.DrawString("Area/Device", fontBold, brush, 25, currentLine);
            page.Graphics.DrawString("Customer", fontBold, brush, 475, customerStartCurrentLine);
            page.Graphics.DrawString("Resolved", fontBold, brush, 475, currentLine);
            page.Graphics.DrawString("Opened /", fontBold, brush, 530, customerStartCurrentLine);
            page.Graphics.DrawString("Last Insp", fontBold, brush, 530, currentLine);
            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
            currentLine = currentLine + 2;
        }

        /// <summary>
        /// Draws each open condition as a block. The site path goes on the first row, with the
        /// opened date at x = 530, the last-inspected date 10 below it, and a Y/N flag at x = 490.
        /// Below that come the wrapped condition text and, when present, the recommended action and
        /// the comment, all 460 wide at x = 40. A gray separator closes the block. A new page is
        /// checked only after a whole block is drawn, so a block is never split across pages.
        /// </summary>
        public void DrawOpenConditionsSectionDetail(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, List<SRCondition> open, bool forInvoice)
        {
            PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();
            appearanceOptions.Brush = brush;
            appearanceOptions.Font = fontBold;

            if (open != null)
            {
                foreach (var condition in open)
                {
                    page.Graphics.DrawString(condition.SitePath, fontBold, brush, 25, currentLine);
                    page.Graphics.DrawString(condition.InspectionDateTime.ToString("MM/dd/yyyy"), fontBold, brush, 530, currentLine);
                    page.Graphics.DrawString(condition.LastInspected.ToString("MM/dd/yyyy"), fontBold, brush, 530, currentLine + 10);

                    // A null IsCustomerResolved prints "N", the same as false.
                    page.Graphics.DrawString((condition.IsCustomerResolved.HasValue && condition.IsCustomerResolved.Value ? "Y" : "N"), fontBold, brush, 490, currentLine);

                    PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                    layoutOptions.X = 40;
                    layoutOptions.Y = currentLine + 10;
                    layoutOptions.Width = 460;
                    page.Graphics.DrawString("Condition: " + condition.Description, appearanceOptions, layoutOptions);
                    double height = PdfTextEngine.GetStringHeight("Condition: " + condition.Description, appearanceOptions.Font, 460);
                    // The description starts 10 points below the block's first row, so the advance
                    // is its height plus 13: 10 for that offset and 3 for spacing.
                    currentLine = currentLine + (int)height + 13;

                    if (!string.IsNullOrWhiteSpace(condition.RecommendedAction))
                    {
                        layoutOptions.X = 40;
                        layoutOptions.Y = currentLine;
                        layoutOptions.Width = 460;
                        page.Graphics.DrawString("Recommended Action: " + condition.RecommendedAction, appearanceOptions, layoutOptions);
                        height = PdfTextEngine.GetStringHeight("Recommended Action: " + condition.RecommendedAction, appearanceOptions.Font, 460);
                        currentLine = currentLine + (int)height + 3;
                    }
                    if (!string.IsNullOrWhiteSpace(condition.Comment))
                    {
                        layoutOptions.X = 40;
                        layoutOptions.Y = currentLine;
                        layoutOptions.Width = 460;
                        page.Graphics.DrawString("Comment: " + condition.Comment, appearanceOptions, layoutOptions);
                        height = PdfTextEngine.GetStringHeight("Comment: " + condition.Comment, appearanceOptions.Font, 460);
                        currentLine = currentLine + (int)height + 10;
                    }

                    // The separator drops 2 points across the width of the page, from currentLine
                    // on the left to currentLine + 2 on the right.
                    page.Graphics.DrawLine(grayPen, 27, currentLine, 595, currentLine + 2);
                    currentLine = currentLine + 3;

                    // After the break the headings are redrawn, and 10 more points are added
                    // before the next block.
                    if (currentLine >= 700)
                    {
                        page = doc.Pages.Add();
                        DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                        currentLine = 55;
                        DrawOpenConditionsSection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                        currentLine += 10;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the heading and column labels for conditions resolved on this visit. The resolved
        /// date column is at x = 560. There is no page-break check here;
        /// DrawResolvedConditionsSectionDetail calls it again after its own breaks.
        /// </summary>
        public void DrawResolvedConditionsSection(ref PdfPage page, ref int currentLine)
        {
            currentLine += 10;
            page.Graphics.DrawString("Conditions Resolved This Visit", fontBold, brush, 5, currentLine);
            currentLine += 10;
            page.Graphics.DrawString("Area/Device", fontBold, brush, 25, currentLine);
            page.Graphics.DrawString("Resolved", fontBold, brush, 560, currentLine);
            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
            currentLine = currentLine + 2;
        }

        /// <summary>
        /// Uses the same block layout and break rule as the open-condition detail, but shows only
        /// the resolved date in the right column. Every condition in the list must have a
        /// ResolvedDate, because reading .Value on a null date throws InvalidOperationException.
        /// </summary>
        public void DrawResolvedConditionsSectionDetail(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, List<SRCondition> resolved, bool forInvoice)
        {
            PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();
            appearanceOptions.Brush = brush;
            appearanceOptions.Font = fontBold;

            if (resolved != null)
            {
                foreach (var condition in resolved)
                {
                    page.Graphics.DrawString(condition.SitePath, fontBold, brush, 25, currentLine);
                    page.Graphics.DrawString(condition.ResolvedDate.Value.ToString("MM/dd/yyyy"), fontBold, brush, 560, currentLine);

                    PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                    layoutOptions.X = 40;
                    layoutOptions.Y = currentLine + 10;
                    layoutOptions.Width = 460;
                    page.Graphics.DrawString("Condition: " + condition.Description, appearanceOptions, layoutOptions);
                    double height = PdfTextEngine.GetStringHeight("Condition: " + condition.Description, appearanceOptions.Font, 460);
                    currentLine = currentLine + (int)height + 13;

                    if (!string.IsNullOrWhiteSpace(condition.RecommendedAction))
                    {
                        layoutOptions.X = 40;
                        layoutOptions.Y = currentLine;
                        layoutOptions.Width = 460;
                        page.Graphics.DrawString("Recommended Action: " + condition.RecommendedAction, appearanceOptions, layoutOptions);
                        height = PdfTextEngine.GetStringHeight("Recommended Action: " + condition.RecommendedAction, appearanceOptions.Font, 460);
                        currentLine = currentLine + (int)height + 3;
                    }
                    if (!string.IsNullOrWhiteSpace(condition.Comment))
                    {
                        layoutOptions.X = 40;
                        layoutOptions.Y = currentLine;
                        layoutOptions.Width = 460;
                        page.Graphics.DrawString("Comment: " + condition.Comment, appearanceOptions, layoutOptions);
                        height = PdfTextEngine.GetStringHeight("Comment: " + condition.Comment, appearanceOptions.Font, 460);
                        currentLine = currentLine + (int)height + 10;
                    }

                    page.Graphics.DrawLine(grayPen, 27, currentLine, 595, currentLine + 2);
                    currentLine = currentLine + 3;

                    if (currentLine >= 700)
                    {
                        page = doc.Pages.Add();
                        DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                        currentLine = 55;
                        DrawResolvedConditionsSection(ref page, ref currentLine);
                        currentLine += 10;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the shared header of two side-by-side tables: pest totals on the left (x 25 to
        /// 170) and device totals on the right (x 225 to 595), each with its own rule. It adds 20
        /// before the heading, and GenerateInternal calls it on a fresh page, so the header is
        /// never drawn flush against the page header.
        /// </summary>
        public void DrawActivitySummarySection(ref PdfPage page, ref int currentLine)
        {
            currentLine = currentLine + 20;
            page.Graphics.DrawString("Pest Summary", fontBold, brush, 5, currentLine);
            page.Graphics.DrawString("Device Summary", fontBold, brush, 225, currentLine);
            page.Graphics.DrawString("With", font, brush, 325, currentLine);
            page.Graphics.DrawString("Without ", font, brush, 365, currentLine);
            page.Graphics.DrawString("Total", font, brush, 410, currentLine);
            page.Graphics.DrawString("Device Exceptions", fontBold, brush, 500, currentLine);
            currentLine += 10;

            page.Graphics.DrawString("Pest Activity", font, brush, 25, currentLine);

            // The four pest count labels are rotated 45 degrees in the 6-point font so they fit
            // over narrow columns between x = 110 and 160. Only X changes between the labels, so
            // they share one baseline.
            PdfStringLayoutOptions options = new PdfStringLayoutOptions();
            options.Rotation = 45;
            options.X = 110;
            options.Y = currentLine;
            PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();
            appearanceOptions.Font = smallfont;
            appearanceOptions.Brush = brush;

            page.Graphics.DrawString("Sighting", appearanceOptions, options);
            options.X = 130;
            page.Graphics.DrawString("Evidence", appearanceOptions, options);
            options.X = 140;
            page.Graphics.DrawString("(Noted Count)", appearanceOptions, options);
            options.X = 160;
            page.Graphics.DrawString("Caught", appearanceOptions, options);

            page.Graphics.DrawString("Device Type", font, brush, 225, currentLine);
            page.Graphics.DrawString("Activity", font, brush, 325, currentLine);
            page.Graphics.DrawString("Activity", font, brush, 365, currentLine);
            page.Graphics.DrawString("Inspected", font, brush, 410, currentLine);
            page.Graphics.DrawString("Replaced", font, brush, 480, currentLine);
            page.Graphics.DrawString("Removed", font, brush, 520, currentLine);
            page.Graphics.DrawString("Skipped", font, brush, 560, currentLine);

            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 170, currentLine);
            page.Graphics.DrawLine(blackPen, 225, currentLine, 595, currentLine);
            currentLine = currentLine + 2;
        }

        /// <summary>
        /// Writes one row per distinct non-null device type, sorted by type. Columns are
        /// inspections with "Activity", "No Activity" inspections not skipped, inspections not
        /// skipped, replaced, removed and skipped. It then draws a totals row counted over the
        /// whole list, so inspections with a null type are included in the totals but have no row.
        /// Example: two Activity traps and one skipped No Activity trap give 2, 0, 2, 0, 0 and 1
        /// for that type. Activity is compared as exact strings, so other spellings are left out of
        /// both activity columns.
        /// </summary>
        public void DrawDeviceInspectionSummaryData(List<DeviceInspection> insp, ref PdfPage page, ref int currentLine)
        {
            foreach (var device in insp.OrderBy(o => o.DeviceType).Select(i => i.DeviceType).Distinct())
            {
                if (device != null)
                {
                    page.Graphics.DrawString(device, font, brush, 225, currentLine);
                    page.Graphics.DrawString(insp.Where(a => a.DeviceType == device && a.Activity == "Activity").Count().ToString(), font, brush, 325, currentLine);
                    page.Graphics.DrawString(insp.Where(a => a.DeviceType == device && a.Activity == "No Activity" && !a.Skipped).Count().ToString(), font, brush, 365, currentLine);
                    page.Graphics.DrawString(insp.Where(a => a.DeviceType == device && !a.Skipped).Count().ToString(), font, brush, 410, currentLine);
                    page.Graphics.DrawString(insp.Where(a => a.DeviceType == device && a.Replaced).Count().ToString(), font, brush, 480, currentLine);
                    page.Graphics.DrawString(insp.Where(a => a.DeviceType == device && a.Removed).Count().ToString(), font, brush, 520, currentLine);
                    page.Graphics.DrawString(insp.Where(a => a.DeviceType == device && a.Skipped).Count().ToString(), font, brush, 560, currentLine);


                    currentLine += 10;
                }
            }
            page.Graphics.DrawLine(blackPen, 225, currentLine, 595, currentLine);
            currentLine = currentLine + 2;
            page.Graphics.DrawString("Totals", font, brush, 225, currentLine);
            page.Graphics.DrawString(insp.Where(a => a.Activity == "Activity").Count().ToString(), font, brush, 325, currentLine);
            page.Graphics.DrawString(insp.Where(a => a.Activity == "No Activity").Count().ToString(), font, brush, 365, currentLine);
            page.Graphics.DrawString(insp.Count().ToString(), font, brush, 410, currentLine);
            page.Graphics.DrawString(insp.Where(a => a.Replaced).Count().ToString(), font, brush, 480, currentLine);
            page.Graphics.DrawString(insp.Where(a => a.Removed).Count().ToString(), font, brush, 520, currentLine);
            page.Graphics.DrawString(insp.Where(a => a.Skipped).Count().ToString(), font, brush, 560, currentLine);
        }

        /// <summary>
        /// Lists each pest name found in finds, evidence or sightings once, in that order of
        /// source. For each it shows the summed sighting quantity at x = 112, the count of evidence
        /// records at x = 135, and the summed find quantity at x = 162, matching the rotated
        /// labels. Null names are skipped. All three lists must be non-null.
        /// </summary>
        public void DrawActivitySummarySectionDetail(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, List<PestFind> pf, List<PestEvidence> pe, List<PestSighting> ps, bool forInvoice)
        {
            List<string> pestTypes = pf.Select(i => i.Pest).Distinct().ToList();
            pestTypes.AddRange(pe.Select(i => i.Pest).Distinct().ToList());
            pestTypes.AddRange(ps.Select(i => i.Pest).Distinct().ToList());
            foreach (string device in pestTypes.Distinct().ToList())
            {
                if (device != null)
                {
                    string pestDesc = device;
                    // Names longer than 20 characters are cut to their first 20 characters
                    // followed by "..", so they stay left of the count columns. Example: a
                    // 25-character name prints 20 characters plus "..".
                    if (device.Length > 20)
                    {
                        pestDesc = device.Substring(0, 20);
                        pestDesc += "..";
                    }
                    page.Graphics.DrawString(pestDesc, font, brush, 25, currentLine);
                    page.Graphics.DrawString(ps.Where(l => l.Pest == device).Select(s => s.Quantity).Sum().ToString(), font, brush, 112, currentLine);
                    page.Graphics.DrawString(pe.Where(l => l.Pest == device).Count().ToString(), font, brush, 135, currentLine);
                    page.Graphics.DrawString(pf.Where(l => l.Pest == device).Select(s => s.Quantity).Sum().ToString(), font, brush, 162, currentLine);
                    currentLine += 10;

                    // After a break the summary header is drawn again on the new page.
                    if (currentLine > 760)
                    {
                        // The break threshold of 760 is lower than the 750 used elsewhere, which
                        // lets this list run further down the page.
                        page = doc.Pages.Add();
                        DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                        currentLine = 55;
                        DrawActivitySummarySection(ref page, ref currentLine);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the Area Inspections Detail heading, the findings legend and the Area/Time labels
        /// with a rule. It starts a new page first when the line has reached 720, so the heading is
        /// not left alone at the bottom of the page.
        /// </summary>
        public void DrawAreaInspectionSection(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, bool forInvoice)
        {
            if (currentLine >= 720)
            {
                page = doc.Pages.Add();
                DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                currentLine = 55;
            }
            currentLine += 10;
            page.Graphics.DrawString("Area Inspections Detail", fontBold, brush, 5, currentLine);
            currentLine += 20;

            page.Graphics.DrawString("Findings Legend: C = Capture; S = Sighting; E = Evidence", font, brush, 25, currentLine);
            currentLine += 10;

            page.Graphics.DrawString("Area", fontBold, brush, 25, currentLine);
            page.Graphics.DrawString("Time", fontBold, brush, 560, currentLine);
            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
        }

        /// <summary>
        /// Lists site inspections in order of inspection time. The area name and its time are drawn
        /// only when SitePath differs from the previous row, so repeated visits to the same area
        /// appear under one name. Each row shows site-level findings only: records with an empty
        /// DeviceId whose SiteId equals the inspection's. An inspection without a SiteId shows
        /// none. Findings are joined with "; " as "pest - quantity C" for captures, "pest -
        /// quantity S" for sightings and "pest - evidence E" for evidence, and wrapped to 290
        /// points at x = 240.
        /// </summary>
        public void DrawAreaInspectionSectionDetail(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, List<SiteInspection> ins, List<PestFind> pf, List<PestSighting> sightings, List<PestEvidence> evidence, bool forInvoice)
        {
            PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();
            appearanceOptions.Brush = brush;
            appearanceOptions.Font = font;

            PdfStringAppearanceOptions headerAppOptions = new PdfStringAppearanceOptions();
            headerAppOptions.Brush = brush;
            headerAppOptions.Font = fontBold;

            // The empty string stands for "no area printed yet", so the first inspection always
            // prints its area.
            string area = "";
            currentLine += 10;

            foreach (SiteInspection dev in ins.OrderBy(s => s.InspectionDate))
            {
                if (area != dev.SitePath)
                {
                    page.Graphics.DrawString(dev.SitePath, fontBold, brush, 25, currentLine);
                    page.Graphics.DrawString(dev.InspectionDate.ToString("h:mm tt"), fontBold, brush, 540, currentLine);
                    area = dev.SitePath;
                }
                string finding = "";
                if (pf != null)
                {
                    var pests = pf.Where(w => w.DeviceId == Guid.Empty && (dev.SiteId.HasValue ? w.SiteId == dev.SiteId.Value : false));
                    if (pests.Count() > 0)
                        finding = pests.Select(s => s.Pest + " - " + s.Quantity.ToString() + " C").Aggregate((a, b) => a + "; " + b);
                }

                if (sightings != null)
                {
                    var s = sightings.Where(w => w.DeviceId == Guid.Empty && (dev.SiteId.HasValue ? w.SiteId == dev.SiteId.Value : false));
                    if (s.Count() > 0)
                    {
                        if (finding != "") finding += "; ";
                        finding += s.Select(s1 => s1.Pest + " - " + s1.Quantity.ToString() + " S").Aggregate((a, b) => a + "; " + b);
                    }
                }

                if (evidence != null)
                {
                    var ev = evidence.Where(w => w.DeviceId == Guid.Empty && (dev.SiteId.HasValue ? w.SiteId == dev.SiteId.Value : false));
                    if (ev.Count() > 0)
                    {
                        if (finding != "") finding += "; ";
                        finding += ev.Select(s1 => s1.Pest + " - " + s1.Evidence + " E").Aggregate((a, b) => a + "; " + b);
                    }
                }

                PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
                layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                layoutOptions.X = 240;
                layoutOptions.Y = currentLine;
                layoutOptions.Width = 290;

                page.Graphics.DrawString(finding, headerAppOptions, layoutOptions);
                double height = PdfTextEngine.GetStringHeight(finding, headerAppOptions.Font, 290);

                // Each row takes at least 10 points even when there are no findings, because an
                // empty string measures with little or no height.
                currentLine = currentLine + (int)Math.Max((int)height + 2, 10);

                if (!string.IsNullOrWhiteSpace(dev.Comment))
                {
                    string commentStr = "Comment: " + dev.Comment;
                    double height2 = GetTextHeight(commentStr, font, 515) + 2;
                    DrawLongText(commentStr, page, brush, font, 35, currentLine, 515);
                    currentLine += (int)height2;
                }

                // Here DrawHeaderAndFooter's return value sets the start line instead of the fixed
                // 55 used elsewhere. The repeated heading may then add a further page if that line
                // is already at 720 or more.
                if (currentLine >= 750)
                {
                    page = doc.Pages.Add();
                    currentLine = DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                    DrawAreaInspectionSection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                    currentLine = currentLine + 10;
                }
            }
        }

        /// <summary>
        /// Draws the Device Inspections Detail heading, legend and four column labels. A page break
        /// starts at 680, earlier than the 720 used by the area section, because this heading is
        /// taller. It also handles a null request detail by passing zero charge and tax to the
        /// header.
        /// </summary>
        public void DrawDeviceInspectionSection(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, bool forInvoice)
        {
            if (currentLine >= 680)
            {
                page = doc.Pages.Add();
                if (serviceRequestDetail != null)
                    DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                else
                    DrawHeaderAndFooter(ref page, 0m, 0m, forInvoice);
                currentLine = 55;
            }
            currentLine = currentLine + 10;
            page.Graphics.DrawString("Device Inspections Detail", fontBold, brush, 5, currentLine);
            currentLine = currentLine + 20;

            page.Graphics.DrawString("Findings Legend: C = Capture; S = Sighting; E = Evidence", font, brush, 25, currentLine);
            currentLine = currentLine + 10;


            page.Graphics.DrawString("Device Name", fontBold, brush, 25, currentLine);
            page.Graphics.DrawString("Device Type", fontBold, brush, 100, currentLine);
            page.Graphics.DrawString("Findings", fontBold, brush, 240, currentLine);
            page.Graphics.DrawString("Time", fontBold, brush, 560, currentLine);
            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
        }

        /// <summary>
        /// Lists device inspections grouped by SitePath and ordered by time within each path. A
        /// path row is drawn when the path changes, followed by one row per device with name and
        /// type at x = 75. Findings at x = 240 are all capture, sighting and evidence records whose
        /// DeviceId matches the inspection. Each row ends with the inspection time at x = 540 and,
        /// when Comment is not null, the comment wrapped at x = 85.
        /// </summary>
        public void DrawDeviceInspectionSectionDetail(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, List<DeviceInspection> ins, List<PestFind> pf, List<PestSighting> sightings, List<PestEvidence> evidence, bool forInvoice)
        {
            PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();
            appearanceOptions.Brush = brush;
            appearanceOptions.Font = font;

            PdfStringAppearanceOptions headerAppOptions = new PdfStringAppearanceOptions();
            headerAppOptions.Brush = brush;
            headerAppOptions.Font = fontBold;

            // As in the area detail, the empty string means "no path printed yet", so the first
            // device always starts with its path row.
            string area = "";
            currentLine = currentLine + 10;

            foreach (DeviceInspection dev in ins.OrderBy(s => s.SitePath).ThenBy(t => t.InspectionDate))
            {
                if (area != dev.SitePath)
                {
                    page.Graphics.DrawString(dev.SitePath, fontBold, brush, 25, currentLine);
                    currentLine = currentLine + 10;
                    area = dev.SitePath;
                }

                page.Graphics.DrawString(dev.DeviceName + " " + dev.DeviceType, fontBold, brush, 75, currentLine);
                string finding = "";
                if (pf != null)
                {

                    var pests = pf.Where(w => w.DeviceId == dev.DeviceId);
                    if (pests.Count() > 0)
                        finding = pests.Select(s => s.Pest + " - " + s.Quantity.ToString() + " C").Aggregate((a, b) => a + "; " + b);
                }

                if (sightings != null)
                {
                    var s = sightings.Where(w => w.DeviceId == dev.DeviceId);
                    if (s.Count() > 0)
                    {
                        if (finding != "") finding += "; ";
                        finding += s.Select(s1 => s1.Pest + " - " + s1.Quantity.ToString() + " S").Aggregate((a, b) => a + "; " + b);
                    }
                }

                if (evidence != null)
                {
                    var ev = evidence.Where(w => w.DeviceId == dev.DeviceId);
                    if (ev.Count() > 0)
                    {
                        if (finding != "") finding += "; ";
                        finding += ev.Select(s1 => s1.Pest + " - " + s1.Evidence + " E").Aggregate((a, b) => a + "; " + b);
                    }
                }

                PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
                layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                layoutOptions.X = 240;
                layoutOptions.Y = currentLine;
                layoutOptions.Width = 290;
                string sigStr = "";
                // The status prefix is chosen in order, and later checks override earlier ones.
                // Removed gives "Removed - activity", Replaced overrides it, and Skipped overrides
                // both with "Inaccessible". Example: a device both replaced and skipped shows
                // "Inaccessible". The colon and spacing are added only when there are findings to
                // follow.
                if (dev.Removed || dev.Replaced || dev.Skipped)
                {
                    if (dev.Removed)
                    {
                        sigStr = "Removed - " + dev.Activity;
                    }
                    if (dev.Replaced)
                    {
                        sigStr = "Replaced - " + dev.Activity;
                    }

                    if (dev.Skipped)
                    {
                        sigStr = "Inaccessible";
                    }
                    sigStr += !string.IsNullOrWhiteSpace(finding) ? ":     " : "";
                }
                else
                    sigStr = dev.Activity + (!string.IsNullOrWhiteSpace(finding) ? ":     " : "");
                page.Graphics.DrawString(sigStr + finding, headerAppOptions, layoutOptions);
                double height = PdfTextEngine.GetStringHeight(sigStr + finding, headerAppOptions.Font, 290);
                page.Graphics.DrawString(dev.InspectionDate.ToString("h:mm tt"), fontBold, brush, 540, currentLine);
                // Only the wrapped findings text decides the row height. The name and time are
                // single-line strings on the same row.
                currentLine = currentLine + (int)height + 2;


                // Unlike the area detail, the check here is only for null. An empty comment is
                // still drawn and measured.
                if (dev.Comment != null)
                {
                    PdfStringLayoutOptions layoutOptions2 = new PdfStringLayoutOptions();
                    layoutOptions2.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    layoutOptions2.VerticalAlign = PdfStringVerticalAlign.Top;
                    layoutOptions2.X = 85;
                    layoutOptions2.Y = currentLine;
                    layoutOptions2.Width = 475;

                    page.Graphics.DrawString(dev.Comment, appearanceOptions, layoutOptions2);
                    double height2 = PdfTextEngine.GetStringHeight(dev.Comment, appearanceOptions.Font, 475);
                    currentLine = currentLine + (int)height2;
                }

                // The break is checked after each device row. The heading is redrawn and 10 points
                // added, matching the gap after the first heading.
                if (currentLine >= 750)
                {
                    page = doc.Pages.Add();
                    DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                    currentLine = 55;
                    DrawDeviceInspectionSection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                    currentLine = currentLine + 10;
                }
            }
        }

        /// <summary>
        /// Draws the Material Application Detail heading and a two-row header. Material Applied
        /// above Lot # and Active Ingredient above AI Concentration share a column, so the upper
        /// labels use the saved currentLineLabelStart. A new page is started first when the line
        /// has reached 690. It ends 4 points below the rule, where the first group starts.
        /// </summary>
        public void DrawMaterialApplicationDetailSection(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, bool forInvoice)
        {
            if (currentLine >= 690)
            {
                page = doc.Pages.Add();
                DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                currentLine = 55;
            }
            currentLine += 10;
            page.Graphics.DrawString("Material Application Detail", fontBold, brush, 5, currentLine);
            currentLine += 10;
            int currentLineLabelStart = currentLine;

            currentLine += 10;

            page.Graphics.DrawString("EPA #", font, brush, 25, currentLine);
            page.Graphics.DrawString("Material Applied", font, brush, 120, currentLineLabelStart);
            page.Graphics.DrawString("Lot #", font, brush, 120, currentLine);
            page.Graphics.DrawString("Active Ingredient", font, brush, 260, currentLineLabelStart);
            page.Graphics.DrawString("AI Concentration", font, brush, 260, currentLine);
            page.Graphics.DrawString("Application Method", font, brush, 460, currentLine);
            currentLine += 10;
            page.Graphics.DrawLine(blackPen, 25, currentLine, 595, currentLine);
            currentLine += 4;
        }

        /// <summary>
        /// Prints applications sorted by SortGroup1, SortGroup2 and SortGroup3. Each new SortGroup1
        /// value starts a block with the EPA number, material, active ingredient and method, then
        /// lot number and dosage. Each new SortGroup2 value adds a target-pest line and a sub-table
        /// header. Every application then adds one row with area/device, amount and unit, applier
        /// and time, plus an optional comment. The list must be non-null.
        /// </summary>
        public void DrawMaterialApplicationDetailSectionDetail(ref PdfFixedDocument doc, ref PdfPage page, ServiceRequestDetailV2 serviceRequestDetail, ref int currentLine, List<PesticideApplication> apps, bool forInvoice)
        {
            // "~````" is a sentinel meaning no header has been drawn yet. Any real group value
            // that differs from it forces the matching header to be drawn.
            string sortGroup1Header = "~````";
            string sortGroup2Header = "~````";

            foreach (PesticideApplication app in apps.OrderBy(o1 => o1.SortGroup1).ThenBy(o2 => o2.SortGroup2).ThenBy(o3 => o3.SortGroup3))
            {
                if (sortGroup1Header != app.SortGroup1)
                {
                    // Blocks after the first are separated by 20 points. The first block, and the
                    // first block after a page break, gets no extra gap.
                    if (sortGroup1Header != "~````")
                    {
                        currentLine += 20;
                    }

                    sortGroup1Header = app.SortGroup1;
                    // Resetting the second-level marker makes the target-pest line and sub-table
                    // header repeat inside each new SortGroup1 block, even if SortGroup2 is
                    // unchanged.
                    sortGroup2Header = "~````";

                    double epaHeight = GetTextHeight((app.EPANumber != null ? app.EPANumber : ""), fontBold, 90);
                    double materialHeight = GetTextHeight(app.Material, fontBold, 125);
                    double aiHeight = GetTextHeight((string.IsNullOrWhiteSpace(app.ActiveIngredient) ? "-" : app.ActiveIngredient), font, 210);
                    double methodHeight = GetTextHeight((app.ApplicationMethod ?? "-"), font, 125);

                    // The four columns wrap separately, so the row advances by the tallest of
                    // them. Example: heights 10, 20, 10 and 30 move currentLine down 30.
                    double maxHeight = Max(new double[] { epaHeight, materialHeight, aiHeight, methodHeight });

                    DrawLongText((app.EPANumber != null ? app.EPANumber : ""), page, brush, fontBold, 25, currentLine, 90);
                    DrawLongText(app.Material, page, brush, fontBold, 120, currentLine, 130);
                    DrawLongText((string.IsNullOrWhiteSpace(app.ActiveIngredient) ? "-" : app.ActiveIngredient), page, brush, font, 260, currentLine, 210);
                    DrawLongText((app.ApplicationMethod ?? "-"), page, brush, font, 460, currentLine, 125);

                    currentLine += (int)maxHeight;

                    double lotHeight = GetTextHeight((app.LotNumber ?? ""), font, 125);
                    DrawLongText((app.LotNumber ?? "-"), page, brush, font, 120, currentLine, 130);
                    page.Graphics.DrawString((app.Dosage).ToString(), font, brush, 260, currentLine);
                    // The lot and dosage line takes at least 10 points even when the measured lot
                    // text is shorter.
                    currentLine += (int)Math.Max(lotHeight, 10);
                }

                if (sortGroup2Header != app.SortGroup2)
                {
                    sortGroup2Header = app.SortGroup2;
                    if (app.TargetPests == null || app.TargetPests.Count < 1)
                    {
                        page.Graphics.DrawString("Target Pest:   -", font, brush, 55, currentLine);
                        currentLine += 10;
                    }
                    else
                    {
                        // Target pests are joined with ", " into one line wrapped to 545 points.
                        // An empty or null list prints "-" on a single 10-point line.
                        string targetPestStr = "Target Pest:   " + app.TargetPests.Aggregate((b, c) => b + ", " + c);
                        double targetPestHeight = GetTextHeight(targetPestStr, font, 545) + 2;
                        DrawLongText(targetPestStr, page, brush, font, 55, currentLine, 545);
                        currentLine = currentLine + (int)targetPestHeight;
                    }


                    page.Graphics.DrawString("Area/Device Name", font, brush, 70, currentLine);
                    page.Graphics.DrawString("Finished Quantity", font, brush, 300, currentLine);
                    page.Graphics.DrawString("Technician Name", font, brush, 400, currentLine);
                    page.Graphics.DrawString("Time", font, brush, 540, currentLine);
                    currentLine += 10;
                    page.Graphics.DrawLine(blackPen, 70, currentLine, 595, currentLine);
                    currentLine += 4;
                }
                // The device name is appended after " / " only when present. Example: path
                // "Kitchen" with device "T1" prints "Kitchen / T1".
                string contextVal = app.SitePath + (string.IsNullOrWhiteSpace(app.Device) ? "" : " / " + app.Device);
                double contextValHeight = GetTextHeight(contextVal, font, 220) + 2;

                DrawLongText(contextVal, page, brush, font, 70, currentLine, 220);

                page.Graphics.DrawString(app.Amount.ToString() + " " + app.UnitOfMeasure, font, brush, 300, currentLine);
                page.Graphics.DrawString(app.AppliedBy, font, brush, 400, currentLine);
                page.Graphics.DrawString(app.AppliedDate.ToString("h:mm tt"), font, brush, 540, currentLine);

                currentLine += (int)Math.Max(10, contextValHeight);


                if (!string.IsNullOrWhiteSpace(app.Comments))
                {
                    string comment = "Comment: " + app.Comments;
                    double commentHeight = GetTextHeight(comment, font, 525) + 2;
                    DrawLongText(comment, page, brush, font, 75, currentLine, 525);
                    currentLine = currentLine + (int)commentHeight;
                }

                // Both sentinels are reset after a break, so the next application redraws its
                // block and sub-table headers on the new page, and the 20-point gap is skipped.
                if (currentLine >= 690)
                {
                    sortGroup1Header = "~````";
                    sortGroup2Header = "~````";
                    page = doc.Pages.Add();
                    DrawHeaderAndFooter(ref page, serviceRequestDetail.ServiceCharge, serviceRequestDetail.Tax, forInvoice);
                    currentLine = 55;
                    DrawMaterialApplicationDetailSection(ref doc, ref page, serviceRequestDetail, ref currentLine, forInvoice);
                }
            }
        }

        /// <summary>
        /// Returns the largest value in the array, or double.MinValue for an empty array.
        /// </summary>
        private double Max(double[] vals)
        {
            double val = double.MinValue;
            foreach (double d in vals)
                val = Math.Max(val, d);

            return val;
        }

        public void DrawConditionAreaInfo(string conditionArea, ref PdfPage page, ref int currentLine)
        {
        }

        /// <summary>
        /// Splits text at single spaces and greedily packs words into chunks while the chunk's
        /// length plus the next word's length stays below length. Every chunk keeps a trailing
        /// space. Example: "aa bb cc" with length 6 gives "aa bb " and "cc ", because 6 + 2 is not
        /// below 6. If the first word alone reaches the limit, an empty first chunk is added before
        /// it.
        /// </summary>
        public string[] SplitByLength(string text, int length)
        {
            List<string> retVal = new List<string>();
            string[] testArray = text.Split(new Char[] { ' ' });
            string newStr = "";
            foreach (string temp in testArray)
            {
                if (newStr.Length + temp.Length < length)
                {
                    newStr = newStr + temp + " ";
                }
                else
                {
                    retVal.Add(newStr);
                    newStr = temp + " ";
                }
            }
            // The last chunk is added only if it has visible text, so text ending in spaces does
            // not add a blank chunk.
            if (!string.IsNullOrWhiteSpace(newStr))
            {
                retVal.Add(newStr);
            }

            return retVal.ToArray();
        }
    }
}
