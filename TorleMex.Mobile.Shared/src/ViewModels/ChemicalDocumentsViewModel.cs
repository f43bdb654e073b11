/*
 * Lists the chemical documents held for one facility, optionally narrowed to one chemical code,
 * and lets the user search, view and download them. Init stores the facility and chemical code
 * from its parameter, then loads the list through LoadData inside RetryRunner.Run. The Documents
 * setter sorts the list newest first and marks which entries already have a local file, and the
 * getter applies SearchString on every read. ViewDocument, ViewDocumentIOS and DownloadAll fetch
 * files through the updating repository using the facility id, the document id and the "Chemical"
 * document type. DownloadAll passes each document to DownloadDocument through the two shared
 * fields declared just above DownloadAll.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using MvvmCross.Core.ViewModels;

#endregion

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class ChemicalDocumentsViewModel : NotificationMvxViewModel
    {
        #region Variables & Properties

        private List<DownloadableFacilityChemicalDocument> _documents = new List<DownloadableFacilityChemicalDocument>();

        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private IPlatformUtilities _utils;
        /// <summary>
        /// Starts empty so that Init shows a notification only after LoadData has stored an
        /// exception message here.
        /// </summary>
        private string _error = "";
        private string _downloadError = "";

        private Location _location;

        private DownloadableFacilityChemicalDocument _selectedDocument;

        /// <summary>
        /// Setting this also raises CanView, whose getter is computed from this property.
        /// </summary>
        public DownloadableFacilityChemicalDocument SelectedDocument
        {
            get { return _selectedDocument; }
            set
            {
                _selectedDocument = value;

                RaisePropertyChanged(() => SelectedDocument);
                RaisePropertyChanged(() => CanView);
            }
        }

        /// <summary>
        /// Reading this property also updates DocumentsCount, so the count always matches the list
        /// the view last read.
        /// </summary>
        public List<DownloadableFacilityChemicalDocument> Documents
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SearchString))
                {
                    DocumentsCount = _documents.Count;
                    return _documents;
                }
                else
                {
                    // Case-insensitive substring match on chemical name, file name or EPA, sorted
                    // newest first; for example, "acet" matches a ChemicalName of "Acetone".
                    var docs = _documents.Where(w =>
                                                w.ChemicalName.ToLower().Contains(SearchString.ToLower())
                                                || w.FileName.ToLower().ToLower().Contains(SearchString.ToLower())
                                                || w.EPA.ToLower().Contains(SearchString.ToLower()))
                                                .OrderByDescending(o => o.DocumentDate).ToList();
                    DocumentsCount = docs.Count;
                    return docs;
                }

            }
            set
            {
                // OrderByDescending is a stable sort, so documents that share a date keep the
                // chemical-name order that LoadData applied.
                _documents = value.OrderByDescending(o => o.DocumentDate).ToList();

                foreach(var d in _documents)
                {
                    // Needs _location, which Init sets before LoadData runs; a non-null local path
                    // marks the document as already downloaded.
                    var path = _updatingRepository.GetDocumentPath(_location.Id, d.Id, ".pdf");
                    d.IsDownloaded = path != null;
                }

                DocumentsCount = _documents.Count;

                RaisePropertyChanged(() => Documents);
            }
        }

        private string _filePath;
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
                RaisePropertyChanged(() => FilePath);
            }
        }

        private string _searchString;
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                // Only a changed value clears the selection and asks the view to re-read
                // Documents, which is then filtered by the new text.
                if (_searchString != value)
                {
                    _searchString = value;
                    SelectedDocument = null;
                    RaisePropertyChanged(() => SearchString);
                    RaisePropertyChanged(() => Documents);
                }
            }
        }

        private int _documentsCount;
        public int DocumentsCount
        {
            get { return _documentsCount; }
            set
            {
                _documentsCount = value;
                RaisePropertyChanged(() => DocumentsCount);
            }
        }

        private bool _canView;
        public bool CanView
        {
            // Computed from SelectedDocument, so a value set through the setter does not change
            // what the getter returns.
            get { return SelectedDocument != null; }
            set
            {
                _canView = value;
                RaisePropertyChanged(() => CanView);
            }
        }

        private bool _busy;
        public bool Busy
        {
            get { return _busy; }
            set
            {
                _busy = value;
                RaisePropertyChanged(() => Busy);
            }
        }

        private int _chemicalCode;

        private object context;

        /// <summary>
        /// Passed to the platform's ShowPDF call by ViewDocument.
        /// </summary>
        public object Context { get; set; }

        #endregion



        public ChemicalDocumentsViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities utils)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            this._utils = utils;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; the sticky notification stays open
        /// until the load attempts finish.
        /// </summary>
        public async void Init(ChemicalDocumentParameter param)
        {
            _chemicalCode = param.ChemicalCode;
            _location = new Location()
            {
                Id = param.LocationId
            };

            ShowStickyNotification("Loading documents...");

            
            // The predicate returns the boolean result unchanged, so a true from LoadData counts
            // as success.
            var results = await RetryRunner.Run<bool>(3, LoadData, (b) =>
            {
                return b;
            });

            CloseStickyNotifcation();

            if(results == false)
            {
                if (_error != "")
                {
                    ShowMomentaryNotification(_error);
                }
            }


        }

        /// <summary>
        /// Returns false instead of throwing, leaving the error text in _error for Init to display.
        /// </summary>
        private async Task<bool> LoadData()
        {
            bool ret = false;

            try
            {
                var param = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("facilityId", _location.Id.ToString())
                };

                // Both branches fetch the same facility data; a positive chemical code keeps only
                // documents with that ChemicalId.
                if (_chemicalCode > 0)
                {
                    var docs = await _updatingRepository.GetFacilityData<FacilityChemicalDocumentItem, List<DownloadableFacilityChemicalDocument>>(_location.Id, param);

                    Documents = docs.Where(d => d.ChemicalId == _chemicalCode).OrderBy(n => n.ChemicalName).ToList();
                }
                else
                {
                    var docs = await _updatingRepository.GetFacilityData<FacilityChemicalDocumentItem, List<DownloadableFacilityChemicalDocument>>(_location.Id, param);

                    Documents = docs.OrderBy(n => n.ChemicalName).ToList();
                }
                

                ret = true;


            }
            catch (Exception ex)
            {
                _error = ex.Message;

                if (ex.InnerException != null)
                {
                    // The inner exception's message is appended on a new line so both causes
                    // appear in one notification.
                    _error += "\r\n" + ex.InnerException.Message;
                }
            }

            return ret;
        }

        #region Commands

        public ICommand GoBack
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(() =>Close(this));
            }
        }
   
        public ICommand ViewDocument
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(async () =>
                {
                    // Captured once so that a selection change during the awaited download does
                    // not switch which document gets shown.
                    var doc = SelectedDocument;
                    try
                    {
                        var param = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("facilityId", _location.Id.ToString()),
                            new KeyValuePair<string, string>("documentId", doc.Id.ToString()),
                            new KeyValuePair<string, string>("docType", "Chemical")
                        };


                        var path = await _updatingRepository.GetDocument(_location.Id, doc.Id, param);
                        // Marked as downloaded before ShowPDF runs, so the flag stays set even if
                        // displaying the file throws.
                        doc.IsDownloaded = true;

                        FilePath = _utils.ShowPDF(Context, path, doc.FileName);
                    }
                    catch (Exception ex)
                    {
                        ShowMomentaryNotification(ex.Message);
                    }

                });
            }
        }

        /// <summary>
        /// Shared state for DownloadDocument, which takes no arguments; DownloadAll sets both
        /// fields before each retry run.
        /// </summary>
        List<KeyValuePair<string, string>> _fileToDownload = null;
        DownloadableFacilityChemicalDocument _notDownloaded = null;

        public ICommand DownloadAll
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(async () =>
                {
                    ShowStickyNotification("Downloading...");

                    // Reads Documents, so while a search is active only the matching documents
                    // that are not yet downloaded are fetched.
                    var all = Documents.Where((w) => w.IsNotDownloaded);
                    foreach (var doc in all)
                    {
                        _notDownloaded = doc;

                        _fileToDownload = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("facilityId", _location.Id.ToString()),
                            new KeyValuePair<string, string>("documentId", doc.Id.ToString()),
                            new KeyValuePair<string, string>("docType", "Chemical")
                        };


                        var results = await RetryRunner.Run<bool>(3, DownloadDocument, (b) =>
                        {
                            return b;
                        });

                        // The loop stops at the first document that fails with a recorded error;
                        // the sticky notification is closed first so the error message can appear.
                        if (results == false)
                        {
                            if (_downloadError != "")
                            {
                                CloseStickyNotifcation();
                                ShowMomentaryNotification(_downloadError);
                                break;
                            }
                        }
                    }


                    CloseStickyNotifcation();
                });
            }
        }

        /// <summary>
        /// Works on whichever document _notDownloaded and _fileToDownload hold at call time, and
        /// stores any failure text in _downloadError.
        /// </summary>
        private async Task<bool> DownloadDocument()
        {
            bool ret = false;

            try
            {
                var path = await _updatingRepository.GetDocument(_location.Id, _notDownloaded.Id, _fileToDownload);
                _notDownloaded.IsDownloaded = true;
                ret = true;
            }
            catch (Exception ex)
            {
                _downloadError = ex.Message;

                if (ex.InnerException != null)
                {
                    _downloadError += "\r\n" + ex.InnerException.Message;
                }
            }

            return ret;
        }

        /// <summary>
        /// Unlike ViewDocument, this only stores the fetched path in FilePath and does not open the
        /// file itself.
        /// </summary>
        public ICommand ViewDocumentIOS
        {
            get
            {
                return new MvvmCross.Core.ViewModels.MvxCommand(async () =>
                {
                    Busy = true;
                    ShowStickyNotification("Loading...");

                    try
                    {
                        var param = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("facilityId", _location.Id.ToString()),
                            new KeyValuePair<string, string>("documentId", SelectedDocument.Id.ToString()),
                            new KeyValuePair<string, string>("docType", "Chemical")
                        };

                        var path = await _updatingRepository.GetDocument(_location.Id, SelectedDocument.Id, param);
                        FilePath = path;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        CloseStickyNotifcation();
                    }

                    Busy = false;
                });
            }
        }
        #endregion
  
    }
}
