using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// The standard security handlers: a document saved with a user password opens with that
    /// password only.
    /// </summary>
    public class PdfSecurityTests
    {
        private const string Secret = "Audit 2026 confidential";

        [Fact]
        public void UserPasswordOpensTheSavedPdfAndNothingElseDoes()
        {
            byte[] pdf = PdfTools.Save(Document(), new PdfAesSecurityHandler { UserPassword = "tech42", OwnerPassword = "owner-77" });

            PdfFixedDocument opened = new PdfFixedDocument(new MemoryStream(pdf), "tech42");

            Assert.Contains(Secret, PdfTools.PageText(opened, 0));
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(new MemoryStream(pdf), "wrong"));
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(new MemoryStream(pdf)));
        }

        [Theory]
        [InlineData("rc4", 40)]
        [InlineData("rc4", 128)]
        [InlineData("aes", 128)]
        [InlineData("aes", 256)]
        public void EachHandlerWritesAFileThatAnOutsideReaderDecrypts(string algorithm, int keySize)
        {
            PdfStandardSecurityHandler handler = algorithm == "rc4" ? (PdfStandardSecurityHandler)new PdfRc4SecurityHandler() : new PdfAesSecurityHandler();
            handler.KeySize = keySize;
            handler.UserPassword = "tech42";
            handler.OwnerPassword = "owner-77";
            string file = PdfTools.WriteFile(PdfTools.Save(Document(), handler));

            Assert.Contains(Secret, PdfTools.Normalize(PdfTools.Poppler("pdftotext", "-upw", "tech42", file, "-")));
            Assert.Throws<System.InvalidOperationException>(() => PdfTools.Poppler("pdftotext", "-upw", "wrong", file, "-"));
            Assert.Contains(Secret, PdfTools.PageText(new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(file)), "tech42"), 0));
        }

        [Fact]
        public void OwnerPasswordAlsoOpensTheDocument()
        {
            byte[] pdf = PdfTools.Save(Document(), new PdfRc4SecurityHandler { KeySize = 128, UserPassword = "tech42", OwnerPassword = "owner-77" });

            Assert.Contains(Secret, PdfTools.PageText(new PdfFixedDocument(new MemoryStream(pdf), "owner-77"), 0));
        }

        [Fact]
        public void UnencryptedMetadataNeedsA128BitKeyAndASecondSaveWithoutHandlerIsPlain()
        {
            Assert.Equal(40, new PdfRc4SecurityHandler { KeySize = 40, EncryptMetadata = true }.KeySize);
            PdfRc4SecurityHandler handler = new PdfRc4SecurityHandler { KeySize = 40, EncryptMetadata = false, UserPassword = "u" };
            PdfFixedDocument document = Document();

            string file = PdfTools.WriteFile(PdfTools.Save(document, handler));
            MemoryStream begun = new MemoryStream();
            document.BeginSave(begun);
            document.EndSave();
            PdfTools.Save(document, handler);
            byte[] plain = PdfTools.Save(document);

            Assert.Equal(128, handler.KeySize);
            Assert.Contains(Secret, PdfTools.Normalize(PdfTools.Poppler("pdftotext", "-upw", "u", file, "-")));
            Assert.Contains(Secret, PdfTools.PageText(new PdfFixedDocument(new MemoryStream(plain)), 0));
            Assert.Contains(Secret, PdfTools.PageText(new PdfFixedDocument(new MemoryStream(begun.ToArray())), 0));
        }

        private static PdfFixedDocument Document()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawString(Secret, new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 40, 40);
            return document;
        }
    }
}
