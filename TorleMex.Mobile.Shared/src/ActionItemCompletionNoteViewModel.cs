/*
 * Lets the user mark one action plan detail as complete with a note. Init stores the navigation
 * parameter, reads the user's details, then loads the plan's details from the server and picks the
 * selected one into _item. The Save command sends _item with its completion fields filled in. On
 * an accepted reply it recomputes the plan's all-items-complete flag from the loaded details and
 * writes the stored plan list back. A successful save is broadcast through the messenger so other
 * views can refresh.
 */
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using TorleMex.Mobile.Model.ActionPlans;
using TorleMex.Mobile.Model.Mapping;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.V3.ActionPlan;
using TorleMex.Mobile.Model.V3.Mobile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using MvvmCross.Plugins.Messenger;

namespace TorleMex.Mobile.Shared
{
    public class ActionItemCompletionNoteViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
        TorleMex.Mobile.Model.Location _location;
        bool _showCompleted;
        UserDetail _userDetail;
        IServerCalls _serverCalls;
        /// <summary>
        /// Holds every detail of the plan as loaded; _item is taken from this list, so marking
        /// _item complete also changes what the completion check in SaveData sees.
        /// </summary>
        List<ActionPlanDetail> _details;
        ActionPlanParameter _param;
        ActionPlanDetail _item;

        private string _note;
        public string Note
        {
            get { return _note; }
            set { _note = value; RaisePropertyChanged(() => Note); RaisePropertyChanged(() => CanSave); }
        }

        private string _error = "";
        private string _loadError = "";

        public ActionItemCompletionNoteViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
        }

        private bool _canSave;
        public bool CanSave
        {
            get { return true; }
            set { _canSave = value; RaisePropertyChanged(() => CanSave); }
        }

        /// <summary>
        /// Must finish before Save, because SaveData reads _param, _userDetail, _item and _details,
        /// all set here. A repository resolved from the container is used only for the user lookup
        /// and is disposed afterwards; the injected repository serves the remaining calls.
        /// </summary>
        public async void Init(ActionPlanParameter param)
        {
            _param = param;
            using (var userInfoDB = Mvx.Resolve<IUpdatingRepository>())
            {
                _userDetail = await userInfoDB.GetUserInfoAsync();
            }

            // LoadData is handed to RetryRunner with a count of three and a predicate that accepts
            // a true result; a notification appears only if a failure left a message in _error.
            var loaded = await RetryRunner.Run<bool>(3, LoadData, b => b);
            if (!loaded && _error != "")
            {
                ShowMomentaryNotification(_error);
            }
        }

        /// <summary>
        /// Fetches the plan's details, filtered by actionPlanId, and selects the one matching
        /// SelectedDetailId; it returns false instead of throwing and keeps the message for Init to
        /// show.
        /// </summary>
        async Task<bool> LoadData()
        {
            var ret = false;
            try
            {
                var filters = new List<KeyValuePair<string, string>>();
                filters.Add(new KeyValuePair<string, string>("actionPlanId", _param.ActionPlanId.ToString()));

                var facs = await _updatingRepository.GetFacilityDataFromServer<ActionPlanDetailItem>(_param.ActionPlanId, "", filters);
                _details = facs.DeserializeData<List<ActionPlanDetail>>();

                _item = _details.Where(t => t.Id == _param.SelectedDetailId).FirstOrDefault();

                ret = true;
            }
            catch (System.Exception ex)
            {
                // The inner message is added after a line break, so an outer "Timeout" with an
                // inner "Socket closed" gives those two texts on separate lines.
                _error = ex.Message;
                if (ex.InnerException != null)
                {
                    _error += "\r\n" + ex.InnerException.Message;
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

        public ICommand Save
        {
            get
            {
                return new MvxCommand(async () =>
               {
                   // A reply other than "Success" records no message, so a failure is shown only
                   // when an exception left text in _loadError.
                   var saved = await RetryRunner.Run<bool>(3, SaveData, b => b);
                   if (!saved)
                   {
                       if (_loadError != "")
                       {
                           ShowMomentaryNotification(_loadError);
                       }
                   }
                   else
                   {
                       // The update message with data type ActionPlanItem lets subscribers to
                       // repository changes reload action plan data.
                       _messenger.Publish(new RepositoryChangeMessage(this) { ChangeType = RepositoryChangeMessage.MessageChangeType.Update, DataType = "ActionPlanItem" });
                       ShowMomentaryNotification("Marked Complete");
                   }
               });
            }
        }

        async Task<bool> SaveData()
        {
            var ret = false;
            try
            {
                NotificationText = "Saving...";
                NeedsStickyNotification = true;

                // Completion is stamped with local time and with the current user's id and full
                // name before posting.
                _item.CompletedDate = DateTime.Now;
                _item.CompletionNotes = _note;
                _item.IsComplete = true;
                _item.CompletedByUserId = _userDetail.Id;
                _item.CompletedByName = _userDetail.FirstName + " " + _userDetail.LastName;

                var r = await _serverCalls.PostObject<ActionPlanDetail, string>("api/ActionPlanV1/CompleteItem/", _item);
                // The plan flag is updated only on this exact reply string; any other reply still
                // closes the notification but counts as a failure.
                if (r == "Success")
                {
                    var filters = new List<KeyValuePair<string, string>>();
                    filters.Add(new KeyValuePair<string, string>("facilityId", _param.LocationId.ToString()));
                    // Plans are read from the repository for the location, filtered by facilityId.
                    // The flag is set true and then cleared by any detail still incomplete. For
                    // example, with three details where two were already complete, marking the
                    // third leaves the flag true and the list is stored; if one stays open, the
                    // flag ends false and nothing is written back.
                    var plans = await _updatingRepository.GetFacilityData<ActionPlanItem, List<ActionPlan>>(_param.LocationId, filters);
                    var selectedPlan = plans.Where(i => i.Id == _param.ActionPlanId).FirstOrDefault();
                    if (selectedPlan != null)
                    {
                        selectedPlan.AllItemsComplete = true;
                        foreach (var item in _details)
                        {
                            if (!item.IsComplete)
                            {
                                selectedPlan.AllItemsComplete = false;
                            }
                        }

                        if (selectedPlan.AllItemsComplete)
                        {
                            var plan = plans.Where(i => i.Id == selectedPlan.Id).FirstOrDefault();
                            plan.AllItemsComplete = selectedPlan.AllItemsComplete;
                            await _updatingRepository.UpdateFacilityData<ActionPlanItem, List<ActionPlan>>(_param.LocationId, plans);
                        }
                    }
                }
                // The sticky notification is closed on the success path and the exception path
                // alike.
                CloseStickyNotifcation();
                ret = r == "Success";
            }
            catch (System.Exception ex)
            {
                CloseStickyNotifcation();
                _loadError = ex.Message;
                if (ex.InnerException != null)
                {
                    _loadError += "\r\n" + ex.InnerException.Message;
                }
            }

            return ret;
        }
    }

}
