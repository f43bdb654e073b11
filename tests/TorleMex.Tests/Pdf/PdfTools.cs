using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Security;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Saving, reopening and checking PDF files for the library tests: the library's own reader,
    /// and Debian's poppler-utils (pdftotext, pdffonts, pdfinfo, pdftoppm) as an outside reader.
    /// </summary>
    internal static class PdfTools
    {
        internal static byte[] Save(PdfFixedDocument document, PdfSecurityHandler security = null)
        {
            MemoryStream output = new MemoryStream();
            if (security == null)
            {
                document.Save(output);
            }
            else
            {
                document.Save(output, security);
            }
            return output.ToArray();
        }

        internal static string PageText(PdfFixedDocument document, int page)
        {
            return Normalize(new PdfContentExtractor(document.Pages[page]).ExtractText());
        }

        internal static string Normalize(string text)
        {
            return string.Join(" ", text.Split(new[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries));
        }

        internal static string WriteFile(byte[] pdf)
        {
            string file = Path.Combine(Path.GetTempPath(), "pdf-rest-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(file, pdf);
            return file;
        }

        /// <summary>
        /// Runs a poppler tool on the file; returns standard output, or throws with its errors.
        /// </summary>
        internal static string Poppler(string tool, params string[] arguments)
        {
            var run = RunPoppler(tool, arguments);
            if (run.ExitCode != 0)
            {
                throw new InvalidOperationException(tool + " failed: " + run.Errors);
            }
            return run.Output;
        }

        /// <summary>
        /// Runs a poppler tool; gives its exit code, standard output and (trimmed) standard error.
        /// </summary>
        internal static (int ExitCode, string Output, string Errors) RunPoppler(string tool, params string[] arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(tool) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (string argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            using (Process process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output.Result, errors.Trim());
            }
        }

        /// <summary>
        /// The colours of the first page at (x, y) points from its top left, rendered by poppler at 72 dpi.
        /// </summary>
        internal static Func<int, int, byte[]> Rendered(string pdf)
        {
            string root = Path.Combine(Path.GetTempPath(), "pdf-rest-" + Guid.NewGuid().ToString("N"));
            PdfTools.Poppler("pdftoppm", "-r", "72", "-singlefile", pdf, root);
            byte[] ppm = File.ReadAllBytes(root + ".ppm");
            File.Delete(root + ".ppm");
            string[] header = Encoding.ASCII.GetString(ppm, 0, 20).Split(new[] { ' ', '\n' }, 4);
            int width = int.Parse(header[1]);
            int start = ppm.Length - width * int.Parse(header[2]) * 3;
            return (x, y) => new[] { ppm[start + (y * width + x) * 3], ppm[start + (y * width + x) * 3 + 1], ppm[start + (y * width + x) * 3 + 2] };
        }
    }
}
