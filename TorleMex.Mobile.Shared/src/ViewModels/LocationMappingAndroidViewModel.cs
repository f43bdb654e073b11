/*
 * Backs an Android map screen for one location. Init stores the location, then loads device types,
 * the map hierarchy with its dated history versions, unmapped devices, pest activity and device
 * thresholds through the updating repository. Raw pest finds stay in _activity, and a date-window
 * copy is exposed through Activity. FilterPestFinds rebuilds that copy whenever the range, start
 * month or start year changes. The map-mode setter decides which device list, target and controls
 * are shown, and the search text filters both device lists on every read. Device moves are posted
 * to the server and the cached data written back; older map versions are fetched on demand and
 * cached on their history entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Mapping;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.PDF;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class LocationMappingAndroidViewModel : NotificationMvxViewModel
    {
        #region Constants and Statics
        #endregion
        #region Locals
        private readonly IUpdatingRepository _updatingRepository;
        /// <summary>
        /// Starts with a "Current" entry that has no History; ProcessMapHierarchy appends one entry
        /// per history item after it, newest first.
        /// </summary>
        private List<MapVersion> _versions = new List<MapVersion>()
                                                 {
                                                     new MapVersion() {Title = "Current"}
                                                 };
        /// <summary>
        /// Filled in by FilterPestFinds; copied into the device parameter when ShowDeviceDetail is
        /// read.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        private IServerCalls _serverCalls;
        private string _mapType = "Road View";
        private string _mapDevice = "All";
        private List<MapDevice> _unmappedDevices = new List<MapDevice>();
        private MapHierarchy _mapHierarchy;
        private List<DeviceLocation> _devicesOnMap;
        private string _selectedMapMode = "Off";
        private string searchText = "";
        /// <summary>
        /// Holds the unfiltered activity set through the Activity setter; FilterPestFinds reads its
        /// PestFinds and never changes it.
        /// </summary>
        private PestActivity _activity = new PestActivity();
        private readonly IPlatformUtilities _utils;
        private bool _showMappedDeviceList;
        private bool _showUnMappedDeviceList;
        private DeviceLocationWrapper _selectedMappedDevice;
        private bool _canLocateDevice;
        private bool _showTarget;
        private string _error = "";
        private byte[] _mapImg;
        private byte[] _signature;
        private byte[] _rtImage;
        private byte[] _copeImage;
        private Location _location;
        private List<DeviceType> _deviceTypesOnMap;
        private List<DeviceType> _deviceTypes;
        private bool _legendVisible;
        private bool _filterAreasVisible;
        private MapDevice _selectedUnMappedDevice;
        /// <summary>
        /// The filtered copy produced by FilterPestFinds and returned by the Activity getter; it
        /// stays null until FilterPestFinds first runs.
        /// </summary>
        private PestActivity _pestActivity;
        /// <summary>
        /// Chooses the filter window length: "Year" and "Month" are matched by name, and any other
        /// value falls to a three-month window.
        /// </summary>
        private string _activtyRange = "Month";
        int _activityStartMonth = DateTime.Now.Month;
        int _activityStartYear = DateTime.Now.Year;
        string _selectedActivity = "Catch";
        private bool _showAllControls = true;
        /// <summary>
        /// Starts at the current month's name, taken from BoilerPlate.MonthsPhone by zero-based
        /// index.
        /// </summary>
        private string _selectedMonth = BoilerPlate.MonthsPhone[DateTime.Now.Month - 1];
        private bool _showActivity;
        private List<DeviceThresholds> _deviceThresholds;
        private MapVersion _selectedVersion;
        private bool _activityTypeVisible;
        private List<PestFind> _pestFinds;
        public DeviceActivityParameter _deviceParam;
        #endregion

        #region Properties and Constructors
        public LocationMappingAndroidViewModel(IUpdatingRepository updatingRepository, IServerCalls serverCalls, IPlatformUtilities utils)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _utils = utils;
        }

        /// <summary>
        /// Hands LoadData to RetryRunner.Run with a count of 3 and a predicate that accepts a true
        /// result. A notification appears only when the overall result is false and LoadData has
        /// recorded an error message. Because this is async void, callers cannot await it or catch
        /// its exceptions.
        /// </summary>
        public async void Init(Location location)
        {
            _location = location;
            if (!await RetryRunner.Run(3, LoadData, b => b) && _error != "")
            {
                ShowMomentaryNotification(_error);
            }
        }

        /// <summary>
        /// Loads the screen data in a fixed order and returns true only if every step completes.
        /// DeviceTypes is loaded before the hierarchy because DevicesOnMapList joins against it.
        /// Activity is assigned before FilterPestFinds because the filter reads the raw set stored
        /// by that setter.
        /// </summary>
        private async Task<bool> LoadData()
        {
            bool ret = false;

            try
            {
                ShowStickyNotification("Processing...");
                var list = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("facilityId", _location.Id.ToString())
                    };
                DeviceTypes = await _updatingRepository.GetFacilityData<DeviceTypeItem, List<DeviceType>>(_location.Id, list);
                await ProcessMapHierarchy();

                Activity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(_location.Id, list);
                FilterPestFinds();
                DeviceThresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, list);
                CloseStickyNotifcation();
                ret = true;
            }
            catch (Exception ex)
            {
                // Only the failure path writes _error, so a message from an earlier failed attempt
                // stays in place for Init to show.
                _error = ex.Message;
                if (ex.InnerException != null)
                {
                    // Joins the outer and inner exception messages with a CRLF, so both appear in
                    // the momentary notification.
                    _error += "\r\n" + ex.InnerException.Message;
                }
            }

            return ret;

        }

        /// <summary>
        /// Fetches the hierarchy for the current Location and adds one version entry per history
        /// item, newest MapDate first. Each entry is titled with its date in MM/dd/yy form. Each
        /// call appends to Versions rather than replacing it. The unmapped device list is fetched
        /// last with the same facilityId parameter.
        /// </summary>
        public async Task ProcessMapHierarchy()
        {
            var list = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("facilityId", Location.Id.ToString())
                    };

            MapDetail = await _updatingRepository.GetFacilityData<MapHierarchyItem, MapHierarchy>(Location.Id, list);
            if (MapDetail != null && MapDetail.History != null)
            {
                foreach (var h in MapDetail.History.OrderByDescending(o => o.MapDate))
                {
                    Versions.Add(new MapVersion() { Title = h.MapDate.ToString("MM/dd/yy"), History = h });
                }
            }
            UnMappedDevices = await _updatingRepository.GetFacilityData<UnMappedDeviceItem, List<MapDevice>>(Location.Id, list);
        }

        public DateTime StartDate
        {
            get
            {
                return startDate;

            }
        }

        public DateTime EndDate { get { return endDate; } }


        /// <summary>
        /// Write-only; the stored bytes are not read anywhere in this class.
        /// </summary>
        public byte[] MapImage { set { _mapImg = value; } }

        public byte[] Signature
        {
            set { _signature = value; }
        }

        public byte[] RTImage
        {
            set { _rtImage = value; }
        }

        /// <summary>
        /// Stores into _copeImage, which ShowDeviceMapPDF passes to DeviceMap as its first
        /// argument.
        /// </summary>
        public byte[] DallanixImage
        {
            set { _copeImage = value; }
        }

        public Location Location
        {
            get
            {
                return _location;
            }

            set
            {
                _location = value;
            }
        }

        public MapHierarchy MapDetail
        {
            get
            {
                return _mapHierarchy;
            }

            set
            {
                _mapHierarchy = value;
                RaisePropertyChanged(() => MapDetail);
            }
        }

        public List<DeviceType> DeviceTypesOnMap
        {
            get
            {
                return _deviceTypesOnMap;
            }

            set
            {
                _deviceTypesOnMap = value;
                RaisePropertyChanged(() => DeviceTypesOnMap);
            }
        }

        public List<DeviceType> DeviceTypes
        {
            get
            {
                return _deviceTypes;
            }

            set
            {
                _deviceTypes = value;
                RaisePropertyChanged(() => DeviceTypes);
            }
        }

        public bool LegendVisible
        {
            get
            {
                return _legendVisible;
            }

            set
            {
                // The legend and the filter areas are mutually exclusive. Any actual change here
                // first closes the filter areas, and that setter sees LegendVisible unchanged, so
                // the two setters do not call each other in a loop.
                if (_legendVisible != value)
                {
                    if (FilterAreasVisible)
                    {
                        FilterAreasVisible = false;
                    }
                    _legendVisible = value;
                    RaisePropertyChanged(() => LegendVisible);
                }
            }
        }

        public bool FilterAreasVisible
        {
            get
            {
                return _filterAreasVisible;
            }

            set
            {
                // Mirror of LegendVisible: a real change closes the legend first, so at most one
                // of the two panels is open.
                if (_filterAreasVisible != value)
                {
                    if (LegendVisible)
                    {
                        LegendVisible = false;
                    }
                    _filterAreasVisible = value;
                    RaisePropertyChanged(() => FilterAreasVisible);
                }
            }
        }

        #endregion

        #region Map Mode
        public string[] MapModes
        {
            get
            {
                return new[] { "Off", "Add", "Move" };
            }
        }
        /// <summary>
        /// Each mode clears both device selections. "Add" shows the unmapped list with the target,
        /// "Move" shows the mapped list with the target, and any other value, including "Off",
        /// restores all controls and hides both lists and the target. Clearing SelectedMappedDevice
        /// also drops CanLocateDevice to false when a device was selected.
        /// </summary>
        public string SelectedMapMode
        {
            get
            {
                return _selectedMapMode;
            }

            set
            {
                if (_selectedMapMode != value)
                {
                    _selectedMapMode = value;
                    if (_selectedMapMode == "Add")
                    {
                        SelectedMappedDevice = null;
                        SelectedUnMappedDevice = null;
                        ShowUnMappedDeviceList = true;
                        ShowMappedDeviceList = false;
                        ShowTarget = true;
                        ShowAllControls = false;
                    }
                    else if (_selectedMapMode == "Move")
                    {
                        SelectedMappedDevice = null;
                        SelectedUnMappedDevice = null;
                        ShowUnMappedDeviceList = false;
                        ShowMappedDeviceList = true;
                        ShowTarget = true;
                        ShowAllControls = false;
                    }
                    else
                    {
                        SelectedMappedDevice = null;
                        SelectedUnMappedDevice = null;
                        ShowUnMappedDeviceList = false;
                        ShowMappedDeviceList = false;
                        ShowTarget = false;
                        ShowAllControls = true;
                    }
                    RaisePropertyChanged(() => SelectedMapMode);
                }
            }
        }

        public bool ShowTarget
        {
            get
            {
                return _showTarget;
            }

            set
            {
                if (_showTarget != value)
                {
                    _showTarget = value;
                    RaisePropertyChanged(() => ShowTarget);
                }
            }
        }

        public bool ShowUnMappedDeviceList
        {
            get
            {
                return _showUnMappedDeviceList;
            }

            set
            {
                if (_showUnMappedDeviceList != value)
                {
                    _showUnMappedDeviceList = value;
                    RaisePropertyChanged(() => ShowUnMappedDeviceList);
                }
            }
        }

        public bool ShowMappedDeviceList
        {
            get
            {
                return _showMappedDeviceList;
            }

            set
            {
                if (_showMappedDeviceList != value)
                {
                    _showMappedDeviceList = value;
                    RaisePropertyChanged(() => ShowMappedDeviceList);
                }
            }
        }

        public string SearchText
        {
            get { return searchText; }
            // Raises change notices for both device lists instead of SearchText itself, because
            // both getters apply the search text each time they are read.
            set
            {
                searchText = value;
                RaisePropertyChanged(() => DevicesOnMapList);
                RaisePropertyChanged(() => UnMappedDevices);
            }
        }

        /// <summary>
        /// Inner-joins placed devices with DeviceTypes on the type id, so a device whose type id
        /// matches no loaded type is left out. With search text, it keeps rows where the
        /// lower-cased "Type - Name" contains the lower-cased text. For type "Bait" and name "B7",
        /// "bait - b7" matches the search "t - b". Rows are sorted by Description, then Name, and
        /// rebuilt on every read.
        /// </summary>
        public List<DeviceLocationWrapper> DevicesOnMapList
        {
            get
            {
                // Returns null until both the placed devices and the device types have been
                // assigned.
                if (_devicesOnMap == null || DeviceTypes == null) return null;
                if (searchText != string.Empty)
                {
                    return
                        _devicesOnMap.Join(DeviceTypes, d => d.DeviceTypeId, dt => dt.Id, (d, dt) => new { d, dt })
                            .Where(a => (a.dt.Type + " - " + a.d.Name).ToLower().Contains(searchText.ToLower()))
                            .OrderBy(a => a.d.Description)
                            .ThenBy(a => a.d.Name)
                            .Select(a => new DeviceLocationWrapper(a.d, a.dt))
                            .ToList();
                }
                else
                {
                    return
                        _devicesOnMap.Join(DeviceTypes, d => d.DeviceTypeId, dt => dt.Id, (d, dt) => new { d, dt })
                            .OrderBy(a => a.d.Description)
                            .ThenBy(a => a.d.Name)
                            .Select(a => new DeviceLocationWrapper(a.d, a.dt))
                            .ToList();

                }
            }
        }

        public List<DeviceLocation> DevicesOnMap
        {
            get
            {
                return _devicesOnMap;
            }

            set
            {
                _devicesOnMap = value;
                RaisePropertyChanged(() => DevicesOnMap);
                RaisePropertyChanged(() => DevicesOnMapList);
            }
        }

        /// <summary>
        /// With search text, it returns a new list filtered on Name alone, case-insensitive, sorted
        /// by Description, then Name. With empty text, it returns the stored list itself, unsorted.
        /// </summary>
        public List<MapDevice> UnMappedDevices
        {
            get
            {
                if (_unmappedDevices != null && searchText != string.Empty)
                {
                    return _unmappedDevices.Where(t => t.Name.ToLower().Contains(searchText.ToLower())).OrderBy(o => o.Description).ThenBy(t => t.Name).ToList();
                }
                else
                {
                    return _unmappedDevices;
                }
            }

            set
            {
                _unmappedDevices = value;
                RaisePropertyChanged(() => UnMappedDevices);
            }
        }

        public ICommand UnMappedDeviceClicked
        {
            get { return new MvxCommand<MapDevice>(md => SelectedUnMappedDevice = md); }
        }

        public MapDevice SelectedUnMappedDevice
        {
            get
            {
                return _selectedUnMappedDevice;
            }

            set
            {
                _selectedUnMappedDevice = value;
                RaisePropertyChanged(() => SelectedUnMappedDevice);
            }
        }

        public ICommand MappedDeviceClicked
        {
            // Raises CanLocateDevice even when the selection did not change, because the
            // SelectedMappedDevice setter skips all notices when the same wrapper is clicked
            // again.
            get { return new MvxCommand<DeviceLocationWrapper>(md => { SelectedMappedDevice = md; RaisePropertyChanged(() => CanLocateDevice); }); }
        }

        public DeviceLocationWrapper SelectedMappedDevice
        {
            get
            {
                return _selectedMappedDevice;
            }

            set
            {
                if (_selectedMappedDevice != value)
                {
                    _selectedMappedDevice = value;
                    // Locating is allowed exactly when a mapped device is selected.
                    CanLocateDevice = value != null;
                    RaisePropertyChanged(() => SelectedMappedDevice);
                }
            }
        }

        /// <summary>
        /// Posts the moved device location to the server, then writes the in-memory MapDetail and
        /// the unfiltered unmapped list to the repository cache. Any edit to those objects must
        /// therefore be made before this call to be stored.
        /// </summary>
        public async Task SaveModifedDevice(DeviceLocation dl)
        {
            await _serverCalls.PostAsync("api/MapV1/DeviceLocation/", dl);
            await _updatingRepository.UpdateFacilityData<MapHierarchyItem, MapHierarchy>(Location.Id, MapDetail);
            //update unmapped list
            await _updatingRepository.UpdateFacilityData<UnMappedDeviceItem, List<MapDevice>>(_location.Id, _unmappedDevices);
        }

        public bool CanLocateDevice
        {
            get
            {
                return _canLocateDevice;
            }

            set
            {
                if (_canLocateDevice != value)
                {
                    _canLocateDevice = value;
                    RaisePropertyChanged(() => CanLocateDevice);
                }
            }
        }

        #endregion

        #region Activity
        /// <summary>
        /// Rebuilds _pestActivity from the raw finds for the window that starts on day 1 of the
        /// chosen month and year. The end is that start plus 12, 1 or 3 months, minus one second. A
        /// "Month" range starting in February of a leap year ends at 23:59:59 on 29 February. The
        /// new object is stored and also returned.
        /// </summary>
        private PestActivity FilterPestFinds()
        {
            _pestActivity = new PestActivity();

            startDate = new DateTime(_activityStartYear, _activityStartMonth, 1);
            endDate = startDate;
            switch (_activtyRange)
            {
                case "Year":
                    endDate = startDate.AddMonths(12).Subtract(new TimeSpan(0, 0, 1)); ;
                    break;
                case "Month":
                    endDate = startDate.AddMonths(1).Subtract(new TimeSpan(0, 0, 1)); ;
                    break;
                default:
                    endDate = startDate.AddMonths(3).Subtract(new TimeSpan(0, 0, 1)); ;
                    break;
            }

            // The lower bound is inclusive, so a find noted exactly at midnight on the first of the
            // start month is kept. The end bound already stops one second short of the next
            // period. For a Month range starting 2024-03, finds from 2024-03-01 00:00:00 up to
            // but not including 2024-03-31 23:59:59 are kept.
            _pestActivity.PestFinds = _activity.PestFinds.Where(d => d.NotedDate >= startDate && d.NotedDate < endDate).ToList();
            return _pestActivity;
        }

        /// <summary>
        /// The getter and setter use different fields: the setter stores the raw activity, and the
        /// getter returns the filtered copy. A new value only shows once FilterPestFinds runs
        /// again.
        /// </summary>
        public PestActivity Activity
        {
            get
            {
                return _pestActivity;
            }

            set
            {
                _activity = value;
                RaisePropertyChanged(() => Activity);
            }
        }

        /// <summary>
        /// Each of these three setters refilters and then raises Activity, so the bound activity
        /// view follows the new window immediately.
        /// </summary>
        public string ActivtyRange
        {
            get { return _activtyRange; }
            set
            {
                _activtyRange = value;
                FilterPestFinds();
                RaisePropertyChanged(() => Activity);
            }
        }

        public int ActivityStartMonth
        {
            get { return _activityStartMonth; }
            set
            {
                _activityStartMonth = value;
                FilterPestFinds();
                RaisePropertyChanged(() => Activity);
            }
        }

        public int ActivityStartYear
        {
            get { return _activityStartYear; }
            set
            {
                _activityStartYear = value;
                FilterPestFinds();
                RaisePropertyChanged(() => Activity);
            }
        }

        public string[] ReportPeriods
        {
            get { return BoilerPlate.ReportPeriods; }
        }


        public string[] Months
        {
            get { return BoilerPlate.MonthsPhone; }
        }

        public int[] Years
        {
            // The current year and the two before it, newest first: for current year Y this gives
            // Y, Y-1, Y-2.
            get { return new[] { DateTime.Now.Year, DateTime.Now.Year - 1, DateTime.Now.Year - 2 }; }
        }

        public string[] MapActivityTypes
        {
            get { return new[] { "Catch", "Threshold" }; }
        }

        public string SelectedActivity
        {
            get
            {
                return _selectedActivity;
            }

            set
            {
                _selectedActivity = value;
                RaisePropertyChanged(() => SelectedActivity);
            }
        }
        #endregion

        #region View Settings
        public string[] MapTypes
        {
            get
            {
                return new[] { "Road View", "Satelite View" };
            }
        }

        public string SelectedMapType
        {
            get
            {
                return _mapType;
            }

            set
            {
                _mapType = value;
                RaisePropertyChanged(() => SelectedMapType);
            }
        }

        public bool ShowAllControls
        {
            get
            {
                return _showAllControls;
            }

            set
            {
                _showAllControls = value;
                RaisePropertyChanged(() => ShowAllControls);
            }
        }

        public string[] MapDevices
        {
            get
            {
                return new[] { "All", "Temp", "Permanent" };
            }
        }

        public string SelectedMapDevice
        {
            get
            {
                return _mapDevice;
            }

            set
            {
                _mapDevice = value;
                RaisePropertyChanged(() => SelectedMapDevice);
            }
        }

        public string AndroidSelectedMonth
        {
            get
            {
                return _selectedMonth;
            }

            set
            {
                _selectedMonth = value;
                // Converts the month name to a 1-based month: the first entry of Months gives 1.
                // The value must be one of Months; otherwise IndexOf returns -1, the month becomes
                // 0, and the DateTime built in FilterPestFinds rejects it.
                ActivityStartMonth = Array.IndexOf(Months, _selectedMonth) + 1;
                RaisePropertyChanged(() => AndroidSelectedMonth);
            }
        }


        public bool ShowActivity
        {
            get
            {
                return _showActivity;
            }

            set
            {
                _showActivity = value;
                RaisePropertyChanged(() => ShowActivity);
                // NotShowActivity is computed from the same field, so it is raised together with
                // ShowActivity.
                RaisePropertyChanged(() => NotShowActivity);
            }
        }

        public bool NotShowActivity
        {
            get
            {
                return !_showActivity;
            }
        }
        #endregion

        #region Device Thresholds
        public List<DeviceThresholds> DeviceThresholds
        {
            get
            {
                return _deviceThresholds;
            }

            set
            {
                _deviceThresholds = value;
                RaisePropertyChanged(() => DeviceThresholds);
            }
        }
        #endregion

        #region Version Functions

        public List<MapVersion> Versions
        {
            get
            {
                return _versions;
            }

            set
            {
                _versions = value;
                RaisePropertyChanged(() => Versions);
            }
        }

        public MapVersion SelectedVersion
        {
            get
            {
                return _selectedVersion;
            }

            set
            {
                _selectedVersion = value;
                RaisePropertyChanged(() => SelectedVersion);
            }
        }

        public bool ActivityTypeVisible
        {
            get
            {
                return _activityTypeVisible;
            }

            set
            {
                _activityTypeVisible = value;
                RaisePropertyChanged(() => ActivityTypeVisible);
            }
        }

        public List<PestFind> PestFinds
        {
            get
            {
                return _pestFinds;
            }

            set
            {
                // Sets the field without raising a change notice.
                _pestFinds = value;
            }
        }

        public DeviceActivityParameter DeviceParam
        {
            get
            {
                return _deviceParam;
            }

            set
            {
                _deviceParam = value;
                RaisePropertyChanged(() => DeviceParam);
            }
        }


        /// <summary>
        /// Returns the area tree for the selected version. The server is asked only for a
        /// non-"Current" entry whose history has no hierarchy loaded yet. The result is stored on
        /// that history entry, so later selections of the same version read the cached tree.
        /// </summary>
        public async Task<List<AreaItem>> LoadVersionDataAndroid()
        {
            // This needs a selected version. "Current" has no History, so the return below
            // gives the live hierarchy for that entry.
            if (_selectedVersion.Title != "Current" && _selectedVersion.History.MapDetail == null)
            {
                ShowStickyNotification("Processing...");
                var list = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("historyId", _selectedVersion.History.Id)
                    };
                // The history id goes in as the only query parameter.
                var item = await _updatingRepository.GetFacilityDataFromServer<MapVersionItem>(_location.Id, "", list);
                try
                {
                    // If deserializing fails, the history's MapDetail stays null, so the next call
                    // for this version asks the server again.
                    _selectedVersion.History.MapDetail = item.DeserializeData<MapHierarchy>().Hierarchy;
                }
                catch (Exception)
                {
                    //theres no data
                }
                CloseStickyNotifcation();
            }
            // A history entry returns its own tree. The "Current" entry returns the live
            // hierarchy, or null if none has loaded.
            return _selectedVersion.History != null ? _selectedVersion.History.MapDetail : (MapDetail != null ? MapDetail.Hierarchy : null);
        }
        #endregion

        #region Commands and Command Funcs

        /// <summary>
        /// Each read of this property copies the current filter window into _deviceParam, so the
        /// device activity screen gets the dates from the last FilterPestFinds run. DeviceParam has
        /// to be assigned before the property is read.
        /// </summary>
        public MvxCommand ShowDeviceDetail
        {
            get
            {
                _deviceParam.StartDate = startDate;
                _deviceParam.EndDate = endDate;
                return
                    new MvxCommand(
                        () =>
                        {
                            ShowViewModel<DeviceActivityViewModel>(DeviceParam);
                        });
            }
        }

        public bool DeviceSettingOpened { get; set; }
        public MvxCommand ShowDeviceConfiguration
        {
            get
            {
                return
                    new MvxCommand(
                        () =>
                        {
                            // The flag is set before navigation, so it is already true by the time
                            // the settings screen opens.
                            DeviceSettingOpened = true;
                            ShowViewModel<DeviceSettingsViewModel>(Location);
                        });
            }
        }

        public ICommand GoBack
        {
            get
            {
                return
                        new MvxCommand(
                            () => { Close(this); });
            }
        }

        public ICommand ShowMapReview
        {
            get
            {
                return
                        new MvxCommand(
                            () => { ShowMapReviewView(); });
            }
        }

        private void ShowMapReviewView()
        {
            ShowViewModel<MapReviewViewModel>(_location);
        }

        public object Context { get; set; }
        public MvxCommand ShowDeviceMapPDF
        {
            get
            {
                // Builds a DeviceMap from the stored image bytes and asks the platform utilities
                // to show a PDF with Context as the first argument; any exception inside the
                // command is swallowed.
                return new MvxCommand(() =>
                    {
                        var pdf = new DeviceMap(_copeImage, _rtImage);
                        try
                        {
                            var pdfName = "";
                            using (var pdfOutput = new MemoryStream())
                            {
                                if (MapDetail.History != null && MapDetail.History.Count > 1)
                                {
                                    var latestMapVersion = MapDetail.History.OrderByDescending(d => d.MapDate).FirstOrDefault();
                                }
                            }
                            _utils.ShowPDF(Context, pdfName, null);
                        }
                        catch (Exception)
                        {
                        }

                    });
            }
        }
        #endregion

        #region Area Functions
        /// <summary>
        /// Searches the area tree depth-first for the area whose SiteIds contain the site. A match
        /// in a descendant replaces a match in its ancestor, and a match in a later sibling
        /// replaces one in an earlier sibling. If top area A and its child B both list the site, B
        /// is returned; if a later top area C also lists it, C is returned. Returns null when no
        /// area matches. Needs MapDetail loaded.
        /// </summary>
        public AreaItem GetDeviceArea(Guid siteId)
        {
            AreaItem ret = null;
            foreach (AreaItem item in MapDetail.Hierarchy)
            {
                if (item.SiteIds.Contains(siteId))
                {
                    ret = item;
                }
                if (item.Children.Count > 0)
                {
                    AreaItem tret = ProcessChildren(item.Children, siteId);
                    if (tret != null)
                    {
                        ret = tret;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same rule as GetDeviceArea, applied recursively to one list of children: the last match
        /// in walk order wins, with deeper matches after their parent.
        /// </summary>
        private AreaItem ProcessChildren(List<AreaItem> children, Guid siteId)
        {
            AreaItem ret = null;
            foreach (AreaItem item in children)
            {
                if (item.SiteIds.Contains(siteId))
                {
                    ret = item;
                }
                if (item.Children.Count > 0)
                {
                    AreaItem tret = ProcessChildren(item.Children, siteId);
                    if (tret != null)
                    {
                        ret = tret;
                    }
                }
            }
            return ret;
        }
        #endregion
    }
}
