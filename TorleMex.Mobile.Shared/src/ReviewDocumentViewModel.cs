/*
 * Loads one facility's audits, pest activity and device thresholds, turns the activity into
 * per-pest-group totals, and builds a PDF report with charts for the chosen audit. Init stores the
 * location and hands LoadData to RetryRunner. LoadData fills Audits, Activity and Thresholds, then
 * calls UpdateSummary, which builds ActivityPestGroups and PestSummary from Activity. ShowPDF
 * fetches activity and thresholds again and gets signature images from SignatureBytesRequest
 * handlers. It passes GetCharts to the report generator as a callback, and GetCharts reads the
 * _activity that LoadData stored. The view must set ChartCreator and Context before ShowPDF runs,
 * and the finished bytes are saved and opened through the platform utilities.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using TorleMex.Mobile.Model.Audit;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using System.Collections.Generic;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Model.Mobile;
using System.Diagnostics;
using TorleMex.Mobile.Model.V3.Mobile;
using System.Windows.Input;
using TorleMex.Mobile.Model.Pest;
using TorleMex.PDF;

namespace TorleMex.Mobile.Shared
{
    public class ReviewDocumentViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
        IPlatformUtilities _utils;

        /// <summary>
        /// ShowPDF raises this once for each signature the selected audit has, and reads
        /// args.SignatureImage straight after the raise. Whatever a handler leaves there goes into
        /// the report, so a handler must fill it synchronously.
        /// </summary>
        public event SignatureBytesRequestHandler SignatureBytesRequest;

        Location _location;
        public Location Location
        {
            get { return _location; }
            set
            {
                _location = value;
                RaisePropertyChanged(() => Location);
            }
        }

        /// <summary>
        /// CanView is computed from SelectedAudit, so the setter raises both names to keep a bound
        /// view button in step.
        /// </summary>
        AuditWrapper _selectedAudit;
        public AuditWrapper SelectedAudit
        {
            get { return _selectedAudit; }
            set { 
                _selectedAudit = value; 
                RaisePropertyChanged(() => SelectedAudit);
                RaisePropertyChanged(() => CanView);
            }
        }


        /// <summary>
        /// Starts as an empty list so bindings have a list to read before LoadData has finished.
        /// </summary>
        List<AuditWrapper> _audits = new List<AuditWrapper>();
        public List<AuditWrapper> Audits
        {
            get { return _audits; }
            set
            {
                _audits = value;
                RaisePropertyChanged(() => Audits);
            }
        }

        /// <summary>
        /// The setter raises no change notification, so UpdateSummary writes the field and then
        /// raises the change itself.
        /// </summary>
        List<string> _activityPestGroups;
        public List<string> ActivityPestGroups
        {
            get { return _activityPestGroups; }
            set { _activityPestGroups = value; }
        }

        PestActivity _activity;
        public PestActivity Activity{
            get { return _activity; }
            set
            {
                _activity = value;
                RaisePropertyChanged(() => Activity);
            }
        }

        private List<PestGroupSummary> _pestSummary;

        public List<PestGroupSummary> PestSummary
        {
            get { return _pestSummary; }
            set { 
                _pestSummary = value; 
                RaisePropertyChanged(() => PestSummary);
            }
        }

        /// <summary>
        /// Only LoadData fills this, and ShowPDF fetches its own copy for the report.
        /// </summary>
        private List<DeviceThresholds> _thresholds;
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

        /// <summary>
        /// GetCharts calls this with Context for every chart kind that has data in either the
        /// current or the previous period. It must therefore be set before ShowPDF whenever any
        /// group has such data.
        /// </summary>
        public BuildChartHandler ChartCreator { get; set; }

        public object Context { get; set; }

        /// <summary>
        /// Write-only. It goes second in both the AuditReport constructor and the Generate call.
        /// </summary>
        private byte[] _rtImage;
        public byte[] RTImage
        {
            set{ _rtImage = value;}
        }

        /// <summary>
        /// DallanixImage writes into this field, which goes first in both the AuditReport
        /// constructor and the Generate call.
        /// </summary>
        private byte[] _copeImage;
        public byte[] DallanixImage
        {
            set{_copeImage = value;}
        }

        /// <summary>
        /// An empty string means no message to show. Only a failed LoadData sets it, and a later
        /// success does not reset it.
        /// </summary>
        private string _error = "";
        public ReviewDocumentViewModel (IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities utils)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;

        }



        /// <summary>
        /// Being async void, Init gives control back to its caller at the first await, so the view
        /// can bind before any data has arrived.
        /// </summary>
        public async void Init(Location location)
        {
            
            // Written to the field, so the Location change notification is not raised here.
            _location = location;

            // RetryRunner gets a count of 3 and a predicate that accepts a true result. A
            // notification appears only when the final outcome is false and a failure message was
            // recorded.
            if (!await RetryRunner.Run<bool>(3, LoadData, b => {return b;})) {
                if (_error != "") {
                    ShowMomentaryNotification (_error);
                }
            }

        }



        /// <summary>
        /// Any exception is caught and its message, plus the inner message, is kept in _error for
        /// Init to show. The sticky notification is closed on success and on failure.
        /// </summary>
        private async Task<bool> LoadData()
        {

            bool ret = false;

            try{
                // Stays up until a close call on either the success path or the failure path.
                ShowStickyNotification("Loading...");

                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));

                // Assigned through the properties, not the fields, so bound lists refresh as each
                // load finishes.
                Audits = await _updatingRepository.GetFacilityData<AssessmentItem, List<AuditWrapper>>(_location.Id, parameters);
                
                Activity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(_location.Id, parameters);
                if((Activity != null)&&(Activity.PestFinds != null)){
                    // Bait-station finds are removed from Activity itself, so UpdateSummary and
                    // GetCharts never count or chart them.
                    Activity.PestFinds = Activity.PestFinds.Where(w => w.Pest != "Bait Station Activity").ToList();
                }
                Thresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, parameters);
                UpdateSummary();

                CloseStickyNotifcation();

                // Only reached when all three loads and the summary build have finished without an
                // exception.
                ret = true;
            }
            catch (Exception ex)
            {
                CloseStickyNotifcation();
                _error = ex.Message;
                if (ex.InnerException != null)
                {
                    _error += "\r\n" + ex.InnerException.Message;
                }
            }
            return ret;


        }

        /// <summary>
        /// Builds an ordered union of group names: find groups first, then new groups from
        /// evidence, then new groups from sightings, each name once. For example, finds [Rodent,
        /// Fly], evidence [Fly, Moth] and sightings [Moth, Bird] give [Rodent, Fly, Moth, Bird].
        /// One PestGroupSummary is then made per name, in that order.
        /// </summary>
        private void UpdateSummary(){
            // With no activity loaded, the earlier groups and summary are left as they were and no
            // change is raised.
            if(_activity == null){
                return;
            }
            _activityPestGroups = new List<string>();
            if(_activity.PestFinds != null){
                // This filter repeats the one in LoadData, so it removes nothing after a normal
                // load.
                _activityPestGroups.AddRange((from d in _activity.PestFinds.Where(w => w.Pest != "Bait Station Activity")
                                              select d.PestGroup).Distinct().ToList());
            }
            if(_activity.PestEvidence != null){
                foreach(var group in (from d in _activity.PestEvidence
                                      select d.PestGroup).Distinct().ToList()){
                    if(!_activityPestGroups.Contains(group)){
                        _activityPestGroups.Add(group);
                    }
                }
            }
            if(_activity.PestSightings != null){
                foreach(var group in (from d in _activity.PestSightings
                                      select d.PestGroup).Distinct().ToList()){
                    if(!_activityPestGroups.Contains(group)){
                        _activityPestGroups.Add(group);
                    }
                }
            }
            _pestSummary = new List<PestGroupSummary>();
            foreach(var pestGroup in _activityPestGroups){
                PestGroupSummary item = new PestGroupSummary();
                item.PestGroup = pestGroup;
                        
                // These totals treat a null list in Activity as empty, since the list building
                // above allows any of the three to be null.
                item.CatchCount = OrEmpty(Activity.PestFinds).Where(d => 
                                    d.PestGroup == pestGroup
                    ).Sum(p => p.Quantity
                    );
                
                // Sightings are totalled by Quantity, the same way catches are.
                item.SightingCount = OrEmpty(Activity.PestSightings).Where(
                    d => 
                        d.PestGroup == pestGroup
                    ).Sum(p => p.Quantity
                    );

                
                // Evidence counts matching records rather than summing a quantity, so three
                // evidence entries for a group give 3.
                item.EvidenceCount = OrEmpty(Activity.PestEvidence).Where(d => 
                                    d.PestGroup == pestGroup
                    ).Count();
                _pestSummary.Add(item);

            }
            // Both lists were written through their fields above, so bindings only see the new
            // values once these are raised.
            RaisePropertyChanged(() => PestSummary);
            RaisePropertyChanged(() => ActivityPestGroups);
            CloseStickyNotifcation();
        }

        /// <summary>
        /// Each read of the property creates a new command object.
        /// </summary>
        public ICommand GoBack
        {
            get{ return new MvxCommand(()=>
                {
                    Close (this);
                });}
        }

        public ICommand ShowPDF
        {
            get{ 
                return new MvxCommand(async ()=>{
                    // Any failure inside, such as a null SelectedAudit or a failed fetch, closes
                    // the loading notification and shows the exception message.
                    try{
                    ShowStickyNotification("Generating Report...");
                    AuditReport pdf = new AuditReport(_copeImage,_rtImage);

                    byte[] clientSignature = null;
                    // Needs SelectedAudit to be set. CanView is what exposes that condition to the
                    // view.
                    if((SelectedAudit.AuditDetail.ClientSignature != null)&&(SignatureBytesRequest != null)){
                        var args = new SignatureBytesEventArgs(SelectedAudit.AuditDetail.ClientSignature);
                        SignatureBytesRequest(this, args);
                        clientSignature = args.SignatureImage;
                    }

                    byte[] auditorSignature = null;
                    if((SelectedAudit.AuditDetail.AuditorSignature != null)&&(SignatureBytesRequest != null)){
                        var args = new SignatureBytesEventArgs(SelectedAudit.AuditDetail.AuditorSignature);
                        SignatureBytesRequest(this, args);
                        auditorSignature = args.SignatureImage;
                    }

                    List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                    parameters.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));

                    // A fresh fetch that is separate from Activity. The group list given to the
                    // report comes from this copy, while GetCharts charts the copy LoadData
                    // stored.
                    var activity = await _updatingRepository.GetFacilityData<PestActivityItem, PestActivity>(_location.Id, parameters);
                    if((activity != null)&&(activity.PestFinds != null)){
                        activity.PestFinds = activity.PestFinds.Where(w => w.Pest != "Bait Station Activity").ToList();
                    }
                    var thresholds = await _updatingRepository.GetFacilityData<DeviceThresholdsItem, List<DeviceThresholds>>(_location.Id, parameters);

                    // Uses the same ordering rule as UpdateSummary: find groups first, then new
                    // evidence groups, then new sighting groups.
                    var pestGroups = new List<string>();
                    if(activity != null && activity.PestFinds != null){
                        pestGroups.AddRange((from d in activity.PestFinds where d.Pest != "Bait Station Activity" select d.PestGroup).Distinct().ToList());
                    }

                    if(activity != null && activity.PestEvidence != null){
                        foreach(var group in (from d in activity.PestEvidence select d.PestGroup).Distinct().ToList()){
                            if(!pestGroups.Contains(group)){
                                pestGroups.Add(group);
                            }
                        }
                    }
                    if(activity != null && activity.PestSightings != null){
                        foreach(var group in (from d in activity.PestSightings select d.PestGroup).Distinct().ToList()){
                            if(!pestGroups.Contains(group)){
                                pestGroups.Add(group);
                            }
                        }
                    }
                    DateTime startDate;
                    DateTime endDate;
                    // With no stored start date, the window ends one second before the first of
                    // the audit's month. It starts on the first day of the month holding that end
                    // minus 90 days. An audit on 15 May gives an end of 30 April 23:59:59; 90 days
                    // earlier is 30 or 31 January, so the start is 1 January.
                    if(SelectedAudit.AssesmentStartDate == null){
                        var end = new DateTime(SelectedAudit.AuditDetail.AuditDate.Year, SelectedAudit.AuditDetail.AuditDate.Month, 1).Subtract(new TimeSpan(0,0,1));
                        endDate = end;
                        var end2 = end.Subtract(new TimeSpan(90,0,0,0)); 
                        startDate = new DateTime(end2.Year, end2.Month, 1);
                    } else {
                        // This branch needs AssesmentEndDate to have a value whenever
                        // AssesmentStartDate does, because reading .Value on an empty one throws
                        // into the catch below.
                        startDate = SelectedAudit.AssesmentStartDate.Value;
                        endDate = SelectedAudit.AssesmentEndDate.Value;
                    }


                    string filePath = "";

                    // Generate writes the report into this stream, and its bytes are copied out
                    // before the stream is disposed.
                    using(MemoryStream pdfData = new MemoryStream())
                    {
                        pdf.Generate(GetCharts
                            ,Location, SelectedAudit, startDate, endDate,pestGroups, activity,
                            thresholds, _copeImage, _rtImage, clientSignature, auditorSignature, pdfData);

                        // The saved file's path that SaveFile returns is what gets opened below.
                        filePath = _utils.SaveFile("Chart.pdf", pdfData.ToArray());
                    }

                    CloseStickyNotifcation();
                    _utils.ShowPDF(Context, filePath, null);
                    } catch (Exception ex) {
                        CloseStickyNotifcation();
                        ShowMomentaryNotification(ex.Message);
                    }
                });}
        }

        /// <summary>
        /// Called by the report generator once per pest group. It reads _activity as loaded by
        /// LoadData rather than the fresh copy ShowPDF fetches, so it needs LoadData to have
        /// succeeded, and any null activity list is treated as empty.
        /// </summary>
        List<byte[]> GetCharts(string pestGroup){
            // The window is worked out exactly as in ShowPDF, so the charts cover the same period
            // the report is generated for.
            DateTime startDate;
            DateTime endDate;
            if(SelectedAudit.AssesmentStartDate == null){
                var end = new DateTime(SelectedAudit.AuditDetail.AuditDate.Year, SelectedAudit.AuditDetail.AuditDate.Month, 1).Subtract(new TimeSpan(0,0,1));
                endDate = end;
                var end2 = end.Subtract(new TimeSpan(90,0,0,0)); 
                startDate = new DateTime(end2.Year, end2.Month, 1);
            } else {
                startDate = SelectedAudit.AssesmentStartDate.Value;
                endDate = SelectedAudit.AssesmentEndDate.Value;
            }

            List<byte[]> charts = new List<byte[]>();

            // The comparison period is the same window moved back one year. For example, 1 January
            // to 30 April 23:59:59 becomes the same span in the year before.
            DateTime _startDatePrevious = startDate.AddYears(-1);

            // Holds only this group's records from the current window, and is rebuilt on every
            // call.
            PestActivity activity = new PestActivity();
            // The lower bound is inclusive and the upper exclusive, so a find stamped exactly at
            // endDate falls outside the window.
            activity.PestFinds = OrEmpty(_activity.PestFinds).Where(d => 
                                                           d.NotedDate >= startDate
                                                           &&
                                                           d.NotedDate < endDate
                                                           &&
                                                           d.PestGroup == pestGroup
                                                           ).ToList();
            
            activity.PestEvidence = OrEmpty(_activity.PestEvidence).Where(d => 
                                                                 d.NotedDate >= startDate
                                                                 &&
                                                                 d.NotedDate < endDate
                                                                 &&
                                                                 d.PestGroup == pestGroup
                                                                 ).ToList();
            activity.PestSightings = OrEmpty(_activity.PestSightings).Where(d => 
                                                                   d.NotedDate >= startDate
                                                                   &&
                                                                   d.NotedDate < endDate
            &&
            d.PestGroup == pestGroup
            ).ToList();
            DateTime _endDatePrevious = endDate.AddYears(-1);
            // Holds the same group's records from the year-earlier window, using the same bounds
            // rule as above.
            PestActivity activityPreviousPeriod = new PestActivity();
            activityPreviousPeriod.PestFinds = OrEmpty(_activity.PestFinds).Where(d => 
                d.NotedDate >= _startDatePrevious
                &&
                d.NotedDate < _endDatePrevious
                &&
                d.PestGroup == pestGroup
            ).ToList();
            
            activityPreviousPeriod.PestEvidence = OrEmpty(_activity.PestEvidence).Where(d => 
                d.NotedDate >= _startDatePrevious
                &&
                d.NotedDate < _endDatePrevious
                &&
                d.PestGroup == pestGroup
            ).ToList();

            activityPreviousPeriod.PestSightings = OrEmpty(_activity.PestSightings).Where(d => 
                d.NotedDate >= _startDatePrevious
                &&
                d.NotedDate < _endDatePrevious
                &&
                d.PestGroup == pestGroup
            ).ToList();

            // One summary object is reused for all three chart kinds. Its two data properties are
            // overwritten before each ChartCreator call.
            PestChartingSummary summary = new PestChartingSummary();
            summary.PestCaughtData = ChartDataConverters.CreateMonthlyPestBarChartData(
                activity.PestFinds, Guid.Empty, startDate, endDate, "");
            summary.PestCaughtDataPreviousPeriod = 
                ChartDataConverters.CreateMonthlyPestBarChartData(
                activityPreviousPeriod.PestFinds, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            // A null entry is still added when neither period has data, so the list always has
            // three entries: catch at index 0, sighting at 1, evidence at 2.
            if((summary.PestCaughtData.Count == 0)&&(summary.PestCaughtDataPreviousPeriod.Count == 0)){
                charts.Add(null);
            } else {
                charts.Add(ChartCreator(Context, 
                                          summary, startDate, endDate, "Catch", pestGroup));
            }

            summary.PestCaughtData = 
                ChartDataConverters.CreateMonthlyPestSightingBarChartData(
                activity.PestSightings, Guid.Empty, startDate, endDate, "");
            summary.PestCaughtDataPreviousPeriod = 
                ChartDataConverters.CreateMonthlyPestSightingBarChartData(
                activityPreviousPeriod.PestSightings, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            if((summary.PestCaughtData.Count == 0)&&(summary.PestCaughtDataPreviousPeriod.Count == 0)){
                charts.Add(null);
            } else {
                charts.Add(ChartCreator(Context, 
                                          summary, startDate, endDate, "Sighting", pestGroup));
            }
                        
            summary.PestCaughtData = 
                ChartDataConverters.CreateMonthlyPestEvidenceBarChartData(
                activity.PestEvidence, Guid.Empty, startDate, endDate, "");
            summary.PestCaughtDataPreviousPeriod = 
                ChartDataConverters.CreateMonthlyPestEvidenceBarChartData(
                activityPreviousPeriod.PestEvidence, Guid.Empty, _startDatePrevious, _endDatePrevious, "");
            if((summary.PestCaughtData.Count == 0)&&(summary.PestCaughtDataPreviousPeriod.Count == 0)){
                charts.Add(null);
            } else {
                charts.Add(ChartCreator(Context, 
                                          summary, startDate, endDate, "Sighting", pestGroup));
            }
            return charts;
        }

        /// <summary>
        /// Lets the LINQ queries above treat a null activity list as an empty one instead of
        /// throwing.
        /// </summary>
        private static IEnumerable<T> OrEmpty<T>(IEnumerable<T> items)
        {
            return items ?? Enumerable.Empty<T>();
        }

        private string _filePath;

        /// <summary>
        /// Nothing in this class sets FilePath, and ShowPDF keeps its saved path in a local
        /// variable.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { 
                _filePath = value;
                RaisePropertyChanged(() => FilePath);
            }
        }

        /// <summary>
        /// The getter ignores _canView and always reports whether an audit is selected. A value
        /// assigned through the setter only triggers a change notification.
        /// </summary>
        bool _canView; public bool CanView
        {
            get
            {
                return SelectedAudit != null;
            }
            set {
                _canView = value; 
                RaisePropertyChanged(()=>CanView);
            }
        }
    }
}
