namespace TorleMex.PDF
{
    using TorleMex.Mobile.Model;
    using TorleMex.Mobile.Model.Mobile;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Mivoza.Pdf;
    using Mivoza.Pdf.Graphics;

    public class ChartToPDF : ReportBase
    {
        private PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 1);
        private PdfBrush brush = new PdfBrush();
       
        private PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        private PdfStandardFont fontTitle = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 16);

        public ChartToPDF(byte[] dallanixLogo, byte[] torleMexLogo)
        {
            this.DallanixLogo = new PdfPngImage(new MemoryStream(dallanixLogo));
            this.TorleMexLogo = new PdfPngImage(new MemoryStream(torleMexLogo));
        }
        //_________________________________________________________________ 
        public void Generate(byte[] graph, string chartType, List<PestFind> pestFinds, MemoryStream pdf)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            //Chart
            int currentLine = 55;
            // The starting position is the value the header call returns, which replaces the
            // initial 55.
            currentLine = this.DrawHeaderAndFooter(ref page);
            // The graph bytes must hold a JPEG image.
            PdfJpegImage image = new PdfJpegImage(new MemoryStream(graph));
            DrawAndroidPieChartView(image, ref page, ref currentLine);
            if (chartType == "Catch" && pestFinds != null) {
                DrawPestCatchActivity(ref document, ref page, ref currentLine, new WeakReference<List<PestFind>>(pestFinds));
            }
           
            AddPageNumbers(document);
          
            document.Save(pdf);
        }

        public void DrawTitles(ref PdfPage page, ref int currentline, string title, string subtitle)
        {
            page.Graphics.DrawString(title, this.fontTitle, this.brush, 15, currentline);
            // The title takes 20 points and the subtitle 12, and both advances reach the caller
            // through ref.
            currentline += 20;
            page.Graphics.DrawString(subtitle, this.fontBold, this.brush, 25, currentline);
            currentline += 12;
        }
        public void DrawLegendView(PdfImage image, ref PdfPage page, int currentline)
        {
            page.Graphics.DrawImage(image, 450, currentline, 100, 25);
            currentline += 330;
        }
        public void DrawChartView(PdfImage image, ref PdfPage page, ref int currentline)
        {
            // The image is drawn 400 points high, but the position advances only 330.
            page.Graphics.DrawImage(image, 10, currentline, 600, 400);
            currentline += 330;
        }
        public void DrawPieLegendView(PdfImage image, ref PdfPage page, int currentline)
        {
            currentline += 70;
            page.Graphics.DrawImage(image, 40, currentline, 130, 260);
            currentline += 330;
        }
        public void DrawPieChartView(PdfImage image, ref PdfPage page, ref int currentline)
        {
            page.Graphics.DrawImage(image, 200, currentline, 475, 350);
            currentline += 330;
        }
        public void DrawAndroidPieChartView(PdfImage image, ref PdfPage page, ref int currentline)
        {
            // The height keeps the image's aspect ratio at full page width. For example, a 1224 ×
            // 900 image on a page 612 wide is drawn 450 high (612 / 1224 × 900). The position then
            // advances by the height the library reports as drawn.
            PdfSize size = page.Graphics.DrawImage(image, 0, currentline, page.Width, (int)(page.Width / image.Width * image.Height));
            currentline += (int)size.Height;
        }

        public void DrawPestCatchActivity(ref PdfFixedDocument doc, ref PdfPage page, ref int currentLine, WeakReference<List<PestFind>> weakPestFind)
        {
            List<PestFind> pestFinds;
            weakPestFind.TryGetTarget(out pestFinds);

            currentLine += 10;
            // Does this even fit on the page?
            if (currentLine >= 670) { 
                page = doc.Pages.Add(); 
                currentLine = this.DrawHeaderAndFooter(ref page);
            }
            page.Graphics.DrawLine(this.blackPen, 5, currentLine, 595, currentLine);

            foreach (var catchInd in pestFinds){
                currentLine += 10;
                page.Graphics.DrawString("Area: " + catchInd.SitePath, this.fontBold, this.brush, 55, currentLine);
                currentLine += 10;
                page.Graphics.DrawString("Device: " + catchInd.Device, this.fontBold, this.brush, 55, currentLine);
                currentLine += 10;
                page.Graphics.DrawString("Pest: " + catchInd.Pest, this.fontBold, this.brush, 55, currentLine);
                currentLine += 10;
                page.Graphics.DrawString("Quantity: " + catchInd.Quantity, this.fontBold, this.brush, 55, currentLine);
                currentLine += 10;
                page.Graphics.DrawString("Noted Date: " + catchInd.NotedDate, this.fontBold, this.brush, 55, currentLine);
                currentLine += 10;
                page.Graphics.DrawString("Noted By: " + catchInd.TechnicianName, this.fontBold, this.brush, 55, currentLine);
                currentLine += 20;
                page.Graphics.DrawLine(this.blackPen, 5, currentLine, 595, currentLine);
                currentLine += 10;

                // Does this even fit on the page?
                if (currentLine >= 670) { 
                    page = doc.Pages.Add();
                    currentLine = this.DrawHeaderAndFooter(ref page);
                }
            }
        }
    }
}
