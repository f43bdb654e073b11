using System;
using System.Linq;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Shared.ViewModels;
using Xunit;

namespace TorleMex.Tests.Shared
{
    /// <summary>
    /// The report periods (Month, Qtr, Year) and the date windows that the activity and map view models
    /// compute from them: from the first of the chosen month to one second before the next period starts,
    /// the start bound included and the end bound left out, compared with the same window a year earlier.
    /// </summary>
    public class PeriodCalculationTests
    {
        static PestFind Find(DateTime noted, int quantity = 1)
        {
            return new PestFind { PestGroup = "Rodent", Pest = "House Mouse", Quantity = quantity, NotedDate = noted };
        }

        static LocationActivityViewModel Activity(params PestFind[] finds)
        {
            var vm = new LocationActivityViewModel(null, null, null);
            vm.Activity = new PestActivity { PestFinds = finds.ToList() };
            return vm;
        }

        [Theory]
        [InlineData("Month", "2024-11-30T23:59:59")]
        [InlineData("Qtr", "2025-01-31T23:59:59")]
        [InlineData("Year", "2025-10-31T23:59:59")]
        [InlineData("Week", "2025-01-31T23:59:59")] // any other text is a quarter
        public void PeriodRunsFromTheChosenMonthToOneSecondBeforeTheNextPeriod(string range, string end)
        {
            var vm = Activity();
            vm.ActivityStartYear = 2024;
            vm.AndroidSelectedMonth = "Nov";
            vm.ActivtyRange = range;
            // Reading the activity works out the window.
            _ = vm.Activity;

            Assert.Equal(new DateTime(2024, 11, 1), vm.StartDate);
            Assert.Equal(DateTime.Parse(end), vm.EndDate);
        }

        [Fact]
        public void SummaryCountsInsideTheBoundsAndTheComparisonIsAYearEarlier()
        {
            var start = new DateTime(2024, 3, 1);
            var vm = Activity(
                Find(start),                                  // on the start bound: counted
                Find(start.AddHours(9), 2),
                Find(new DateTime(2024, 3, 31, 23, 59, 59)),  // on the end bound: left out
                Find(new DateTime(2024, 4, 1, 8, 0, 0), 5),   // the next month
                Find(start.AddYears(-1).AddDays(3), 7));
            vm.ActivityStartYear = 2024;
            vm.AndroidSelectedMonth = "Mar";

            Assert.Equal(3, vm.PestSummary.Single(s => s.PestGroup == "Rodent").CatchCount);
            Assert.Equal(7, vm.ActivityPreviousPeriod.PestFinds.Single().Quantity);

            vm.ActivtyRange = "Qtr";
            Assert.Equal(9, vm.PestSummary.Single().CatchCount);
        }

        [Fact]
        public void MapActivityFollowsTheRangeAndItsWindowGoesToTheDeviceDetail()
        {
            var vm = new LocationMappingAndroidViewModel(null, null, null);
            vm.Activity = new PestActivity
            {
                PestFinds = { Find(new DateTime(2024, 6, 10)), Find(new DateTime(2025, 2, 27)), Find(new DateTime(2025, 3, 2)) }
            };
            vm.ActivityStartYear = 2024;
            vm.ActivityStartMonth = 3;
            Assert.Empty(vm.Activity.PestFinds);

            vm.ActivtyRange = "Year";
            Assert.Equal(2, vm.Activity.PestFinds.Count);
            vm.DeviceParam = new DeviceActivityParameter();
            Assert.NotNull(vm.ShowDeviceDetail);
            Assert.Equal(new DateTime(2024, 3, 1), vm.DeviceParam.StartDate);
            Assert.Equal(new DateTime(2025, 2, 28, 23, 59, 59), vm.DeviceParam.EndDate);

            vm.ActivtyRange = "Qtr";
            Assert.Empty(vm.Activity.PestFinds);
        }
    }
}
