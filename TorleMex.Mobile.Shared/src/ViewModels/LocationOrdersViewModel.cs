/*
 * Shows the service requests for one location, filtered by a free-text search and an optional
 * complete-only switch, and opens a detail view for a chosen complete request. Init stores the
 * location and runs LoadData through RetryRunner. LoadData fetches the list from the updating
 * repository and assigns it through the ServiceRequests setter, which sorts it newest schedule
 * date first. The ServiceRequests getter rebuilds the visible list on each read and updates
 * ServiceRequestCount as it goes. So SearchString and ShowCompleteOnly only need to raise change
 * notifications for ServiceRequests to refresh both the list and the count. Selecting a request
 * recomputes CanShowDetail, which gates ShowOrderDetail.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;


namespace TorleMex.Mobile.Shared.ViewModels
{
	public class LocationOrdersViewModel : NotificationMvxViewModel
	{
		private IMvxMessenger _messenger;
		private IUpdatingRepository _updatingRepository;
		private Location _location;
		private List<FacilityServiceRequest> _serviceRequests;
		private int _serviceRequestCount;
		private FacilityServiceRequest _selectedServiceRequest;
		private string _searchString;
        /// <summary>
        /// Starts true, so until the user turns it off only requests whose Status is exactly
        /// "Complete" are listed.
        /// </summary>
        private bool _showCompleteOnly = true;

        /// <summary>
        /// Returns null until data has loaded. Each read rebuilds the filtered list and writes its
        /// length to ServiceRequestCount, so the count follows whatever the view last read.
        /// </summary>
        public List<FacilityServiceRequest> ServiceRequests
		{
			get 
			{ 
				if (_serviceRequests == null)
                {
                    return null;
                }

                if (string.IsNullOrWhiteSpace(this.SearchString))
                {
                    if( _showCompleteOnly )
                    {
                        var query = _serviceRequests.Where(c => c.Status == "Complete").ToList();
                        this.ServiceRequestCount = query.Count;
                        return query;
                    }else{
                        this.ServiceRequestCount = _serviceRequests.Count;
                        return _serviceRequests;
                    }
                }
                else
                {
                    // Number is matched case-sensitively, while Status and ServiceType are
                    // lowercased on both sides. For example, a search of "comp" matches a Status
                    // of "Complete", but a Number match needs the exact case. The matches are
                    // sorted again by ScheduleDate, newest first.
                    var query = ((from c in _serviceRequests where c.Number.Contains(SearchString) || c.Status.ToLower().Contains(SearchString.ToLower()) || c.ServiceType.ToLower().Contains(SearchString.ToLower()) select c).OrderByDescending(o => o.ScheduleDate)).ToList();

                    if( _showCompleteOnly )
                    {
                        // The complete-only filter runs after the search, and its status
                        // comparison is exact, unlike the lowercased search match.
                        var queryComplete = query.Where(c => c.Status == "Complete").ToList();
                        this.ServiceRequestCount = queryComplete.Count;
                        return queryComplete;
                    }else{
                        this.ServiceRequestCount = query.Count;

                        return query;
                    }


                }
            }
			set 
			{ 
				// Storing the sorted copy lets the unfiltered path of the getter return the
				// backing list as it is, already newest first.
				_serviceRequests = value.OrderByDescending(o=>o.ScheduleDate).ToList();
				this.ServiceRequestCount = _serviceRequests.Count;
				this.RaisePropertyChanged(() => ServiceRequests); 
			}
		}

		public int ServiceRequestCount 
		{
			get { return _serviceRequestCount; }
			set { _serviceRequestCount = value; this.RaisePropertyChanged(() => ServiceRequestCount); }
		}

		public FacilityServiceRequest SelectedServiceRequest 
		{
			get { return _selectedServiceRequest; }
			set { _selectedServiceRequest = value; CheckCanShowDetail(); this.RaisePropertyChanged(() => SelectedServiceRequest); }
		}

		public string SearchString 
		{
			get { return this._searchString; }
			set 
			{ 
				if( _searchString != value )
				{
					_searchString = value;
					// Each new search clears the selection, which also resets CanShowDetail, so a
					// request that may drop out of the filtered list does not stay selected.
					this.SelectedServiceRequest = null;
					this.RaisePropertyChanged(() => SearchString); 
					this.RaisePropertyChanged(() => ServiceRequests); 
				}
			}
		}

        public bool ShowCompleteOnly 
        {
            get { return _showCompleteOnly; }
            set 
            { 
                _showCompleteOnly = value; 
                this.SelectedServiceRequest = null;
                this.RaisePropertyChanged(() => ShowCompleteOnly); 
                this.RaisePropertyChanged(() => ServiceRequests); 
            }
        }

		private string _error = "";
		public LocationOrdersViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository)
		{
			_updatingRepository = updatingRepository;
			_messenger = messenger;

		}

        private bool _canShowDetail;
        public bool CanShowDetail 
        {
            get { return _canShowDetail; }
            set { _canShowDetail = value; this.RaisePropertyChanged(() => CanShowDetail); }
        }

		/// <summary>
		/// Declared async void, so callers cannot await loading. Failure is reported only through a
		/// momentary notification carrying the last error LoadData captured, and only if that error
		/// is not empty.
		/// </summary>
		public async void Init(Location location)
		{
			_location = location;
			if (!await RetryRunner.Run(3, LoadData, c => c))
			{
				if (_error != "") { ShowMomentaryNotification(_error); }
			}
		}
 
		private async Task<bool> LoadData()
		{
			bool ret = false;

			try
			{
				// The sticky "Loading..." notification is turned off only on the success path
				// below.
				this.NotificationText = "Loading...";
				this.NeedsStickyNotification = true;
				List<KeyValuePair<string, string>> searchParams = new List<KeyValuePair<string, string>>();
                // The location id is passed both as the facility key and as the facilityId search
                // parameter.
                searchParams.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));
                this.ServiceRequests = await _updatingRepository.GetFacilityData<FacilityServiceRequestItem, List<FacilityServiceRequest>>(_location.Id, searchParams);


				this.NeedsStickyNotification = false;
				ret = true;
			}
			catch( Exception ex )
		    {
				// Keeps the outer message plus the first inner message, joined by a line break,
				// for Init to show.
				_error = ex.Message;

				if( ex.InnerException != null )
				{
					_error = _error + "\r\n" + ex.InnerException.Message;
				} 
			}

			return ret;
		}
 


		public ICommand GoBack
		{
			get
			{
				return new MvxCommand(() =>
					{
						Close(this);
					});
			}
		}

		public ICommand ShowOrderDetail
		{
			get
			{
				return new MvxCommand(() =>
					{
					   ShowOrderView();
					});
			}
		}

        /// <summary>
        /// Needs SelectedServiceRequest to be non-null; ShowOrderDetail is meant to be enabled
        /// through CanShowDetail only when it is. Copies the request ids, its status and the
        /// location's address fields into the parameter for ServiceOrderViewModel.
        /// </summary>
        private void ShowOrderView ()
        {
            var par = new ServiceRequestDetailParameter();
            par.ServiceRequestId = SelectedServiceRequest.Id;
            par.ParentRequestId = SelectedServiceRequest.ParentId;
            par.Id = _location.Id;
            par.City = _location.City;
            par.Zip = _location.Zip;
            par.State = _location.State;
            par.StreetAddress1 = _location.StreetAddress1;
            par.Name = _location.Name;
            par.StoreNumber = _location.StoreNumber;
            par.Number = _location.Number;
            par.Status = _selectedServiceRequest.Status;

            base.ShowViewModel<ServiceOrderViewModel>(par);
        }
        private void CheckCanShowDetail()
        {
            // Detail is allowed only for a selected request whose Status is exactly "Complete".
            this.CanShowDetail = (SelectedServiceRequest != null && SelectedServiceRequest.Status == "Complete");
        }
	}
}
