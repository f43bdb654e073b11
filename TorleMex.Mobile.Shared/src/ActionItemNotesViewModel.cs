/*
 * Shows the notes of one action plan detail, newest first, and lets the user add a note. Init
 * stores the navigation parameter and the user, then loads the plan's details from the server and
 * copies the selected detail's notes into Notes. Save posts a new note, appends it to the local
 * notes and clears the input, which disables saving until text is entered again.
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
    public class ActionItemNotesViewModel : NotificationMvxViewModel
    {
        IServerCalls _serverCalls;
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
        TorleMex.Mobile.Model.Location _location;
        bool _showCompleted;
        UserDetail _userDetail;
        ActionPlanParameter _param;
        ActionPlanDetail _selectedDetail;
        List<ActionPlanDetail> _details;

        private string _note;
        public string Note
        {
            get { return _note; }
            set { _note = value; RaisePropertyChanged(() => Note); RaisePropertyChanged(() => CanSave); }
        }

        private List<ActionPlanNote> _notes;
        /// <summary>
        /// Each read returns a new list sorted by CreatedDate descending, so adding to the returned
        /// list does not change _notes; the value stays null until LoadData runs.
        /// </summary>
        public List<ActionPlanNote> Notes
        {
            get
            {
                if (_notes == null)
                {
                    return null;
                }

                return _notes.OrderByDescending(d => d.CreatedDate).ToList();
            }
            set { _notes = value; RaisePropertyChanged(()=> Notes); }
        }

        private bool _canSave;
        /// <summary>
        /// Derived from the note text alone: empty or whitespace input disables saving. The Note
        /// setter raises this property, so bound buttons refresh as the user types.
        /// </summary>
        public bool CanSave
        {
            get { return !string.IsNullOrWhiteSpace(_note); }
            set { _canSave = value; RaisePropertyChanged(() => CanSave); }
        }

        private string _error = "";
        private string _loadError = "";

        public ActionItemNotesViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
        }
        /// <summary>
        /// Must complete before Save, which needs _userDetail, _param, _details and, when the
        /// detail has no note collection, a non-null _notes. LoadData goes through RetryRunner with
        /// a count of three and succeeds on a true result.
        /// </summary>
        public async void Init(ActionPlanParameter param)
        {
            _param = param;
            _userDetail = await _updatingRepository.GetUserInfoAsync();

            var loaded = await RetryRunner.Run<bool>(3, LoadData, b => b);
            if (!loaded && _error != "")
            {
                ShowMomentaryNotification(_error);
            }
        }

        async Task<bool> LoadData()
        {
            var ret = false;
            try
            {
                var filters = new List<KeyValuePair<string, string>>();
                filters.Add(new KeyValuePair<string, string>("actionPlanId", _param.ActionPlanId.ToString()));

                var facs = await _updatingRepository.GetFacilityDataFromServer<ActionPlanDetailItem>(_param.ActionPlanId, "", filters);
                _details = facs.DeserializeData<List<ActionPlanDetail>>();

                _selectedDetail = _details.Where(i => i.Id == _param.SelectedDetailId).FirstOrDefault();

                // Raised once the data is in, so the view reads CanSave again after loading.
                RaisePropertyChanged(() => CanSave);
                // A detail with no note collection gets an empty list, which keeps _notes non-null
                // for the fallback branch in SaveData.
                if (_selectedDetail.ActionPlanNotes == null)
                {
                    Notes = new List<ActionPlanNote>();
                }
                else
                {
                    Notes = _selectedDetail.ActionPlanNotes.ToList();
                }

                ret = true;
            }
            catch (System.Exception ex)
            {
                // Keeps the outer message, plus the inner one on a new line, for Init to show.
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
                   var saved = await RetryRunner.Run<bool>(3, SaveData, b => b);
                   if (!saved && _loadError != "")
                   {
                       ShowMomentaryNotification(_loadError);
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

                // The note gets a fresh Guid and a local timestamp on the client, and
                // SelectedDetailId ties it to the selected detail.
                var apn = new ActionPlanNote();
                apn.CreatedBy = _userDetail.Id;
                apn.CreatedByUser = _userDetail.FirstName + " " + _userDetail.LastName;
                apn.CreatedDate = DateTime.Now;
                apn.Id = Guid.NewGuid();

                apn.ActionPlanDetailId = _param.SelectedDetailId;
                apn.Note = _note;


                // The reply is not examined: any post that returns without throwing counts as
                // saved.
                var r = await _serverCalls.PostObject<ActionPlanNote, string>("api/ActionPlanV1/SaveNote/", apn);

                // Adding assumes the detail was found; a detail without a note collection keeps its
                // notes in the loaded list instead.
                var detail = _details.Where(i => i.Id == _param.SelectedDetailId).FirstOrDefault();
                if (detail.ActionPlanNotes != null)
                {
                    detail.ActionPlanNotes.Add(apn);
                    Notes = detail.ActionPlanNotes.ToList();
                }
                else
                {
                    _notes.Add(apn);
                    Notes = _notes.ToList();
                }

                // Clearing Note through its setter also raises CanSave, which turns false for the
                // empty text.
                Note = "";
                NeedsStickyNotification = false;
                ret = true;
            }
            catch (System.Exception ex)
            {
                // On failure the typed note is kept, so the user can save again.
                NeedsStickyNotification = false;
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
