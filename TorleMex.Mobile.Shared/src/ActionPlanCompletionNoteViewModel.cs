/*
 * Records the completion of an action plan. Init loads the facility's plans, picks the one whose
 * Id equals the parameter's ActionPlanId, and reads the user details returned by GetUserInfoAsync.
 * The Save command then stamps that plan with the user, the current time and the entered Note, and
 * posts it to the server. Only a reply of exactly "Success" counts as saved; after it, the held
 * plan list is written back through the repository. Save is enabled only while Note is non-empty,
 * and exception text is collected in _error and shown as a brief notification.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TorleMex.Mobile.Shared
{
    public class ActionPlanCompletionNoteViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private IServerCalls _serverCalls;

        public ActionPlanCompletionNoteViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
        }

        private List<Model.ActionPlans.ActionPlan> _plans;
        private Model.ActionPlans.ActionPlan _plan;
        private Model.V3.Mobile.UserDetail _userDetail;
        private Model.V3.ActionPlan.ActionPlanDetail _item;
        /// <summary>
        /// Loads the facility's plans and picks the one matching ActionPlanId, then reads the
        /// current user. Async void, so Save can run before _plan or _userDetail are set; a failed
        /// load is kept in _error and shown.
        /// </summary>
        public async void Init(ActionPlanParameter param)
        {
            try
            {
            var r = new List<KeyValuePair<string, string>>();
            r.Add(new KeyValuePair<string, string>("facilityId", param.LocationId.ToString()));

            _plans = await _updatingRepository.GetFacilityData<ActionPlanItem, List<Model.ActionPlans.ActionPlan>>(param.LocationId, r);

            // FirstOrDefault leaves _plan null when no plan in the list has that Id.
            _plan = _plans.Where(i => i.Id == param.ActionPlanId).FirstOrDefault();

            // A second repository is resolved from the container just for the user lookup, and the
            // using block disposes it once the user details are read.
            using (var userInfoDB = Mvx.Resolve<IUpdatingRepository>())
            {
                _userDetail = await userInfoDB.GetUserInfoAsync();
            }
            }
            catch (Exception ex)
            {
                _error = ex.Message;
                ShowMomentaryNotification(_error);
            }
        }

        private string _note;
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                RaisePropertyChanged(() => Note);
                // CanSave is computed from _note, so each change to Note must also notify CanSave
                // for the bound save control to update.
                RaisePropertyChanged(() => CanSave);
            }
        }
        private string _error = "";
        private async Task<bool> SaveData()
        {
            bool ret = false;

            try
            {
                NotificationText = "Saving...";
                NeedsStickyNotification = true;

                // These fields are set on _plan before the post, so they stay set in memory even
                // when the post throws or is rejected. CompletedByName joins first and last name
                // with one space, e.g. "Ann" and "Lee" give "Ann Lee".
                _plan.CompletedBy = _userDetail.Id;
                _plan.CompletedByName = _userDetail.FirstName + " " + _userDetail.LastName;
                _plan.CompletedDate = DateTime.Now;
                _plan.IsComplete = true;
                _plan.IsResolved = true;
                _plan.CompletionNotes = _note;

                //Send up to server
                var response = await _serverCalls.PostObject<TorleMex.Mobile.Model.ActionPlans.ActionPlan, string>("api/ActionPlanV1/CompletePlan/", _plan);
                // The sticky "Saving..." notification is closed as soon as the reply arrives,
                // before the reply is checked.
                CloseStickyNotifcation();
                // Any other reply returns false without touching _error, so Save shows a message
                // only if _error already holds exception text.
                if (response == "Success")
                {
                    ret = true;
                    await _updatingRepository.UpdateFacilityData<ActionPlanItem, List<Model.ActionPlans.ActionPlan>>(_plan.FacilityId, _plans);
                    ShowMomentaryNotification("Plan Completed");

                }
            }
            catch (Exception ex)
            {
                CloseStickyNotifcation();
                _error = ex.Message;
                // The inner exception's message, if there is one, is appended on a new line.
                if (ex.InnerException != null) { _error += "\r\n" + ex.InnerException.Message; };
            }

            return ret;
        }

        bool _canSave = false;
        public bool CanSave
        {
            get
            {
                // A null or empty note disables saving; a note of only spaces still enables it.
                if (_note == null || _note == String.Empty)
                    return false;
                else
                    return true;
            }
            set
            {
                _canSave = value;
                RaisePropertyChanged(() => CanSave);
            }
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
                    // SaveData is handed to RetryRunner.Run with a count of 3 and a predicate that
                    // is the returned bool itself.
                    bool success = await RetryRunner.Run(3, () => SaveData(), (b) => b);
                    if (!success && _error != "")
                        ShowMomentaryNotification(_error);
                });
            }
        }

    }
}
