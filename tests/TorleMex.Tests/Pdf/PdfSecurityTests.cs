/*
 * Saves a one-page document through the RC4 and AES standard security handlers and opens the
 * results with the library and with poppler's pdftotext, checking which passwords open them. Other
 * tests cover the key size when metadata stays unencrypted, a later save without a handler, a file
 * encrypted by hand with a 56-bit RC4 key, and a content stream whose reads return short pieces.
 * Document draws Secret on a page, and Rc4 is the plain RC4 cipher used to build the hand-made
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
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
        /// <summary>
        /// Searched for in the extracted text, where it only appears if decryption worked.
        /// </summary>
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
            // Both handlers share the PdfStandardSecurityHandler base, so key size and passwords
            // are set the same way.
            PdfStandardSecurityHandler handler = algorithm == "rc4" ? (PdfStandardSecurityHandler)new PdfRc4SecurityHandler() : new PdfAesSecurityHandler();
            handler.KeySize = keySize;
            handler.UserPassword = "tech42";
            handler.OwnerPassword = "owner-77";
            string file = PdfTools.WriteFile(PdfTools.Save(Document(), handler));

            Assert.Contains(Secret, PdfTools.Normalize(PdfTools.Poppler("pdftotext", "-upw", "tech42", file, "-")));
            // The assertion expects PdfTools.Poppler to throw InvalidOperationException when
            // pdftotext rejects the password.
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
            // With EncryptMetadata true a 40-bit key is kept.
            Assert.Equal(40, new PdfRc4SecurityHandler { KeySize = 40, EncryptMetadata = true }.KeySize);
            PdfRc4SecurityHandler handler = new PdfRc4SecurityHandler { KeySize = 40, EncryptMetadata = false, UserPassword = "u" };
            PdfFixedDocument document = Document();

            string file = PdfTools.WriteFile(PdfTools.Save(document, handler));
            MemoryStream begun = new MemoryStream();
            // BeginSave and EndSave without a handler write a copy that opens below with no
            // password.
            document.BeginSave(begun);
            document.EndSave();
            PdfTools.Save(document, handler);
            // After a save with the handler, a save without one must be plain again, so the
            // handler does not stay on the document.
            byte[] plain = PdfTools.Save(document);

            // Leaving metadata unencrypted with KeySize 40 ends with KeySize 128 on the handler.
            Assert.Equal(128, handler.KeySize);
            Assert.Contains(Secret, PdfTools.Normalize(PdfTools.Poppler("pdftotext", "-upw", "u", file, "-")));
            Assert.Contains(Secret, PdfTools.PageText(new PdfFixedDocument(new MemoryStream(plain)), 0));
            Assert.Contains(Secret, PdfTools.PageText(new PdfFixedDocument(new MemoryStream(begun.ToArray())), 0));
        }

        [Fact]
        public void AnRc4FileWithA56BitKeyOpens()
        {
            // Made as another writer would: V2/R3, empty user password, /Length 56 (a 7-byte key).
            byte[] pad = Convert.FromHexString("28BF4E5E4E758A4164004E56FFFA01082E2E00B6D0683E802F0CA9FE6453697A");
            byte[] owner = new byte[32], id = new byte[16];
            // The file key is MD5 of pad, the 32-byte O value, P -4 as the four bytes BitConverter
            // gives and the 16-byte ID; 50 more rounds rehash only the first 7 bytes.
            byte[] key = MD5.HashData(pad.Concat(owner).Concat(BitConverter.GetBytes(-4)).Concat(id).ToArray());
            for (int i = 0; i < 50; i++)
            {
                key = MD5.HashData(key.Take(7).ToArray());
            }
            key = key.Take(7).ToArray();
            // The U value starts as MD5 of pad and the ID, then passes through RC4 20 times, pass
            // i using each key byte XORed with i, for i from 0 to 19.
            byte[] user = MD5.HashData(pad.Concat(id).ToArray());
            for (int i = 0; i < 20; i++)
            {
                user = Rc4(key.Select(b => (byte)(b ^ i)).ToArray(), user);
            }
            // Each object gets its own key: the 7-byte key plus object number 4 in three bytes and
            // generation 0 in two, hashed and cut to 7 + 5 = 12 bytes.
            byte[] content = Rc4(MD5.HashData(key.Concat(new byte[] { 4, 0, 0, 0, 0 }).ToArray()).Take(12).ToArray(),
                Encoding.ASCII.GetBytes("BT /F1 12 Tf 40 700 Td (" + Secret + ") Tj ET"));
            // objects[i] becomes object i + 1, so the Encrypt dictionary is object 6; its /U is
            // the 16 computed bytes and then 16 zero bytes, and /Length 56 gives the 7-byte key.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + content.Length + " >>\nstream\n" + Encoding.Latin1.GetString(content) + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Filter /Standard /V 2 /R 3 /Length 56 /P -4 /O <" + Convert.ToHexString(owner) + "> /U <" + Convert.ToHexString(user) + Convert.ToHexString(new byte[16]) + "> >>"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            // Each xref entry is 20 characters: a 10-digit offset, the generation, the type and
            // the line end; entry 0 heads the free list.
            StringBuilder xref = new StringBuilder("xref\n0 7\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                // String lengths serve as byte offsets because Latin1 writes one byte per
                // character.
                xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            string ids = "<" + Convert.ToHexString(id) + ">";
            // startxref takes the length before the xref text is appended, which is where that
            // section starts.
            pdf.Append(xref + "trailer\n<< /Size 7 /Root 1 0 R /Encrypt 6 0 R /ID [" + ids + ids + "] >>\nstartxref\n" + pdf.Length + "\n%%EOF\n");

            // No password is given, matching the empty user password.
            Assert.Contains(Secret, PdfTools.PageText(new PdfFixedDocument(new MemoryStream(Encoding.Latin1.GetBytes(pdf.ToString()))), 0));
        }

        [Fact]
        public void AesEncryptsAStreamThatReadsInShortPiecesWhole()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfFormXObject form = new PdfFormXObject(300, 40);
            form.Graphics.DrawString(Secret, new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 0, 10);
            PdfCosStream stream = (PdfCosStream)form.ContentStreamContainer;
            // The form's content stream is swapped for one that returns at most 10 bytes per Read,
            // so the saved text is complete only if encryption reads the stream to its end.
            stream.InternalStream = new ShortReadStream(stream.Stream);
            document.Pages.Add().Graphics.DrawFormXObject(form, 40, 40, 300, 40);

            byte[] pdf = PdfTools.Save(document, new PdfAesSecurityHandler { UserPassword = "tech42" });

            Assert.Contains(Secret, PdfTools.PageText(new PdfFixedDocument(new MemoryStream(pdf), "tech42"), 0));
        }

        /// <summary>
        /// Returns at most 10 bytes a read, as a decompressing stream may.
        /// </summary>
        private class ShortReadStream : PdfBlockStream
        {
            public ShortReadStream(byte[] data) : base(data)
            {
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Caps every request at 10 bytes and returns whatever the base reads.
                return base.Read(buffer, offset, Math.Min(count, 10));
            }
        }

        private static byte[] Rc4(byte[] key, byte[] data)
        {
            // Key scheduling: s starts as 0 to 255 and is shuffled by the key, which repeats as
            // often as needed.
            byte[] s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 255;
                (s[i], s[j]) = (s[j], s[i]);
            }
            byte[] result = new byte[data.Length];
            // Each output byte XORs the data with the next keystream byte, so running Rc4 twice
            // with one key restores the input.
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                (s[i], s[j]) = (s[j], s[i]);
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
            }
            return result;
        }

        private static PdfFixedDocument Document()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawString(Secret, new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 40, 40);
            return document;
        }
    }
}
