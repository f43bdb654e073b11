/*
 * Loads one facility's quality-assessment documents through the repository, marks which are stored
 * offline, and shows them through a search filter, newest first by Date. Init must run first,
 * because the Documents setter and every command read _location. Init retries LoadData, which
 * assigns Documents. That assignment sorts the list and sets each entry's IsDownloaded.
 * ViewDocument and ViewDocumentIOS fetch the selected PDF. DownloadAll passes one document at a
 * time to DownloadDocument through the _notDownloaded and _fileToDownload fields. Failures are
 * kept as text in _error or _downloadError and shown as notifications.
 */
using Mivoza.Pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared.ViewModels
{
    /// <summary>
    /// Same flow as the program documents screen, for quality-assessment documents, sorted by Date
    /// and requested with docType "Location".
    /// </summary>
    public class QAAssesmentDocumentsViewModel : NotificationMvxViewModel
    {
        private readonly IMvxMessenger _messenger;
        private readonly IUpdatingRepository _updatingRepository;
        private readonly IPlatformUtilities _utils;
        /// <summary>
        /// Set by Init. The Documents setter and every command read it to build the facilityId
        /// parameter.
        /// </summary>
        private Location _location;
        private object context;

        private DownloadableLocationDocument _selectedDocument;
        public DownloadableLocationDocument SelectedDocument
        {
            get { return _selectedDocument; }
            set
            {
                _selectedDocument = value;
                RaisePropertyChanged(() => SelectedDocument);
                // CanView is computed from the selection, so it is raised here for bound controls
                // to refresh their enabled state.
                RaisePropertyChanged(() => CanView);
            }
        }

        /// <summary>
        /// Holds the full list, sorted newest first by Date. The getter never changes it and only
        /// builds filtered copies from it.
        /// </summary>
        private List<DownloadableLocationDocument> _documents = new List<DownloadableLocationDocument>();
        public List<DownloadableLocationDocument> Documents
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SearchString))
                {
                    // With no search text, the stored list itself is returned, not a copy, so
                    // DownloadAll enumerates this same list.
                    DocumentsCount = _documents.Count;
                    return _documents;
                }
                // Matches on file name or name, ignoring case; results are newest first by Date.
                var tempDocuments = _documents.Where(w =>
                                                     (
                                                         w.FileName.ToLower().Contains(SearchString.ToLower()) ||
                                                         w.Name.ToLower().ToLower().Contains(SearchString.ToLower())
                                                     )).OrderByDescending(o => o.Date).ToList();
                // Every read sets DocumentsCount. For example, with a search of "fire" and one
                // document named "fire_plan.pdf" out of three, DocumentsCount becomes 1.
                DocumentsCount = tempDocuments.Count;
                return tempDocuments;
            }
            set
            {
                // Sorted once on assignment; the offline flags are refreshed from the repository
                // paths below.
                _documents = value.OrderByDescending(o => o.Date).ToList();
                foreach (var d in _documents)
                {
                    // A null path from the repository means the document is not stored offline.
                    var file = _updatingRepository.GetDocumentPath(_location.Id, d.Id, ".pdf");
                    d.IsDownloaded = file != null;
                }
                // The count is set here as well, so it is right even before the list is first
                // read.
                DocumentsCount = _documents.Count;
                RaisePropertyChanged(() => Documents);
            }
        }

        /// <summary>
        /// Only LoadData's catch block writes this. It starts empty, and Init shows it only when no
        /// attempt succeeds.
        /// </summary>
        private string _error = "";
        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                // ViewDocument assigns ShowPDF's return value here, and ViewDocumentIOS assigns
                // the fetched path. The raised change lets the view react to a new path.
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
                // Setting the same text again neither clears the selection nor raises a refilter.
                if (_searchString != value)
                {
                    _searchString = value;
                    // Drops the selection so a document hidden by the new filter cannot still be
                    // opened.
                    SelectedDocument = null;
                    RaisePropertyChanged(() => SearchString);
                    // Documents is computed from SearchString, so it is raised again for the bound
                    // list to refilter.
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
            // Computed from SelectedDocument alone. The getter does not read _canView.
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
            // Only ViewDocumentIOS sets this, around its fetch.
            get { return _busy; }
            set
            {
                _busy = value;
                RaisePropertyChanged(() => Busy);
            }
        }


        /// <summary>
        /// Only stores the services. Nothing loads until Init supplies the location.
        /// </summary>
        public QAAssesmentDocumentsViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities utils)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
        }

        /// <summary>
        /// async void: the caller cannot await it, and load errors surface only as a notification.
        /// </summary>
        public async void Init(Location location)
        {
            _location = location;
            // Up to 3 attempts; the message from the last failed one is shown.
            if (!await RetryRunner.Run(3, async () => await LoadData(), b => b))
            {
                // A notification appears only if some failed attempt recorded a message.
                if (_error != "")
                {
                    ShowMomentaryNotification(_error);
                }
            }
            // Clearing the selection after loading keeps CanView false until the user picks a
            // document.
            SelectedDocument = null;
        }
        private async Task<bool> LoadData()
        {
            bool ret = false;
            try
            {
                // The location id is sent as text, so Id 42 becomes "42".
                var parms = new List<KeyValuePair<string, string>>()
                       {
                           new KeyValuePair<string, string>("facilityId", _location.Id+""),
                       };

                // Assigning through the setter sorts the result by Date and refreshes each entry's
                // IsDownloaded from the stored paths.
                Documents = await _updatingRepository.GetFacilityData<TorleMex.Mobile.Shared.Data.Storage.Items.LocationDocumentItem, List<DownloadableLocationDocument>>(_location.Id, parms);

                // Reached only when the fetch and the setter both finish without throwing.
                ret = true;
            }
            catch (Exception ex)
            {
                _error = ex.Message;
                if (ex.InnerException != null)
                {
                    // The inner message goes on its own line under the outer one.
                    _error += "\r\n" + ex.InnerException.Message;
                }
            }
            return ret;
        }
        /// <summary>
        /// Go back trigger
        /// </summary>
        public ICommand GoBack
        {
            get
            {
                // Every read of the property builds a new command instance.
                return new MvxCommand(() =>
                {
                    Close(this);
                });
            }
        }
        public object Context { get; set; }


        /// <summary>
        /// Trigger to download and show PDF
        /// </summary>
        public ICommand ViewDocument
        {
            get
            {
                return new MvxCommand(async () =>
                {


                    // The selection is captured before the await, so a change to SelectedDocument
                    // during the fetch does not alter which document is marked and shown. With no
                    // selection, doc.Id throws inside the try, and the message is shown.
                    var doc = SelectedDocument;
                    try
                    {
                        var parms = new List<KeyValuePair<string, string>>()
                                    {
                                        new KeyValuePair<string, string>("facilityId", _location.Id+""),
                                        new KeyValuePair<string, string>("documentId", doc.Id+""),
                                        new KeyValuePair<string, string>("docType", "Location"),
                                    };

                        var file = await _updatingRepository.GetDocument(_location.Id, doc.Id, parms);
                        // Marked as offline so a later DownloadAll skips it.
                        doc.IsDownloaded = true;
                        // ShowPDF gets the view's Context, the fetched file and the display name,
                        // and its result becomes FilePath.
                        FilePath = _utils.ShowPDF(Context, file, doc.FileName);
                    }
                    catch (Exception ex)
                    {
                        ShowMomentaryNotification(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// These two fields carry the current document into DownloadDocument, which takes no
        /// parameters.
        /// </summary>
        private List<KeyValuePair<string, string>> _fileToDownload;
        private DownloadableLocationDocument _notDownloaded;
        public ICommand DownloadAll
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // The sticky notice stays until it is closed. It is closed whether the loop
                    // breaks or finishes.
                    ShowStickyNotification("Downloading...");
                    // Lazy query over the filtered Documents; only visible, missing documents are
                    // fetched.
                    var dwn = Documents.Where(w => w.IsNotDownloaded);
                    foreach (var d in dwn)
                    {
                        // DownloadDocument reads these fields, so they are set before each retry
                        // run.
                        _notDownloaded = d;
                        _fileToDownload = new List<KeyValuePair<string, string>>()
                        {
                            new KeyValuePair<string, string>("facilityId", _location.Id+""),
                            new KeyValuePair<string, string>("documentId", d.Id+""),
                            new KeyValuePair<string, string>("docType", "Location"),
                        };
                        // Up to 3 attempts per document. The predicate b => b counts a true result
                        // as success.
                        if (!await RetryRunner.Run(3, async () => await DownloadDocument(), b => b))
                        {
                            // The first document that fails after all retries ends the batch, with
                            // its error shown.
                            if (_downloadError != "")
                            {
                                // The sticky notice is closed before the error appears, so the two
                                // do not overlap.
                                CloseStickyNotifcation();
                                ShowMomentaryNotification(_downloadError);
                                break;
                            }
                        }
                    }
                    // Reached both after the loop finishes and after a break.
                    CloseStickyNotifcation();
                }
                    );
            }
        }

        private string _downloadError = "";
        /// <summary>
        /// Catches everything and returns false so RetryRunner can retry; keeps the last error
        /// text.
        /// </summary>
        private async Task<bool> DownloadDocument()
        {
            bool ret = false;
            try
            {
                // The returned path is not kept here. Only the document's flag changes.
                await _updatingRepository.GetDocument(_location.Id, _notDownloaded.Id, _fileToDownload);
                // Set only after GetDocument completes without throwing, so a failed attempt
                // leaves the document eligible for the next retry.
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

        public ICommand ViewDocumentIOS
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // Busy brackets the fetch; FilePath is set only on success, for the view to
                    // open.
                    Busy = true;
                    ShowStickyNotification("Loading...");
                    try
                    {
                        // SelectedDocument is read directly at each use rather than captured
                        // first.
                        var parms = new List<KeyValuePair<string, string>>()
                                    {
                                        new KeyValuePair<string, string>("facilityId", _location.Id+""),
                                        new KeyValuePair<string, string>("documentId", SelectedDocument.Id+""),
                                        new KeyValuePair<string, string>("docType", "Location"),
                                    };

                        var file = await _updatingRepository.GetDocument(_location.Id, SelectedDocument.Id, parms);
                        // The repository path is assigned without ShowPDF, unlike in ViewDocument.
                        FilePath = file;
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // Runs after success or failure, so the "Loading..." notice always closes.
                        // A failed fetch leaves FilePath as it was and shows no message.
                        CloseStickyNotifcation();
                    }
                    // Reached after success or a caught exception, so Busy returns to false either
                    // way.
                    Busy = false;
                });
            }
        }
    }
}
