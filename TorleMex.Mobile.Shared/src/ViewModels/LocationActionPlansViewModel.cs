/*
 * Lists a location's action plans and opens the detail or completion screen for the selected plan.
 * Init stores the location and loads the plans from the repository with up to three tries. The
 * constructor subscribes to repository change messages and reloads the list when action plan data
 * changes. ActionPlans hides completed plans unless ShowCompleted is set, and changing
 * SelectedActionPlan raises notifications for CanCompletePlan and CanShowDetail, which are both
 * computed from the selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.ActionPlans;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using System;

namespace TorleMex.Mobile.Shared.ViewModels
{
    /// <summary>
    /// Show action plans for a location
    /// </summary>
    public class LocationActionPlansViewModel : NotificationMvxViewModel
    {
        /// <summary>
        /// The messenger keeps this subscription only while the token stays referenced, so it is
        /// held in a field.
        /// </summary>
        private MvxSubscriptionToken _token;
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private IServerCalls _serverCalls;

        private Location _location;
        private List<ActionPlan> _actionPlans;
        private bool _showCompleted;
        private ActionPlan _selectedActionPlan;
        private bool _canCompletePlan;
        private bool _canShowDetail;

        public Location Location
        {
            get { return _location; }
            // This setter raises no change notification, unlike the others in this class.
            set { _location = value; }
        }

        public bool ShowCompleted
        {
            get { return _showCompleted; }
            set
            {
                _showCompleted = value;
                RaisePropertyChanged(() => ShowCompleted);
                // ActionPlans filters on ShowCompleted, so its binding is refreshed as well.
                RaisePropertyChanged(() => ActionPlans);
            }
        }

        public List<ActionPlan> ActionPlans
        {
            get
            {
                // When ShowCompleted is set or there is no data yet, the raw list is returned.
                // Otherwise a new list is built on every get, keeping plans whose IsComplete is
                // false or null; for example, from plans marked true, false and null, only the
                // last two are kept. The result is ordered by CompletedDate, newest first.
                if (ShowCompleted|| _actionPlans==null) return _actionPlans;
				return _actionPlans
					.Where(w => (w.IsComplete.HasValue && !w.IsComplete.Value) ||
					            (!w.IsComplete.HasValue))
					.OrderByDescending(d => d.CompletedDate)
					.ToList();

            }
            set
            {
                _actionPlans = value;
                RaisePropertyChanged(() => ActionPlans);
            }
        }

        public ActionPlan SelectedActionPlan
        {
            get { return _selectedActionPlan; }
            set
            {
                _selectedActionPlan = value;
                RaisePropertyChanged(() => SelectedActionPlan);
				// Both Can properties are computed from the selection, so they are re-announced
				// whenever the selection changes.
				RaisePropertyChanged(()=>CanCompletePlan);
				RaisePropertyChanged(()=>CanShowDetail);
            }
        }

		public bool CanCompletePlan
		{
			get
			{
			    // True only when a plan is selected, all of its items are complete, and the plan
			    // itself is not marked complete. A null IsComplete counts as not complete.
			    return SelectedActionPlan != null && SelectedActionPlan.AllItemsComplete && !(SelectedActionPlan.IsComplete ?? false);
			}
		    set
		    {
		        _canCompletePlan = value;
                RaisePropertyChanged(()=>CanCompletePlan);
		    }
		}

		public bool CanShowDetail
		{
			get
			{
				return (SelectedActionPlan!=null);
			}
			set
			{
				_canShowDetail = value;
				RaisePropertyChanged(()=>CanShowDetail);
			}
		}

		/// <summary>
		/// Holds the message from the most recent failed LoadData attempt; Init shows it after all
		/// retries fail.
		/// </summary>
		private string _error = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="messenger"></param>
        /// <param name="updatingRepository"></param>
        public LocationActionPlansViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            // RepositoryChanged runs for every RepositoryChangeMessage published on the messenger.
            _token = _messenger.Subscribe<RepositoryChangeMessage>(RepositoryChanged);
        }

        /// <summary>
        /// Initialize the view model
        /// </summary>
        /// <param name="location"></param>
        public async void Init(Location location)
        {
            _location = location;

            // Uses the same retry pattern as other view models: up to three attempts, stopping at
            // the first one that returns true.
            bool success = await RetryRunner.Run(3, LoadData, b => b);

            if (!success && _error != "")
            {
                ShowMomentaryNotification(_error);
            }
        }

        private async Task<bool> LoadData()
        {
            var ret = false;
            try
            {

                var filters = new List<KeyValuePair<string, string>>();
                filters.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));

                // Data is requested for the location's Id with a facilityId filter. Assigning
                // through the property raises the change notification.
                ActionPlans = await _updatingRepository.GetFacilityData<ActionPlanItem, List<ActionPlan>>(_location.Id, filters);

                ret = true;
            }
            catch (Exception e)
            {
                _error = e.Message;

                if (e.InnerException != null) _error += "\r\n" + e.InnerException.Message;
            }

            return ret;
        }

        /// <summary>
        /// Load the list of action plans for the location.
        /// </summary>
        public async void LoadActionPlans()
        {
            // Unlike LoadData, this makes a single attempt without retries and shows any failure
            // right away.
            try
            {
                var filters = new List<KeyValuePair<string, string>>();
                filters.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));

                ActionPlans = await _updatingRepository.GetFacilityData<ActionPlanItem, List<ActionPlan>>(_location.Id, filters);
            }
            catch (Exception e)
            {
                ShowMomentaryNotification(e.Message);
            }
        }

        /// <summary>
        /// Repository Has Changed
        /// </summary>
        public void RepositoryChanged(RepositoryChangeMessage fm)
        {
            // Only messages whose DataType is "ActionPlan" trigger a reload.
            if (fm.DataType == "ActionPlan")
            {
                //Since action plans can show the progress of an associated conditions, whenever they change we need to update them.
                LoadActionPlans();
                // LoadActionPlans is async void and is not awaited, so this fires before the
                // reload finishes; the setter raises a second notification when the new list
                // arrives.
                RaisePropertyChanged(()=> ActionPlans);
            }
        }

        /// <summary>
        /// Go back
        /// </summary>
        public ICommand GoBack => new MvxCommand(()=>
        {
            Close(this);
        });

        public ICommand ShowActionPlanDetail => new MvxCommand(()=>
        {
            ShowActionPlanDetailView();
        });

        private void ShowActionPlanDetailView()
        {
            var actionPlanParam = new ActionPlanParameter();
            actionPlanParam.LocationId = _location.Id;
            // This reads _selectedActionPlan.Id, so a plan must be selected; CanShowDetail reports
            // that condition.
            actionPlanParam.ActionPlanId = _selectedActionPlan.Id;
            actionPlanParam.LocationName = _location.Name;
            actionPlanParam.LocationAddress = _location.StreetAddress1;
            actionPlanParam.LocationCity = _location.City;
            actionPlanParam.LocationZip = _location.Zip;
            actionPlanParam.LocationState = _location.State;
            // The detail view receives the location's name and address along with the ids.
            ShowViewModel<ActionPlanDetailViewModel>(actionPlanParam);
        }

        public ICommand ShowActionPlanCompletion => new MvxCommand(()=>
        {
            ShowActionPlanCompletionView();
        });

        private void ShowActionPlanCompletionView()
        {
            var actionPlanParam = new ActionPlanParameter();
            actionPlanParam.LocationId = _location.Id;
            actionPlanParam.ActionPlanId = _selectedActionPlan.Id;
            // The completion view receives only the location and plan ids.
            ShowViewModel<ActionPlanCompletionNoteViewModel>(actionPlanParam);
        }
    }
}
