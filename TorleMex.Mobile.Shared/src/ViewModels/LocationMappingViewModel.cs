/*
 * Backs a screen that places a facility's devices onto map areas and summarizes pest finds for a
 * chosen period. Init loads device types, the map hierarchy, unmapped devices, activity and
 * thresholds for one location from the updating repository. A messenger subscription refreshes the
 * hierarchy or the unmapped devices when the repository reports a change. Choosing
 * SelectedDeviceInfo and then setting TargetGeometry posts a device location to the server and
 * marks the map dirty; going back reloads the map from the server only when it is dirty. The
 * Activity getter sets the startDate and endDate fields that ShowDeviceDetail and the PDF command
 * read later, so it has to be evaluated before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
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
    /// <summary>
    /// Most setters raise change notices for dependent properties too, so the views bound to
    /// DeviceSource, Areas and Activity re-read them after any of their inputs change.
    /// </summary>
    public class LocationMappingViewModel : NotificationMvxViewModel
    {
        #region private variables

        private readonly IMvxMessenger _messenger;
        private readonly IUpdatingRepository _updatingRepository;
        /// <summary>
        /// Written only by the Activity getter; until Activity is first read, this and endDate hold
        /// default DateTime values.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        private IServerCalls _serverCalls;
        private IPlatformUtilities _utils;
        /// <summary>
        /// Holds the RepositoryChangeMessage subscription; in MvvmCross a subscription stays active
        /// only while its token is referenced.
        /// </summary>
        private MvxSubscriptionToken _token;
        private List<DeviceLegendItem> legendItems;

        /// <summary>
        /// This field and the three byte arrays below are filled by the view through write-only
        /// properties and passed as they are to the PDF generator.
        /// </summary>
        private byte[] _mapImg;

        private byte[] _signature;

        private byte[] _rtImage;

        private byte[] _copeImage;
        /// <summary>
        /// Set from the result of posting a device location and cleared only after a successful
        /// server reload in ReloadMapFromServer.
        /// </summary>
        private bool mapIsDirty;
        private Location _location;
        private MapHierarchy _mapHierarchy;
        private List<DeviceType> _deviceTypesOnMap;
        private List<DeviceType> _deviceTypes;
        private bool _legendVisible;
        private string searchText;
        private List<DeviceInfo> _deviceSource;
        private DeviceInfo _selectedDeviceInfo;
        private Geometry targetGeometry;
        private List<MapDevice> _mappedDevices;
        private List<MapDevice> _unmappedDevices;
        private bool _deviceSourceVisible;
        /// <summary>
        /// Chooses which list DeviceSource is built from: "UnMapped" selects _unmappedDevices, and
        /// any other value selects _mappedDevices.
        /// </summary>
        private string _deviceSourceType;
        private PestActivity _activity;
        /// <summary>
        /// Accepted values are "Year", "Month" and "Qtr"; anything else is treated like "Qtr" when
        /// the activity window is computed.
        /// </summary>
        private string _activtyRange;
        private int _activityStartMonth;
        private int _activityStartYear;
        private List<DeviceThresholds> _deviceThresholds;
        private bool _filterAreasVisible;
        private bool _activityTypeVisible;
        private List<PestFind> _pestFinds;

        #endregion

        #region public variables

        public DeviceActivityParameter _deviceParam;
        public string DevicesInView { get; set; }
        public string ActivityType { get; set; }
        public List<DeviceLegendItem> LegendItems
        {
            get { return legendItems; }
            set
            {
                legendItems = value;
                RaisePropertyChanged(() => LegendItems);
            }
        }

        public byte[] MapImage
        {
            set { _mapImg = value; }
        }

        public byte[] Signature
        {
            set { _signature = value; }
        }

        public byte[] RTImage
        {
            set { _rtImage = value; }
        }

        public byte[] DallanixImage
        {
            set { _copeImage = value; }
        }

        public bool MapIsDirty
        {
            get { return mapIsDirty; }
            set { mapIsDirty = value; }
        }
        public Location Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public MapHierarchy MapDetail
        {
            get { return _mapHierarchy; }
            set
            {
                _mapHierarchy = value;
                RaisePropertyChanged(() => MapDetail);
                RaisePropertyChanged(() => DeviceSource);
                RaisePropertyChanged(() => Areas);
            }
        }

        /// <summary>
        /// Flattens exactly one level: only the direct children of each top-level area are
        /// returned, not the top-level areas themselves or anything deeper. With top-level A
        /// holding B, and B holding C, the result is [B]. Returns null when no hierarchy is loaded.
        /// </summary>
        public List<AreaItem> Areas
        {
            get
            {
                if (MapDetail == null) return null;
                var result = new List<AreaItem>();

                foreach (var area in MapDetail.Hierarchy)
                {
                    foreach (var subArea in area.Children)
                    {
                        result.Add(subArea);
                    }
                }
                return result;
            }
        }

        public List<DeviceType> DeviceTypesOnMap
        {
            get { return _deviceTypesOnMap; }
            set
            {
                _deviceTypesOnMap = value;
                RaisePropertyChanged(() => DeviceTypesOnMap);
            }
        }

        public List<DeviceType> DeviceTypes
        {
            get { return _deviceTypes; }
            set
            {
                _deviceTypes = value;
                RaisePropertyChanged(() => DeviceTypes);
            }
        }

        public bool LegendVisible
        {
            get { return _legendVisible; }
            set
            {
                _legendVisible = value;
                RaisePropertyChanged(() => LegendVisible);
            }
        }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                // Raises DeviceSource rather than SearchText because the filtered list is computed
                // on each read of DeviceSource.
                RaisePropertyChanged(() => DeviceSource);
            }
        }

        /// <summary>
        /// Rebuilt on every read, so the value given to the setter is stored but not returned; the
        /// setter only serves to raise the change notice.
        /// </summary>
        public List<DeviceInfo> DeviceSource
        {
            get
            {

                if (_deviceSourceType == "UnMapped")
                {
                    // Name joins the trimmed type name and the device name, so a type "Trap " and
                    // device "12" give "Trap-12". OrderBy is stable, so the list ends up sorted by
                    // Name, with Description breaking ties.
                    var tmpSource = _unmappedDevices.Select(u => new DeviceInfo
                    {
                        Id = u.Id,
                        DeviceTypeId = u.DeviceTypeId,
                        Description = u.TypeDescription,
                        BarCode = u.BarCode,
                        Number = u.Number,
                        Name = u.TypeName.Trim() + "-" + u.Name,
                        Status = u.Status,
                        FillColor = u.FillColor,
                        SiteId = u.SiteId,
                        DeviceLocationId = u.DeviceLocationId
                    }).OrderBy(o => o.Description).OrderBy(t => t.Name).ToList();

                    // Matching is a case-insensitive substring test on the joined Name; an empty
                    // search returns the whole sorted list.
                    if (searchText != string.Empty)
                    {
                        return tmpSource.Where(t => t.Name.ToLower().Contains(searchText.ToLower())).ToList();
                    }
                    return tmpSource;
                }
                else
                {
                    // Same projection, ordering and search as the unmapped branch, applied to the
                    // mapped list.
                    var tmpSource = _mappedDevices.Select(u => new DeviceInfo
                    {
                        Id = u.Id,
                        DeviceTypeId = u.DeviceTypeId,
                        Description = u.TypeDescription,
                        BarCode = u.BarCode,
                        Number = u.Number,
                        Name = u.TypeName.Trim() + "-" + u.Name,
                        Status = u.Status,
                        FillColor = u.FillColor,
                        SiteId = u.SiteId,
                        DeviceLocationId = u.DeviceLocationId
                    }).OrderBy(o => o.Description).OrderBy(t => t.Name).ToList();

                    if (searchText != string.Empty)
                    {
                        return tmpSource.Where(t => t.Name.ToLower().Contains(searchText.ToLower())).ToList();
                    }
                    return tmpSource;

                }

            }
            set
            {
                _deviceSource = value;
                RaisePropertyChanged(() => DeviceSource);
            }
        }

        public DeviceInfo SelectedDeviceInfo
        {
            get { return _selectedDeviceInfo; }
            set
            {
                _selectedDeviceInfo = value;
                RaisePropertyChanged(() => SelectedDeviceInfo);
            }
        }

        /// <summary>
        /// Assigning a non-null geometry maps SelectedDeviceInfo straight away, so the selection
        /// has to be set first; assigning null only clears the field.
        /// </summary>
        public Geometry TargetGeometry
        {
            get { return targetGeometry; }
            set
            {
                targetGeometry = value;
                if (value != null)
                {
                    MapDevice();
                }

            }
        }

        public List<MapDevice> MappedDevices
        {
            get { return _mappedDevices; }
            set
            {
                _mappedDevices = value;
                RaisePropertyChanged(() => MappedDevices);
                RaisePropertyChanged(() => DeviceSource);
            }
        }

        public List<MapDevice> UnMappedDevices
        {
            get { return _unmappedDevices; }
            set
            {
                _unmappedDevices = value;
                RaisePropertyChanged(() => UnMappedDevices);
                RaisePropertyChanged(() => DeviceSource);
            }
        }

        public bool DeviceSourceVisible
        {
            get { return _deviceSourceVisible; }
            set
            {
                _deviceSourceVisible = value;
                RaisePropertyChanged(() => DeviceSourceVisible);
            }
        }

        public string DeviceSourceType
        {
            get { return _deviceSourceType; }
            set
            {
                _deviceSourceType = value;
                RaisePropertyChanged(() => DeviceSourceType);
                RaisePropertyChanged(() => DeviceSource);
            }
        }

        public PestActivity Activity
        {
            get
            {

                var tmpActivity = new PestActivity();
                // The window always begins on the 1st of the chosen month, which needs a month
                // between 1 and 12 and a valid year.
                startDate = new DateTime(_activityStartYear, _activityStartMonth, 1);

                // Each range ends one second before the next period starts; with start month 3 and
                // range "Qtr", the end is one second before the 1st of month 6.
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
                    default:
                        endDate = startDate.AddMonths(3).Subtract(new TimeSpan(0, 0, 1));
                        break;
                }
                // The lower bound is inclusive and the upper exclusive, so a find noted in the
                // last second is left out.
                tmpActivity.PestFinds = _activity.PestFinds.Where(d => d.NotedDate >= startDate && d.NotedDate < endDate).ToList();
                return tmpActivity;
            }
            set
            {
                _activity = value;
                RaisePropertyChanged(() => Activity);
            }
        }

        public string ActivtyRange
        {
            get { return _activtyRange; }
            // This and the two setters below raise Activity so bound views recompute the window
            // and the filtered finds.
            set { _activtyRange = value; RaisePropertyChanged(() => Activity); }
        }
        public int ActivityStartMonth
        {
            get { return _activityStartMonth; }
            set { _activityStartMonth = value; RaisePropertyChanged(() => Activity); }
        }

        public int ActivityStartYear
        {
            get { return _activityStartYear; }
            set { _activityStartYear = value; RaisePropertyChanged(() => Activity); }
        }



        public List<DeviceThresholds> DeviceThresholds
        {
            get { return _deviceThresholds; }
            set
            {
                _deviceThresholds = value;
                RaisePropertyChanged(() => DeviceThresholds);
            }
        }

        public bool FilterAreasVisible
        {
            get { return _filterAreasVisible; }
            set
            {
                _filterAreasVisible = value;
                RaisePropertyChanged(() => FilterAreasVisible);
            }
        }

        public bool ActivityTypeVisible
        {
            get { return _activityTypeVisible; }
            set
            {
                _activityTypeVisible = value;
                RaisePropertyChanged(() => ActivityTypeVisible);
            }
        }

        public List<PestFind> PestFinds
        {
            get { return _pestFinds; }
            set { _pestFinds = value; }
        }

        /// <summary>
        /// ShowDeviceDetail writes the current date window into this object, so it must be assigned
        /// before that command is fetched.
        /// </summary>
        public DeviceActivityParameter DeviceParam
        {
            get { return _deviceParam; }
            set { _deviceParam = value; RaisePropertyChanged(() => DeviceParam); }
        }

        #endregion

        #region constructor and mvvmcross upkeep functions

        /// <summary>
        /// Starts with the unmapped list, an empty search and a one-month window ending before the
        /// current month.
        /// </summary>
        public LocationMappingViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls, IPlatformUtilities utils)
        {
            searchText = "";
            _deviceSource = new List<DeviceInfo>();
            _unmappedDevices = new List<MapDevice>();
            _deviceSourceType = "UnMapped";
            _activity = new PestActivity();
            _activtyRange = "Month";
            // The month and year are both taken from one month ago, so in January the default
            // window is December of the year just ended.
            var dt = DateTime.Now;
            dt = dt.AddMonths(-1);
            _activityStartMonth = dt.Month;
            dt = DateTime.Now;
            _activityStartYear = dt.AddMonths(-1).Year;
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
            // Subscribing in the constructor means change messages can arrive before Init has set
            // _location.
            _token = _messenger.Subscribe<RepositoryChangeMessage>(RepositoryChanged);
        }

        /// <summary>
        /// A "MapHierarchy" change reloads both the hierarchy and the unmapped devices, while a
        /// "MapDevice" change reloads only the unmapped devices. _unmappedDevices is assigned
        /// directly, so the single DeviceSource notice at the end is what refreshes the list.
        /// </summary>
        public async void RepositoryChanged(RepositoryChangeMessage fm)
        {
            var completeParams = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("facilityId", _location.Id.ToString())
            };
            if (fm.DataType == "MapHierarchy")
            {

                MapDetail = await _updatingRepository.GetFacilityData<MapHierarchyItem, MapHierarchy>(_location.Id, completeParams);
                _unmappedDevices = await _updatingRepository.GetFacilityData<UnMappedDeviceItem, List<MapDevice>>(_location.Id, completeParams);
            }
            if (fm.DataType == "MapDevice")
            {
                _unmappedDevices = await _updatingRepository.GetFacilityData<UnMappedDeviceItem, List<MapDevice>>(_location.Id, completeParams);
            }
            RaisePropertyChanged(() => DeviceSource);
        }

        /// <summary>
        /// Fields are filled one awaited call at a time, in order, and the sticky notification
        /// stays up until the last load completes.
        /// </summary>
        public async void Init(Location location)
        {

            DevicesInView = "All";
            ShowStickyNotification("Processing...");
            _location = location;

            _mappedDevices = new List<MapDevice>();

            var completeParams = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("facilityId", location.Id.ToString())
            };

            DeviceTypes = await _updatingRepository.GetFacilityData<DeviceTypeItem, List<DeviceType>>(location.Id, completeParams);
            MapDetail = await _updatingRepository.GetFacilityData<MapHierarchyItem, MapHierarchy>(location.Id, completeParams);
            // Assigned to the field, so this does not raise a notice by itself; the DeviceSource
            // assignment just after it does.
            _unmappedDevices = await _updatingRepository.GetFacilityData<UnMappedDeviceItem, List<MapDevice>>(location.Id, completeParams);

            DeviceSource = _unmappedDevices.Select(u => new DeviceInfo
            {
                Id = u.Id,
                DeviceTypeId = u.DeviceTypeId,
                Description = u.Description,
                BarCode = u.BarCode,
                Number = u.Number,
                Name = u.Name,
                Status = u.Status
            }).ToList();
            Activity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(location.Id, completeParams);
            DeviceThresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(location.Id, completeParams);
            CloseStickyNotifcation();
        }

        /// <summary>
        /// "Current" reloads the live hierarchy from the repository and clears the mapped list; any
        /// other value is sent to the server as a history id, and the map version it returns
        /// replaces MapDetail.
        /// </summary>
        public async void LoadData(string id)
        {
            if (id == "Current")
            {
                ShowStickyNotification("Processing...");
                _mappedDevices = new List<MapDevice>();
                var completeParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("facilityId", _location.Id.ToString())
                };

                MapDetail = await _updatingRepository.GetFacilityData<MapHierarchyItem, MapHierarchy>(_location.Id, completeParams);
                CloseStickyNotifcation();
            }
            else
            {
                ShowStickyNotification("Processing...");
                var completeParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("historyId", id.ToString())
                };

                var mapVersionItem = await _updatingRepository.GetFacilityDataFromServer<MapVersionItem>(_location.Id, "", completeParams);
                try
                {
                    // If deserializing throws, the exception is swallowed and MapDetail keeps its
                    // previous value; the notification is still closed.
                    MapDetail = mapVersionItem.DeserializeData<MapHierarchy>();
                }
                catch (Exception) { }

                CloseStickyNotifcation();
            }

        }

        /// <summary>
        /// Fetches the hierarchy from the server and stores it in the repository only when a device
        /// has been mapped since the last reload. mapIsDirty stays true if deserializing or storing
        /// fails.
        /// </summary>
        public async void ReloadMapFromServer()
        {
            if (mapIsDirty)
            {
                var completeParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("facilityId", _location.Id.ToString())
                };
                var item = await _updatingRepository.GetFacilityDataFromServer<MapHierarchyItem>(_location.Id, "", completeParams);
                try
                {
                    await _updatingRepository.UpdateFacilityData<MapHierarchyItem, MapHierarchy>(_location.Id, item.DeserializeData<MapHierarchy>());
                    mapIsDirty = false;
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// The dates are copied into DeviceParam each time the command is fetched, not when it
        /// runs, so they reflect whatever window the Activity getter last computed.
        /// </summary>
        public MvxCommand ShowDeviceDetail
        {
            get
            {
                DeviceParam.StartDate = startDate;
                DeviceParam.EndDate = endDate;
                return new MvxCommand(() => { ShowViewModel<DeviceActivityViewModel>(DeviceParam); });
            }
        }

        public MvxCommand ShowDeviceConfiguration
        {
            get
            {
                return new MvxCommand(() => { ShowViewModel<DeviceSettingsViewModel>(Location); });
            }
        }

        public ICommand GoBack
        {
            get
            {
                return new MvxCommand(() => GoBackAndCleanUp());
            }
        }

        /// <summary>
        /// ReloadMapFromServer is async void and is not awaited, so the view closes while the
        /// reload is still running.
        /// </summary>
        private void GoBackAndCleanUp()
        {
            ReloadMapFromServer();
            Close(this);
        }

        public ICommand ToggleLegend
        {
            get
            {
                return new MvxCommand(() => ShowLegend());
            }
        }

        /// <summary>
        /// The legend and device-source panels are exclusive: opening either one hides the other.
        /// </summary>
        private void ShowLegend()
        {
            LegendVisible = !_legendVisible;
            DeviceSourceVisible = false;
        }

        public ICommand ToggleUnMappedDevices
        {
            get
            {
                return new MvxCommand(() => ShowDeviceSource());
            }
        }

        private void ShowDeviceSource()
        {
            DeviceSourceVisible = !_deviceSourceVisible;
            LegendVisible = false;
        }

        public ICommand ShowMapReview
        {
            get
            {
                return new MvxCommand(() => ShowMapReviewView());
            }
        }

        private void ShowMapReviewView()
        {
            ShowViewModel<MapReviewViewModel>(_location);
        }

        /// <summary>
        /// Passed as is to ShowPDF when the device map is shown.
        /// </summary>
        public object Context { get; set; }


        public MvxCommand ShowDeviceMapPDF
        {
            get
            {
                return new MvxCommand(() =>
                {
                    var deviceMapPDF = new DeviceMap(_copeImage, _rtImage);
                    try
                    {
                        var fileName = "";
                        using (var memoryStream = new System.IO.MemoryStream())
                        {
                            MapHistory lastMap = null;
                            // A previous map is picked only when there are at least two history
                            // entries, and it is the newest by MapDate; with one entry or none,
                            // lastMap stays null.
                            if (MapDetail.History != null && MapDetail.History.Count > 1)
                            {
                                lastMap = MapDetail.History.OrderByDescending(d => d.MapDate).FirstOrDefault();
                            }
                            //Here we pass in the devices in view as well 
                            deviceMapPDF.Generate(ActivityType, DevicesInView, lastMap, _signature, startDate, endDate, Location, _mapImg, LegendItems, memoryStream, 0, 0);

                            // The stream's bytes are saved under a fixed file name, and the name
                            // returned by SaveFile is the one opened.
                            fileName = _utils.SaveFile("DeviceMap.pdf", memoryStream.ToArray());

                        }
                        _utils.ShowPDF(Context, fileName, null);

                    }
                    catch (Exception ex)
                    {


                    }
                });
            }

        }

        #endregion

        /// <summary>
        /// Runs only when GetDeviceArea finds an area that owns the device's SiteId; otherwise no
        /// post is made and the map's dirty flag keeps its value.
        /// </summary>
        private async void MapDevice()
        {
            var area = GetDeviceArea(SelectedDeviceInfo.SiteId);
            if (area != null)
            {
                ShowMomentaryNotification(SelectedDeviceInfo.DeviceLocationId.ToString());
                var mapDevice = new DeviceLocation
                {
                    Id = SelectedDeviceInfo.DeviceLocationId,
                    FacilityId = _location.Id,
                    DeviceId = SelectedDeviceInfo.Id,
                    SiteId = SelectedDeviceInfo.SiteId,
                    ParentType = area.NodeType,
                    ParentId = area.Id,
                    DeviceTypeId = SelectedDeviceInfo.DeviceTypeId,
                    Geometry = TargetGeometry,
                };
                // The map is marked dirty only when the post reports success.
                mapIsDirty = await _serverCalls.PostAsync("api/MapV1/DeviceLocation/", mapDevice);
                // Writes the current unmapped list back to the local repository for this facility.
                await _updatingRepository.UpdateFacilityData<UnMappedDeviceItem, List<MapDevice>>(_location.Id, _unmappedDevices);

            }
        }

        /// <summary>
        /// Checks each top-level area and then searches its descendants, and later matches
        /// overwrite earlier ones. A child that also holds the SiteId therefore beats its parent,
        /// and a match in a later branch beats one in an earlier branch.
        /// </summary>
        private AreaItem GetDeviceArea(Guid siteId)
        {
            AreaItem result = null;

            foreach (var area in MapDetail.Hierarchy)
            {
                if (area.SiteIds.Contains(siteId))
                {
                    result = area;
                }
                if (area.Children.Count > 0)
                {
                    var child = ProcessChildren(area.Children, siteId);
                    if (child != null) { result = child; }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the same overwrite rule at every depth, returning the last and deepest match
        /// found in these subtrees, or null when none match.
        /// </summary>
        private AreaItem ProcessChildren(List<AreaItem> children, Guid siteId)
        {
            AreaItem result = null;

            foreach (var area in children)
            {
                if (area.SiteIds.Contains(siteId))
                {
                    result = area;
                }
                if (area.Children.Count > 0)
                {
                    var child = ProcessChildren(area.Children, siteId);
                    if (child != null) { result = child; }
                }
            }

            return result;
        }


        /// <summary>
        /// Copies the types into a new list and assigns it through the setter, which raises
        /// DeviceTypes so bound views rebuild the legend from the same entries.
        /// </summary>
        public void ReloadLegend()
        {
            var types = new List<DeviceType>();
            types.AddRange(_deviceTypes);
            DeviceTypes = types;
        }


    }
}
