using System;
using System.IO;
using System.Text.RegularExpressions;
using TorleMex.Mobile.Model;
using TorleMex.Tests.Pdf;
using Xunit;

namespace TorleMex.Tests.Reports
{
    /// <summary>
    /// Saves a report's bytes to a file and reads it back with poppler: pdfinfo must accept it,
    /// pdftotext -layout gives its text (row by row) with runs of white space made single spaces,
    /// and pdfimages lists the images drawn.
    /// </summary>
    internal class ReportPdf
    {
        /// <summary>The logo every report takes twice, as PNG bytes like the views pass.</summary>
        public static readonly byte[] Logo = TestImages.Png(60, 20);

        public static Location Location()
        {
            return new Location { Number = "1001", Name = "Harbor Foods Plant", StreetAddress1 = "400 Harbor Way", City = "Springfield", State = "IL", Zip = "62701" };
        }

        public string File;
        public int Pages;
        public string Text;
        /// <summary>Images drawn, over all pages (pdfimages -list rows).</summary>
        public int Images;

        public static ReportPdf Read(MemoryStream report)
        {
            string folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "report.pdf");
            System.IO.File.WriteAllBytes(file, report.ToArray());

            string info = Run("pdfinfo", file);
            Match pages = Regex.Match(info, @"Pages:\s+(\d+)");
            Assert.True(pages.Success, info);
            return new ReportPdf
            {
                File = file,
                Pages = int.Parse(pages.Groups[1].Value),
                Text = Regex.Replace(Run("pdftotext", "-layout", file, "-"), @"\s+", " "),
                Images = Run("pdfimages", "-list", file).Trim().Split('\n').Length - 2,
            };
        }

        private static string Run(string tool, params string[] arguments)
        {
            var run = PdfTools.RunPoppler(tool, arguments);
            // poppler writes "Syntax Error" and the like to stderr for a damaged file.
            Assert.True(run.ExitCode == 0 && run.Errors == "", tool + ": " + run.Errors);
            return run.Output;
        }
    }
}
