/*
 * Backs a screen for filling in one audit among those stored for a location, keeping every audit
 * in that location's list in memory and saving the whole list back through the updating
 * repository. Init loads the list, picks the audit by id, hooks question change events and derives
 * the reporting period pickers from the stored dates or from a default quarter. Answer edits flow
 * through UpdateAuditStatus, which rescores each question group, works out completion and
 * optionally persists. Signatures arrive later as a repository change message, and CleanUp saves
 * unsaved work, unhooks handlers and disposes the repository.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using TorleMex.Mobile.Model.Audit;
using System.Collections.Generic;
using System.Linq;

namespace TorleMex.Mobile.Shared
{
    public class AuditViewModel : NotificationMvxViewModel, IClean
    {
        #region Fields

        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Kept in a field because an MvvmCross messenger subscription lasts only as long as its
        /// token is referenced.
        /// </summary>
        private MvxSubscriptionToken _token;
        private readonly IUpdatingRepository _updatingRepository;
        private Location _location;
      
        /// <summary>
        /// Every audit for the location, not just the one being edited; saves write this whole list
        /// back.
        /// </summary>
        private List<AuditWrapper> _audits;
        private IPlatformUtilities _utils;

        private bool _saved;
        private AuditWrapper _audit;
        private QuestionGroup _selectedGroup;
        private bool _allGroupsComplete;
        private string _selectedMonth;

        #endregion

        #region Properties

        public AuditWrapper Audit
        {
            get { return _audit; }
            set
            {
                _audit = value;
                RaisePropertyChanged(() => Audit);
                RaisePropertyChanged(()=>CanSetSignature);
            }
        }

        public QuestionGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                _selectedGroup = value;
                if (_utils.PlatformType == PlatformType.Android)
                {
					// On Android, choosing a group marks it viewed and saves before the change is
					// announced, so a group only counts as complete once it has been opened.
					Task.Run(async () => {
                        _selectedGroup.WasViewed = true;
                        var vm = CurrentViewModel as INotificationMvxViewModel;
                        if (vm != null)
                        {
                            vm.ShowStickyNotification("Saving progress...");
                        }
                        await UpdateAuditStatus(true,true);
                        if (vm != null)
                        {
                            vm.CloseStickyNotifcation();
                        }
                        RaisePropertyChanged(() => SelectedGroup);
					});
                    return;
                }
                RaisePropertyChanged(() => SelectedGroup);
            }
        }

        public bool AllGroupsComplete
        {
            get { return _allGroupsComplete; }
            set
            {
                _allGroupsComplete = value; 
                RaisePropertyChanged(()=>AllGroupsComplete);
            }
        }

        /// <summary>
        /// Year choices for the picker: the current year and the two before it, with a stored start
        /// year added by Init if it falls outside them.
        /// </summary>
        private readonly List<int> _years = new List<int>
        {
            DateTime.Now.Year,
            DateTime.Now.Year-1,
            DateTime.Now.Year-2
        };
        private int _selectedMonthNumber = 1;
        private string _activtyRange = "Month";
        private int _activityStartYear = DateTime.Now.Year;

        #endregion

        public AuditViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities utils)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
        }

        /// <summary>
        /// Saves first unless GoBack already did, so leaving by another route does not lose
        /// answers.
        /// </summary>
        public async void CleanUp()
        {
            
            if (Audit != null)
            {
                if (_saved == false)
                {
                  await  SaveAudit(true);
                 }
                foreach (var q in Audit.QuestionGroups.SelectMany(s => s.Questions).ToArray())
                {
                     q.PropertyChanged  -= HandleChange;
                    
                }
                Audit.AuditDetail.PropertyChanged -= HandleChange;
            }
         

            _updatingRepository.Dispose();

        }

        public async void Init(AuditParameter param)
        {
            IsEnabled = false;
            CurrentViewModel = this;
            ShowStickyNotification("Loading..");
            _token=_messenger.Subscribe<RepositoryChangeMessage>(RepositoryChanged);
            _location = new Location{Id = param.LocationId};
            // One stored item holds the serialized list of all audits for this location.
            var item = await _updatingRepository.GetObjectByFacilityId<AuditWrapperItemLocal>(param.LocationId);
            _audits = item.DeserializeData<List<AuditWrapper>>();
            Audit = _audits.Where(a => a.AuditDetail.Id == param.AuditId).FirstOrDefault();

            // Any property change on a question triggers a rescore without saving.
            foreach (var q in Audit.QuestionGroups.SelectMany(s => s.Questions).ToArray())
            {
                q.PropertyChanged += HandleChange;
            }
            
            
            // With no stored period, the audit defaults to the quarter starting four months back;
            // for example, in May that gives January of the same year, and the setters call
            // SetReportDates to write the dates.
            if (_audit.AssesmentStartDate == null)
            {
                ActivtyRange = "Qtr";
                ActivityStartYear =DateTime.Now.AddMonths(-4).Year;
                AndroidSelectedMonth = _selectedMonth = Months[DateTime.Now.AddMonths(-4).Month - 1];
                SetReportDates();
            }
            else
            {
                // Backing fields are set directly here so the setters do not call SetReportDates
                // and overwrite the stored dates; the change notifications are raised by hand
                // below.
                _activityStartYear =_audit.AssesmentStartDate.Value.Year;
                _selectedMonthNumber = _audit.AssesmentStartDate.Value.Month;
                _selectedMonth = Months[_selectedMonthNumber - 1];
                if (_years.Contains(_activityStartYear) == false)
                {
                    _years.Add(_activityStartYear);
                }
                // Ranges end one second before the next period starts, so a January month gives
                // about 30.99 days, truncated to 30 (Month), a January quarter gives 89 (Qtr) and
                // a full year 364 (Year).
                var days = (int) (_audit.AssesmentEndDate.Value - _audit.AssesmentStartDate.Value).TotalDays;

                if (days < 32)
                {
                    _activtyRange = "Month";
                }

                if (days > 31 && days < 93)
                {
                    _activtyRange = "Qtr";
                }

                if (days > 92 && days < 366)
                {
                    _activtyRange = "Year";
                }
                

                RaisePropertyChanged(() => AndroidSelectedMonth);
                RaisePropertyChanged(() => ActivtyRange);
                RaisePropertyChanged(() => ActivityStartYear);
            }

            var selectedGroup = _audit.QuestionGroups.FirstOrDefault();

            // Set through the field so the Android save path in the SelectedGroup setter does not
            // run during loading.
            _selectedGroup = selectedGroup;
            _selectedGroup.WasViewed = true;

            CloseStickyNotifcation();
            IsEnabled = true;
        }

        /// <summary>
        /// Builds the period from the first day of the chosen month and year; the end is one second
        /// before the next period starts, so a Qtr beginning in February ends on April 30 at
        /// 23:59:59.
        /// </summary>
        private void SetReportDates()
        {
            var year = ActivityStartYear;
            var month = _selectedMonthNumber;
            var d = new DateTime(year, month, 1);
            var endDate=d;
            switch (ActivtyRange)
            {
                    case "Month":
                        endDate = d.AddMonths(1).Subtract(new TimeSpan(0, 0, 1));
                        break;
                    case "Qtr":
                        endDate = d.AddMonths(3).Subtract(new TimeSpan(0, 0, 1));
                        break;
                    case "Year":
                        endDate = d.AddMonths(12).Subtract(new TimeSpan(0, 0, 1));
                        break;
            }

            // The setters can run before an audit is loaded, so the dates are written only once
            // one exists.
            if (Audit != null)
            {
                Audit.AssesmentStartDate = d;
                Audit.AssesmentEndDate = endDate;
            }
            
        }

        public string[] Months
        {
            get { return BoilerPlate.MonthsPhone; }
        }

        public string AndroidSelectedMonth
        {
            get {return _selectedMonth;}
            set
            {
                _selectedMonth = value;    
                // Turns the picked name into a 1-based month number, so the first entry gives 1.
                _selectedMonthNumber = Array.IndexOf(Months,_selectedMonth)+1;

                SetReportDates();

                RaisePropertyChanged(() => AndroidSelectedMonth);
            }
        }

        public string ActivtyRange
        {
            get { return _activtyRange; }
            set
            {
                 _activtyRange = value;
                
                SetReportDates();
                
                RaisePropertyChanged(()=>ActivtyRange);
            }
        }

        public string[] ReportPeriods
        {
            get { return BoilerPlate.ReportPeriods; }
        }
       

        public List<int> Years
        {
            get { return _years; }
            
        }
        public int ActivityStartYear
        {
            get { return _activityStartYear; }
            set 
            {
                _activityStartYear = value;
                SetReportDates();
                RaisePropertyChanged(()=>ActivityStartYear);
            }
        } 

        /// <summary>
        /// Only "Signature" messages whose payload is a pair of strings are used: the first item is
        /// the client signature, the second the auditor signature.
        /// </summary>
        public void RepositoryChanged(RepositoryChangeMessage fm)
        {

            if (fm.DataType == "Signature")
            {
                var data = fm.Data as Tuple<string, string>;
                if (data != null)
                {
                    _audit.AuditDetail.ClientSignature = data.Item1;
                    _audit.AuditDetail.AuditorSignature = data.Item2;
                }
            }
        }
        
        private async void HandleChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            await UpdateAuditStatus(false,false);
        }

        /// <summary>
        /// Copies the answer onto the question with the same Id inside the loaded audit; First
        /// throws if no question in the audit has that Id.
        /// </summary>
        public async Task UpdateQuestion(Question question, bool showDialog)
        {
            var internalQuestion = _audit.QuestionGroups.SelectMany(g => g.Questions).Where(i=>i.Id==question.Id).First();
            internalQuestion.Answer = question.Answer;
            await UpdateAuditStatus(true,showDialog);
        }

        private async Task UpdateAuditStatus(bool save,bool showDialog)
        {
            bool complete = true;
            // Totals and scores are reset and rebuilt from all answers on every call.
            foreach (var data in _audit.QuestionGroups)
            {
                bool groupComplete = true;
                data.Total = 0;
                data.Score = 0;
                foreach (var q in data.Questions)
                {
                    var internalQuestion = _audit.QuestionGroups.SelectMany(q1 => q1.Questions).Where(f => f.Id == q.Id).Select(q2 => q2).First();
                    // A non-String question with a null or empty answer leaves its group
                    // incomplete; String questions never block completion.
                    if (q.ValueType != "String")
                    {
                        if (internalQuestion.Answer.RawValue == null || internalQuestion.Answer.RawValue == "")
                        {
                            groupComplete = false;
                        }
                    }
                    
                    // Each question adds its highest choice score to the total, whether answered
                    // or not; with choices scoring 0, 1 and 2 the total rises by 2.
                    data.Total += q.Choices.Select(s => s.ScoreValue).Max();
                   
                    if(internalQuestion.Answer.RawValue!=null && q.ValueType !="String")
                    {
                        // The score adds the value of the choice whose ChoiceValue equals the
                        // answer, so picking the choice worth 1 above adds 1; an answer matching
                        // no choice adds nothing.
                        var choice = q.Choices.Where(c => c.ChoiceValue == internalQuestion.Answer.RawValue).FirstOrDefault();

                        if (choice != null)
                        {
                            data.Score += choice.ScoreValue;
                        }
                    }
                    

                }
                // A group is complete only if it has been viewed and every non-String question has
                // an answer, and one incomplete group clears AllGroupsComplete.
                data.IsComplete = groupComplete && data.WasViewed;
                if(data.IsComplete==false){
                    complete = false;
                }
            }
            AllGroupsComplete = complete;

            if (save)
            {
                if (showDialog)
                {
                    ShowStickyNotification("Saving...");
                }
                
                // Persists the whole location list, so edits to other audits loaded here are
                // written too.
                var saved =
                    await _updatingRepository.UpdateFacilityData<AuditWrapperItemLocal, List<AuditWrapper>>(
                        _location.Id, _audits);
                if (showDialog)
                {
                    CloseStickyNotifcation();
                }
                if (!saved)
                {
                    ShowMomentaryNotification("Save Failed!!");
                }                                 
            }
            
        }

        /// <summary>
        /// Returns true only when the repository reports success; a failed save or an exception
        /// returns false after closing any sticky notification and showing a brief failure message.
        /// </summary>
        public async Task<bool> SaveAudit(bool showDialog)
        {
            try
            {
                if (showDialog)
                {
                    ShowStickyNotification("Saving...");
                }
                
                var saved =
                    await _updatingRepository.UpdateFacilityData<AuditWrapperItemLocal, List<AuditWrapper>>(
                        _location.Id, _audits);
                if (showDialog)
                {
                    CloseStickyNotifcation();
                }
                if (!saved)
                {
                    ShowMomentaryNotification("Save Failed!!");
                }
                return saved;
            }
            catch (Exception)
            {
                if (showDialog)
                {
                    CloseStickyNotifcation();
                }
                ShowMomentaryNotification("Save Failed!!");
            }
           return false;
        }

        /// <summary>
        /// The view model whose notifications and Close are used by the commands; Init sets it to
        /// this instance.
        /// </summary>
        public IMvxViewModel CurrentViewModel { get; set; }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value; 
                RaisePropertyChanged(()=>IsEnabled);
            }
        }

        /// <summary>
        /// Rescores and saves, then sets _saved so CleanUp does not save a second time before the
        /// view closes.
        /// </summary>
        public ICommand GoBack
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    
                    var vm = CurrentViewModel as INotificationMvxViewModel;
                    if (vm != null)
                    {
                        vm.ShowStickyNotification("Saving progress...");
                    }
                    
                    await UpdateAuditStatus(true,true);

                    _saved = true;

                    if (vm != null)
                    {
                        vm.CloseStickyNotifcation();
                    }
                    Close(CurrentViewModel);
                });
            }
        }

        public ICommand SetSignatures
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    await SaveAudit(true);
                    // Saving happens before navigation so the signatures screen works from stored
                    // data for the same location and audit detail.
                    ShowViewModel<SetSignaturesViewModel>(new { locationId = _location.Id, auditDetailId = Audit.AuditDetail.Id });
                    
                });
            }
        }

        /// <summary>
        /// Depends only on whether an audit is loaded, which is why the Audit setter raises its
        /// change notification.
        /// </summary>
        public bool CanSetSignature
        {
            get
            {
                return _audit!=null;
            }
            set
            {
            }
        }
    }
}
