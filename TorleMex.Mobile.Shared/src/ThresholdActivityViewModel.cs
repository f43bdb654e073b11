/*
 * Shows pest finds per device visit for one location and device type over a date range, together
 * with threshold activity for each visit. Init loads pest activity and device thresholds from the
 * repository, filters the finds, and then builds the visit list from the filtered finds. Picking a
 * visit raises a change on ThresholdPestFinds, whose getter lists the finds from that visit's
 * device on the same calendar day.
 */
using System;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Model.V3.Mobile;

namespace TorleMex.Mobile.Shared
{

    public class ThresholdActivityViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;

        #region Parameters

        private List<PestFind> _pestFinds = new List<PestFind>();
        public List<PestFind> PestFinds
        {
            get { return _pestFinds; }
            set { _pestFinds = value; }
        }

        private List<VisitThresholdActivity> _thresholdActivity = new List<VisitThresholdActivity>();
        public List<VisitThresholdActivity> ThresholdActivity
        {
            // OrderBy is stable, so the later sort by device name keeps the newest-first order
            // within each device; for example, two visits to device A still come out latest first.
            // A new sorted list is built on every read.
            get { return _thresholdActivity.OrderByDescending(t => t.VisitDate).OrderBy(d => d.DeviceName).ToList(); }
            set
            {
                _thresholdActivity = value;
                RaisePropertyChanged(() => ThresholdActivity);
            }
        }

        private VisitThresholdActivity _selectedThreshold;
        public VisitThresholdActivity SelectedThreshold
        {
            get { return _selectedThreshold; }
            set
            {
                _selectedThreshold = value;
                RaisePropertyChanged(() => SelectedThreshold);
                // The notification is raised after the field is set, so the dependent list is read
                // again against the new selection.
                UpdateThresholdPestFindList();
            }
        }

        private List<PestFind> _thresholdPestFinds;
        public List<PestFind> ThresholdPestFinds
        {
            // Compares only year, month and day, so a find noted at 14:30 belongs to a visit dated
            // 09:00 on the same day. A threshold must be selected before this is read.
            get { return _pestFinds.Where(i => i.DeviceId == _selectedThreshold.DeviceId && i.NotedDate.Year == _selectedThreshold.VisitDate.Year && i.NotedDate.Month == _selectedThreshold.VisitDate.Month && i.NotedDate.Day == _selectedThreshold.VisitDate.Day).ToList(); }
            set { _thresholdPestFinds = value; }
        }

        #endregion

        public ThresholdActivityViewModel(IMvxMessenger messenger,IUpdatingRepository updatingRepository)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
        }

        /// <summary>
        /// async void: callers cannot await this; a failure while loading is caught here and the
        /// sticky notification is closed either way.
        /// </summary>
        public async void Init(DeviceTypeActivityParameter param)
        {
            ShowStickyNotification("Processing...");
            try
            {

            var op = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("facilityId", param.LocationId.ToString())
			};
            // Both loads use the same facility id and options, and the second one starts only
            // after the first completes.
            var allActivity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(param.LocationId, op);
            var allDevThresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(param.LocationId, op);
            // Bait-station rows are dropped by their pest label. The lower date bound is inclusive
            // and the upper exclusive, so a find stamped exactly at EndDate is left out.
            PestFinds = allActivity.PestFinds.Where(p => p.Pest != "Bait Station Activity" && p.DeviceTypeId == param.DeviceTypeId && p.NotedDate >= param.StartDate && p.NotedDate < param.EndDate).OrderByDescending(d => d.NotedDate).ToList();
            // Reads the filtered _pestFinds assigned just above, so PestFinds must be set before
            // the visit list is built.
            ThresholdActivity = ChartDataConverters.GetPerVisitPestFindThresholdActivity(_pestFinds, allDevThresholds);
            }
            catch (Exception)
            {
            }
            finally
            {
                CloseStickyNotifcation();
            }
        }

        private void UpdateThresholdPestFindList()
        {
            RaisePropertyChanged(() => ThresholdPestFinds);
        }

        #region Commands

        public ICommand GoBack
        {
            get { return new MvxCommand(() => Close(this)); }
        }

        #endregion
    }
}
