/*
 * Loads a location's program documents through the updating repository, filters them by a search
 * string, and fetches documents either one at a time for viewing or all together. Init must run
 * first, because it stores the _location that every repository call and command reads, and then
 * hands LoadData to RetryRunner.Run with a count of 3. Assigning Documents sorts the list newest
 * first and marks each item as downloaded when the repository already reports a local path for it.
 * DownloadAll and DownloadDocument share per-item state through _notDownloaded and
 * _fileToDownload. Failures are collected into _error or _downloadError and shown as momentary
 * notifications.
 */
using Mivoza.Pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class ProgramDocumentsViewModel : NotificationMvxViewModel
    {
        private readonly IMvxMessenger _messenger;
        private readonly IUpdatingRepository _updatingRepository;
        private readonly IPlatformUtilities _utils;
        /// <summary>
        /// Set only by Init and null until then; every repository call and command reads its Id.
        /// </summary>
        private Location _location;
        private object context;
        private DownloadableProgramDocument _selectedDocument;
        /// <summary>
        /// The setter also raises CanView because CanView is computed from the selection.
        /// </summary>
        public DownloadableProgramDocument SelectedDocument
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
        /// The full, unfiltered list, kept in newest-first order by the Documents setter.
        /// </summary>
        private List<DownloadableProgramDocument> _documents = new List<DownloadableProgramDocument>();
        /// <summary>
        /// The getter returns the stored list itself when the search is blank; otherwise it returns
        /// a new list. Every read also updates DocumentsCount, so reading the list raises a
        /// notification.
        /// </summary>
        public List<DownloadableProgramDocument> Documents {
            get 
            {
                if (string.IsNullOrWhiteSpace(SearchString))
                {
                    DocumentsCount = _documents.Count;
                    return _documents; 
                }
                // A case-insensitive substring match on DocumentType, FileName or FilePath, sorted
                // newest first. For example, the search "pdf" matches the FileName "Plan.PDF".
                var tempDocuments = _documents.Where(w =>
                                                     (
                                                         w.DocumentType.ToLower().Contains(SearchString.ToLower()) ||
                                                         w.FileName.ToLower().ToLower().Contains(SearchString.ToLower()) ||
                                                         w.FilePath.ToLower().Contains(SearchString.ToLower())
                                                     )
                    ).OrderByDescending(o => o.AddDate).ToList();
                DocumentsCount = tempDocuments.Count;
                return tempDocuments;
            }
            set 
            {             
                // Sorting here keeps the unfiltered list newest first. This needs Init to have set
                // _location, because the loop below reads _location.Id.
                _documents = value.OrderByDescending(o => o.AddDate).ToList();
                foreach (var d in _documents)
                {
                    var file = _updatingRepository.GetDocumentPath(_location.Id, d.Id, ".pdf");
                    // A non-null path from the repository means a local ".pdf" copy exists, so the
                    // item starts out flagged as downloaded.
                    d.IsDownloaded = file != null;
                }
                DocumentsCount = _documents.Count;
                RaisePropertyChanged(() => Documents);
            }
        }

        /// <summary>
        /// An empty string means no message was captured, and Init only shows a notification when
        /// this is non-empty.
        /// </summary>
        private string _error = "";
        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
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
                // Only a real change clears the selection, because the selected item may no longer
                // pass the new filter. Raising Documents makes bound lists read it again and apply
                // the filter.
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
        /// <summary>
        /// The getter ignores _canView and derives the value from SelectedDocument; the setter only
        /// raises the notification.
        /// </summary>
        public bool CanView
        {
            get { return SelectedDocument != null; }
            set
            {
                _canView = value;
                RaisePropertyChanged(() => CanView);
            }
        }

        private bool _busy;
        /// <summary>
        /// Raised and cleared around the fetch in ViewDocumentIOS.
        /// </summary>
        public bool Busy
        {
            get { return _busy; }
            set
            {
                _busy = value;
                RaisePropertyChanged(() => Busy);
            }
        }


        public ProgramDocumentsViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities utils)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
        }

        /// <summary>
        /// Async void, so callers cannot await the load. The location is stored before loading
        /// because LoadData reads it. A captured error is shown only when RetryRunner.Run reports
        /// failure.
        /// </summary>
        public async void Init(Location location)
        {
            _location = location;
            if (!await RetryRunner.Run(3, async () => await LoadData(), b => b))
            {
                if (_error != "")
                {
                    ShowMomentaryNotification(_error);
                }
            }
        }

        /// <summary>
        /// Returns true once Documents is assigned. On an exception it returns false and stores the
        /// message, with any inner message appended on a new line; for example, "Timeout" with the
        /// inner message "Socket closed" becomes "Timeout\r\nSocket closed".
        /// </summary>
        private async Task<bool> LoadData()
        {
            bool ret = false;
            try
            {
                // Concatenating with "" turns the numeric Id into a string; for example, 42
                // becomes "42".
                var parms = new List<KeyValuePair<string, string>>()
                       {
                           new KeyValuePair<string, string>("facilityId", _location.Id+""),
                       };

                // Assigning through the Documents setter, not the field, is what sorts the list
                // and sets each IsDownloaded flag.
                Documents = await _updatingRepository.GetFacilityData<TorleMex.Mobile.Shared.Data.Storage.Items.ProgramDocumentItem, List<DownloadableProgramDocument>>(_location.Id, parms);
                ret = true;
            }
            catch (Exception ex)
            {
                _error = ex.Message;
                if (ex.InnerException != null)
                {
                    _error += "\r\n" + ex.InnerException.Message;
                }
            }
            return ret;
        }

        /// <summary>
        /// Go back to document view trigger
        /// </summary>
        public ICommand GoBack { get { return new MvxCommand(() => {
            // Each read of GoBack builds a new command, and running it closes this view model.
            Close(this);
        }); } }

        /// <summary>
        /// An opaque value that is passed straight to _utils.ShowPDF.
        /// </summary>
        public object Context { get; set; }

        /// <summary>
        /// Trigger to download and show PDF
        /// </summary>
        public ICommand ViewDocument { get { return new MvxCommand(async () =>
                                                                       {
                                                                           // The selection is captured once, so the document
                                                                           // flagged below is the one that was fetched even if
                                                                           // the selection changes during the await.
                                                                           var doc = SelectedDocument;
                                                                           try
                                                                           {
                                                                           // The same facilityId, documentId and docType
                                                                           // "Program" parameters that DownloadAll and
                                                                           // ViewDocumentIOS send.
                                                                           var parms = new List<KeyValuePair<string, string>>()
                                                                           {
                                                                               new KeyValuePair<string, string>("facilityId", _location.Id+""),
                                                                               new KeyValuePair<string, string>("documentId", doc.Id+""),
                                                                               new KeyValuePair<string, string>("docType", "Program"),
                                                                           };

                                                                           var file = await _updatingRepository.GetDocument(_location.Id, doc.Id, parms);
                                                                           doc.IsDownloaded = true;
                                                                           // FilePath takes whatever ShowPDF returns for the
                                                                           // fetched file, not the repository path itself.
                                                                           FilePath = _utils.ShowPDF(Context, file, doc.FileName);
                                                                           }
                                                                           catch (Exception ex)
                                                                           {
                                                                               // Only the outer message is shown here, unlike
                                                                               // LoadData and DownloadDocument, which also append
                                                                               // the inner message.
                                                                               ShowMomentaryNotification(ex.Message);
                                                                           }
                                                                           });}}

        /// <summary>
        /// Set by DownloadAll before each call, because DownloadDocument takes no arguments and
        /// reads the current item from these two fields.
        /// </summary>
        private List<KeyValuePair<string, string>> _fileToDownload;
        private DownloadableProgramDocument _notDownloaded;
        public ICommand DownloadAll {
            get {
                return new MvxCommand(async () =>
                {
                    ShowStickyNotification("Downloading...");
                    // Reads Documents rather than _documents, so while a search is active only the
                    // matching documents are fetched, and the read also updates DocumentsCount.
                    var dwn = Documents.Where(w => w.IsNotDownloaded);
                    foreach (var d in dwn)
                    {
                        _notDownloaded = d;
                        _fileToDownload = new List<KeyValuePair<string, string>>()
                        {
                            new KeyValuePair<string, string>("facilityId", _location.Id+""),
                            new KeyValuePair<string, string>("documentId", d.Id+""),
                            new KeyValuePair<string, string>("docType", "Program"),
                        };
                        // After a failure, the loop stops only when an error message is present;
                        // with an empty _downloadError it moves on to the next document.
                        if (!await RetryRunner.Run(3, async () => await DownloadDocument(), b => b))
                        {
                            if (_downloadError != "")
                            {
                                CloseStickyNotifcation();
                                ShowMomentaryNotification(_downloadError);
                                break;
                            }
                        }
                    }
                    // Also runs after the break, so the sticky notification is always closed when
                    // the loop ends.
                    CloseStickyNotifcation();
                }
                    );
            }
        }

        private string _downloadError = "";
        /// <summary>
        /// Fetches the item held in _notDownloaded with the parameters in _fileToDownload. On
        /// success it flags the item and returns true; on an exception it stores the message, with
        /// any inner message on a new line, and returns false.
        /// </summary>
        private async Task<bool> DownloadDocument()
        {
            bool ret = false;
            try
            {
                await _updatingRepository.GetDocument(_location.Id, _notDownloaded.Id, _fileToDownload);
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
        /// Sets Busy and shows a sticky notification, then sets FilePath to the repository's file
        /// for the selected document. If the fetch throws, FilePath keeps its previous value and no
        /// message is shown.
        /// </summary>
        public ICommand ViewDocumentIOS { get { return new MvxCommand(async () =>
        {

            Busy = true;
            ShowStickyNotification("Loading...");
            try
            {
                var parms = new List<KeyValuePair<string, string>>()
                                    {
                                        new KeyValuePair<string, string>("facilityId", _location.Id+""),
                                        new KeyValuePair<string, string>("documentId", SelectedDocument.Id+""),
                                        new KeyValuePair<string, string>("docType", "Program"),
                                    };

                // Unlike ViewDocument, this path does not flag the document as downloaded and does
                // not go through ShowPDF.
                var file = await _updatingRepository.GetDocument(_location.Id, SelectedDocument.Id, parms);
                FilePath = file;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Runs whether the fetch succeeded or threw, so the sticky notification never
                // stays open; Busy is cleared after it in both cases.
                CloseStickyNotifcation();
            }
            Busy = false;
                                                                   });}}
    }
}
