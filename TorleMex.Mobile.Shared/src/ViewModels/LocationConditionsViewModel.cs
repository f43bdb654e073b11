/*
 * Loads the site and device conditions of one location, merges them into one list, and exposes a
 * filtered, newest-first view of that list for binding. It also offers commands to open comments
 * or images for the selected condition, or to build a PDF of the listed conditions and their
 * images. Init must run first: it stores the location, starts with an empty list, and then runs
 * LoadData through RetryRunner. Reading FacilityConditions has side effects: it recomputes
 * ConditionsCount and CanShowPDF and clears SelectedCondition. Because of this, every change to
 * SearchString or ShowResolved re-filters the list and drops the selection. ShowPDF needs RTImage,
 * DallanixImage and Context to be set before it runs.
 */
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Model;
using System.Collections.Generic;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using System;
using System.Linq;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.PDF;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Shared.Data.Server;
using System.Net.Http;
using Newtonsoft.Json;
using TorleMex.Mobile.Model.V3.Mobile;
using System.Threading.Tasks;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class LocationConditionsViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;

        /// <summary>
        /// Set by Init; LoadData uses its Id for the fetch, and ShowPDF passes it to the PDF
        /// generator.
        /// </summary>
        Location _location;
        IServerCalls _serverCalls;
        /// <summary>
        /// Full, unfiltered list of site and device conditions; the FacilityConditions getter reads
        /// its Count, so that getter must not be read before Init has assigned it.
        /// </summary>
        List<FacilityCondition> _conditions;
        object context;
        /// <summary>
        /// Opaque platform object, passed unchanged to _utils.ShowPDF when the generated file is
        /// opened.
        /// </summary>
        public object Context { get; set; }

        FacilityCondition _selectedCondition;
        /// <summary>
        /// The setter also raises CanOpenComments and HasImages, because both are computed from
        /// this property and have no setters of their own.
        /// </summary>
        public FacilityCondition SelectedCondition
        {
            set
            {
                _selectedCondition = value;
                RaisePropertyChanged(() => SelectedCondition);
                RaisePropertyChanged(() => CanOpenComments);
                RaisePropertyChanged(() => HasImages);

            }
            get { return _selectedCondition; }
        }

        bool _canOpenComments;
        public bool CanOpenComments
        {
            get { return SelectedCondition != null; }
        }

        bool _hasImages;
        public bool HasImages
        {
            get { return SelectedCondition != null && SelectedCondition.HasImage; }
        }
        /// <summary>
        /// The setter stores the full list, while the getter always returns a filtered,
        /// newest-first copy, so what the view shows is never the stored list itself.
        /// </summary>
        public List<FacilityCondition> FacilityConditions
        {
            set
            {
                _conditions = value;
                // Holds the full count only until the view reads the getter, which then overwrites
                // it with the filtered count.
                ConditionsCount = _conditions.Count;
                RaisePropertyChanged(() => FacilityConditions);
            }
            get
            {
                // With no search text, only the resolved or unresolved flag filters the list.
                if (String.IsNullOrWhiteSpace(SearchString))
                {
                    ConditionsCount = _conditions.Count;
                    if (_showResolved)
                    {
                        // For example, three resolved and two open conditions with ShowResolved
                        // true give a list of 3, ConditionsCount 3 and CanShowPDF true.
                        List<FacilityCondition> list = _conditions.Where(r => r.IsResolved == true).OrderByDescending(d => d.NotedDate).ToList();
                        ConditionsCount = list.Count;
                        CanShowPDF = ConditionsCount > 0;
                        // Clearing the selection on every read means any rebind or re-filter
                        // leaves nothing selected, and it also raises CanOpenComments and
                        // HasImages.
                        SelectedCondition = null;
                        return list;
                    }

                    List<FacilityCondition> nlist = _conditions.Where(r => r.IsResolved == false).OrderByDescending(d => d.NotedDate).ToList();
                    ConditionsCount = nlist.Count;
                    CanShowPDF = ConditionsCount > 0;
                    SelectedCondition = null;
                    return nlist;
                }
                else
                {
                    // The search text and each field are lower-cased, so the match ignores case;
                    // for example, "pump" matches "Pump leak".
                    var lowerSearch = SearchString.ToLower();

                    if (_showResolved)
                    {
                        // A condition matches if the text appears in any of the Condition,
                        // SitePath or TechFullName fields, and it must still agree with the
                        // resolved flag.
                        List<FacilityCondition> listr = _conditions.Where(w => ((w.Condition.ToLower().Contains(lowerSearch) ||
                                                                              w.SitePath.ToLower().Contains(lowerSearch) ||
                                                                              w.TechFullName.ToLower().Contains(lowerSearch)
                                                                              ) && w.IsResolved == true)).OrderByDescending(o => o.NotedDate).ToList();
                        ConditionsCount = listr.Count;
                        CanShowPDF = ConditionsCount > 0;
                        SelectedCondition = null;
                        return listr;
                    }
                    // Same match as the resolved branch, but it keeps only unresolved conditions.
                    List<FacilityCondition> nlist = _conditions.Where(w => ((w.Condition.ToLower().Contains(lowerSearch) ||
                                                                              w.SitePath.ToLower().Contains(lowerSearch) ||
                                                                              w.TechFullName.ToLower().Contains(lowerSearch) 
                                                                              ) && w.IsResolved == false)).OrderByDescending(o => o.NotedDate).ToList();
                    ConditionsCount = nlist.Count;
                    CanShowPDF = ConditionsCount > 0;
                    SelectedCondition = null;
                    return nlist;
                }
            }
        }

        private int _conditionsCount;
        /// <summary>
        /// Filtered count shown to the user; the FacilityConditions getter and setter are the ones
        /// that write it.
        /// </summary>
        public int ConditionsCount 
        { 
            get 
            { 
                return _conditionsCount; 
            } 
            set 
            { 
                _conditionsCount = value; 
                RaisePropertyChanged(() => ConditionsCount); 
            } 
        }

        private string _searchString;
        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                // Skipping unchanged values avoids a re-filter that would clear the current
                // selection.
                if (_searchString != value)
                {
                    _searchString = value;
                    RaisePropertyChanged(() => SearchString);
                    // Raising FacilityConditions makes the view read the getter again, and that
                    // read applies the new search text.
                    RaisePropertyChanged(() => FacilityConditions);
                }
            }
        }

        private bool _showResolved = false;
        public bool ShowResolved
        {
            get
            {
                return _showResolved;
            }
            set
            {
                // Unlike SearchString, this setter re-filters and raises the change even when the
                // value is unchanged.
                _showResolved = value;
                SelectedCondition = null;
                RaisePropertyChanged(() => FacilityConditions);
            }
        }
        
        IPlatformUtilities _utils;

        public LocationConditionsViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities utils, IServerCalls serverCalls)
        {            
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
            _serverCalls = serverCalls;
        }

        /// <summary>
        /// Message of the last failed load; an empty string means no exception has been caught.
        /// </summary>
        String _error = "";
        /// <summary>
        /// Because it is async void, Init returns to its caller before loading finishes, and
        /// callers cannot await it or observe its failures.
        /// </summary>
        public async void Init(Location location)
        {
            _location = location;
            _conditions = new List<FacilityCondition>();            
            // Passes an attempt count of 3 and a check that accepts only true, so a false from
            // LoadData counts as a failed attempt.
            bool success = await RetryRunner.Run<bool>(3, LoadData, (b) => b == true);
            // The error is shown only if every attempt failed and at least one of them caught an
            // exception.
            if (!success && _error != "")
            {
                ShowMomentaryNotification(_error);                
            }
        }

        /// <summary>
        /// Returns true once the merged list is stored; any exception is caught and recorded in
        /// _error, and the method then returns false.
        /// </summary>
        private async Task<bool> LoadData()
        {
            bool ret = false;
            try
            {
                // A sticky "Loading..." notice stays up during both fetches and is cleared only
                // after the list has been stored.
                NotificationText = "Loading...";
                NeedsStickyNotification = true;

                // The same single facilityId parameter is reused for both repository calls.
                List<KeyValuePair<string,string>> lv = new List<KeyValuePair<string,string>>() {new KeyValuePair<string,string>("facilityId", _location.Id.ToString())};
                List< DeviceCondition > DeviceConditions = await _updatingRepository.GetFacilityData<DeviceConditionItem, List<DeviceCondition>>(_location.Id, lv);
                List<SiteCondition> SiteConditions = await _updatingRepository.GetFacilityData<SiteConditionItem, List<SiteCondition>>(_location.Id, lv);

                List<FacilityCondition> combined = new List<FacilityCondition>();
                // Site and device records are mapped onto one FacilityCondition shape, and
                // ConditionType records where each one came from. Their order here does not
                // matter, because the getter re-sorts by NotedDate.
                combined.AddRange(SiteConditions.Select((s) => new FacilityCondition() { Id = s.Id, IsResolved = s.IsResolved, FacilityId = s.FacilityId, ServiceRequestId = s.ServiceRequestId, ServiceRequestNumber = s.ServiceRequestNumber, SitePath = s.SitePath, WorkOrderId = s.WorkOrderId, TechnicianId = s.TechnicianId, TechFirstName = s.TechFirstName, TechLastName = s.TechLastName, Device = s.Device, Condition = s.Condition, Comments = s.Comments, NotedBy = s.NotedBy, NotedDate = s.NotedDate, Type = s.Type, ConditionType = "Site", HasImage=s.HasImage }).ToList());
                combined.AddRange(DeviceConditions.Select((d) => new FacilityCondition() { Id = d.Id, IsResolved = d.IsResolved, FacilityId = d.FacilityId, ServiceRequestId = d.ServiceRequestId, ServiceRequestNumber = d.ServiceRequestNumber, SitePath = d.SitePath, WorkOrderId = d.WorkOrderId, TechnicianId = d.TechnicianId, TechFirstName = d.TechFirstName, TechLastName = d.TechLastName, Device = d.Device, Condition = d.Condition, Comments = d.Comments, NotedBy = d.NotedBy, NotedDate = d.NotedDate, Type = d.Type , ConditionType = "Device", HasImage = d.HasImage }).ToList());

                // Assigning through the property raises the change notification, so the view reads
                // the filtered list.
                FacilityConditions = combined;

                NeedsStickyNotification = false;
                ret = true;
            }
            catch (Exception e)
            {
                // The inner exception's message, if any, is appended on a new line so both reasons
                // appear in the notification.
                _error = e.Message;
                if (e.InnerException != null)
                {
                    _error += "\r\n" + e.InnerException.Message;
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
                    this.Close(this);
                });
            }
        }

        /// <summary>
        /// Passes the current selection as the navigation parameter; CanOpenComments reports
        /// whether one exists.
        /// </summary>
        public ICommand ShowConditionComments
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowViewModel<ConditionCommentsViewModel>( SelectedCondition );
                });
            }
        }

        /// <summary>
        /// Like ShowConditionComments, this passes SelectedCondition as the parameter; HasImages
        /// reports whether that condition has images.
        /// </summary>
        public ICommand ShowConditionImages
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowViewModel<ConditionImagesViewModel>(SelectedCondition);
                });
            }
        }

        bool _canShowPDF;
        public bool CanShowPDF
        {
            get
            {
                return _canShowPDF;
            }
            set
            {
                _canShowPDF = value;
                RaisePropertyChanged(() => CanShowPDF);
            }
        }

        byte[] _rtImage;
        byte[] _copeImage;
        /// <summary>
        /// Builds a PDF of the currently filtered conditions and their images, saves it through the
        /// platform, and opens it. Any exception becomes a momentary notification.
        /// </summary>
        public MvxCommand ShowPDF
        {
            get
            {
                return new MvxCommand(async () =>
                {

                    // The constructor receives _copeImage first and _rtImage second.
                    ConditionImagesPDF pdf = new ConditionImagesPDF(_copeImage, _rtImage);

                    try
                    {                        
                        // need to get images source
                        String filename = "";
                        // Downloaded images, keyed by condition Id.
                        Dictionary<Guid, List<ConditionImageWithImage>> images = new Dictionary<Guid, List<ConditionImageWithImage>>();
                        // A plain HttpClient downloads each image from its Link, while the image
                        // list itself comes through _serverCalls.
                        using (HttpClient cl = new HttpClient())
                        {
                            using (System.IO.MemoryStream pdfMS = new System.IO.MemoryStream())
                            {
                                // Iterating FacilityConditions runs the getter, so only the
                                // conditions currently shown are included, and the selection is
                                // cleared.
                                foreach (FacilityCondition condition in FacilityConditions)
                                {
                                    if (condition.HasImage)
                                    {
                                        // One request per condition that has images, which returns
                                        // the image records with their Links.
                                        Uri uri = _serverCalls.BuildUri(String.Format("api/Condition/Images?conditionId={0}", condition.Id));
                                        List<ConditionImageWithImage> cimages = JsonConvert.DeserializeObject<List<ConditionImageWithImage>>(await _serverCalls.GetStringAsync(uri, HttpMethod.Get, null));
                                        foreach (ConditionImageWithImage cimage in cimages)
                                        {
                                            // Images are downloaded one at a time, and each
                                            // response body is stored in Data.
                                            var response = await cl.GetAsync(cimage.Link);
                                            cimage.Data = await response.Content.ReadAsByteArrayAsync();
                                        }

                                        // If an Id is seen again, its new images are appended only
                                        // when there is more than one; a lone extra image is not
                                        // added.
                                        if (images.ContainsKey(condition.Id))
                                        {
                                            if (cimages.Count > 1)
                                            {
                                                images[condition.Id].AddRange(cimages);
                                            }
                                        }
                                        else
                                        {
                                            images.Add(condition.Id, cimages);
                                        }
                                    }
                                }
                                // The two byte arrays given at construction come from the RTImage
                                // and DallanixImage setters, so those must be set before this
                                // command runs.
                                pdf.Generate(_location, FacilityConditions, images, pdfMS);
                                // SaveFile returns the name of the saved file, which is passed to
                                // ShowPDF.
                                filename = _utils.SaveFile("ConditionImages.pdf", pdfMS.ToArray());
                                    
                                
                            }
                        }

                        _utils.ShowPDF(Context, filename, null);
                    }
                    catch (Exception e)
                    {
                        ShowMomentaryNotification(e.Message);
                    }
                });
            }
        }

        private void ShowConditionCommentsView()
        {
            ShowViewModel<ConditionCommentsViewModel>();
        }

        /// <summary>
        /// Write-only inputs for the PDF, read when the ShowPDF command builds ConditionImagesPDF.
        /// </summary>
        public byte[] RTImage { set { _rtImage = value; } }
        public byte[] DallanixImage { set { _copeImage = value; } }
    }
}
