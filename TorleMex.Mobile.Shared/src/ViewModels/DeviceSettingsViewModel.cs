/*
 * Backs a screen for viewing and changing the devices mapped at one facility. Init stores the
 * location and runs LoadData, which reads the map hierarchy, unmapped devices, device types and
 * thresholds from the updating repository. It then walks the hierarchy's interior and exterior
 * area trees into one flat list of MapDevice objects, and the search text and expired-only flag
 * filter that list into MappedDevices. Selecting a device picks its threshold record and copies
 * its expiration date into the Day, Month and Year picker fields. The commands post the threshold,
 * expiration, permanent or removal change for the selected device to the server. On success they
 * update the cached hierarchy, thresholds or unmapped list and write that data back through the
 * repository, so every command assumes Init has finished loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Windows.Input;

using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Data.Server;


using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

using MvvmCross.Platform.Platform;
using MvvmCross.Platform.IoC;


using TorleMex.Mobile.Shared.Utilities;

using Newtonsoft.Json;

using TorleMex.Mobile.Model.Mapping;

using TorleMex.Mobile.Model;

using TorleMex.Mobile.Model.V3.Mobile;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class DeviceSettingsViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        List<Guid> deviceTypesOnMap;
        private DateTime startDate;
        private DateTime endDate;
        private IServerCalls _serverCalls;
        private IPlatformUtilities _utils;
        /// <summary>
        /// Devices at the facility that are not on the map. RemoveDeviceFromMap appends the removed
        /// device here and saves the whole list back to the repository.
        /// </summary>
        private List<MapDevice> _unmappedDevices;

        public event DateTimeHandler AquireDateTime;
        public event DateTimeHandler SetDateTime;

        /// <summary>
        /// The filtered list the view binds to. DetermineMappedDevices clears and refills this same
        /// instance, while the MappedDevices setter (used by LoadData) swaps in a new one.
        /// </summary>
        ObservableCollection<MapDevice> _mappedDevices = new ObservableCollection<MapDevice>();
        public ObservableCollection<MapDevice> MappedDevices { 
            get
            {
                return _mappedDevices;
            }
            set
            {
                // Notification is raised only when a different collection instance is assigned,
                // not when the current one's contents change.
                if (_mappedDevices != value)
                {
                    _mappedDevices = value;
                    
                    RaisePropertyChanged(() => MappedDevices);
                }
            }
        }
        /// <summary>
        /// Starts empty, which DetermineMappedDevices treats as no text filter at all.
        /// </summary>
        string searchText = "";

        /// <summary>
        /// Rebuilds the visible list from _allMappedDevices, so it needs LoadData to have run
        /// first. The text filter is a case-insensitive substring match on Description or
        /// TypeDescription. The expired filter keeps only devices whose ExpirationDate is set and
        /// earlier than DateTime.Now, so devices with no date never appear while it is on. For
        /// example, the text "bait" matches a device described as "Bait - A12".
        /// </summary>
        void DetermineMappedDevices()
        {
            _mappedDevices.Clear();

            if (searchText != string.Empty)
            {
                var search = _allMappedDevices.Where(md => md.Description.ToLower().Contains(searchText.ToLower()) ||
                    md.TypeDescription.ToLower().Contains(searchText.ToLower())).ToList();

                // When there is search text, the expired filter runs on the search results, so
                // both conditions must hold for a device to be shown.
                if (onlyExpiredDeives)
                {
                    _mappedDevices.AddRange(search.Where(d => d.ExpirationDate.HasValue && d.ExpirationDate.Value < DateTime.Now));
                }
                else
                    _mappedDevices.AddRange(search);
            }
            else
            {
                if (onlyExpiredDeives)
                    _mappedDevices.AddRange(_allMappedDevices.Where(d => d.ExpirationDate.HasValue && d.ExpirationDate.Value < DateTime.Now));
                else
                    _mappedDevices.AddRange(_allMappedDevices);
            }
        }

        /// <summary>
        /// Set by Init. Its Id is both the repository key and the facilityId query value for every
        /// load and save.
        /// </summary>
        private Location _location;
        /// <summary>
        /// Threshold records for the facility, matched to devices by Id. Save commands append new
        /// records here and write the whole list back.
        /// </summary>
        List<DeviceThresholds> thresholds;
        /// <summary>
        /// Cached map hierarchy. The expiration and removal commands edit it in place and then save
        /// it.
        /// </summary>
        MapHierarchy mapDetail;
        /// <summary>
        /// Accumulator that GetMappedDevices appends to while ProcessDetail walks the hierarchy.
        /// </summary>
        List<MapDevice> mappedDevicesTemp;
        /// <summary>
        /// Full unfiltered device list built by LoadData. The filters, the set-all threshold loop
        /// and device removal all work on it.
        /// </summary>
        List<MapDevice> _allMappedDevices;

        MapDevice _selectedDevice;
        /// <summary>
        /// The setter notifies every Can* flag, looks up the device's threshold record and, when
        /// the device has an expiration date, loads it into Day, Month and Year. Setting null
        /// leaves selectedDeviceThresholds at its previous object.
        /// </summary>
        public MapDevice SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                // This is a reference comparison, so assigning the device that is already selected
                // does nothing here.
                if (_selectedDevice != value)
                {
                    _selectedDevice = value;

                    RaisePropertyChanged(() => SelectedDevice);
                    RaisePropertyChanged(() => CanSetPermanent);
                    RaisePropertyChanged(() => CanSetThreshold);
                    RaisePropertyChanged(() => CanSetTempDate);
                    RaisePropertyChanged(() => CanRemoveDevice);
            
                    // When no thresholds are stored for the device, a new object is used for
                    // editing. It is added to the thresholds list once the server accepts it.
                    if (_selectedDevice != null)
                    {
                        selectedDeviceThresholds = thresholds.Where(d => d.Id == _selectedDevice.Id).FirstOrDefault();
                        if (selectedDeviceThresholds == null)
                            selectedDeviceThresholds = new DeviceThresholds { Id = _selectedDevice.Id };
                    }

                    // A device without an expiration date leaves Day, Month and Year at their
                    // earlier values, which are today's date until something changes them.
                    if (_selectedDevice != null)
                    {
                        if (_selectedDevice.ExpirationDate.HasValue)
                        {
                            var date = _selectedDevice.ExpirationDate.Value;
                            Day = date.Day;
                            // BoilerPlate.Months is indexed from zero, so a month number of 3 maps
                            // to index 2.
                            Month =  BoilerPlate.Months[date.Month-1];
                            Year = date.Year;
                        }
                    }

                    RaisePropertyChanged(() => SelectedDeviceThresholds);
                    RaisePropertyChanged(() => ThresholdValue);
                }
            }
        }

        /// <summary>
        /// The object that ThresholdValue reads and writes. It is either a record from the
        /// thresholds list, which edits change in place, or a new record not yet stored.
        /// </summary>
        DeviceThresholds selectedDeviceThresholds;
        public DeviceThresholds SelectedDeviceThresholds
        {
            get
            { 
                return selectedDeviceThresholds; 
            }
            set
            {
                selectedDeviceThresholds = value;
                RaisePropertyChanged(() => SelectedDeviceThresholds);      
            }
        }


        /// <summary>
        /// Assigning this raises no change notification. LoadData sets it before ProcessDetail
        /// runs.
        /// </summary>
        public List<DeviceThresholds> Thresholds
        {
            get
            {
                return thresholds;
            }
            set
            {
                thresholds = value;
            }
        }

        List<DeviceType> deviceTypes;
        /// <summary>
        /// Must be loaded before ProcessDetail, because GetMappedDevices resolves each device's
        /// type from this list and skips devices with unknown types.
        /// </summary>
        public List<DeviceType> DeviceTypes
        {
            get
            {
                return deviceTypes;
            }
            set
            {
                deviceTypes = value;
            }
        }

        

        /// <summary>
        /// The setter clears the selection and then refilters the shown collection in place.
        /// </summary>
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                searchText = value;
                // Clearing the selection first means it never points at a device that the new
                // filter might hide.
                SelectedDevice = null;
                RaisePropertyChanged(() => SearchText);
                RaisePropertyChanged(() => MappedDevices);
                DetermineMappedDevices();
            }
        }

        /// <summary>
        /// When true, SetDeviceThreshold applies the selected device's thresholds to every mapped
        /// device of the same type, not just the selected one.
        /// </summary>
        bool setAll = false;
        public bool SetAll
        {
            get
            {
                return setAll;
            }
            set
            {
                setAll = value;
                
                RaisePropertyChanged(() => SetAll);
            }
        }

        DateTime expirationDate;
        /// <summary>
        /// On Android, SetDeviceExpiration rebuilds this value from Day, Month and Year before
        /// posting. On other platforms the value is posted as it was last set.
        /// </summary>
        public DateTime ExpirationDate
        {
            get
            {
                return expirationDate;
            }
            set
            {
                expirationDate = value;
                RaisePropertyChanged(() => ExpirationDate);
            }
        }

        bool onlyExpiredDeives = false;
        public bool OnlyExpiredDeives
        {
            get
            {
                return onlyExpiredDeives;
            }
            set
            {
                // The field is assigned before DetermineMappedDevices runs, because that method
                // reads it.
                onlyExpiredDeives = value;
                DetermineMappedDevices();
                RaisePropertyChanged(() => MappedDevices);
                SelectedDevice = null;
                RaisePropertyChanged(() => CanSetPermanent);
                RaisePropertyChanged(() => CanSetThreshold);
                RaisePropertyChanged(() => CanSetTempDate);
                RaisePropertyChanged(() => CanRemoveDevice);
                RaisePropertyChanged(() => OnlyExpiredDeives);
            }
        }

        public bool CanRemoveDevice
        {
            get
            {
                return _selectedDevice != null;
            }
        }

        public bool CanSetThreshold
        {
            get
            {
                return _selectedDevice != null;
            }
        }

        public bool CanSetTempDate
        {
            get
            {
                return _selectedDevice != null;
            }
        }

        /// <summary>
        /// Only a device that currently has an expiration date can be made permanent.
        /// CanRemoveDevice, CanSetThreshold and CanSetTempDate just require a selection.
        /// </summary>
        public bool CanSetPermanent
        {
            get
            {
                if (_selectedDevice != null)
                    return _selectedDevice.ExpirationDate != null;
                return false;
            }
        }

        /// <summary>
        /// Moves the picker to the next month, wrapping December to January without changing Year,
        /// then clamps Day to the new month's length. For example, Day 31 in January 2023 becomes
        /// 28 when the month moves to February. If Month is not in the array, IndexOf gives -1 and
        /// the increment yields January.
        /// </summary>
        public ICommand MonthUp
        {
            get
            {
                return new MvxCommand(() =>
                {
                    int i = Array.IndexOf(BoilerPlate.Months, Month);
                    if (++i > 11)
                    {
                        i = 0;
                    }
                    Month = BoilerPlate.Months[i];
                    Day = Math.Min(Day, DateTime.DaysInMonth(Year, i + 1));
                });
            }
        }
        /// <summary>
        /// Moves the picker to the previous month, wrapping January to December without changing
        /// Year, and clamps Day the same way as MonthUp.
        /// </summary>
        public ICommand MonthDown
        {
            get
            {
                return new MvxCommand(() =>
                {

                    int i = Array.IndexOf(BoilerPlate.Months, Month);
                    if (--i < 0)
                    {
                        i = 11;
                    }
                    Month = BoilerPlate.Months[i];
                    Day = Math.Min(Day, DateTime.DaysInMonth(Year, i + 1));
                });
            }
        }

        /// <summary>
        /// Wraps from the month's last day back to 1 without moving the month. February 2024 has 29
        /// days, so Day 29 goes to 1.
        /// </summary>
        public ICommand DayUp
        {
            get
            {
                return new MvxCommand(() =>
                {

                    int i = Array.IndexOf(BoilerPlate.Months, Month);
                    int days = DateTime.DaysInMonth(Year, i + 1);

                    if (Day + 1 > days)
                    {
                        Day = 1;
                    }
                    else
                    {
                        Day++;
                    }
                });
            }
        }
        /// <summary>
        /// Wraps from 1 to the month's last day without moving the month, for example to 30 in
        /// April.
        /// </summary>
        public ICommand DayDown
        {
            get
            {
                return new MvxCommand(() =>
                {
                    int i = Array.IndexOf(BoilerPlate.Months, Month);
                    int days = DateTime.DaysInMonth(Year, i + 1);

                    if (Day - 1 < 1)
                    {
                        Day = days;
                    }
                    else
                    {
                        Day--;
                    }
                });
            }
        }

        /// <summary>
        /// The clamp covers leap years: 29 February 2024 becomes 28 February 2025 after YearUp.
        /// </summary>
        public ICommand YearUp
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Year++;
                    Day = Math.Min(Day, DateTime.DaysInMonth(Year, Array.IndexOf(BoilerPlate.Months, Month) + 1));
                });
            }
        }
        public ICommand YearDown
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Year--;
                    Day = Math.Min(Day, DateTime.DaysInMonth(Year, Array.IndexOf(BoilerPlate.Months, Month) + 1));
                });
            }
        }

        /// <summary>
        /// The picker starts at today's date.
        /// </summary>
        private int _day = DateTime.Now.Day;
        private string _month = BoilerPlate.Months[DateTime.Now.Month - 1];
        private int _year = DateTime.Now.Year;

        public int Day
        {
            get
            {
                return _day;
            }
            set
            {
                _day = value;
                RaisePropertyChanged(() => Day);
            }
        }
        /// <summary>
        /// Holds a month name taken from BoilerPlate.Months. Code that needs a month number
        /// converts it with Array.IndexOf plus 1.
        /// </summary>
        public string Month
        {
            get
            {
                return _month;
            }
            set
            {
                _month = value;
                RaisePropertyChanged(() => Month);
            }
        }

        public int Year
        {
            get
            {
                return _year;
            }
            set
            {
                _year = value;
                RaisePropertyChanged(() => Year);
            }
        }


        /// <summary>
        /// Maps SelectedThresholdType to one of the three Visit* fields of
        /// SelectedDeviceThresholds. The Monthly* fields are not edited through this property. The
        /// getter returns 0 when no record is selected or the type is unknown, and the setter then
        /// writes nothing. Changes stay local until SetDeviceThreshold posts them.
        /// </summary>
        public int ThresholdValue
        {
            get
            {
                if (SelectedDeviceThresholds == null)
                    return 0;

                if (SelectedThresholdType == "Catch")
                    return SelectedDeviceThresholds.VisitCatchThreshold;
                if (SelectedThresholdType == "Sighting")
                    return SelectedDeviceThresholds.VisitSightingThreshold;
                if (SelectedThresholdType == "Evidence")
                    return SelectedDeviceThresholds.VisitEvidenceThreshold;

                return 0;
            }
            set
            {
                if (SelectedThresholdType == "Catch")
                    SelectedDeviceThresholds.VisitCatchThreshold  = value;
                if (SelectedThresholdType == "Sighting")
                    SelectedDeviceThresholds.VisitSightingThreshold = value;
                if (SelectedThresholdType == "Evidence")
                    SelectedDeviceThresholds.VisitEvidenceThreshold = value;

                RaisePropertyChanged(() => ThresholdValue);
            }

        
        }

        /// <summary>
        /// Steps the value down by one but never below 0.
        /// </summary>
        public ICommand ThresholdDown
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (ThresholdValue != 0)
                    {
                        ThresholdValue--;
                    }
                });
            }
        }

        /// <summary>
        /// Steps the value up by one but never above 300: at 299 it becomes 300, and at 300 it
        /// stays there.
        /// </summary>
        public ICommand ThresholdUp
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (ThresholdValue < 300)
                    {
                        ThresholdValue++;
                    }
                });
            }
        }


        /// <summary>
        /// A new array is returned on each read. Its strings must match the literals compared in
        /// ThresholdValue.
        /// </summary>
        public string[] ThresholdTypes
        {
            get
            {
                return new string[] { "Catch", "Sighting", "Evidence" };
            }
        }
        string _selectedThresholdType = "Catch";
        public string SelectedThresholdType
        {
            get
            {
                return _selectedThresholdType;
                
            }
            set
            {
                // Both SelectedDeviceThresholds and ThresholdValue are notified because the same
                // getter now reads a different field.
                _selectedThresholdType = value;
                RaisePropertyChanged(() => SelectedThresholdType);
                RaisePropertyChanged(() => SelectedDeviceThresholds);
                RaisePropertyChanged(() => ThresholdValue);
            }
        }
        /// <summary>
        /// Message from the last failed LoadData attempt. Init shows it only when every attempt
        /// fails and the message is not empty.
        /// </summary>
        string _error = "";
        /// <summary>
        /// Only stores the services. Nothing is loaded until Init is called with a location.
        /// </summary>
        public DeviceSettingsViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository
            , IServerCalls serverCalls, IPlatformUtilities utils)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;

        }

        /// <summary>
        /// Stores the location, then hands LoadData to RetryRunner with a count of 3 and a
        /// predicate that treats a true result as success. A notification appears only when
        /// RetryRunner reports failure and an error message was recorded.
        /// </summary>
        public async void Init(Location location)
        {
            _location = location;
            if (!await RetryRunner.Run(3, LoadData, (b) => b))
                if (_error != "")
                    ShowMomentaryNotification(_error);

        }

        /// <summary>
        /// Loads the four facility data sets in order, builds the device list and publishes it.
        /// DeviceTypes must be filled before ProcessDetail runs. Any exception is caught: its
        /// message, plus any inner message on a new line, goes into _error and the method returns
        /// false.
        /// </summary>
        private async Task<bool> LoadData()
        {
            bool ret = false;

            try
            {
                ShowStickyNotification("Processing...");

                deviceTypesOnMap = new List<Guid>();

                // A new list on each attempt keeps a retried load from keeping devices left over
                // from a failed one.
                mappedDevicesTemp = new List<MapDevice>();


                List<KeyValuePair<string, string>> lv = new List<KeyValuePair<string, string>>();

                lv.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));


                mapDetail = await _updatingRepository.GetFacilityData<MapHierarchyItem, MapHierarchy>(_location.Id, lv);
                _unmappedDevices = await _updatingRepository.GetFacilityData<UnMappedDeviceItem, List<MapDevice>>(_location.Id, lv);
                DeviceTypes = await _updatingRepository.GetFacilityData<DeviceTypeItem, List<DeviceType>>(_location.Id, lv);
                Thresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, lv);

                ProcessDetail();

                // _allMappedDevices and mappedDevicesTemp now refer to the same list instance.
                _allMappedDevices = mappedDevicesTemp;


                // A new collection is assigned through the setter so the view gets a change
                // notification. Later filtering refills this instance in place.
                MappedDevices = new ObservableCollection<MapDevice>(_allMappedDevices);

                CloseStickyNotifcation();
                ret = true;
            }
            catch (Exception e)
            {
                _error = e.Message;
                if (e.InnerException != null)
                    _error += "\r\n" + e.InnerException.Message;
            }

            return ret;
        }

        /// <summary>
        /// Only the first top-level areas named exactly "Interior" and "Exterior" are walked, with
        /// interior devices added first. Other top-level areas are ignored, and nothing is added
        /// when Hierarchy is null.
        /// </summary>
        void ProcessDetail()
        {
            if (mapDetail.Hierarchy != null)
            {
                AreaItem interior = mapDetail.Hierarchy.Where(a => a.Name == "Interior").FirstOrDefault();
                AreaItem exterior = mapDetail.Hierarchy.Where(a => a.Name == "Exterior").FirstOrDefault();

                if (interior != null)
                    GetMappedDevices(interior);

                if (exterior != null)
                    GetMappedDevices(exterior);
            }
        }

        /// <summary>
        /// Sets the tapped device as the selection. The extra notifications still fire when the
        /// same device is tapped again, which the setter alone would ignore.
        /// </summary>
        public ICommand ListItemClicked
        {
            get
            {
                return new MvxCommand<MapDevice>((md) => {

                    SelectedDevice = md;
                    RaisePropertyChanged(() => SelectedDevice);
                    RaisePropertyChanged(() => CanSetPermanent);
                    RaisePropertyChanged(() => CanSetThreshold);
                    RaisePropertyChanged(() => CanSetTempDate);
                    RaisePropertyChanged(() => CanRemoveDevice);
                });
            }
        }

        /// <summary>
        /// Walks an area tree depth first, turning each DeviceLocation into a MapDevice. Id takes
        /// the device's id and DeviceLocationId takes the location record's id. A device whose type
        /// id is not in DeviceTypes is skipped, and an exception while building one device drops
        /// only that device.
        /// </summary>
        void GetMappedDevices(AreaItem item)
        {
            if (item.Devices != null)
            {
                foreach (DeviceLocation l in item.Devices)
                {

                    try
                    {
                        MapDevice md = new MapDevice();
                        md.Id = l.DeviceId;
                        md.DeviceLocationId = l.Id;

                        DeviceType rt = DeviceTypes.Where(t => t.Id == l.DeviceTypeId).FirstOrDefault();
                        if (rt == null) continue;

                        md.TypeName = rt.Type;
                        md.BarCode = l.BarCode;
                        // The "type - name" text built here is what the search filter matches, for
                        // example "Bait - A12".
                        md.Description = md.TypeName + " - " + l.Name;
                        md.DeviceTypeId = l.DeviceTypeId;
                        md.FillColor = l.FillColor;
                        md.Name = l.Name;
                        md.Number = l.Number;
                        md.SiteId = l.SiteId;
                        md.Status = l.Status;

                        md.TypeDescription = DeviceTypes.Where(t => t.Id == l.DeviceTypeId).FirstOrDefault().Description;

                        md.ExpirationDate = l.ExpirationDate;

                        mappedDevicesTemp.Add(md);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }

            // Child areas are visited after the area's own devices, so each area's devices come
            // before its descendants' devices.
            foreach (AreaItem ci in item.Children)
            {
                GetMappedDevices(ci);
            }

        }


        public ICommand GoBack
        {
            get
            {
                return new MvxCommand(() => 
                {
                    this.Close(this);
                });
            }
        }

        /// <summary>
        /// Shows a sticky "Setting..." notice. Without SetAll it posts the selected record; on
        /// success it adds the record to thresholds if it is new and saves the whole list. With
        /// SetAll it hands off to SetAllDevicesToSameThreshold, which shows its own failure
        /// notices. Exceptions are caught, so the sticky notice is closed on every path.
        /// </summary>
        public ICommand SetDeviceThreshold
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        NotificationText = "Setting...";
                        NeedsStickyNotification = true;
                        try
                        {
                            if (!setAll)
                            {
                                if (await _serverCalls.PostAsync("api/MapV1/SetDeviceThreshold", selectedDeviceThresholds))
                                {
                                    // The check keeps a record created by the SelectedDevice
                                    // setter from being added twice when the same device is saved
                                    // again.
                                    if (!thresholds.Contains(selectedDeviceThresholds))
                                        thresholds.Add(selectedDeviceThresholds);
                                    await _updatingRepository.UpdateFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, thresholds);
                                    ShowMomentaryNotification("Threshold Set");
                                }
                                else
                                {
                                    ShowMomentaryNotification("Unable to Set Threshold");
                                }
                            }
                            else
                            {
                                await SetAllDevicesToSameThreshold();
                            }
                        }
                        catch (Exception e)
                        {
                            ShowMomentaryNotification("Unable to Set Threshold");
                        }

                        CloseStickyNotifcation();

                    });
            }
        }

        /// <summary>
        /// Same set-all action as SetDeviceThreshold with SetAll on, but without the sticky notice
        /// and without a success message.
        /// </summary>
        public ICommand SetDeviceThresholdAll
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        try
                        {
                            await SetAllDevicesToSameThreshold();
                        }
                        catch (Exception e)
                        {
                            ShowMomentaryNotification("Unable to Set Threshold");
                        }
                    });
            }
        }

        /// <summary>
        /// Copies all six threshold values, Monthly and Visit, from the selected record to every
        /// device in the full list with the same DeviceTypeId, including hidden ones. Each device
        /// gets its own post. A failure shows a notice and the loop continues. The thresholds list
        /// is saved once at the end whatever the outcome, and the return value reflects only the
        /// last post. For example, with three devices where the second fails, one failure notice
        /// appears and the result is true if the third succeeds.
        /// </summary>
        async Task<bool> SetAllDevicesToSameThreshold()
        {
            bool ret = false;
            // The selected device also matches here. If its record was never stored, this loop
            // builds a separate new record for it, and that separate record is the one added on
            // success.
            foreach (MapDevice dv in _allMappedDevices.Where(t => t.DeviceTypeId == _selectedDevice.DeviceTypeId))
            {
                // A device with no stored thresholds gets a new object here. That object is posted
                // and, once the server accepts it, added to the thresholds list.
                var dt = thresholds.Where(d => d.Id == dv.Id).FirstOrDefault();
                if (dt == null)
                    dt = new DeviceThresholds { Id = dv.Id };

                dt.MonthlyCatchThreshold = selectedDeviceThresholds.MonthlyCatchThreshold;
                dt.MonthlyEvidenceThreshold = selectedDeviceThresholds.MonthlyEvidenceThreshold;
                dt.MonthlySightingThreshold = selectedDeviceThresholds.MonthlySightingThreshold;
                dt.VisitCatchThreshold = selectedDeviceThresholds.VisitCatchThreshold;
                dt.VisitEvidenceThreshold = selectedDeviceThresholds.VisitEvidenceThreshold;
                dt.VisitSightingThreshold = selectedDeviceThresholds.VisitSightingThreshold;

                ret = await _serverCalls.PostAsync("api/MapV1/SetDeviceThreshold", dt);
                if (ret && !thresholds.Contains(dt))
                    thresholds.Add(dt);
                if (!ret)
                {
                    ShowMomentaryNotification("Unable to Set Threshold");
                }
            }

            await _updatingRepository.UpdateFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, thresholds);
            return ret;
        }
            

        /// <summary>
        /// Sets the selected device's expiration date and posts the device. On success it mirrors
        /// the date into the cached hierarchy and saves the hierarchy.
        /// </summary>
        public ICommand SetDeviceExpiration
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        NotificationText = "Setting...";
                        NeedsStickyNotification = true;

                        try
                        {
                            if (_utils.PlatformType == PlatformType.Android)
                            {
                                int mon = Array.IndexOf(BoilerPlate.Months, Month) + 1;
                                // The date is built as month/day/year text and parsed with the
                                // invariant culture. March 5, 2025 becomes "3/5/2025", which that
                                // culture reads month first.
                                this.ExpirationDate = DateTime.Parse(mon.ToString() + "/" + Day.ToString() + "/" + Year.ToString(), CultureInfo.InvariantCulture);
                            }
                            
                            _selectedDevice.ExpirationDate = ExpirationDate;

                            if (await _serverCalls.PostAsync("api/MapV1/SetDeviceExpirationDate", _selectedDevice))
                            {
                                // MapDevice objects are separate from the hierarchy's
                                // DeviceLocation records, so the date must also be copied there
                                // for the saved hierarchy to match.
                                SetExpirationDateInDetail(mapDetail.Hierarchy, false);
                                await _updatingRepository.UpdateFacilityData<MapHierarchyItem, MapHierarchy>(_location.Id, mapDetail);
                                ShowMomentaryNotification("Expiration Date Set");
                        
                            }
                            else
                            {
                                ShowMomentaryNotification("Unable to Set Expiration Date");
                            }

                            // The device now has a date, so the permanent option can change from
                            // unavailable to available.
                            RaisePropertyChanged(() => CanSetPermanent);
                        }
                        catch (Exception e)
                        {
                            ShowMomentaryNotification("Unable to Set Expiration Date");
                        }

                        CloseStickyNotifcation();


                    });
            }
        }

        /// <summary>
        /// Clears the expiration date and posts the device with a null date. On success it clears
        /// the date in the cached hierarchy too. The success notice depends on whether the
        /// repository save also succeeds.
        /// </summary>
        public ICommand SetDeviceAsPermanent
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        NotificationText = "Setting...";
                        NeedsStickyNotification = true;

                        try
                        {
                            var previousDate = _selectedDevice.ExpirationDate;
                            _selectedDevice.ExpirationDate = null;

                            if (await _serverCalls.PostAsync("api/MapV1/SetDeviceExpirationDate", _selectedDevice))
                            {
                                SetExpirationDateInDetail(mapDetail.Hierarchy, true);

                                if (await _updatingRepository.UpdateFacilityData<MapHierarchyItem, MapHierarchy>(_location.Id, mapDetail))
                                {
                        
                                    ShowMomentaryNotification("Device Set To Permanent");
                                }
                                else
                                {
                                    ShowMomentaryNotification("Unable to Set To Permanent");
                                }
                            }
                            else
                            {
                                // The server kept the date, so the device keeps it here too.
                                _selectedDevice.ExpirationDate = previousDate;
                                ShowMomentaryNotification("Unable to Set To Permanent");
                            }

                            RaisePropertyChanged(() => CanSetPermanent);
                        }
                        catch (Exception e)
                        {
                            ShowMomentaryNotification("Unable to Set To Permanent");
                        }
                        CloseStickyNotifcation();

                    });
            }
        }



        /// <summary>
        /// Clears the device's expiration date and posts the removal. On success it takes the
        /// device out of the hierarchy and both device lists, adds it to the unmapped list, and
        /// saves both data sets.
        /// </summary>
        public ICommand RemoveDeviceFromMap
        {
            get
            {
                return new MvxCommand(async () =>
                    {

                        NotificationText = "Removing...";
                        NeedsStickyNotification = true;
                        try
                        {
                            _selectedDevice.ExpirationDate = null;
                            if (await _serverCalls.PostAsync("api/MapV1/RemoveDeviceFromMap", _selectedDevice))
                            {
                                RemoveDeviceFromLocal(mapDetail.Hierarchy);

                                // The device leaves both the full list and the shown list.
                                // Otherwise a later filter change would bring it back.
                                _allMappedDevices.Remove(_selectedDevice);
                                _mappedDevices.Remove(_selectedDevice);

                                _unmappedDevices.Add(_selectedDevice);

                                await _updatingRepository.UpdateFacilityData<MapHierarchyItem, MapHierarchy>(_location.Id, mapDetail);
                                await _updatingRepository.UpdateFacilityData<UnMappedDeviceItem, List<MapDevice>>(_location.Id, _unmappedDevices);
                                // The selection is cleared last because every step above reads
                                // _selectedDevice.
                                SelectedDevice = null;

                                ShowMomentaryNotification("Device Removed");

                            }
                            else
                            {
                                ShowMomentaryNotification("Unable Remove Device");
                            }

                            RaisePropertyChanged(() => MappedDevices);


                        }
                        catch (Exception e)
                        {
                            ShowMomentaryNotification("Unable Remove Device");
                        }

                        CloseStickyNotifcation();


                    });
            }
        }

        /// <summary>
        /// Searches each area's Devices for the selected device. On a match it sets or clears the
        /// date and does not descend into that area's children; otherwise it recurses into them. It
        /// does not stop after a match, so sibling areas are still searched.
        /// </summary>
        void SetExpirationDateInDetail(List<AreaItem> items, bool makePermanent)
        {
            foreach (AreaItem i in items)
            {

                DeviceLocation loc = i.Devices.Where(r => r.DeviceId == _selectedDevice.Id).FirstOrDefault();

                if (loc != null)
                {
                    if (makePermanent)
                        loc.ExpirationDate = null;
                    else
                        loc.ExpirationDate = ExpirationDate;

                }
                else
                {
                    SetExpirationDateInDetail(i.Children, makePermanent);
                }
            }
        }

        /// <summary>
        /// Removes the first matching location in an area's Devices and returns true only for a
        /// direct match in the given list. A match in a child list ends this level's loop, and the
        /// method then returns false.
        /// </summary>
        bool RemoveDeviceFromLocal(List<AreaItem> items)
        {
            foreach (AreaItem i in items)
            {

                DeviceLocation loc = i.Devices.Where(r => r.DeviceId == _selectedDevice.Id).FirstOrDefault();

                if (loc != null)
                {
                    i.Devices.Remove(loc);
                    return true;
                }
                else
                {
                    if (RemoveDeviceFromLocal(i.Children))
                        break;
                }
            }

            return false;
        }
    }
}
