/*
 * Shows one action plan and its detail items for a location. Init builds Location from the
 * navigation parameters and calls LoadData. LoadData takes the plan from the repository's facility
 * data and the detail list from the server, and reruns whenever a RepositoryChangeMessage for
 * "ActionPlanItem" arrives. Choosing a SelectedDetail enables the item-note and item-completion
 * navigation. ShowPDF renders a report from the plan, location, details and two image byte arrays
 * supplied from outside. The navigation commands pass the location id, plan id and, for item
 * screens, the selected detail id in an ActionPlanParameter.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.V3.ActionPlan;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TorleMex.Mobile.Shared
{
    public class ActionPlanDetailViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        IPlatformUtilities _platform;
        Guid _actionPlanId;
        bool _canShowPDF;
        public Location Location { get; set; }

        public ActionPlanDetailViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities platform)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _platform = platform;
            // The token is kept in _token because MvvmCross's default messenger subscriptions are
            // weak and last only while the token is referenced.
            _token = _messenger.Subscribe<RepositoryChangeMessage>(RepositoryChanged);
        }

        MvxSubscriptionToken _token;

        public async void RepositoryChanged(RepositoryChangeMessage fm)
        {

            // Only messages for "ActionPlanItem" trigger a reload, and the result of that reload
            // is ignored here, so a failure on refresh shows no notification.
            if (fm.DataType == "ActionPlanItem")
            {
                await RetryRunner.Run(3, () => LoadData(), (b) => b);
            }
        }

        string _error = "";
        public async void Init(ActionPlanParameter param)
        {
            
            // The address fields of Location come straight from the parameter, not from loaded
            // data, and are what the PDF report receives.
            Location = new Location() { Id = param.LocationId, City = param.LocationCity, Name = param.LocationName, State = param.LocationState, Zip = param.LocationZip, StreetAddress1 = param.LocationAddress };
            _actionPlanId = param.ActionPlanId;

            bool success = await RetryRunner.Run(3, () => LoadData(), (b) => b);
            if (!success && _error != "")
                ShowMomentaryNotification(_error);
            // CanShowPDF is set only here, so it reflects the first load; later reloads from
            // RepositoryChanged leave it unchanged.
            CanShowPDF = success;
        }

        private List<ActionPlanDetail> _details;
        public List<ActionPlanDetail> Details
        {
            get { return _details; }
            set
            {
                _details = value;
                RaisePropertyChanged(() => Details);
            }
        }

        /// <summary>
        /// Loads the plan from local facility data and its items straight from the server. Returns
        /// false and keeps the message in _error on any exception; the sticky notification is
        /// closed either way.
        /// </summary>
        private async Task<bool> LoadData()
        {
            bool ret = false;
            try
            {
                ShowStickyNotification("Loading details...");

                //Clear the selected detail...if this is a reresh we want to go back to the details list and requery the details.
                SelectedDetail = null;

                //Query the database (updated from the server)

                var r = new List<KeyValuePair<string, string>>();
                // The location id is passed both as the key and as a facilityId pair, matching how
                // the completion screen queries the same data.
                r.Add(new KeyValuePair<string, string>("facilityId", Location.Id.ToString()));

                var plans = await _updatingRepository.GetFacilityData<ActionPlanItem, List<Model.ActionPlans.ActionPlan>>(Location.Id, r);

                // Plan becomes null if no plan in the facility data has _actionPlanId.
                Plan = plans.Where(i => i.Id == _actionPlanId).FirstOrDefault();

                var d = new List<KeyValuePair<string, string>>();
                d.Add(new KeyValuePair<string, string>("actionPlanId", _actionPlanId.ToString()));
                
                // Details bypass local facility data and come from the server, keyed by the plan
                // id with an empty string argument and an actionPlanId pair; DeserializeData then
                // turns the raw result into a list.
                var details = await _updatingRepository.GetFacilityDataFromServer<ActionPlanDetailItem>(_actionPlanId, "", d);
                Details = details.DeserializeData<List<ActionPlanDetail>>();
                CloseStickyNotifcation();
                ret = true;
            }
            catch (Exception ex)
            {
                CloseStickyNotifcation();
                ret = false;
                _error = ex.Message;
                if (ex.InnerException != null) { _error += "\r\n" + ex.InnerException.Message; };
            }
            return ret;
        }

        private ActionPlanDetail _selectedDetail;
        /// <summary>
        /// Setting the selection also notifies CanAddNote and CanCompleteItem, which are both
        /// computed from it.
        /// </summary>
        public ActionPlanDetail SelectedDetail
        {
            get { return _selectedDetail; }
            set
            {
                _selectedDetail = value;
                RaisePropertyChanged(() => SelectedDetail);
                RaisePropertyChanged(() => CanAddNote);
                RaisePropertyChanged(() => CanCompleteItem);
            }
        }


        private Model.ActionPlans.ActionPlan _plan;
        public Model.ActionPlans.ActionPlan Plan
        {
            get { return _plan; }
            set
            {
                _plan = value;
                RaisePropertyChanged(() => Plan);
            }
        }

        bool _canAddNote = false;
        public bool CanAddNote
        {
            get
            {
                // Notes can be opened for any selected detail, complete or not.
                if (_selectedDetail != null)
                    return true;
                else
                    return false;
            }
            set
            {
                _canAddNote = value;
                RaisePropertyChanged(() => CanAddNote);
            }
        }

        bool _canCompleteItem = false;
        public bool CanCompleteItem
        {
            get
            {
                // Completion is offered only for a selected detail that is not yet complete.
                if (_selectedDetail != null && !_selectedDetail.IsComplete)
                    return true;
                else
                    return false;
            }
            set
            {
                _canCompleteItem = value;
                RaisePropertyChanged(() => CanCompleteItem);
            }
        }


        public bool CanShowPDF
        {
            get { return _canShowPDF; }
            set
            {
                _canShowPDF = value;
                RaisePropertyChanged(() => CanShowPDF);
            }
        }


        /// <summary>
        /// Passed unchanged as the first argument of _platform.ShowPDF.
        /// </summary>
        public object Context { get; set; }

        /// <summary>
        /// Write-only image bytes for the PDF report; they stay null unless assigned before ShowPDF
        /// runs.
        /// </summary>
        byte[] _rtImage = null;
        public byte[] RTImage { set { _rtImage = value; } }

        byte[] _copeImage = null;
        public byte[] DallanixImage { set { _copeImage = value; } }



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

        public ICommand ShowPDF
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Note the field order: the Dallanix image goes first, then the RT image.
                    var report = new PDF.ActionPlanReport(_copeImage, _rtImage);
                    // The report is written into an in-memory stream, its bytes are saved as
                    // "Chart.pdf" through the platform layer, and the returned path is opened with
                    // Context.
                    var memStream = new System.IO.MemoryStream();
                    report.Generate(_plan, Location, Details, memStream);
                    var path = _platform.SaveFile("Chart.pdf", memStream.ToArray());
                    _platform.ShowPDF(Context, path, null);
                });
            }
        }

        public ICommand ShowItemNotes
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowItemNotesView();
                });
            }
        }

        private void ShowItemNotesView()
        {
            ActionPlanParameter param = new ActionPlanParameter();
            param.LocationId = Location.Id;
            param.ActionPlanId = _actionPlanId;
            // Reads _selectedDetail.Id, so this needs a selected detail; CanAddNote reports when
            // one exists.
            param.SelectedDetailId = _selectedDetail.Id;
            ShowViewModel<ActionItemNotesViewModel>(param);
        }

        public ICommand ShowPlanNotes
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowPlanNotesView();
                });
            }
        }


        private void ShowPlanNotesView()
        {
            ActionPlanParameter param = new ActionPlanParameter();
            param.LocationId = Location.Id;
            param.ActionPlanId = _actionPlanId;
            // Plan notes take only the location and plan ids, with no SelectedDetailId.
            ShowViewModel<ActionPlanNotesViewModel>(param);
        }



        public ICommand ShowCompletion
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowCompletionView();
                });
            }
        }


        private void ShowCompletionView()
        {
            ActionPlanParameter param = new ActionPlanParameter();
            param.LocationId = Location.Id;
            param.ActionPlanId = _actionPlanId;
            param.SelectedDetailId = _selectedDetail.Id;
            // Opens ActionItemCompletionNoteViewModel for the selected detail, so a selection is
            // needed here too; CanCompleteItem also requires that detail to be incomplete.
            ShowViewModel<ActionItemCompletionNoteViewModel>(param);
        }
    }

}
