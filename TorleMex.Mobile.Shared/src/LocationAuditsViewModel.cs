/*
 * A view model that lists a location's pest-control audits and lets the user open, add, remove,
 * upload or print them. Init loads pest activity, device thresholds and uploaded audits through
 * the repository, then reloads the local (not yet uploaded) audits, and keeps that local list
 * current whenever the messenger reports a change to that data type. The Audits getter rebuilds
 * one shared collection from either list, depending on ShowCompleted. SelectedAudit drives the
 * button states and fills in the assessment window, which GetCharts later reads while AuditReport
 * builds the PDF. UploadAudit posts the selected audit and then moves it from the persisted local
 * list to the persisted uploaded list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Audit;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.Pest;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.PDF;

namespace TorleMex.Mobile.Shared
{
    public class LocationAuditsViewModel : NotificationMvxViewModel
    {
		#region Events

        /// <summary>
        /// Raised once for each signature string when a PDF is built; the handler is expected to
        /// set SignatureImage on the event args, and with no handler attached the signature bytes
        /// stay null.
        /// </summary>
        public event SignatureBytesRequestHandler SignatureBytesRequest;

		#endregion


		#region Variables

		/// <summary>
		/// The token returned by the messenger subscription is kept in a field so the
		/// RepositoryChangeMessage subscription stays reachable while this view model exists.
		/// </summary>
		private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private IPlatformUtilities _utils;
        private IServerCalls _serverCalls;
        private MvxSubscriptionToken _token;
        private Location _location;
        /// <summary>
        /// The audit the list has selected; setting it through SelectedAudit also fills in any
        /// missing assessment dates.
        /// </summary>
        private AuditWrapper _selectedAudit;
        /// <summary>
        /// Audits stored locally and not yet uploaded; UpdateLocalAuditList replaces this instance
        /// instead of clearing it, so keep no outside reference to it.
        /// </summary>
        private ObservableCollection<AuditWrapper> _localAudits = new ObservableCollection<AuditWrapper>();
        /// <summary>
        /// Audits loaded from the repository's uploaded data, newest CreatedDate first; UploadAudit
        /// appends to it.
        /// </summary>
        private ObservableCollection<AuditWrapper> _audits = new ObservableCollection<AuditWrapper>();
        /// <summary>
        /// The one collection instance handed out by the Audits getter; it is cleared and refilled
        /// on every read, so bound views keep the same reference.
        /// </summary>
        private ObservableCollection<AuditWrapper> _displayed = new ObservableCollection<AuditWrapper>(); 
		private bool _showCompleted;
	    private bool _auditButtonsVisible;
        private bool _canShowPDF;
        private bool _canUpload;
        private System.Collections.Generic.List<DeviceThresholds> _thresholds;
        private PestActivity _activity;
	    private List<string> _activityPestGroups;
        private System.Collections.Generic.List<PestGroupSummary> _pestSummary;
        private IMvxCommand _removeAudit;
        private object context;

        #endregion

        #region Properties

        public Location Location { get { return _location; } set { _location = value; } }

	    /// <summary>
	    /// Recomputes NoUploadReason and ShowReason for each wrapper in the sequence.
	    /// </summary>
	    private void CalculateStatuses(IEnumerable<AuditWrapper> audits)
	    {
	        foreach (AuditWrapper wrapper in audits)
	        {
	            CalculateStatus(wrapper);
	        }
	    }

        /// <summary>
        /// Rebuilds the audit's NoUploadReason from scratch as a comma-separated list of the
        /// missing items, e.g. "Auditor signature, Audit Notes", and sets ShowReason when that list
        /// is not blank.
        /// </summary>
        private void CalculateStatus(AuditWrapper audit)
        {
            audit.NoUploadReason = "";
            // A signature counts as present only when it is not blank and is at least 6 characters
            // long.
            if (string.IsNullOrWhiteSpace(audit.AuditDetail.AuditorSignature) || audit.AuditDetail.AuditorSignature.Length < 6)
            {
                audit.NoUploadReason = AddReason(audit.NoUploadReason, "Auditor signature");
            }
            if (string.IsNullOrWhiteSpace(audit.AuditDetail.ClientSignature) || audit.AuditDetail.ClientSignature.Length < 6)
            {
                audit.NoUploadReason = AddReason(audit.NoUploadReason, "Client signature");
            }
            // Only an exact empty string counts as missing here and in the next three text checks;
            // a null value is not reported.
            if (audit.AuditDetail.Notes == string.Empty)
            {
                audit.NoUploadReason = AddReason(audit.NoUploadReason, "Audit Notes");
            }
            if (audit.AuditDetail.FacilityAuditContact == string.Empty)
            {
                audit.NoUploadReason = AddReason(audit.NoUploadReason, "Audit contact");
            }
            if (audit.AuditDetail.TechnicianName == string.Empty)
            {
                audit.NoUploadReason = AddReason(audit.NoUploadReason, "Auditor Name");
            }
            if (audit.AuditDetail.ServicePartnerId == Guid.Empty)
            {
                audit.NoUploadReason = AddReason(audit.NoUploadReason, "Servicing Partner");
            }
            foreach (QuestionGroup questionGroup in audit.QuestionGroups)
            {
                bool allAnswered = true;
                foreach (var question in questionGroup.Questions)
                {
                    // A question is unanswered when it has no Answer, or when its RawValue is null
                    // and its ValueType is not "String", so String questions with a null raw value
                    // still pass.
                    if (question.Answer == null || (question.Answer.RawValue == null && question.ValueType != "String"))
                    {
                        // A missing answer also clears _canUpload, but the CanUpload getter resets
                        // that field before it returns.
                        _canUpload = allAnswered = false;
                    }
                }
                if (!allAnswered)
                {
                    // Each incomplete group is named once, however many of its questions are
                    // unanswered.
                    audit.NoUploadReason = AddReason(audit.NoUploadReason,
                                                     questionGroup.Name + " group question");
                }
            }
            audit.ShowReason = !string.IsNullOrWhiteSpace(audit.NoUploadReason);
        }

        /// <summary>
        /// Reading this property has side effects: it clears the selection, recalculates statuses
        /// on both lists, and refills _displayed with the uploaded audits when ShowCompleted is on,
        /// otherwise with the local ones.
        /// </summary>
        public ObservableCollection<AuditWrapper> Audits { get
        {
            SelectedAudit = null;
            _displayed.Clear();
            CalculateStatuses(_audits);
            CalculateStatuses(_localAudits);
            if (_showCompleted)
            {
                _displayed.AddRange(_audits);
                return _displayed;
            }            
            _displayed.AddRange(_localAudits);
            return _displayed;
        }
            set
            {
                // The setter replaces only the uploaded list; the local list is changed through
                // UpdateLocalAuditList.
                _audits = value;
                RaisePropertyChanged(() => Audits);
            }
        }

		public AuditWrapper SelectedAudit
		{
            get { return _selectedAudit; }
			set
			{
			    // The default assessment window is filled in only when the new value differs from
			    // the current one and has no start date yet.
			    if (_selectedAudit != value)
			    {
			        _selectedAudit = value;
			        if (_selectedAudit != null)
			        {
			            if (!_selectedAudit.AssesmentStartDate.HasValue)
			            {
			                DateTime lastDayMonth = _selectedAudit.AuditDetail.AuditDate;
			                // The window ends one second before the first day of the audit's
			                // month, which is 23:59:59 on the last day of the previous month.
			                _selectedAudit.AssesmentEndDate =
			                    new DateTime(lastDayMonth.Year, lastDayMonth.Month, 1).Subtract(
			                        new TimeSpan(0, 0, 1));
			                // The start goes back 90 days from that end and then rounds down to
			                // the first of that month; for an audit in mid-May the end is 23:59:59
			                // on the last day of April, 90 days earlier falls in late January, so
			                // the start is midnight on the first of January.
			                DateTime firstDayBack = _selectedAudit.AssesmentEndDate.Value.Subtract(new TimeSpan(90, 0, 0, 0));
			                _selectedAudit.AssesmentStartDate = new DateTime(firstDayBack.Year, firstDayBack.Month, 1);

			            }
			        }
			    }
			    // These notifications are raised even when the value did not change, because
			    // CanShowPDF, AuditButtonsEnabled and CanUpload are all worked out from the
			    // selection.
			    RaisePropertyChanged(() => SelectedAudit);
				RaisePropertyChanged(() => CanShowPDF);
				RaisePropertyChanged(() => AuditButtonsEnabled);
                RaisePropertyChanged(() => CanUpload);
			}
		}
		
	    public bool ShowCompleted
		{
			get 
			{
				return _showCompleted;
			}
			set 
			{
			    // The selection is cleared before switching lists, so no audit from the other list
			    // stays selected.
			    SelectedAudit = null;
				_showCompleted = value;
                RaisePropertyChanged(() => ShowCompleted);
                RaisePropertyChanged(() => CanShowPDF);
				RaisePropertyChanged(() => AuditButtonsEnabled);
                RaisePropertyChanged(() => AuditButtonsVisible);
			    // Raising Audits makes bound views read the getter again, and that read rebuilds
			    // _displayed from the list that is now chosen.
			    RaisePropertyChanged(() => Audits);
			}
		}
        /// <summary>
        /// Edit and remove buttons are shown only for the local list, that is, when completed
        /// audits are hidden.
        /// </summary>
        public bool AuditButtonsVisible { get { return !_showCompleted; } }
		public bool AuditButtonsEnabled
		{
			get
			{
				return _selectedAudit != null;
			}
			set
			{
				
			}
		}
		
		/// <summary>
		/// The getter depends only on whether an audit is selected; the stored _canShowPDF is not
		/// read.
		/// </summary>
		public bool CanShowPDF
		{
			get
			{
				return _selectedAudit != null;
			}
			set
			{
				_canShowPDF = value;
				RaisePropertyChanged(() => CanShowPDF);
			}
		}

        /// <summary>
        /// The getter sets _canUpload to true before checking, so the result is true exactly when
        /// an audit is selected; CheckUploadability does the full completeness check at upload
        /// time.
        /// </summary>
        public bool CanUpload
        {
            get
            {
                _canUpload = true;
                if (SelectedAudit == null)
                {
                    return false;
                }
                return _canUpload;
            }
			set
			{
                _canUpload = value;
                RaisePropertyChanged(() => CanUpload);
			}
		}

        /// <summary>
        /// Joins a new item onto the reason text: a blank current value gives just the item,
        /// otherwise ", " goes between them, so "Auditor signature" plus "Client signature" gives
        /// "Auditor signature, Client signature".
        /// </summary>
        private string AddReason(string currentReason, string addOn)
        {
            if (string.IsNullOrWhiteSpace(currentReason))
                currentReason = "";
            else
                currentReason += ", ";
            return currentReason + addOn;
        }

		public List<DeviceThresholds> Thresholds
		{
		    get
		    {
		        return _thresholds;
		    }
			set
			{
				_thresholds = value;
			}
		}

        public PestActivity Activity
		{
            get
            {
                return _activity;
            }
			set
			{
                _activity = value;
				RaisePropertyChanged(() => Activity);
			}
		}

	    public List<string> ActivityPestGroups
	    {
	        get
	        {
	            return _activityPestGroups;
	        }
	        set
	        {
	            _activityPestGroups = value;
	        }
	    }

        public List<PestGroupSummary> PestSummary
        {
            get
            {
                return _pestSummary;
            }
            set
            {
                _pestSummary = value;
                RaisePropertyChanged(() => PestSummary);
            }
        }

        #endregion


        /// <summary>
        /// The repository change subscription starts in the constructor, so a local-audit change
        /// can call UpdateLocalAuditList before Init has set _location.
        /// </summary>
        public LocationAuditsViewModel(IAuthorizer auth, IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls, IPlatformUtilities utils) : base(auth)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
            _token = _messenger.Subscribe<RepositoryChangeMessage>(RepositoryChanged);

        }
        /// <summary>
        /// Only changes to the "AuditWrapperLocal" data type matter here; the reload runs on the
        /// main thread because it replaces a collection and raises property changes that bound
        /// views observe.
        /// </summary>
        public void RepositoryChanged(RepositoryChangeMessage fm)
        {
            if (fm.DataType == "AuditWrapperLocal")
            {
                InvokeOnMainThread(() => UpdateLocalAuditList());
            }
        }

        /// <summary>
        /// The location must be stored before LoadData runs, because every repository call in it is
        /// keyed by _location.Id.
        /// </summary>
        public async void Init(Location location)
        {
            _location = location;
            ShowStickyNotification("Loading...");
            // LoadData runs through RetryRunner with a count of 3; the result's ReturnedValue
            // decides success, and on failure its Error text is shown for seven seconds.
            Returned<bool> resp = await RetryRunner.ReRunOnException(3, LoadData, (Returned<bool> b) => b.ReturnedValue);
            CloseStickyNotifcation();
            if (!resp.ReturnedValue)
            {
                ShowMomentaryNotification(resp.Error, new TimeSpan(0, 0, 7));
            }
        }


        /// <summary>
        /// Loads, in order, pest activity, device thresholds, a refreshed pest summary, and the
        /// uploaded audits for this facility, then reloads the local audits; each request sends the
        /// facility id as a "facilityId" parameter.
        /// </summary>
        private async Task<bool> LoadData()
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));
            Activity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(_location.Id, parameters);
            if (Activity != null && Activity.PestFinds != null)
                Activity.PestFinds = Activity.PestFinds.Where(w => w.Pest != "Bait Station Activity").ToList(); // remove bait station activity
            Thresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, parameters);
            if (Thresholds == null)
            {
                // A null result becomes an empty list, so later code can use Thresholds without a
                // null check.
                Thresholds = new List<DeviceThresholds>();
            }
            UpdateSummary();


		    // A null result becomes an empty list, so there are no audits instead of an error.
		    var audits = await _updatingRepository.GetFacilityData<AuditWrapperItem, List<AuditWrapper>>(_location.Id, parameters) ?? new List<AuditWrapper>();
            CalculateStatuses(audits);
		    _audits.Clear();
		    // The uploaded list is cleared and refilled in place, newest CreatedDate first, so the
		    // collection instance stays the same.
		    foreach (AuditWrapper auditWrapper in audits.OrderByDescending(d => d.AuditDetail.CreatedDate))
		    {
		        _audits.Add(auditWrapper);
		    }
		    UpdateLocalAuditList();
			
			return true;
	    }

        /// <summary>
        /// Builds one PestGroupSummary for each distinct pest group found in the activity, and does
        /// nothing when no activity has been loaded.
        /// </summary>
        private void UpdateSummary()
        {
            if (_activity == null)
                return;
            // Groups keep first-seen order: catch groups come first, then new evidence groups,
            // then new sighting groups, so catches in A and B, evidence in B and C, and sightings
            // in C and D give A, B, C, D.
            _activityPestGroups = new List<string>();
            if (_activity.PestFinds != null)
                _activityPestGroups.AddRange(
                _activity.PestFinds.Where(w => w.Pest != "Bait Station Activity").Select(d => d.PestGroup).Distinct().ToList());
            if (_activity.PestEvidence != null)
                foreach (string groupName in _activity.PestEvidence.Select(d => d.PestGroup).Distinct().ToList())
                {
                    if (!_activityPestGroups.Contains(groupName))
                    {
                        _activityPestGroups.Add(groupName);
                    }
                }
            if (_activity.PestSightings != null)
                foreach (string groupName in _activity.PestSightings.Select(d => d.PestGroup).Distinct().ToList())
                {
                    if (!_activityPestGroups.Contains(groupName))
                    {
                        _activityPestGroups.Add(groupName);
                    }
                }

            _pestSummary = new List<PestGroupSummary>();
            foreach (string group in _activityPestGroups)
            {
                PestGroupSummary summary = new PestGroupSummary();
                summary.PestGroup = group;
                // Catches and sightings sum their Quantity values, while evidence counts records.
                // A missing list counts as empty.
                summary.CatchCount = OrEmpty(Activity.PestFinds).Where(d => d.PestGroup == group).Sum(p => p.Quantity);
                summary.SightingCount = OrEmpty(Activity.PestSightings).Where(d => d.PestGroup == group).Sum(p => p.Quantity);
                summary.EvidenceCount = OrEmpty(Activity.PestEvidence).Where(d => d.PestGroup == group).Count();
                _pestSummary.Add(summary);
            }
            RaisePropertyChanged(() => PestSummary);
            RaisePropertyChanged(() => ActivityPestGroups);
        }

        /// <summary>
        /// Lets the summary and chart queries treat a null list as an empty one.
        /// </summary>
        private static IEnumerable<T> OrEmpty<T>(IEnumerable<T> items)
        {
            return items ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Reads the facility's stored local audits, deserializes them, recalculates each status,
        /// and replaces _localAudits with a new collection, newest CreatedDate first; with nothing
        /// stored, the list becomes empty.
        /// </summary>
        public async void UpdateLocalAuditList()
        {
            var localAudits = await _updatingRepository.GetObjectByFacilityId<AuditWrapperItemLocal>(_location.Id);
            _localAudits = new ObservableCollection<AuditWrapper>();
            if (localAudits != null)
            {
                foreach (AuditWrapper auditWrapper in localAudits.DeserializeData<List<AuditWrapper>>().OrderByDescending(d => d.AuditDetail.CreatedDate))
                {
                    CalculateStatus(auditWrapper);
                    _localAudits.Add(auditWrapper);
                }
            }
            
            // Raising Audits makes the view read the getter again, which rebuilds the displayed
            // list from the new local collection.
            RaisePropertyChanged(() => Audits);
        }

	    /// <summary>
	    /// The command is created once and cached, unlike the other commands, which build a new
	    /// MvxCommand on each read.
	    /// </summary>
	    public ICommand RemoveAudit
	    {
	        get
	        {
	            return _removeAudit ??
	                   (_removeAudit = new MvxCommand(async () =>
	                       {
                               try
                               {
                                   ShowStickyNotification("Processing...");
                                   // The selected audit is removed from memory first, then the
                                   // whole remaining local list is written back, replacing the
                                   // stored list for this facility.
                                   _localAudits.Remove(_selectedAudit);
                                   SelectedAudit = null;
                                   await _updatingRepository.UpdateFacilityData<AuditWrapperItemLocal, List<AuditWrapper>>(_location.Id, _localAudits.ToList());
                                   CloseStickyNotifcation();
                               }
                               catch ( Exception ex)
                               {
                                   ShowMomentaryNotification("Unable to Remove Audit");
                               }
                               finally
                               {
                                   CloseStickyNotifcation();
                                   ShowMomentaryNotification("Audit Removed");
                               }
	                       }));
	        }
	    }

	    /// <summary>
	    /// Set by the platform layer; GetCharts calls it with Context and a PestChartingSummary to
	    /// render each chart image.
	    /// </summary>
	    public BuildChartHandler ChartCreator { get; set; }
        public object Context { get; set; }
        private byte[] _rtImage;
        /// <summary>
        /// Write-only image bytes passed to AuditReport and to Generate along with the value of
        /// DallanixImage.
        /// </summary>
        public byte[] RTImage
        {
            set { _rtImage = value; }
        }
        private byte[] _copeImage;
        public byte[] DallanixImage
        {
            set { _copeImage = value; }
        }

        /// <summary>
        /// Builds the PDF for the selected audit: it gets signature images through
        /// SignatureBytesRequest, fetches activity and thresholds again from the repository, works
        /// out pest groups and the date window, writes the report to a file and asks the platform
        /// to open it; any exception closes the notice and shows its message.
        /// </summary>
        public ICommand ShowPDF
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    try
                    {
                    ShowStickyNotification("Generating Report...");
                    AuditReport pdf = new AuditReport(_copeImage, _rtImage);
                    // Get Signature bytes from the image data.
                    byte[] clientSignature = null;
                    if (SelectedAudit.AuditDetail.ClientSignature != null && SignatureBytesRequest != null)
                    {
                        var arg = new SignatureBytesEventArgs(SelectedAudit.AuditDetail.ClientSignature);
                        SignatureBytesRequest(this, arg);
                        clientSignature = arg.SignatureImage;
                    }
                    

                    byte[] auditorSignature = null;
                    if (SelectedAudit.AuditDetail.AuditorSignature != null && SignatureBytesRequest != null)
                    {
                        var arg = new SignatureBytesEventArgs(SelectedAudit.AuditDetail.AuditorSignature);
                        SignatureBytesRequest(this, arg);
                        auditorSignature = arg.SignatureImage;
                    }

                    // Activity and thresholds are fetched again here for the report, while the
                    // chart callback GetCharts reads the _activity loaded by LoadData.
                    List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                    parameters.Add(new KeyValuePair<string, string>("facilityId", Location.Id.ToString()));
                    PestActivity activity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(Location.Id, parameters);
                    if (activity != null && activity.PestFinds != null)
                        activity.PestFinds = activity.PestFinds.Where(w => w.Pest != "Bait Station Activity").ToList(); // remove bait station activity
                    List<DeviceThresholds> deviceThresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(Location.Id, parameters);
					
                    if (deviceThresholds == null)
                    {
                        deviceThresholds = new List<DeviceThresholds>();
                    }
                    // Pest groups are gathered in the same order as in UpdateSummary: catches,
                    // then evidence, then sightings, each group added once.
                    List<string> pestGroups = new List<string>();
                    if (activity != null && activity.PestFinds != null)
                        pestGroups.AddRange(activity.PestFinds.Where(w => w.Pest != "Bait Station Activity").Select(d => d.PestGroup).Distinct().ToList());
                    if (activity != null && activity.PestEvidence != null)
                        foreach (string groupName in activity.PestEvidence.Select(d => d.PestGroup).Distinct().ToList())
                        {
                            if (!pestGroups.Contains(groupName))
                            {
                                pestGroups.Add(groupName);
                            }
                        }
                    if (activity != null && activity.PestSightings != null)
                        foreach (string groupName in activity.PestSightings.Select(d => d.PestGroup).Distinct().ToList())
                        {
                            if (!pestGroups.Contains(groupName))
                            {
                                pestGroups.Add(groupName);
                            }
                        }

                    DateTime startDate, endDate;
                    // The window is worked out the same way as in the SelectedAudit setter when
                    // the audit has no start date; otherwise the stored start and end are used,
                    // and the end date is then assumed to be set too.
                    if (!SelectedAudit.AssesmentStartDate.HasValue)
                    {
                        DateTime lastDayMonth = SelectedAudit.AuditDetail.AuditDate;
                        endDate =
                            new DateTime(lastDayMonth.Year, lastDayMonth.Month, 1).Subtract(
                                new TimeSpan(0, 0, 1));
                        DateTime firstDayBack = endDate.Subtract(new TimeSpan(90, 0, 0, 0));
                        startDate = new DateTime(firstDayBack.Year, firstDayBack.Month, 1);                        
                    }
                    else
                    {
                        startDate = SelectedAudit.AssesmentStartDate.Value;
                        endDate = SelectedAudit.AssesmentEndDate.Value;
                    }


                    string fileName = "";
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // Generate gets GetCharts as a callback to build chart images for each
                        // pest group, and writes the PDF into the memory stream.
                        pdf.Generate(GetCharts, Location, SelectedAudit, startDate, endDate, pestGroups, activity, deviceThresholds,
                            _copeImage, _rtImage, clientSignature, auditorSignature, ms);
                        // The PDF is always saved under the name "Chart.pdf"; SaveFile returns the
                        // file name that ShowPDF then opens with Context.
                        fileName = _utils.SaveFile("Chart.pdf", ms.ToArray());
                    }
                    CloseStickyNotifcation();
                    _utils.ShowPDF(Context, fileName, null);
                    }
                    catch (Exception ex)
                    {
                        CloseStickyNotifcation();
                        ShowMomentaryNotification(ex.Message);
                    }
                });
            }
        }
        
        /// <summary>
        /// Returns three chart images for one pest group, in the order catches, sightings and
        /// evidence, with null in any slot where neither the current nor the previous-year period
        /// has chart data.
        /// </summary>
        private List<byte[]> GetCharts(string pestGroup)
        {
            // Both dates are read without a check, so this relies on the assessment window that
            // the SelectedAudit setter fills in.
            DateTime StartDate = SelectedAudit.AssesmentStartDate.Value;
            DateTime EndDate = SelectedAudit.AssesmentEndDate.Value;            
            List<byte[]> images = new List<byte[]>();
            // data for the current period chart, 
            // which should be the 90 days leading up to the last day of the month the date of
            // the audit is called on.
            DateTime _startDatePrevious = StartDate.AddYears(-1);
            PestActivity tempActivity = new PestActivity();
            // The lower bound is inclusive and the upper exclusive, so records at exactly the end time are left out.
            tempActivity.PestFinds = OrEmpty(_activity.PestFinds).Where(d => d.NotedDate >= StartDate && d.NotedDate < EndDate && d.PestGroup == pestGroup).ToList();
            tempActivity.PestEvidence = OrEmpty(_activity.PestEvidence).Where(d => d.NotedDate >= StartDate && d.NotedDate < EndDate && d.PestGroup == pestGroup).ToList();
            tempActivity.PestSightings = OrEmpty(_activity.PestSightings).Where(d => d.NotedDate >= StartDate && d.NotedDate < EndDate && d.PestGroup == pestGroup).ToList();

            // duplicate above for previous years data in the same 90 day period
            DateTime _endDatePrevious = EndDate.AddYears(-1);
            PestActivity tempActivityPrevious = new PestActivity();
            tempActivityPrevious.PestFinds = OrEmpty(_activity.PestFinds).Where(d => d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious && d.PestGroup == pestGroup).ToList();
            tempActivityPrevious.PestEvidence = OrEmpty(_activity.PestEvidence).Where(d => d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious && d.PestGroup == pestGroup).ToList();
            tempActivityPrevious.PestSightings = OrEmpty(_activity.PestSightings).Where(d => d.NotedDate >= _startDatePrevious && d.NotedDate < _endDatePrevious && d.PestGroup == pestGroup).ToList();

            PestChartingSummary summary = new PestChartingSummary();

            // Each chart shows current-period data next to the same period one year earlier, and
            // the same summary object is reused for all three charts.
            summary.PestCaughtData = ChartDataConverters.CreateMonthlyPestBarChartData(tempActivity.PestFinds, Guid.Empty, StartDate, EndDate, "");
            summary.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestBarChartData(tempActivityPrevious.PestFinds, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            // An empty chart is left out by adding null, so the image list always holds three
            // entries.
            if (summary.PestCaughtData.Count == 0 && summary.PestCaughtDataPreviousPeriod.Count == 0)
            {
                images.Add(null);
            }
            else
            {
                images.Add(ChartCreator(Context, summary, StartDate, EndDate, "Catch", pestGroup));
            }
            summary.PestCaughtData = ChartDataConverters.CreateMonthlyPestSightingBarChartData(tempActivity.PestSightings, Guid.Empty, StartDate, EndDate, "");
            summary.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestSightingBarChartData(tempActivityPrevious.PestSightings, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            if (summary.PestCaughtData.Count == 0 && summary.PestCaughtDataPreviousPeriod.Count == 0)
            {
                images.Add(null);
            }
            else
            {
                images.Add(ChartCreator(Context, summary, StartDate, EndDate, "Sighting", pestGroup));
            }

            summary.PestCaughtData = ChartDataConverters.CreateMonthlyPestEvidenceBarChartData(tempActivity.PestEvidence, Guid.Empty, StartDate, EndDate, "");
            summary.PestCaughtDataPreviousPeriod = ChartDataConverters.CreateMonthlyPestEvidenceBarChartData(tempActivityPrevious.PestEvidence, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            if (summary.PestCaughtData.Count == 0 && summary.PestCaughtDataPreviousPeriod.Count == 0)
            {
                images.Add(null);
            }
            else
            {
                images.Add(ChartCreator(Context, summary, StartDate, EndDate, "Sighting", pestGroup));
            }
            return images;
        }




        public ICommand GoBack
        {
            get
            {
                return new MvxCommand(() => Close(this));
            }
        }

        public ICommand ShowAuditDetail
        {
            get { return new MvxCommand(ShowAuditView); }
        }

        /// <summary>
        /// The audit id is read before the selection is cleared, because clearing it sets
        /// _selectedAudit to null.
        /// </summary>
        private void ShowAuditView()
        {
            AuditParameter navParam = new AuditParameter();
            navParam.LocationId = _location.Id;
            navParam.AuditId = _selectedAudit.AuditDetail.Id;
            SelectedAudit = null;
            UpdateLocalAuditList();
            // Android opens the tabbed audit view; every other platform opens the single audit
            // view.
            if (_utils.PlatformType == PlatformType.Android)
            {                
                ShowViewModel<AuditTabViewModel>(navParam);
                return;
            }
            ShowViewModel<AuditViewModel>(navParam);
        }

        public ICommand ShowAddAudit
        {
            get { return new MvxCommand(ShowAddAuditView); }
        }

        /// <summary>
        /// Clears the selection and reloads the local list before opening the add screen for this
        /// location.
        /// </summary>
        private void ShowAddAuditView()
        {
            SelectedAudit = null;
            UpdateLocalAuditList();
            ShowViewModel<AddAuditViewModel>(_location);
        }

        /// <summary>
        /// Checks completeness, posts the audit with up to three tries through RetryRunner, then
        /// moves it from the local list to the uploaded list and saves both lists.
        /// </summary>
        public ICommand UploadAudit
        {
            get { return new MvxCommand(async () =>
            {
                // A failed check sets IsError and shows a sticky error, leaving the audit local
                // and selected with its reasons updated.
                if (!CheckUploadability())
                {
                    IsError = true;
                    ShowStickyErrorNotification("Upload FAILED.\r\nPlease complete all sections.");
                    return;
                }
                ShowStickyNotification("Saving...");
                var response = await RetryRunner.ReRunOnException(3, SaveData, (Returned<bool> b) => b.ReturnedValue);
                CloseStickyNotifcation();
                if (!response.ReturnedValue)
                {
                    ShowMomentaryNotification(response.Error);
                    return;
                }
                ShowStickyNotification("Local cleanup...");
                // The audit is kept in a local variable before the selection is cleared below, so
                // it can be added to and removed from the lists.
                var audit = _selectedAudit;
                _audits.Add(audit);
                // The uploaded list is saved before the audit is removed from the local list, so
                // the audit is on record in at least one list at every step.
                await _updatingRepository.UpdateFacilityData<AuditWrapperItem, List<AuditWrapper>>(_selectedAudit.Facility.Id, _audits.ToList());
                _localAudits.Remove(audit);
                await _updatingRepository.UpdateFacilityData<AuditWrapperItemLocal, List<AuditWrapper>>(_selectedAudit.Facility.Id, _localAudits.ToList());
                SelectedAudit = null;
                RaisePropertyChanged(() => Audits);
                CloseStickyNotifcation();
                ShowMomentaryNotification("Upload Completed");
            }); }
        }

        /// <summary>
        /// Returns false when nothing is selected, otherwise applies the same rules as
        /// CalculateStatus, adding each missing item to the selected audit's NoUploadReason through
        /// AddReason without clearing it first.
        /// </summary>
        private bool CheckUploadability()
        {
            bool allComplete = true;
            if (_selectedAudit == null)
                return false;
            if (string.IsNullOrWhiteSpace(_selectedAudit.AuditDetail.AuditorSignature) || _selectedAudit.AuditDetail.AuditorSignature.Length < 6)
            {
                _selectedAudit.NoUploadReason = AddReason(_selectedAudit.NoUploadReason, "Auditor signature");
                allComplete = false;
            }
            if (string.IsNullOrWhiteSpace(_selectedAudit.AuditDetail.ClientSignature) || _selectedAudit.AuditDetail.ClientSignature.Length < 6)
            {
                _selectedAudit.NoUploadReason = AddReason(_selectedAudit.NoUploadReason, "Client signature");
                allComplete = false;
            }
            if (_selectedAudit.AuditDetail.Notes == string.Empty)
            {
                _selectedAudit.NoUploadReason = AddReason(_selectedAudit.NoUploadReason, "Audit Notes");
                allComplete = false;
            }
            if (_selectedAudit.AuditDetail.FacilityAuditContact == string.Empty)
            {
                _selectedAudit.NoUploadReason = AddReason(_selectedAudit.NoUploadReason, "Audit contact");
                allComplete = false;
            }
            if (_selectedAudit.AuditDetail.TechnicianName == string.Empty)
            {
                _selectedAudit.NoUploadReason = AddReason(_selectedAudit.NoUploadReason, "Auditor Name");
                allComplete = false;
            }
            if (_selectedAudit.AuditDetail.ServicePartnerId == Guid.Empty)
            {
                _selectedAudit.NoUploadReason = AddReason(_selectedAudit.NoUploadReason, "Servicing Partner");
                allComplete = false;
            }
            foreach (var questionGroup in _selectedAudit.QuestionGroups)
			{
				bool allAnswered = true;
				foreach (var question in questionGroup.Questions)
				{
					if (question.Answer == null || (question.Answer.RawValue == null && question.ValueType != "String"))
					{
						// Clearing allComplete for any unanswered question makes the whole check
						// fail, and the group is named once after its loop.
						allAnswered = allComplete = false;
					}
				}
                if (!allAnswered)
			    {
			        _selectedAudit.NoUploadReason = AddReason(_selectedAudit.NoUploadReason,
			                                                  questionGroup.Name + " group question");
			    }
			}
			return allComplete;
        }

        /// <summary>
        /// Sets the facility to the current location when the audit has none, so the later
        /// repository updates in UploadAudit can read Facility.Id, then posts the audit to
        /// "api/AuditV1/".
        /// </summary>
        private async Task<bool> SaveData()
        {
            if (_selectedAudit.Facility == null)
            {
                _selectedAudit.Facility = _location;
            }
            return await _serverCalls.PostAsync("api/AuditV1/", _selectedAudit);
        }

        private static object updateLock = new object();
    }
}
