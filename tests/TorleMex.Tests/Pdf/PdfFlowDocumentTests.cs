using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Flow documents: formatted text flows from page to page.
    /// </summary>
    public class PdfFlowDocumentTests
    {
        [Fact]
        public void LongFormattedTextContinuesOnTheNextPages()
        {
            PdfFormattedContent content = new PdfFormattedContent();
            for (int i = 1; i <= 120; i++)
            {
                content.Paragraphs.Add(new PdfFormattedTextBlock("Station " + i + ": bait replaced, activity low, next check in four weeks.", new PdfStandardFont(PdfStandardFontFace.Helvetica, 11)));
            }
            PdfFlowDocument flow = new PdfFlowDocument();
            flow.AddContent(new PdfFlowTextContent(content));

            PdfFixedDocument document = flow.GetFixedDocument();
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            Assert.True(reopened.Pages.Count >= 2, "120 lines need more than one page");
            StringBuilder text = new StringBuilder();
            for (int p = 0; p < reopened.Pages.Count; p++)
            {
                text.Append(PdfTools.PageText(reopened, p)).Append(' ');
            }
            string all = text.ToString();
            for (int i = 1; i <= 120; i++)
            {
                Assert.Contains("Station " + i + ": bait replaced", all);
            }
        }
    }
}
