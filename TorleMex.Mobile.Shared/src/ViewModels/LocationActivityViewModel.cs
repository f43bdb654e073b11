/*
 * Backs a screen of pest activity for one location over a chosen month, quarter or year. Init
 * loads the location's activity, pesticide applications and device thresholds through the
 * repository, then UpdateSummary builds per-pest-group totals for the period. The period lives in
 * ActivtyRange, ActivityStartMonth and ActivityStartYear; changing any of them rebuilds the
 * summary. CalculateDates turns them into the startDate and endDate fields that the Activity
 * getter, the chart commands and the PDF reports all read. Chart commands open a chart view for
 * the selected group, and the report commands render a PDF through the platform utilities and show
 * it.
 */
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.Pest;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.PDF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Mivoza.Pdf;


namespace TorleMex.Mobile.Shared.ViewModels
{
    public class LocationActivityViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
        IPlatformUtilities _platform;

        public LocationActivityViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities platform)
        {
            _activtyRange = "Month";
            // The default period is the month before today. Month and year both come from the same
            // AddMonths(-1) result, so in January this gives month 12 of the previous year rather
            // than month 0 of the current one.
            _activityStartMonth = DateTime.Now.AddMonths(-1).Month;
            _activityStartYear = DateTime.Now.AddMonths(-1).Year;

            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _platform = platform;
        }

        /// <summary>
        /// Written only by CalculateDates (or the public setters). Readers that do not call
        /// CalculateDates themselves, such as ActivityPreviousPeriod and the three chart views, see
        /// whatever the last call computed.
        /// </summary>
        DateTime startDate;
        DateTime endDate;

        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        Location _location;
        public Location Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public string[] Months { get { return BoilerPlate.MonthsPhone; } }
        private string _selectedMonth;
        /// <summary>
        /// Maps the picked month name back to a 1-based month number, so "Feb" at index 1 of Months
        /// gives 2. A name not found in Months gives -1 + 1 = 0, and the DateTime constructor in
        /// CalculateDates then throws on month 0.
        /// </summary>
        public string AndroidSelectedMonth
        {
            get { return _selectedMonth; }
            set
            {
                _selectedMonth = value;
                ActivityStartMonth = Array.IndexOf<string>(Months, _selectedMonth) + 1;
                RaisePropertyChanged(() => AndroidSelectedMonth);
            }
        }

        List<DeviceThresholds> _thresholds;

        public List<DeviceThresholds> Thresholds
        {
            get { return _thresholds; }
            set { _thresholds = value; }
        }


        public string[] ReportPeriods { get { return BoilerPlate.ReportPeriods; } }

        public int[] Years
        {
            get
            {
                // Offers the current year and the two before it, newest first.
                return new int[] { DateTime.Now.Year, DateTime.Now.AddYears(-1).Year, DateTime.Now.AddYears(-2).Year };
            }
        }

        PestActivity _activity;

        public PestActivity Activity
        {
            get
            {
                PestActivity result = new PestActivity();
                CalculateDates();

                // The lower bound is inclusive and the upper exclusive, and the read first runs CalculateDates, so it also
                // refreshes startDate and endDate as a side effect. Callers must have set
                // _activity and all three of its lists, or this getter throws.
                result.PestFinds = _activity.PestFinds.Where(d => (d.NotedDate >= startDate && d.NotedDate < endDate)).ToList();
                result.PestSightings = _activity.PestSightings.Where(d => (d.NotedDate >= startDate && d.NotedDate < endDate)).ToList();
                result.PestEvidence = _activity.PestEvidence.Where(d => (d.NotedDate >= startDate && d.NotedDate < endDate)).ToList();

                return result;
            }
            set
            {
                // Stores the full, unfiltered data. Only the getter narrows it to the chosen
                // period, so changing the period never needs a reload.
                _activity = value;
                RaisePropertyChanged(() => Activity);
                RaisePropertyChanged(() => ActivityPestGroups);

            }
        }

        /// <summary>
        /// Example: year Y, month 11 and "Qtr" give a start of 1 November Y and an end of 31
        /// January Y+1 at 23:59:59. "Month" ends one second before the next month begins, and
        /// "Year" ends one second before the same month a year later.
        /// </summary>
        private void CalculateDates()
        {
            startDate = new DateTime(_activityStartYear, _activityStartMonth, 1);
            endDate = startDate;

            switch (_activtyRange)
            {
                case "Year":
                    endDate = startDate.AddMonths(12).Subtract(new TimeSpan(0, 0, 1));
                    break;
                case "Month":
                    endDate = startDate.AddMonths(1).Subtract(new TimeSpan(0, 0, 1));
                    break;
                case "Qtr":
                    endDate = startDate.AddMonths(3).Subtract(new TimeSpan(0, 0, 1));
                    break;
                // Any range string other than the three named ones is treated the same as "Qtr".
                default:
                    endDate = startDate.AddMonths(3).Subtract(new TimeSpan(0, 0, 1));
                    break;
            }
        }

        /// <summary>
        /// The same window as the current period, moved back one year, with the same bounds. It
        /// does not call CalculateDates, so read Activity first or it uses stale dates. The Where
        /// calls throw if _activity or any of its lists is null.
        /// </summary>
        public PestActivity ActivityPreviousPeriod
        {
            get
            {
                DateTime previousStartDate = startDate.AddYears(-1);
                DateTime previousEndDate = endDate.AddYears(-1);
                return new PestActivity()
                {
                    PestFinds = _activity.PestFinds.Where(d => (d.NotedDate >= previousStartDate && d.NotedDate < previousEndDate)).ToList(),
                    PestSightings = _activity.PestSightings.Where(d => (d.NotedDate >= previousStartDate && d.NotedDate < previousEndDate)).ToList(),
                    PestEvidence = _activity.PestEvidence.Where(d => (d.NotedDate >= previousStartDate && d.NotedDate < previousEndDate)).ToList()
                };
            }
        }

        List<string> _activityPestGroups;

        /// <summary>
        /// Filled by UpdateSummary from all loaded data rather than the current period, so it can
        /// list groups whose counts in the period are zero.
        /// </summary>
        public List<string> ActivityPestGroups
        {
            get { return _activityPestGroups; }
            set { _activityPestGroups = value; }
        }

        string _activtyRange;

        public string ActivtyRange
        {
            get { return _activtyRange; }
            set
            {
                // UpdateSummary runs before the notification. It reads the Activity getter, which
                // recomputes the dates, so the summary counts already reflect the new range when
                // bound views refresh.
                _activtyRange = value;
                UpdateSummary();
                RaisePropertyChanged(() => Activity);

            }
        }

        int _activityStartMonth;

        public int ActivityStartMonth
        {
            get { return _activityStartMonth; }
            set
            {
                _activityStartMonth = value;
                UpdateSummary();
                RaisePropertyChanged(() => Activity);
            }
        }

        int _activityStartYear;

        public int ActivityStartYear
        {
            get { return _activityStartYear; }
            set
            {
                _activityStartYear = value;
                UpdateSummary();
                RaisePropertyChanged(() => Activity);
            }
        }

        List<PestGroupSummary> _pestSummary;

        public List<PestGroupSummary> PestSummary
        {
            get { return _pestSummary; }
            set
            {
                _pestSummary = value;
                RaisePropertyChanged(() => PestSummary);
            }
        }

        PestGroupSummary _selectedSummary;

        public PestGroupSummary SelectedSummary
        {
            get { return _selectedSummary; }
            set
            {
                // Each chart flag is true only when a summary is selected and has a positive count
                // of that kind. Passing null clears all three flags.
                if (value != null && value.CatchCount > 0)
                {
                    CanShowCatchChart = true;
                }
                else
                {
                    CanShowCatchChart = false;
                }
                if (value != null && value.SightingCount > 0)
                {
                    CanShowSightingChart = true;
                }
                else
                {
                    CanShowSightingChart = false;
                }
                if (value != null && value.EvidenceCount > 0)
                {
                    CanShowEvidenceChart = true;
                }
                else
                {
                    CanShowEvidenceChart = false;
                }

                // No change notification is raised for SelectedSummary itself, only for the three
                // flags.
                _selectedSummary = value;
            }
        }

        bool _canShowCatchChart;

        public bool CanShowCatchChart
        {
            get { return _canShowCatchChart; }
            set
            {
                _canShowCatchChart = value;
                RaisePropertyChanged(() => CanShowCatchChart);
            }
        }

        bool _canShowSightingChart;

        public bool CanShowSightingChart
        {
            get { return _canShowSightingChart; }
            set
            {
                _canShowSightingChart = value;
                RaisePropertyChanged(() => CanShowSightingChart);
            }
        }

        bool _canShowEvidenceChart;

        public bool CanShowEvidenceChart
        {
            get { return _canShowEvidenceChart; }
            set
            {
                _canShowEvidenceChart = value;
                RaisePropertyChanged(() => CanShowEvidenceChart);
            }
        }


        ApplicationDetail _applications;

        public ApplicationDetail Applications
        {
            get { return _applications; }
            set { _applications = value; }
        }

        /// <summary>
        /// Runs when the screen opens. It sets the location and period, shows a sticky notification
        /// while LoadData runs through RetryRunner, then closes it. A false ReturnedValue shows
        /// r.Error briefly and ends without a summary.
        /// </summary>
        public async void Init(Location location)
        {
            _location = location;
            // Formats last month with the invariant culture, e.g. "Feb". This only maps to a month
            // if Months holds the same abbreviation. The setter also calls UpdateSummary, which
            // returns at once because _activity is still null here.
            AndroidSelectedMonth = DateTime.Now.AddMonths(-1).ToString("MMM", System.Globalization.CultureInfo.InvariantCulture);
            ShowStickyNotification("Processing...");
            await _platform.BackgroundSleepOperation();

            // Passes 3 and LoadData to RetryRunner, along with a lambda that reads the
            // ReturnedValue of what it is given.
            Returned<bool> r = await RetryRunner.ReRunOnException(3,
                new Runner<bool>(LoadData),
                (b =>
                {
                    return b.ReturnedValue;
                }));

            CloseStickyNotifcation();

            if (!r.ReturnedValue)
            {
                ShowMomentaryNotification(r.Error);
                return;
            }
        }

        /// <summary>
        /// Loads the three data sets for the location with the same facilityId parameter, then
        /// builds the summary. It always returns true when no exception is thrown.
        /// </summary>
        private async Task<bool> LoadData()
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));
            // Assigning through the Activity property raises change notifications for Activity and
            // ActivityPestGroups before the data is trimmed below.
            Activity =
                await
                    _updatingRepository
                        .GetFacilityData
                        <Data.Storage.Items.PestActivityItem, PestActivity>(_location.Id, parameters);
            // Drops "Bait Station Activity" finds from the stored data itself. Every later catch
            // count and chart therefore excludes them, not only the group list.
            if (_activity != null && _activity.PestFinds != null)
            {
                _activity.PestFinds = _activity.PestFinds.Where(w => w.Pest != "Bait Station Activity").ToList();
            }
            Applications =
                await
                    _updatingRepository
                        .GetFacilityData
                        <Data.Storage.Items.PesticideApplicationV2Item, ApplicationDetail>(_location.Id, parameters);

            // Assigned to the field without notification; it is only read when AssessmentReport
            // builds its PDF.
            _thresholds = await _updatingRepository.GetFacilityData<Data.Storage.Items.DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, parameters);

            UpdateSummary();
            return true;
        }

        /// <summary>
        /// Rebuilds the pest group list and one PestGroupSummary per group, then clears the
        /// selection. It does nothing until data has loaded.
        /// </summary>
        public void UpdateSummary()
        {
            if (_activity == null) { return; }

            // Groups are collected in order: find groups first, then evidence groups, then
            // sighting groups not already listed. Each group appears only once.
            _activityPestGroups = new List<string>();
            if (_activity.PestFinds != null)
            {
                _activityPestGroups.AddRange(
                  _activity.PestFinds.Where(w => w.Pest != "Bait Station Activity").Select(d=>d.PestGroup).Distinct().ToList());
            }

            if (_activity.PestEvidence != null)
            {
                foreach (var item in _activity.PestEvidence.Select(d => d.PestGroup).Distinct().ToList())
                {
                    if (!_activityPestGroups.Contains(item))
                    {
                        _activityPestGroups.Add(item);
                    }
                }
            }

            if (_activity.PestSightings != null)
            {
                foreach (var item in _activity.PestSightings.Select(d => d.PestGroup).Distinct().ToList())
                {
                    if (!_activityPestGroups.Contains(item))
                    {
                        _activityPestGroups.Add(item);
                    }
                }
            }


            _pestSummary = new List<PestGroupSummary>();

            // Counts come from the Activity getter, so only records inside the period count.
            // Example: two finds for a group with Quantity 3 and 4 give CatchCount 7.
            // EvidenceCount counts records and ignores Quantity.
            foreach (var item in _activityPestGroups)
            {
                PestGroupSummary pgs = new PestGroupSummary();
                pgs.PestGroup = item;
                // Each Activity read here re-filters all three lists; with G groups the getter
                // runs 3×G times.
                pgs.CatchCount = Activity.PestFinds.Where(d => (d.PestGroup == item)).Sum(p => p.Quantity);
                pgs.SightingCount = Activity.PestSightings.Where(d => (d.PestGroup == item)).Sum(p => p.Quantity);
                pgs.EvidenceCount = Activity.PestEvidence.Where(d => (d.PestGroup == item)).Count();

                _pestSummary.Add(pgs);
            }

            RaisePropertyChanged(() => PestSummary);
            RaisePropertyChanged(() => ActivityPestGroups);
            // The rebuilt summaries are new objects, so any previous selection is cleared. This
            // also resets the chart flags to false.
            SelectedSummary = null;
        }

        #region Export for PDF


        /// <summary>
        /// Supplied from outside and called by GetCharts with Context, a charting summary, the
        /// period, the chart kind and the pest group. The bytes it returns become one chart image
        /// in the assessment report.
        /// </summary>
        public BuildChartHandler ChartCreator { get; set; }

        /// <summary>
        /// Passed through unchanged to ChartCreator and to _platform.ShowPDF.
        /// </summary>
        public object Context { get; set; }

        byte[] _rtImage;
        /// <summary>
        /// Write-only image bytes that are handed to both report constructors.
        /// </summary>
        public byte[] RTImage
        {
            set { _rtImage = value; }
        }

        byte[] _copeImage;
        /// <summary>
        /// Stores into _copeImage, which is the first image argument to both report constructors.
        /// </summary>
        public byte[] DallanixImage
        {
            set { _copeImage = value; }
        }

        #endregion

        #region Commands

        public ICommand GoBack
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>
                {
                    Close(this);
                });
            }
        }

        public ICommand ShowPestCaughtChart
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>
                {
                    ShowPestCaughtChartView();
                });
            }
        }

        /// <summary>
        /// Uses _selectedSummary, which UpdateSummary resets to null. The bound CanShowCatchChart
        /// flag is what limits this to a selected group with catches. The dates are the fields as
        /// last computed, not recomputed here.
        /// </summary>
        private void ShowPestCaughtChartView()
        {

            PestChartParameter pestChartParameter = new PestChartParameter();
            pestChartParameter.LocaitonId = _location.Id;
            pestChartParameter.PestGroup = _selectedSummary.PestGroup; 
            pestChartParameter.ChartType = "Catch";
            pestChartParameter.StartDate = startDate;
            pestChartParameter.EndDate = endDate;

            ShowViewModel<PestChartViewModel>(pestChartParameter);
        }

        public ICommand ShowPestSightingChart
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>
                {
                    ShowPestSightingChartChartView();
                });
            }
        }

        /// <summary>
        /// Same as the catch chart view, but with ChartType "Sighting"; it needs a selected summary
        /// for the same reason.
        /// </summary>
        private void ShowPestSightingChartChartView()
        {

            PestChartParameter pestChartParameter = new PestChartParameter();
            pestChartParameter.LocaitonId = _location.Id;
            pestChartParameter.PestGroup = _selectedSummary.PestGroup;
            pestChartParameter.ChartType = "Sighting";
            pestChartParameter.StartDate = startDate;
            pestChartParameter.EndDate = endDate;

            ShowViewModel<PestChartViewModel>(pestChartParameter);
        }


        public ICommand ShowPestEvidenceChart
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>
                {

                    ShowPestEvidenceChartChartView();
                });
            }
        }

        /// <summary>
        /// Same as the catch chart view, but with ChartType "Evidence".
        /// </summary>
        private void ShowPestEvidenceChartChartView()
        {

            PestChartParameter pestChartParameter = new PestChartParameter();
            pestChartParameter.LocaitonId = _location.Id;
            pestChartParameter.PestGroup = _selectedSummary.PestGroup;
            pestChartParameter.ChartType = "Evidence";
            pestChartParameter.StartDate = startDate;
            pestChartParameter.EndDate = endDate;

            ShowViewModel<PestChartViewModel>(pestChartParameter);
        }

        public ICommand ShowPesticideUsageChart
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>
                {
                    // Recomputes the dates before reading StartDate and EndDate, so the report
                    // matches the current period even if nothing has read Activity since the last
                    // change.
                    CalculateDates();
                    PesticideUsageReport report = new PesticideUsageReport(_copeImage, _rtImage, StartDate, EndDate);

                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    // The report writes into the memory stream. Its bytes are saved as
                    // "Report.pdf" through the platform, and the returned file name is what gets
                    // opened.
                    report.Generate(ActivityStartYear, ActivityStartMonth, ActivtyRange, Location, Applications, ms);
                    string fileName = _platform.SaveFile("Report.pdf", ms.ToArray());

                    _platform.ShowPDF(Context, fileName, null);
                });
            }
        }

        public ICommand AssessmentReport
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(async () =>
                {
                    // Dates are recomputed first; Activity (filtered to the period) and the
                    // GetCharts callback both depend on them.
                    CalculateDates();
                    ShowStickyNotification("Generating Report...");
                    await _platform.BackgroundSleepOperation();
                    // Receives the period-filtered Activity, while the group list passed below
                    // comes from all loaded data.
                    TorleMex.PDF.AssessmentReport report = new TorleMex.PDF.AssessmentReport(_copeImage, _rtImage, StartDate, EndDate, Activity, _thresholds);

                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    // The report calls GetCharts for pest groups, and _activityPestGroups is the
                    // group list it is given.
                    report.Generate(GetCharts, Location, _activityPestGroups, ms, null);
                    string fileName = _platform.SaveFile("Report.pdf", ms.ToArray());

                    _platform.ShowPDF(Context, fileName, null);
                    CloseStickyNotifcation();
                });
            }
        }




        /// <summary>
        /// Returns exactly three entries in the order catch, sighting, evidence. An entry is null
        /// when neither the current nor the previous-year data for that kind has any points, so
        /// ChartCreator is skipped.
        /// </summary>
        private List<byte[]> GetCharts(string pestGroup)
        {
            var result = new List<byte[]>();
            // The comparison period is the same window shifted back one year. It is filtered with
            // the same bounds as the current period.
            DateTime _startDatePrevious = StartDate.AddYears(-1);
            var activityCurrent = new PestActivity()
            {
                PestFinds = _activity.PestFinds.Where(d => (d.NotedDate >= StartDate && d.NotedDate < EndDate) && d.PestGroup == pestGroup).ToList(),
                PestEvidence = _activity.PestEvidence.Where(d => (d.NotedDate >= StartDate && d.NotedDate < EndDate) && d.PestGroup == pestGroup).ToList(),
                PestSightings = _activity.PestSightings.Where(d => (d.NotedDate >= StartDate && d.NotedDate < EndDate) && d.PestGroup == pestGroup).ToList()
            };

            DateTime _endDatePrevious = EndDate.AddYears(-1);
            var activityPrevious = new PestActivity()
            {
                PestFinds = _activity.PestFinds.Where(d => (d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious) && d.PestGroup == pestGroup).ToList(),
                PestEvidence = _activity.PestEvidence.Where(d => (d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious) && d.PestGroup == pestGroup).ToList(),
                PestSightings = _activity.PestSightings.Where(d => (d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious) && d.PestGroup == pestGroup).ToList()
            };

            // One summary object is refilled for each kind. PestCaughtData carries sighting and
            // evidence data too, and the kind string passed to ChartCreator tells them apart.
            PestChartingSummary s = new PestChartingSummary();
            s.PestCaughtData = ChartDataConverters.CreateMonthlyPestBarChartData(activityCurrent.PestFinds, Guid.Empty, StartDate, EndDate, "");
            s.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestBarChartData(activityPrevious.PestFinds, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            // A chart is drawn when either period has data, so a group with only last year's
            // activity still gets a comparison chart.
            if (s.PestCaughtData.Count == 0 && s.PestCaughtDataPreviousPeriod.Count == 0)
            {
                result.Add(null);
            }
            else
            {
                var i = ChartCreator(Context, s, StartDate, EndDate, "Catch", pestGroup);
                result.Add(i);
            }
            s.PestCaughtData = ChartDataConverters.CreateMonthlyPestSightingBarChartData(activityCurrent.PestSightings, Guid.Empty, StartDate, EndDate, "");
            s.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestSightingBarChartData(activityPrevious.PestSightings, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            if (s.PestCaughtData.Count == 0 && s.PestCaughtDataPreviousPeriod.Count == 0)
            {
                result.Add(null);
            }
            else
            {
                var i = ChartCreator(Context, s, StartDate, EndDate, "Sighting", pestGroup);
                result.Add(i);
            }
            s.PestCaughtData = ChartDataConverters.CreateMonthlyPestEvidenceBarChartData(activityCurrent.PestEvidence, Guid.Empty, StartDate, EndDate, "");
            s.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestEvidenceBarChartData(activityPrevious.PestEvidence, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            if (s.PestCaughtData.Count == 0 && s.PestCaughtDataPreviousPeriod.Count == 0)
            {
                result.Add(null);
            }
            else
            {
                var i = ChartCreator(Context, s, StartDate, EndDate, "Evidence", pestGroup);
                result.Add(i);
            }

            return result;
        }

        #endregion

     
    }
}
