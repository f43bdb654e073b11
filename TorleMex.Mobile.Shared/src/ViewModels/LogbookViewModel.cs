/*
 * Loads and shows a location's logbook: pest-find charts for last year and this year, plus
 * navigation to related screens. Init stores the location and runs LoadData through RetryRunner
 * with a sticky notification up while it runs. LoadData fetches the device thresholds and pest
 * activity for the facility, drops bait-station finds, and calls CreateThresholdCharts, which
 * fills ChartData, Current and Previous. Each navigation command first awaits
 * AuthorizeAndContinue, then opens a view model with the stored location. _location is set by Init
 * and read by LoadData, the navigation methods and the DeviceActivityParameter setter, so Init
 * must run before any of them.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class LogbookViewModel : NotificationMvxViewModel
    {
        private IPlatformUtilities _utils;
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private Location _location;
        private List<DeviceThresholds> _thresholds;
        private ThresholdChartData _chartData;
        private DeviceTypeActivityParameter _deviceActivityParameter;
        /// <summary>
        /// Stacked bar data for the prior calendar year, built by CreateThresholdCharts and also
        /// handed to ChartData as PestFindPrevious.
        /// </summary>
        private List<StackedBarChartData> _pestFindThresholdChartDataPreviousPeriod;
        /// <summary>
        /// Stacked bar data from 1 January of this year up to the moment of loading, handed to
        /// ChartData as PestFindCurrent.
        /// </summary>
        private List<StackedBarChartData> _pestFindThresholdChartDataCurrentPeriod;
        private PestActivity _pestActivity;

        public Location Location
        {
            get { return _location; }
            set
            {
                _location = value;
                RaisePropertyChanged(() => Location);
            }
        }
        /// <summary>
        /// Unlike the other bindable properties, the setter raises no change notification, and
        /// LoadData writes the backing field directly.
        /// </summary>
        public List<DeviceThresholds> Thresholds
        {
            get { return _thresholds; }
            set
            {
                _thresholds = value;
            }
        }

        public ThresholdChartData ChartData
        {
            get { return _chartData; }
            set
            {
                _chartData = value;
                RaisePropertyChanged(() => ChartData);
            }
        }

        /// <summary>
        /// The setter stamps the stored location's Id onto the incoming parameter, so _location
        /// must already be set by Init, and assigning null throws on that line.
        /// </summary>
        public DeviceTypeActivityParameter DeviceActivityParameter
        {
            get { return _deviceActivityParameter; }
            set
            {
                _deviceActivityParameter = value;
                _deviceActivityParameter.LocationId = _location.Id;
            }
        }

        public LogbookViewModel(IAuthorizer auth, IMvxMessenger messenger, IUpdatingRepository updatingRepository,IPlatformUtilities utils)
            : base(auth)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
        }
        /// <summary>
        /// Called when the viewmodel is created
        /// Loads the thresholds and pest activity and creates the charts
        /// </summary>
        /// <param name="location">the location that details are to be displayed about</param>
        public async void Init(Location location)
        {
            _location = location;
            ShowStickyNotification("Loading Data");
            try
            {
                // RetryRunner is given 3, the LoadData call, and a lambda that reads ReturnedValue
                // from each result. LoadData itself either returns true or throws, so a false
                // ReturnedValue here comes from RetryRunner's handling.
                Returned<bool> result =
                    await RetryRunner.ReRunOnException(
                            3,
                            async () => await LoadData(),
                            (res) => res.ReturnedValue);
                // Closing the sticky notification before the check lets the momentary error show
                // on its own. The finally block closes it again, which covers the exception path.
                CloseStickyNotifcation();
                if (!result.ReturnedValue)
                    ShowMomentaryNotification(result.Error);
            }
            catch (Exception exception)
            {
                ShowMomentaryNotification("Load failed. " + exception.Message);
            }
            finally
            {
                CloseStickyNotifcation();
            }
        }

        private async Task<bool> LoadData()
        {
            // The one query parameter, facilityId, carries the location Id as a string. The same
            // list is sent with both repository calls.
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("facilityId", _location.Id.ToString()) };
            _thresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, parameters);
            _pestActivity =
                await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(_location.Id, parameters);
            // If the repository returns no activity or no finds, nothing is filtered.
            // CreateThresholdCharts makes the same check and then leaves ChartData, Current and
            // Previous unchanged.
            if (_pestActivity != null && _pestActivity.PestFinds != null)
            {
                // The match is exact and case-sensitive, so only finds whose Pest equals this
                // string are excluded from every chart and summary.
                _pestActivity.PestFinds = _pestActivity.PestFinds.Where(w => w.Pest != "Bait Station Activity")
                    .ToList();
            }
            CreateThresholdCharts();
            return true;
        }

        public ICommand GoBack
        {
            get
            {
                // Each read of the property builds a new command, and the command closes this view
                // model.
                return new MvxCommand(() =>
                {
                    Close(this);
                });
            }
        }

        public ICommand ShowLocationActivity
        {
            get
            {
                // The async lambda awaits AuthorizeAndContinue, passing ShowActivityView as the
                // step to run next. The other Show commands below follow the same pattern with
                // their own target view.
                return new MvxCommand(async () => await AuthorizeAndContinue(ShowActivityView));
            }
        }

        private void ShowActivityView()
        {
            ShowViewModel<LocationActivityViewModel>(_location);
        }

        public ICommand ShowLocationConditions
        {
            get
            {
                return new MvxCommand(async () => await AuthorizeAndContinue(ShowConditionsView));
            }
        }

        private void ShowConditionsView()
        {
            ShowViewModel<LocationConditionsViewModel>(_location);
        }

        public ICommand ShowLocationOrders
        {
            get
            {
                return new MvxCommand(async () => await AuthorizeAndContinue(ShowOrdersView));
            }
        }
        private void ShowOrdersView()
        {
            ShowViewModel<LocationOrdersViewModel>(_location);
        }

        public ICommand ShowLocationMaterials
        {
            get
            {
                return new MvxCommand(async () => await AuthorizeAndContinue(ShowMaterialsView));
            }
        }

        private void ShowMaterialsView()
        {
            ShowViewModel<LocationMaterialsViewModel>(_location);
        }

        public ICommand ShowLocationActionPlans
        {
            get
            {
                return new MvxCommand(async () => await AuthorizeAndContinue(ShowLocationActionPlanView));
            }
        }
        private void ShowLocationActionPlanView()
        {
            ShowViewModel<LocationActionPlansViewModel>(_location);
        }


        public ICommand ShowLocationDocuments
        {
            get
            {
                return new MvxCommand(async () => await AuthorizeAndContinue(ShowLocationDocumentsView));
            }
        }
        private void ShowLocationDocumentsView()
        {
            ShowViewModel<LocationDocumentsViewModel>(_location);
        }

        public ICommand ShowLocationMapping
        {
            get
            {
                return new MvxCommand(async () =>
                    await AuthorizeAndContinue(ShowLocationMappingView));
            }
        }
        private void ShowLocationMappingView()
        {
            // Android gets its own mapping view model, and every other platform gets the shared
            // one. Both receive the same location.
            if (_utils.PlatformType == PlatformType.Android)
                ShowViewModel<LocationMappingAndroidViewModel>(_location);
            else
                ShowViewModel<LocationMappingViewModel>(_location);

        }

        /// <summary>
        /// Typed as MvxCommand rather than ICommand. It navigates with whatever
        /// DeviceActivityParameter holds at execution time, so the view must assign that property
        /// first.
        /// </summary>
        public MvxCommand ShowDeviceTypeDetail
        {
            get { return new MvxCommand(async () => await AuthorizeAndContinue(ShowDeviceDetail)); }
        }

        private void ShowDeviceDetail()
        {
            // Passes the parameter object, which already carries the location Id stamped by the
            // setter, rather than the location.
            ShowViewModel<ThresholdActivityViewModel>(DeviceActivityParameter);
        }

        public ICommand ShowLocationSightings
        {
            get
            {
                return new MvxCommand(async () => await AuthorizeAndContinue(ShowLocationSightingsView));
            }
        }

        private void ShowLocationSightingsView()
        {
            ShowViewModel<PestSightingViewModel>(_location);
        }

        private void CreateThresholdCharts()
        {
            // The previous period is the whole prior calendar year, from 1 January to 31 December
            // 23:59:59. The lower bound is inclusive and the upper strict, so a find stamped in the
            // last second is left out.
            DateTime dateStartLastYear = new DateTime(DateTime.Now.Year - 1, 1, 1);
            // The current period below runs from 1 January of this year up to DateTime.Now, and
            // its upper bound is also strict. For example, when loading in March, the current
            // window covers January, February and March up to the present moment.
            DateTime dateStopLastYear = new DateTime(dateStartLastYear.Year, 12, 31, 23, 59, 59);
            if (_pestActivity != null && _pestActivity.PestFinds != null)
            {
                // Finds are filtered by NotedDate and then converted against the loaded thresholds
                // into per-visit activity. This happens once for each period.
                List<VisitThresholdActivity> lastYear =
                    ChartDataConverters.GetPerVisitPestFindThresholdActivity(
                        _pestActivity.PestFinds
                            .Where(
                                n => n.NotedDate >= dateStartLastYear && n.NotedDate < dateStopLastYear)
                            .ToList(), _thresholds);
                DateTime dateStartThisYear = new DateTime(DateTime.Now.Year, 1, 1);
                List<VisitThresholdActivity> thisYear =
                    ChartDataConverters.GetPerVisitPestFindThresholdActivity(
                        _pestActivity.PestFinds
                            .Where(
                                n => n.NotedDate >= dateStartThisYear && n.NotedDate < DateTime.Now)
                            .ToList(), _thresholds);
                // The window bounds and a label are passed along with the per-visit activity. The
                // current period's end is read from DateTime.Now again, so it can be slightly
                // later than the bound used for filtering.
                _pestFindThresholdChartDataPreviousPeriod =
                    ChartDataConverters.CreateVisitThresholdBarChartData(lastYear, dateStartLastYear,
                        dateStopLastYear, "Previous");
                _pestFindThresholdChartDataCurrentPeriod =
                    ChartDataConverters.CreateVisitThresholdBarChartData(thisYear, dateStartThisYear,
                        DateTime.Now, "Current");
                // Assigning through the property raises the change notification, so bound charts
                // redraw once both periods are ready.
                ChartData = new ThresholdChartData()
                {
                    PestFindCurrent = _pestFindThresholdChartDataCurrentPeriod,
                    PestFindPrevious = _pestFindThresholdChartDataPreviousPeriod
                };
                // Entries are grouped by Month, and each group's Cnt is the sum of all its Values.
                // For example, two "Jan" entries with Values {1,2} and {3} become one Summary with
                // Cnt 6. A month totalling 0 is left out, so the array may have fewer months than
                // the chart data.
                Current =
                    (_pestFindThresholdChartDataCurrentPeriod.GroupBy(pc => pc.Month)
                       .Select(tmp => new Summary()
                       {
                           Month = tmp.Key,
                           Cnt =
                               tmp.Sum(s => s.Values.Sum())
                       }).Where(w => w.Cnt != 0)).ToArray();
                // The same grouping is applied to the previous period, and months totalling zero
                // are dropped here too.
                Previous =
                      (_pestFindThresholdChartDataPreviousPeriod.GroupBy(pc => pc.Month)
                         .Select(tmp => new Summary()
                         {
                             Month = tmp.Key,
                             Cnt =
                                 tmp.Sum(s => s.Values.Sum())
                         }).Where(w => w.Cnt != 0)).ToArray();
            }

        }

        /// <summary>
        /// Holds a month label and the total count for that month, used by Current and Previous.
        /// </summary>
        public class Summary
        {
            public string Month { get; set; }
            public int Cnt { get; set; }
        }

        /// <summary>
        /// Returns a new ChartViewModel on each call, linked back to this view model and tagged
        /// with the given device type.
        /// </summary>
        public ChartViewModel GetChartViewModel(string deviceType)
        {
            return new ChartViewModel()
            {
                LogbookViewModel = this,
                DeviceType = deviceType
            };
        }

        private Summary[] _current;
        /// <summary>
        /// Set only by CreateThresholdCharts. The setter raises the change notification so bound
        /// summaries refresh.
        /// </summary>
        public Summary[] Current
        {
            get { return _current; }
            set
            {
                _current = value;
                RaisePropertyChanged(() => Current);
            }
        }
        private Summary[] _previous;
        public Summary[] Previous
        {
            get { return _previous; }
            set
            {
                _previous = value;
                RaisePropertyChanged(() => Previous);
            }
        }
    }
}
