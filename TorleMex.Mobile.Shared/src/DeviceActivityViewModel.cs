/*
 * Loads the pest finds of one device within a date window and exposes them, with the device name,
 * to a bound view. Init shows a notification, sets the name, fetches the facility's activity
 * through the updating repository keyed by location id, then filters and sorts the finds. GoBack
 * closes the view model.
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

namespace TorleMex.Mobile.Shared
{
	public class DeviceActivityViewModel : NotificationMvxViewModel
	{
		IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
		List<PestFind> _pestFinds;
		string _deviceName;

		/// <summary>
		/// Only assigning a new list raises a change; items added to the current list do not
		/// refresh the view.
		/// </summary>
		public List<PestFind> PestFinds { 
			get { return _pestFinds; }
			set { _pestFinds = value;
				RaisePropertyChanged (() => PestFinds);
			}
		}

		public string DeviceName { 
			get { return _deviceName;} 
			set { _deviceName = value;
				RaisePropertyChanged (() => DeviceName);
			}
		}

		public DeviceActivityViewModel (IMvxMessenger messenger, IUpdatingRepository updatingRepository)
		{
            _updatingRepository = updatingRepository;
			_messenger = messenger;
		}

        /// <summary>
        /// async void: failures are caught here and "Processing..." is always closed.
        /// </summary>
        public async void Init(DeviceActivityParameter device)
        {
            ShowStickyNotification("Processing...");
            // If the fetch or the filter throws, PestFinds is never assigned, so on a first load
            // it stays null.
            try
            {
            // Set before the fetch, so the name still shows when loading fails.
            DeviceName = device.Name;
            var op = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("facilityId", device.LocationId.ToString())
			};
            var allActivity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(device.LocationId, op);
            // Inclusive start and exclusive end bounds. Newest finds are listed first.
            PestFinds = allActivity.PestFinds.Where(d => d.DeviceId == device.Id && d.NotedDate >= device.StartDate && d.NotedDate < device.EndDate).OrderByDescending(o => o.NotedDate).ToList();
            }
            catch (Exception)
            {
            }
            finally
            {
                CloseStickyNotifcation();
            }
        }

		#region Commands



		public ICommand GoBack {
			// A new command object is built on every read of GoBack.
			get { return new MvxCommand (() => Close (this)); }
		}


		#endregion

	}
}
