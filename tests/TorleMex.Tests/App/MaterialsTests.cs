/*
 * Checks the location's materials list. A search for "gel" narrows the eight seeded materials to
 * two, and a picked material opens its safety data sheet list and PDF. The second test clears one
 * material's EPA number in the seed and checks that the same search still gives two results.
 */
using System.Linq;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>The materials job: materials (pesticide applications) and their safety data sheets.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class MaterialsTests
    {
        [Fact]
        public void SearchedMaterialOpensItsSafetyDataSheet()
        {
            using (var app = new AppSession())
            {
                app.Do(LogbookTests.OpenLogbook);
                var materials = app.Do("tap showLocationMaterials");
                Assert.Contains("MvxListView #list_view (8 items)", materials);
                Assert.Contains("RodentGuard Blocks", materials);

                var gel = app.Do("type searchString gel");
                Assert.Contains("MvxListView #list_view (2 items)", gel);
                Assert.DoesNotContain("RodentGuard Blocks", gel);
                // The SDS button stays disabled until a row is picked.
                Assert.Contains("Button #showSds \"SDS\" (disabled)", gel);

                var sheets = app.Do("pick list_view 0", "tap showSds");
                Assert.Contains("== ChemicalDocumentsView", sheets);
                Assert.Contains("MvxListView #list (1 items)", sheets);
                Assert.Contains("[0] sds-crackshield-gel.pdf", sheets);

                // No file name is passed because ShownPdf.Read then skips the file-name check,
                // which suits a document saved under its id.
                Assert.Contains("Safety Data Sheet - CrackShield Gel", ShownPdf.Read(app.Do("pick list 0", "tap viewDocument")).Text);
            }
        }

        [Fact]
        public void AMaterialWithoutAnEpaNumberIsLeftOutOfASearchThatItDoesNotMatch()
        {
            using (var app = new AppSession(seed: store =>
            {
                // Clears the EPA number on every application of that material in every facility,
                // so the search meets null fields.
                foreach (var a in store.Data.Facilities.SelectMany(f => f.Applications.Applications).Where(a => a.Material == "RodentGuard Blocks"))
                    a.EPANumber = null;
            }))
            {
                app.Do(LogbookTests.OpenLogbook);
                app.Do("tap showLocationMaterials");
                // The count matches the unmodified search: a null EPA number neither makes the row
                // match nor stops the filter.
                Assert.Contains("MvxListView #list_view (2 items)", app.Do("type searchString gel"));
            }
        }
    }
}
