/*
 * Tests the document screens of location "1001". Each kind lists the server's documents, View
 * shows one as a PDF, and Download all keeps a kind's files in the phone's data directory. The
 * kept files let View work after the server's list for that kind is emptied. KeptDocuments counts
 * the PDFs in the location's documents folder.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TorleMex.Tests.App
{
    [Collection("LOGBOOK_BASE_URI")]
    public class DocumentsTests
    {
        /// <summary>
        /// Same digits as AuditsTests.Harbor, with underscores in place of hyphens.
        /// </summary>
        const string Harbor = "2fc10053_7aa6_5542_bf0e_a6f5069156d0";

        static string[] KeptDocuments(AppSession app)
        {
            // The folder is "FF" plus the id under Documents. A missing folder means no document
            // is kept, so an empty array is returned.
            var folder = Path.Combine(app.Phone.DataDirectory, "Documents", "FF" + Harbor);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf") : new string[0];
        }

        [Fact]
        public void EachKindListsTheServersDocumentsAndViewOpensOne()
        {
            using (var app = new AppSession())
            {
                ServiceOrdersTests.OpenLogbook(app);
                app.Do("tap showLocationDocuments");

                var program = app.Do("tap showProgramDocuments");
                Assert.Contains("[0] Service Schedule | service-schedule.pdf", program);
                Assert.Contains("[1] Program Plan | pest-program-plan.pdf", program);
                // View is disabled before a row is picked.
                Assert.Contains("Button #viewDocument \"View\" (disabled)", program);
                // The PDF is shown under a file name that differs from the listed one.
                var schedule = ShownPdf.Read(app.Do("pick list Service Schedule", "tap viewDocument"), "8dea12ad-78db-56c4-b6d1-fd058be13dfc.pdf");
                Assert.Contains("Monthly interior and exterior service", schedule.Text);
                app.Do("tap goBack");

                Assert.Contains("[0] QA Assessment | qa-assessment.pdf", app.Do("tap showAssesmentDocuments"));
                app.Do("tap goBack");
                var chemical = app.Do("tap showChemicalDocuments");
                Assert.Contains("MvxListView #list (3 items)", chemical);
                Assert.Contains("sds-rodentguard-blocks.pdf", chemical);
                app.Do("tap goBack");
                Assert.Contains("[1] Applicator license | license-carl-moss.pdf", app.Do("tap showEmployeeDocuments"));
                // After four lists and one view, only the viewed document is on the phone, so
                // listing alone keeps no file.
                Assert.Single(KeptDocuments(app));
            }
        }

        [Fact]
        public void DownloadAllKeepsEveryDocument_SoViewNeedsNoServer()
        {
            using (var app = new AppSession())
            {
                ServiceOrdersTests.OpenLogbook(app);
                app.Do("tap showLocationDocuments", "tap showChemicalDocuments", "tap downloadAll");
                // Download all keeps all three chemical documents.
                Assert.Equal(3, KeptDocuments(app).Length);

                lock (app.Store.Sync)
                    app.Store.Data.Facilities.First(f => f.Location.Number == "1001").ChemicalDocuments.Clear();
                var sds = ShownPdf.Read(app.Do("pick list sds-rodentguard-blocks.pdf", "tap viewDocument"), "8a658444-eb84-53f6-9895-65127174dff9.pdf");
                Assert.Contains("RodentGuard", sds.Text);
            }
        }
    }
}
