/*
 * Covers form fields, attachments, document JavaScript and actions, mostly by saving a document
 * and reopening it from the saved bytes so that each property is read back from the file. Some
 * checks render the saved file to pixels or read it with poppler. One test builds a file by hand
 * with OnePage, which numbers the given objects from 3 and writes their cross-reference offsets.
 * The rest set properties directly and check what each setter accepts or refuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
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
            // The flag is set before the import, so the test shows that filling a read-only field
            // by name still sets its value and keeps the flag.
            notes.ReadOnly = true;
            page.Fields.Add(technician);
            page.Fields.Add(notes);
            string xfdf = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><xfdf xmlns=\"http://ns.adobe.com/xfdf/\"><fields>"
                + "<field name=\"technician\"><value>J. Doe</value></field>"
                + "<field name=\"notes\"><value>Bait replaced</value></field></fields></xfdf>";

            // Both fields are already on the page, and the import matches each one by the name
            // attribute in the XFDF.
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
            // Payload is compared byte for byte, so the data must come back whole and at the same
            // length.
            Assert.Equal(data, reopened.FileAttachments[0].Payload);
        }

        [Fact]
        public void AttachmentDatesStoredInTheFileAreReadBackUnchanged()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfDocumentFileAttachment attachment = new PdfDocumentFileAttachment(new byte[] { 1, 2, 3 });
            attachment.FileName = "log.bin";
            attachment.CreationDate = new DateTime(2021, 4, 6, 8, 30, 0);
            attachment.ModifyDate = new DateTime(2022, 7, 9, 17, 45, 0);
            document.FileAttachments.Add(attachment);

            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            // The dates are compared exactly, to the minute, so the stored form must keep the
            // minutes and read back at the same clock time.
            Assert.Equal(new DateTime(2021, 4, 6, 8, 30, 0), reopened.FileAttachments[0].CreationDate);
            Assert.Equal(new DateTime(2022, 7, 9, 17, 45, 0), reopened.FileAttachments[0].ModifyDate);
        }

        [Fact]
        public void UnnamedJavaScriptBlockIsSavedBesideANamedOne()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.JavaScriptBlocks.Add(new PdfJavaScriptBlock("app.alert('named');") { Name = "zone" });
            // Added from a bare string, this block has no name, yet it must come back with a
            // non-empty one, as the NotEmpty check below asserts.
            document.JavaScriptBlocks.Add("app.alert('unnamed');");

            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            Assert.Equal(2, reopened.JavaScriptBlocks.Count);
            Assert.Equal("app.alert('named');", reopened.JavaScriptBlocks["zone"].SourceCode);
            // The reopened order is not assumed: the unnamed block is whichever of the two entries
            // is not the one stored under "zone".
            PdfJavaScriptBlock unnamed = reopened.JavaScriptBlocks[0] == reopened.JavaScriptBlocks["zone"] ? reopened.JavaScriptBlocks[1] : reopened.JavaScriptBlocks[0];
            Assert.NotEmpty(unnamed.Name);
            Assert.Equal("app.alert('unnamed');", unnamed.SourceCode);
        }

        [Fact]
        public void FlattenedAppearanceFillsItsRectAndCheckWidgetTakesOnlyARealExportValue()
        {
            // The appearance box (10, 10)-(60, 60) is half the size of the Rect (50, 50)-(150, 150).
            string form = "1 0 0 rg 10 10 50 50 re f";
            // Objects 3 to 6 are the page, an empty content stream, a Square annotation and its
            // form appearance; /Contents, /Annots and /AP refer to them by those numbers.
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(OnePage(
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] /Contents [4 0 R] /Annots [5 0 R] >>",
                "<< /Length 0 >>\nstream\n\nendstream",
                "<< /Type /Annot /Subtype /Square /Rect [50 50 150 150] /AP << /N 6 0 R >> >>",
                "<< /Type /XObject /Subtype /Form /BBox [10 10 60 60] /Length " + form.Length + " >>\nstream\n" + form + "\nendstream")));
            // Flattening draws the appearance into the page with its BBox mapped onto the Rect, so
            // the 50 pt red box is scaled to 100 pt and covers 50 to 150 on both axes.
            document.Pages[0].Annotations[0].Flatten();
            Func<int, int, byte[]> rgb = PdfTools.Rendered(PdfTools.WriteFile(PdfTools.Save(document)));
            PdfCheckWidget widget = new PdfCheckWidget();

            // Null and empty export values throw ArgumentException; "B" is then accepted and read
            // back unchanged.
            Assert.Throws<ArgumentException>(() => widget.ExportValue = null);
            Assert.Throws<ArgumentException>(() => widget.ExportValue = "");
            widget.ExportValue = "B";
            Assert.Equal("B", widget.ExportValue);
            // Points just inside three corners of the Rect are red and a point 5 pt left of it is
            // white, so the appearance fills the Rect and goes no further.
            Assert.Equal(new byte[] { 255, 0, 0 }, rgb(52, 52));
            Assert.Equal(new byte[] { 255, 0, 0 }, rgb(52, 147));
            Assert.Equal(new byte[] { 255, 0, 0 }, rgb(147, 147));
            Assert.Equal(new byte[] { 255, 255, 255 }, rgb(45, 100));
        }

        [Fact]
        public void OpenActionsKeepTheirShortenedScriptAndSubmittedFields()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfJavaScriptAction script = new PdfJavaScriptAction();
            script.Script = "app.alert('The service report has been opened; please check the bait stations.');";
            // The script is first set to a longer text and then replaced by a shorter one; the
            // saved action must hold only the later script.
            script.Script = "app.alert('Audit');";
            PdfSubmitFormAction submit = new PdfSubmitFormAction();
            submit.Fields = new List<string> { "technician" };
            // The submit action is attached as a follow-up through Actions, and it must come back
            // typed as a submit action with its field list.
            script.Actions = new PdfActionCollection { submit };
            document.OpenAction = script;

            PdfJavaScriptAction reopened = (PdfJavaScriptAction)new PdfFixedDocument(new MemoryStream(PdfTools.Save(document))).OpenAction;

            Assert.Equal("app.alert('Audit');", reopened.Script);
            Assert.Equal(new[] { "technician" }, ((PdfSubmitFormAction)reopened.Actions[0]).Fields);
        }

        [Fact]
        public void AFollowUpActionGivenAsOneDictionaryIsRead()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfJavaScriptAction script = new PdfJavaScriptAction();
            script.Script = "app.alert('Audit');";
            PdfSubmitFormAction submit = new PdfSubmitFormAction();
            submit.Fields = new List<string> { "technician" };
            // /Next may hold a single action dictionary instead of an array.
            script.CosAction["/Next"] = submit.CosAction;
            document.OpenAction = script;

            PdfAction reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document))).OpenAction;

            // Assert.Single requires the single dictionary to be read as a list of exactly one
            // action.
            Assert.Equal(new[] { "technician" }, ((PdfSubmitFormAction)Assert.Single(reopened.Actions)).Fields);
        }

        [Fact]
        public void ClearedInkAnnotationNoLongerShowsItsStroke()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfInkAnnotation ink = new PdfInkAnnotation();
            page.Annotations.Add(ink);
            ink.InkColor = new PdfRgbColor(255, 0, 0);
            ink.InkWidth = 6;
            ink.Points = new[] { new[] { new PdfPoint(50, 100), new PdfPoint(250, 100) } };

            // Clearing Points after the stroke was set must remove it, so the point midway along
            // the former 6 pt line renders white.
            ink.Points = null;
            Func<int, int, byte[]> rgb = PdfTools.Rendered(PdfTools.WriteFile(PdfTools.Save(document)));

            Assert.Equal(new byte[] { 255, 255, 255 }, rgb(150, 100));
        }

        [Fact]
        public void XmlExportWritesFieldsWhoseNamesAreNoXmlNames()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // The name starts with a digit and holds a space, so it cannot be an XML element name;
            // the export writes a field element that carries the real name in xfdf:original.
            PdfTextBoxField visit = new PdfTextBoxField("1st visit");
            visit.Value = "Monday";
            page.Fields.Add(visit);
            MemoryStream xml = new MemoryStream();

            document.Form.ExportData(xml, PdfFormDataFormat.XML, null);

            string exported = Encoding.UTF8.GetString(xml.ToArray());
            Assert.Contains("<field xfdf:original=\"1st visit\"", exported);
            Assert.Contains(">Monday</field>", exported);
        }

        [Fact]
        public void TypedTextReplacingASelectedItemIsKept()
        {
            PdfComboBoxField trap = new PdfComboBoxField("trap");
            trap.Items.Add(new PdfListItem("Glue board", "glue"));
            trap.Editable = true;
            // Value first holds the item's export value "glue" and then typed text that matches no
            // item; the editable combo box must keep the typed text.
            trap.Value = "glue";

            trap.Value = "Snap trap";

            Assert.Equal("Snap trap", trap.Value);
        }

        [Fact]
        public void CombTextWithoutMaxLengthIsDrawnAsPlainText()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfTextBoxField code = new PdfTextBoxField("code");
            page.Fields.Add(code);
            code.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 50, 200, 30);
            // Comb is set without a maximum length, so there is no cell count to divide the box
            // into; the value must still be drawn as text that poppler extracts.
            code.Comb = true;
            code.Value = "A12";

            string text = PdfTools.Poppler("pdftotext", PdfTools.WriteFile(PdfTools.Save(document)), "-");

            Assert.Contains("A12", text);
        }

        [Fact]
        public void AppearancesWithoutTextAreCompressedLikeThoseWithText()
        {
            // Without a font (and the combo box with nothing selected) only the border and
            // background are drawn.
            PdfPage page = new PdfFixedDocument().Pages.Add();
            // One widget each from a new combo box, list box and text box field.
            PdfFieldWidget[] widgets = { new PdfComboBoxField("trap").Widgets[0], new PdfListBoxField("bait").Widgets[0], new PdfTextBoxField("code").Widgets[0] };
            foreach (PdfFieldWidget widget in widgets)
            {
                page.Fields.Add(widget.Field);
                // With no font, the appearance holds only the border and background, the case this
                // test covers.
                widget.Font = null;
                widget.VisualRectangle = new PdfVisualRectangle(50, 50, 200, 30);
                widget.BorderColor = new PdfRgbColor(0, 0, 0);

                // The appearance read after these changes must name FlateDecode as its stream
                // filter.
                Assert.Equal(PdfNames.FlateDecode, widget.NormalAppearance.ContentStreamContainer[PdfNames.Filter]);
            }
        }

        /// <summary>
        /// A one-page PDF: a catalog, a page tree and the given objects, numbered from 3, the first
        /// being the page.
        /// </summary>
        private static byte[] OnePage(params string[] pageObjects)
        {
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            // Objects 1 and 2 are fixed as the catalog and the page tree, whose only kid is 3 0 R,
            // so the first given object must be the page.
            List<string> objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>" };
            objects.AddRange(pageObjects);
            // The table starts at object 0, the free head entry with generation 65535, so it has
            // one entry more than there are objects.
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Count; i++)
            {
                // Each entry holds the offset where its object starts, taken before the object is
                // appended and padded to ten digits. StringBuilder length equals the byte offset
                // only because all the text here is ASCII.
                xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            // startxref holds the offset of the xref keyword, taken before the table is appended.
            int start = pdf.Length;
            pdf.Append(xref).Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + start + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
