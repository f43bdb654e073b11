/*
 * A view model that lets the user read the notes on one action plan and add a new one. Init first
 * loads the current user and then, through RetryRunner, runs LoadData, which picks the plan out of
 * the facility's cached action plans. The Save command runs SaveData the same way. SaveData posts
 * the note to the server, attaches it to the plan in the cached list and writes that list back.
 * Both paths keep their failure text in a field, and the caller shows it only when the final
 * result is false.
 */
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.ActionPlan;
using TorleMex.Mobile.Model.ActionPlans;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.V3.ActionPlan;
using TorleMex.Mobile.Model.V3.Mobile;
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
    public class ActionPlanNotesViewModel : NotificationMvxViewModel
    {
        #region "Backing Vars"
        private IServerCalls _serverCalls;
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;

        private bool _showCompleted = false;
        /// <summary>
        /// Filled in Init before any load runs, and later used by SaveData to stamp the note's
        /// creator and updater fields.
        /// </summary>
        private Model.V3.Mobile.UserDetail _userDetail;
        /// <summary>
        /// Set in Init and read by LoadData and SaveData for LocationId and ActionPlanId, so
        /// neither can work before Init has stored it.
        /// </summary>
        private ActionPlanParameter _param;
        private ActionPlanDetail _selectedDetail = null;
        private List<ActionPlanDetail> _details;
        private ActionPlan _plan = null;
        private string _note;
        private bool _canSave;
        #endregion
        #region "Public Props"
        public ActionPlan Plan
        {
            get { return _plan; }
            set
            {
                _plan = value;
                RaisePropertyChanged(() => Plan);
            }
        }

        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                RaisePropertyChanged(() => Note);
                // CanSave is computed from Note, so each change to Note also raises CanSave to let
                // bound controls re-enable or disable Save.
                RaisePropertyChanged(() => CanSave);
            }
        }
        public bool CanSave
        {
            get
            {
                // A note made only of spaces or line breaks, such as "  \r\n", gives false, just
                // as null or "" do.
                return !String.IsNullOrWhiteSpace(Note);
            }
        }
        #endregion
        #region "Errors"
        /// <summary>
        /// _error is written by LoadData and read by Init, while _loadError is written by SaveData
        /// and read by the Save command; an empty value means no message is shown.
        /// </summary>
        private string _error = "";
        private string _loadError = "";

        #endregion
        public ActionPlanNotesViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
        }
        /// <summary>
        /// Runs as async void, so the caller does not wait for it. An exception from
        /// GetUserInfoAsync is not caught inside this method.
        /// </summary>
        public async void Init(ActionPlanParameter param)
        {
            _param = param;
            _userDetail = await _updatingRepository.GetUserInfoAsync();
            // LoadData is passed with a count of 3 and an identity selector on its bool result,
            // and only a false final result leads to the notification below.
            var blnLoaded = await RetryRunner.Run<bool>(3, LoadData, s => s);
            if(blnLoaded == false)
            {
                if(_error != "")
                {
                    ShowMomentaryNotification(_error);
                }
            }
        }
        private async Task<bool> LoadData()
        {
            var ret = false;
            try
            {
                ShowStickyNotification("Loading notes...");
                var query = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("facilityId", _param.LocationId.ToString())
                };
                var plans = await _updatingRepository.GetFacilityData<ActionPlanItem, List<ActionPlan>>(_param.LocationId, query);
                // If no cached plan has the requested id, Plan becomes null.
                Plan = plans.Where(i => i.Id == _param.ActionPlanId).FirstOrDefault();
                CloseStickyNotifcation();
                ret = true;
            }catch (Exception ex)
            {
                CloseStickyNotifcation();
                // The message and any inner message are joined by a line break; for example,
                // "Timeout" and "Socket closed" give "Timeout\r\nSocket closed".
                _error =ex.Message;
                if(ex.InnerException !=null)
                {
                    _error = _error+"\r\n"+ ex.InnerException.Message;
                }
            }
            return ret;
        }
        public ICommand GoBack
        {
            get
            {
                // Each read of the property builds a new command object.
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>
                {
                    Close(this);
                });
            }
        }
        public ICommand Save
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(async () =>
                {
                    // Uses the same pattern as Init, with SaveData's result and its own error
                    // field.
                    var blnSaved = await RetryRunner.Run<bool>(3, this.SaveData, s => s);
                    if (blnSaved == false)
                    {
                        if (_loadError != "")
                        {
                            ShowMomentaryNotification(_loadError);
                        }
                    }
                });
            }
        }
        private async Task<bool> SaveData()
        {
            var ret = false;
            // These are declared outside the try so that the catch block can remove the note added
            // in this attempt.
            List<ActionPlan_PlanNote> notes = null;
            ActionPlan_PlanNote newNote = null;
            try
            {
                NotificationText = "Saving...";
                NeedsStickyNotification = true;
                // A plan with no notes yet gets an empty list, so the first note can be added to
                // it.
                if (Plan.ActionPlan_PlanNote == null)
                {
                    Plan.ActionPlan_PlanNote = new List<ActionPlan_PlanNote>();
                }

                notes = Plan.ActionPlan_PlanNote;
                newNote = new ActionPlan_PlanNote()
                {
                    Id = Guid.NewGuid(),
                    ActionPlanId = Plan.Id,
                    Note = Note,
                    CreatedBy = _userDetail.Id,
                    CreatedByUser = _userDetail.FirstName + " " + _userDetail.LastName,
                    CreatedDate = DateTime.Now,
                    UpdatedDate = DateTime.Now,
                    UpdatedBy = _userDetail.Id
                };
                // The note is added to the current plan's list before posting, and is taken out
                // again if this attempt fails.
                notes.Add(newNote);
                var serverResponse = await _serverCalls.PostObject<ActionPlan_PlanNote, string>("api/ActionPlanV1/SavePlanNote/", newNote);
                var query = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("facilityId", _param.LocationId.ToString())
                };

                // After the post, the facility's plans are read again, the matching plan takes the
                // local note list that includes the new note, and the whole list is written back
                // so the cached data holds the note.
                var plans = await _updatingRepository.GetFacilityData<ActionPlanItem, List<ActionPlan>>(_param.LocationId, query);
                Plan = plans.Where(i => i.Id == _param.ActionPlanId).FirstOrDefault();
                Plan.ActionPlan_PlanNote = notes;
                var IsSaved = await _updatingRepository.UpdateFacilityData<ActionPlanItem, List<ActionPlan>>(_param.LocationId, plans);
                ret = IsSaved;
                // Clearing Note also makes CanSave false through the Note setter, so Save is
                // disabled until the user types again.
                Note = "";
                NeedsStickyNotification = false;
                RaisePropertyChanged(() => Plan);
                ret = true;
            }
            catch (Exception ex)
            {
                // notes is still null if the failure came before it was set, for example when Plan
                // is null, and the null-conditional call skips the removal in that case.
                notes?.Remove(newNote);
                NeedsStickyNotification = false;
                _loadError = ex.Message;
                if (ex.InnerException != null)
                {
                    _loadError = _loadError + "\r\n" + ex.InnerException.Message;
                }
            }
            return ret;
        }
    }
}
