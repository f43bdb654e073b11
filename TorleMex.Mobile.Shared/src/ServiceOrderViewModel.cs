/*
 * Loads one service request's detail for a facility and exposes read-only views of it for binding:
 * decoded signatures, per-group pest and material totals, joined tech notes, formatted location
 * numbers and the overall time span. It can also render everything as a PDF. Init must run first:
 * it builds Location from the navigation parameters, then hands LoadData to RetryRunner. Assigning
 * ServiceRequestDetail raises change notifications for every property computed from it, so bound
 * views recompute. RTImage, DallanixImage and Context are read by ShowPDF, so the platform side
 * has to set them before that command runs.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using System.Linq;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.TableView;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using TorleMex.PDF;

namespace TorleMex.Mobile.Shared
{
    public class ServiceOrderViewModel : NotificationMvxViewModel // ServiceReport View Model
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private IPlatformUtilities _utils;
        /// <summary>
        /// Parent request id from the navigation parameter; LoadData sends it both as the storage
        /// key and as the "servicerequestId" query value.
        /// </summary>
        private Guid _serviceRequest;
        ServiceRequestDetailV2 _serviceRequestDetail;
        Location _location { get; set; }
        string _locationNumbers { get; set; }
        string _notes { get; set; }
        List<TitleSubTitleModel> _pestFindSummary { get; set; }
        List<TitleSubTitleModel> _pestSightingSummary { get; set; }
        List<TitleSubTitleModel> _pestEvidenceSummary { get; set; }
        List<TitleSubTitleModel> _materialSummary { get; set; }
        string _status { get; set; }

        /// <summary>
        /// The derived properties below read _serviceRequestDetail on every get and cache nothing,
        /// so this setter must notify each of them or bound views keep showing stale values.
        /// </summary>
        public ServiceRequestDetailV2 ServiceRequestDetail
        {
            get
            {
                return _serviceRequestDetail;
            }
            set
            {
                _serviceRequestDetail = value;
                RaisePropertyChanged(() => this.ServiceRequestDetail);
                RaisePropertyChanged(() => this.Notes);
                RaisePropertyChanged(() => this.PestFindSummary);
                RaisePropertyChanged(() => this.PestSightingSummary);
                RaisePropertyChanged(() => this.PestEvidenceSummary);
                RaisePropertyChanged(() => this.MaterialSummary);

                RaisePropertyChanged(() => this.TechSignature);
                RaisePropertyChanged(() => this.ClientSignature);
                RaisePropertyChanged(() => this.ClientLastName);
                RaisePropertyChanged(() => this.ClientFirstName);
            }
        }
        /// <summary>
        /// Decoded again on every get from the first signature entry only, and null when the
        /// detail, the list, an entry or the tech string is missing; text that is not valid base64
        /// makes Convert.FromBase64String throw a FormatException.
        /// </summary>
        public byte[] TechSignature
        {
            get
            {
                if (ServiceRequestDetail != null && ServiceRequestDetail.Signatures != null && ServiceRequestDetail.Signatures.Count > 0 && ServiceRequestDetail.Signatures[0].PestPacTechSignature != null)
                {
                    return Convert.FromBase64String(ServiceRequestDetail.Signatures[0].PestPacTechSignature);
                }
                return null;
            }
        }
        public byte[] ClientSignature
        {
            get
            {
                if (ServiceRequestDetail != null && ServiceRequestDetail.Signatures != null && ServiceRequestDetail.Signatures.Count > 0 && ServiceRequestDetail.Signatures[0].PestPacClientSignature != null)
                {
                    return Convert.FromBase64String(ServiceRequestDetail.Signatures[0].PestPacClientSignature);
                }
                return null;
            }
        }
        /// <summary>
        /// Gated on the client signature string rather than on the name, so a name stored without a
        /// client signature still yields null; ClientFirstName follows the same rule.
        /// </summary>
        public string ClientLastName
        {
            get
            {
                if (ServiceRequestDetail != null && ServiceRequestDetail.Signatures != null && ServiceRequestDetail.Signatures.Count > 0 && ServiceRequestDetail.Signatures[0].PestPacClientSignature != null)
                {
                    return ServiceRequestDetail.Signatures[0].ClientLastName;
                }
                return null;
            }
        }
        public string ClientFirstName
        {
            get
            {
                if (ServiceRequestDetail != null && ServiceRequestDetail.Signatures != null && ServiceRequestDetail.Signatures.Count > 0 && ServiceRequestDetail.Signatures[0].PestPacClientSignature != null)
                {
                    return ServiceRequestDetail.Signatures[0].ClientFirstName;
                }
                return null;
            }
        }
        /// <summary>
        /// Set by Init; LoadData and LocationNumbersString read it without a null check, so both
        /// depend on Init having run first.
        /// </summary>
        public Location Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                RaisePropertyChanged(() => this.Location);
                RaisePropertyChanged(() => this.LocationNumbersString);
            }
        }
        /// <summary>
        /// Built from Location on every get. Number "12" with StoreNumber "A7" gives
        /// "(Number/Store#: 12/A7)", and an empty StoreNumber gives "(Number: 12)". A null Location
        /// throws.
        /// </summary>
        public string LocationNumbersString
        {
            get
            {
                string b = "(Number";
                if (Location.StoreNumber != string.Empty)
                {
                    b += "/Store#: " + Location.Number + "/" + Location.StoreNumber + ")";
                }
                else
                {
                    b += ": " + Location.Number + ")";
                }
                return b;
            }
            set
            {
                _locationNumbers = value;
                RaisePropertyChanged(() => this.LocationNumbersString);
            }
        }
        /// <summary>
        /// Joins the TechNotes of every work order that are not the empty string, each followed by
        /// a line break. Returns "" before data is loaded; a null WorkOrders collection would
        /// throw.
        /// </summary>
        public string Notes
        {
            get
            {
                if(this.ServiceRequestDetail == null)
                {
                    return "";
                }
                StringBuilder s = new StringBuilder();
                foreach (WorkOrder d in ServiceRequestDetail.WorkOrders)
                {
                    if (d.TechNotes != string.Empty)
                    {
                        s.AppendLine(d.TechNotes);
                    }
                }
                return s.ToString();
            }
            set
            {
                _notes = value;
                RaisePropertyChanged(() => this.Notes);
            }
        }
        /// <summary>
        /// Rebuilt as a new list on every get, with one row per distinct PestGroup and the Quantity
        /// values of that group summed. For example, finds (Rodent, 2), (Ant, 5) and (Rodent, 3)
        /// give "Rodent / Quantity: 5" and "Ant / Quantity: 5".
        /// </summary>
        public List<TitleSubTitleModel> PestFindSummary
        {
            get
            {
                List<TitleSubTitleModel> pestFind = new List<TitleSubTitleModel>();
                if (_serviceRequestDetail != null)
                {
                    foreach (string p in _serviceRequestDetail.PestFinds.Select(d => d.PestGroup).Distinct().ToList())
                    {
                        pestFind.Add(new TitleSubTitleModel() { Title = p, SubTitle = "Quantity: " + _serviceRequestDetail.PestFinds.Where(g => g.PestGroup == p).Sum(q => q.Quantity) });
                    }
                }
                return pestFind;
            }
            set
            {
                _pestFindSummary = value;
                RaisePropertyChanged(() => this.PestFindSummary);
            }
        }
        /// <summary>
        /// Same grouping and summing as PestFindSummary, applied to PestSightings.
        /// </summary>
        public List<TitleSubTitleModel> PestSightingSummary
        {
            get
            {
                List<TitleSubTitleModel> pestSighting = new List<TitleSubTitleModel>();
                if (_serviceRequestDetail != null)
                {
                    foreach (string p in _serviceRequestDetail.PestSightings.Select(d => d.PestGroup).Distinct().ToList())
                    {
                        pestSighting.Add(new TitleSubTitleModel() { Title = p, SubTitle = "Quantity: " + _serviceRequestDetail.PestSightings.Where(g => g.PestGroup == p).Sum(q => q.Quantity) });
                    }
                }
                return pestSighting;
            }
            set
            {
                _pestSightingSummary = value;
                RaisePropertyChanged(() => this.PestSightingSummary);
            }
        }
        public List<TitleSubTitleModel> PestEvidenceSummary
        {
            get
            {
                List<TitleSubTitleModel> pEvid = new List<TitleSubTitleModel>();
                if (_serviceRequestDetail != null)
                {
                    // Unlike finds and sightings, evidence is counted by entries rather than
                    // summed by Quantity, so two Rodent evidence records give "Quantity: 2"
                    // whatever their quantities are.
                    foreach (string p in _serviceRequestDetail.PestEvidence.Select(d => d.PestGroup).Distinct().ToList())
                    {
                        pEvid.Add(new TitleSubTitleModel() { Title = p, SubTitle = "Quantity: " + _serviceRequestDetail.PestEvidence.Where(g => g.PestGroup == p).Count() });
                    }
                }
                return pEvid;
            }
            set
            {
                _pestEvidenceSummary = value;
                RaisePropertyChanged(() => this.PestEvidenceSummary);
            }
        }
        public List<TitleSubTitleModel> MaterialSummary
        {
            get
            {
                // get distinct materials from the local collection;
                // iterate through the materials and get quantity totals;
                // add to the List<TitleSubTitleModel> summary;
                List<TitleSubTitleModel> materialSummary = new List<TitleSubTitleModel>();
                if (_serviceRequestDetail != null)
                {
                    // Groups the pesticide applications by Material and sums Amount, so two
                    // applications of the same material with amounts 1.5 and 2 give "Quantity:
                    // 3.5".
                    foreach (string m in _serviceRequestDetail.PesticideApplications.Select(d => d.Material).Distinct().ToList())
                    {
                        materialSummary.Add(new TitleSubTitleModel() { Title = m, SubTitle = "Quantity: " + _serviceRequestDetail.PesticideApplications.Where(g => g.Material == m).Sum(q => q.Amount) });
                    }
                }
                return materialSummary;
            }
            set
            {
                _materialSummary = value;
                RaisePropertyChanged(() => this.MaterialSummary);
            }
        }
        /// <summary>
        /// Remain empty strings until LoadData finds at least one event time.
        /// </summary>
        string _timeIn = "";
        string _timeOut = "";
        public string TimeIn
        {
            get
            {
                return _timeIn;
            }
            set
            {
                _timeIn = value;
                RaisePropertyChanged(() => this.TimeIn);
            }
        }
        public string TimeOut
        {
            get
            {
                return _timeOut;
            }
            set
            {
                _timeOut = value;
                RaisePropertyChanged(() => this.TimeOut);
            }
        }
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                RaisePropertyChanged(() => this.Status);
            }
        }
        public ServiceOrderViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities utils)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
        }
        /// <summary>
        /// Declared async void, so the navigation caller cannot await it. Exceptions thrown outside
        /// LoadData's own catch escape to the synchronization context.
        /// </summary>
        public async void Init(ServiceRequestDetailParameter param)
        {
            _serviceRequest = param.ParentRequestId;
            Status = param.Status;
            Location = new Location()
            {
                Id = param.Id,
                Name = param.Name,
                StreetAddress1 = param.StreetAddress1,
                City = param.City,
                State = param.State,
                Zip = param.Zip,
                StoreNumber = param.StoreNumber,
                Number = param.Number
            };
            // LoadData is passed to RetryRunner.Run with a count of 3 and a tester that accepts a
            // true result. The user sees a message only when the final result is false and
            // LoadData recorded an error.
            if (!await RetryRunner.Run<bool>(3, new Runner<bool>(LoadData), new Tester<bool>(b => b)))
            {
                if (_error != "")
                {
                    ShowMomentaryNotification(_error);
                }
            }
        }
        /// <summary>
        /// Holds the most recent LoadData failure text. It is never reset on success, so it only
        /// matters when the retry run as a whole fails.
        /// </summary>
        string _error = "";
        async Task<bool> LoadData()
        {
            bool ret = false;
            try
            {
                // Closed again in both the success and the catch branch, so a failed attempt does
                // not leave "Loading..." on screen.
                ShowStickyNotification("Loading...");
                // The facility id and request id are passed here as query values and also as
                // direct arguments. The item and model type arguments choose the stored record
                // type and the returned detail type.
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("facilityId", _location.Id.ToString()),
                    new KeyValuePair<string, string>("servicerequestId", _serviceRequest.ToString())
                };
                // Assigning through the property, not the field, fires the change notifications
                // for every derived property in one step.
                ServiceRequestDetail = await _updatingRepository.GetFacilityData<ServiceRequestDetailItem, ServiceRequestDetailV2>(_location.Id, _serviceRequest.ToKey(), parameters);
                // A null EventTimes throws here and is caught, so the attempt returns false. Time
                // in is the earliest StartTime and time out the latest EndTime, formatted with the
                // culture's general short date and time pattern ("g").
                if (ServiceRequestDetail.EventTimes.Count > 0)
                {
                    TimeIn = ServiceRequestDetail.EventTimes.Min(t => t.StartTime).ToString("g");
                    TimeOut = ServiceRequestDetail.EventTimes.Max(t => t.EndTime).ToString("g");
                }
                CloseStickyNotifcation();
                ret = true;
            }
            catch (Exception ex)
            {
                CloseStickyNotifcation();
                // Keeps the outer message and adds the inner exception's message on a new line,
                // since wrapped repository errors often carry the useful detail there.
                _error = ex.Message;
                if (ex.InnerException != null)
                {
                    _error += "\r\n" + ex.InnerException.Message;
                }
            }
            return ret;
        }
        /// <summary>
        /// Write-only image bytes. Only ShowPDF reads them, passing them to ServiceReport as its
        /// first two arguments (_copeImage first).
        /// </summary>
        byte[] _rtImage;
        public byte[] RTImage
        {
            set
            {
                _rtImage = value;
            }
        }
        byte[] _copeImage;
        public byte[] DallanixImage
        {
            set
            {
                _copeImage = value;
            }
        }
        public ICommand GoBack
        {
            get
            {
                // Each get returns a fresh command; executing it closes this view model.
                return new MvxCommand(() =>
                {
                    Close(this);
                });
            }
        }
        /// <summary>
        /// Platform-specific object passed through to IPlatformUtilities.ShowPDF, so it must be set
        /// before that command runs.
        /// </summary>
        public object Context { get; set; }
        public ICommand ShowPDF
        {
            get
            {
                return new MvxCommand(() =>
                    {
                        // The report is built from the current state. Both signatures are decoded
                        // from base64 and then converted with BmpToPng; either can be null when no
                        // signature is stored.
                        var rpt = new ServiceReport(_copeImage, _rtImage, Location, null, ServiceRequestDetail, Status, _utils.BmpToPng(ClientSignature), _utils.BmpToPng(TechSignature));
                        // The PDF is generated in memory, and ToArray copies the whole buffer
                        // before it is written out under the fixed name "Service.pdf". The
                        // returned path is then handed to the platform viewer.
                        MemoryStream memoryStream = new MemoryStream();
                        rpt.Generate(memoryStream, false);
                        var path = _utils.SaveFile("Service.pdf", memoryStream.ToArray());
                        _utils.ShowPDF(Context, path, null);
                    });
            }
        }
    }
}
