/*
 * Draws the shared parts of PDF report pages: a header with a logo, an address block and a
 * divider, a footer logo, page numbers and justified wrapped text. A caller calls a
 * DrawHeaderAndFooter overload for each new page and starts its own content at the returned y
 * value. AddPageNumbers prints the final page count, so it belongs after every page has been
 * added. The header methods draw the two logo properties, which the class never assigns itself, so
 * callers set them first.
 */
using System.Linq;

using TorleMex.Mobile.Model;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace TorleMex.PDF
{
        public class ReportBase
        {                    
            #region Fields
            
            /// <summary>
            /// These drawing resources are created once per instance and shared by every page drawn
            /// through it.
            /// </summary>
            private PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 1);
            private PdfBrush brush = new PdfBrush();
            private PdfPngImage cpnLogo;
            private PdfPngImage rtLogo;            
            private PdfStandardFont fontBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
            /// <summary>
            /// Protected so subclasses can draw body text in the same face and size; the bold font
            /// stays private to the headers.
            /// </summary>
            protected PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            #endregion
            
            #region Properties
            /// <summary>
            /// This backing image is drawn at the top-left of the header at 179 by 49 units.
            /// </summary>
            public PdfPngImage DallanixLogo { get { return cpnLogo; } set { cpnLogo = value; } }
            /// <summary>
            /// This backing image is drawn in the footer at x=468, y=760, at 132 by 20 units.
            /// </summary>
            public PdfPngImage TorleMexLogo { get { return rtLogo; } set { rtLogo = value; } }  
            #endregion

            #region Constructors
            
            public ReportBase()
            {                                            
            }

            #endregion 

            #region Methods
 
            /// <summary>
            /// Measures wrapped text at a given width, so a caller can reserve space before calling
            /// DrawLongText with the same width and font.
            /// </summary>
            public double GetTextHeight(string text, PdfFont font, double width)
            {
                return PdfTextEngine.GetStringHeight(text, font, width);
            }

            /// <summary>
            /// The brush and font parameters shadow the fields of the same names, so the caller
            /// chooses the styling; text is justified and wrapped within width, hanging down from
            /// y.
            /// </summary>
            public void DrawLongText(string text, PdfPage page, PdfBrush brush, PdfFont font, double x, double y, double width)
            {                                
                PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();

                appearance.Brush = brush;
                appearance.Font = font;

                PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
                layout.HorizontalAlign = PdfStringHorizontalAlign.Justified;
                layout.VerticalAlign = PdfStringVerticalAlign.Top;                
                layout.X = x;
                layout.Y = y;
                layout.Width = width;

                page.Graphics.DrawString(text, appearance, layout);
            }

            public void AddPageNumbers(PdfFixedDocument pdfDocument)
            {
                // Post-increment in the loop makes the first page read "Page 1 of N"; with 3 pages
                // the labels run 1 of 3, 2 of 3, 3 of 3.
                int position = 1;

                PdfStandardFont standardFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
                foreach (PdfPage page in pdfDocument.Pages)
                {
                    // The total is read on every iteration, so pages added after this call are
                    // neither numbered nor counted.
                    page.Graphics.DrawString("Page " + position++ + " of " + pdfDocument.Pages.Count.ToString(), standardFont, brush, 255, 767);                    
                }
            }

            /// <summary>
            /// The page is passed by ref but never reassigned here; the location supplies three
            /// address rows at x=450, y=5, 15 and 25.
            /// </summary>
            public int DrawHeaderAndFooter(ref PdfPage page, Location location)
            {
                //TOP BAR INFO

                page.Graphics.DrawImage(DallanixLogo, 0, 0, 179, 49);

                page.Graphics.DrawString(location.Name, fontBold, brush, 450, 5);
                page.Graphics.DrawString(location.StreetAddress1, fontBold, brush, 450, 15);                
                page.Graphics.DrawString(location.City + ", " + location.State + "  " + location.Zip, fontBold, brush, 450, 25);

                page.Graphics.DrawLine(blackPen, 5, 50, 595, 50);

                //FOOTER

                page.Graphics.DrawImage(TorleMexLogo, 468, 760, 132, 20);
                // The divider sits at y=50, so content starts 5 units below it.
                return 55; //return top of content area
            }

            public int DrawHeaderAndFooter(ref PdfPage page)
            {
                // forInvoice is false, so the null charge and tax are never read and this returns
                // 55.
                return DrawHeaderAndFooter(ref page, null, null, false);
            }

            public int DrawHeaderAndFooter(ref PdfPage page, decimal? serviceCharge, decimal? tax, bool forInvoice)
            {
                //TOP BAR INFO

                page.Graphics.DrawImage(DallanixLogo, 0, 0, 179, 49);

                page.Graphics.DrawString("Example Services", fontBold, brush, 450, 5);
                page.Graphics.DrawString("100 Example Street", fontBold, brush, 450, 15);
                page.Graphics.DrawString("Sampletown, ST  00000", fontBold, brush, 450, 25);
                page.Graphics.DrawString("800-555-0100", fontBold, brush, 450, 35);

                if (forInvoice)
                {
                    // Lifted nullable addition: if either value is null the total is null and
                    // prints blank, e.g. a charge of 10 with a null tax shows no total.
                    decimal? total = serviceCharge + tax;

                    page.Graphics.DrawString("Service Charge: $", fontBold, brush, 200, 50);
                    page.Graphics.DrawString(serviceCharge != null ? serviceCharge.Value.ToString() : "", fontBold, brush, 270, 50);

                    page.Graphics.DrawString("Tax: $", fontBold, brush, 330, 50);
                    page.Graphics.DrawString(tax != null ? tax.Value.ToString() : "", fontBold, brush, 355, 50);

                    page.Graphics.DrawString("Total: $", fontBold, brush, 410, 50);                    
                    page.Graphics.DrawString(total != null ? total.Value.ToString() : "", fontBold, brush, 445, 50);

                    // The invoice row occupies y=50, so the divider moves down to y=60.
                    page.Graphics.DrawLine(blackPen, 5, 60, 595, 60);
                }
                else
                {
                    page.Graphics.DrawLine(blackPen, 5, 50, 595, 50);
                }
                
                //FOOTER

                page.Graphics.DrawImage(TorleMexLogo, 468, 760, 132, 20);
                                                
                // Content top is 65 with the invoice row and 55 without. The divider is at
                // y=60 in the first case and y=50 in the second, so the first content line starts
                // 5 units below the line either way.
                if(forInvoice)
                    return 65; //return top of content area
                else
                    return 55;
            }            
            #endregion
        }
    }
