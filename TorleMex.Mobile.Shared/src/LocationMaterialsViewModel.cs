/*
 * Loads the pesticide application records for one location, lets the user search them, and opens
 * chemical documents for the one selected. Init stores the location and passes LoadData to the
 * retry helper. LoadData fetches an ApplicationDetail through the repository by facility id and
 * assigns its applications to the bound list. Changing SearchString raises a change on
 * Applications, and the Applications getter filters the list again on each read. Selecting an
 * application enables the SDS command, which navigates with the location id and that application's
 * chemical code.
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
using System.Threading.Tasks;
using TorleMex.Mobile.Model;

namespace TorleMex.Mobile.Shared
{
	public class LocationMaterialsViewModel : NotificationMvxViewModel
	{
		IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
        Location _location;

        /// <summary>
        /// Starts as an empty ApplicationDetail and is replaced by each successful load; only its
        /// Applications are copied into the bound list.
        /// </summary>
        ApplicationDetail _detail = new ApplicationDetail();

        #region Parameters

        List<PesticideApplication> _applications = new List<PesticideApplication>();
        public List<PesticideApplication> Applications
        {
            get 
            {
                // With no search text the stored list is returned as is. Both branches write
                // ApplicationCount, so the count follows whichever list was last read.
                if(string.IsNullOrWhiteSpace(SearchString))
                {
                    ApplicationCount = _applications.Count;
                    return _applications;
                }
                else
                {
                    // Both sides are lowered, so matching ignores case; for example "Abc" becomes
                    // "abc" and matches a Material of "ABC Gel".
                    var lowerSearch = SearchString.ToLower();
                    // A null Material, Device, EPANumber or SitePath is treated as empty. Filtered
                    // results are newest first, but the unfiltered list keeps its loaded order.
                    var ret = _applications.Where(w => (w.Material ?? "").ToLower().Contains(lowerSearch) ||
                     (w.Device ?? "").ToLower().Contains(lowerSearch) ||
                     (w.EPANumber ?? "").ToLower().Contains(lowerSearch) ||
                     (w.SitePath ?? "").ToLower().Contains(lowerSearch)).OrderByDescending(o => o.AppliedDate).ToList();
                    ApplicationCount = ret.Count;
                    return ret;
                }
            }
            // Assigning a new list resets the count to the full total, even while a search is
            // active, until the getter is read again.
            set { _applications = value;
                ApplicationCount = _applications.Count;
                RaisePropertyChanged(() => Applications);
            }
        }

        int _applicationCount;
        public int ApplicationCount
        {
            get { return _applicationCount; }
            set { _applicationCount = value;
                RaisePropertyChanged(() => ApplicationCount);
            }
        }

        PesticideApplication _selectedApplication;
        public PesticideApplication SelectedApplication
        {
            get { return _selectedApplication; }
            set { _selectedApplication = value; 
                CheckCanShowSDS();
                RaisePropertyChanged(() => SelectedApplication);
            }
        }

        string _searchString;
        public string SearchString
        {
            get { return _searchString; }
            set 
            {
                // Setting the same text again raises nothing. Raising Applications makes bound
                // views read the getter again, which applies the new filter.
                if (_searchString != value)
                {
                    _searchString = value;
                    RaisePropertyChanged(() => SearchString);
                    RaisePropertyChanged(() => Applications);
                }
            }
        }

        bool _canShowSDS;
        public bool CanShowSDS
        {
            get { return _canShowSDS; }
            set { _canShowSDS = value;
                RaisePropertyChanged(() => CanShowSDS);
            }
        }

        void CheckCanShowSDS()
        {
            // The SDS command is offered only while an application is selected; setting the
            // selection to null disables it.
            CanShowSDS = SelectedApplication != null;
        }
            
        /// <summary>
        /// Holds the message of the latest failed load. Nothing here resets it, so it can still
        /// hold an earlier attempt's text.
        /// </summary>
        string _error = "";

        #endregion

        public LocationMaterialsViewModel(IMvxMessenger messenger,IUpdatingRepository updatingRepository)
		{
            _updatingRepository = updatingRepository;
			_messenger = messenger;
		}

        /// <summary>
        /// The location must be stored before LoadData runs, because the request uses its Id. The
        /// retry helper is given 3, LoadData and a predicate that accepts a true result. A message
        /// is shown only when the final result is false and a failure text was recorded.
        /// </summary>
        public async void Init(Location location)
        {
            _location = location;
            if (!await RetryRunner.Run<bool>(3, new Runner<bool>(LoadData), b => b) && _error != "")
            {
                ShowMomentaryNotification(_error);
            }
        }

        async Task<bool> LoadData()
        {
            var ret = false;
            try
            {
                NotificationText = "Loading...";
                NeedsStickyNotification = true;

                // The facility id is used both as the repository key and as a named facilityId
                // option.
                var op = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("facilityId", _location.Id.ToString())
                };
                _detail = await _updatingRepository.GetFacilityData<PesticideApplicationV2Item, ApplicationDetail>(_location.Id, op);
                Applications = _detail.Applications.ToList();
                // The sticky notification is cleared after each attempt, whether it succeeded
                // or failed.
                NeedsStickyNotification = false;
                ret =  true;
            }
            catch (Exception ex)
            {
                NeedsStickyNotification = false;
                _error = ex.Message;
                // The inner exception's message is added on a new line; for example "Load failed"
                // with inner "Timeout" becomes "Load failed\r\nTimeout".
                if (ex.InnerException != null)
                { _error = _error + "\r\n" + ex.InnerException.Message; }
            }
            return ret;
        }

		#region Commands

		public ICommand GoBack
		{
			get { return new MvxCommand(() => Close(this)); }
		}

		public ICommand ShowSDS
		{
			get { return new MvxCommand(() => ShowSDSView()); }
		}

		void ShowSDSView()
		{
			// Needs a selected application, since its chemical code is read without a check; the
			// location id comes from Init.
			var parm = new ChemicalDocumentParameter();
			parm.LocationId = _location.Id;
            parm.ChemicalCode = _selectedApplication.ChemicalCode;
			ShowViewModel<TorleMex.Mobile.Shared.ViewModels.ChemicalDocumentsViewModel>(parm);
		}

		#endregion

	}
}
