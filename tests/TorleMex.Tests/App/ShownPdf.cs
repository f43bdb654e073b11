using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TorleMex.Tests.Reports;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>The PDF the app last handed to a viewer, as the screen reports its intent, read back with poppler.</summary>
    internal static class ShownPdf
    {
        /// <param name="fileName">The name the app saves the report under; null for a document saved under its id.</param>
        public static ReportPdf Read(string screen, string fileName = null)
        {
            var shown = Regex.Matches(screen, @"\[Intent: android\.intent\.action\.VIEW \S+ = (\S+) \(application/pdf\)\]").Select(m => m.Groups[1].Value).LastOrDefault();
            Assert.True(shown != null, screen);
            if (fileName != null)
                Assert.Equal(fileName, Path.GetFileName(shown));
            return ReportPdf.Read(new MemoryStream(File.ReadAllBytes(shown)));
        }
    }
}
