using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Forms;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Form field flags and XFDF import; document file attachments.
    /// </summary>
    public class PdfFormsAndAttachmentsTests
    {
        [Fact]
        public void XfdfImportFillsFieldsByTheirFullNames()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfTextBoxField technician = new PdfTextBoxField("technician");
            PdfTextBoxField notes = new PdfTextBoxField("notes");
            notes.ReadOnly = true;
            page.Fields.Add(technician);
            page.Fields.Add(notes);
            string xfdf = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><xfdf xmlns=\"http://ns.adobe.com/xfdf/\"><fields>"
                + "<field name=\"technician\"><value>J. Doe</value></field>"
                + "<field name=\"notes\"><value>Bait replaced</value></field></fields></xfdf>";

            document.Form.ImportData(new MemoryStream(Encoding.UTF8.GetBytes(xfdf)), PdfFormDataFormat.XFDF);

            Assert.Equal("J. Doe", technician.Value);
            Assert.Equal("Bait replaced", notes.Value);
            Assert.True(notes.ReadOnly, "the read-only flag (bit 1 of /Ff) is kept");
            Assert.False(technician.ReadOnly);
        }

        [Fact]
        public void AttachedFileIsSavedAndReadBack()
        {
            byte[] data = Encoding.UTF8.GetBytes("device;threshold\n12;3\n");
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfDocumentFileAttachment attachment = new PdfDocumentFileAttachment(data);
            attachment.FileName = "thresholds.csv";
            attachment.Description = "Threshold export";
            attachment.MimeType = "text/csv";
            document.FileAttachments.Add(attachment);

            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            Assert.Equal(1, reopened.FileAttachments.Count);
            Assert.Equal("thresholds.csv", reopened.FileAttachments[0].FileName);
            Assert.Equal("Threshold export", reopened.FileAttachments[0].Description);
            Assert.Equal("text/csv", reopened.FileAttachments[0].MimeType);
            Assert.Equal(data, reopened.FileAttachments[0].Payload);
        }
    }
}
