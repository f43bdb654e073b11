/*
 * Lists the employee documents of one location, filters them by a search string, and fetches their
 * PDFs one at a time or in bulk through IUpdatingRepository. Init stores the location and then
 * loads the list, so _location must be set before the Documents setter or any command runs. The
 * Documents getter filters on every read and updates DocumentsCount as a side effect. Bulk
 * download passes the current document and its request parameters to DownloadDocument through the
 * _notDownloaded and _fileToDownload fields, because RetryRunner.Run is handed a parameterless
 * method.
 */
using TorleMex.PDF;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Document;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
namespace TorleMex.Mobile.Shared.ViewModels
{
	public class EmployeeDocumentsViewModel : NotificationMvxViewModel
	{
		private IMvxMessenger _messenger;
		private IUpdatingRepository _updatingRepository;
		private IPlatformUtilities _utils;
		private Location _location;
		private DownloadableEmployeeDocument _selectedDocument;
		private string _filePath;
		private string _searchString;
		private int _documentsCount;
		private bool _canView;
		private bool _busy;
		/// <summary>
		/// Kept sorted newest first by AddDate; the setter replaces it and the getter only filters
		/// it.
		/// </summary>
		private List<DownloadableEmployeeDocument> _documents = new List<DownloadableEmployeeDocument>();

		/// <summary>
		/// Hold the last failure text from LoadData and DownloadDocument; an empty string means
		/// there is no message to show.
		/// </summary>
		private String _error = "";
		private String _downloadError = "";
		
		public DownloadableEmployeeDocument SelectedDocument
		{
			get { return _selectedDocument; }
			set
			{
				_selectedDocument = value;
				
				RaisePropertyChanged(() => SelectedDocument);
				// CanView is computed from the selection, so it is raised together with
				// SelectedDocument to keep bound views in step.
				RaisePropertyChanged(() => CanView);
			}
		}


		public List<DownloadableEmployeeDocument> Documents
		{
			get 
			{
				// An empty or whitespace search returns the stored list itself, counting all
				// documents.
				if (String.IsNullOrWhiteSpace (SearchString)) {
					DocumentsCount = _documents.Count;
					return _documents;
				} else {
					// Case-insensitive substring match on technician name, file name or
					// description, returned newest first; e.g. searching "smi" keeps a document
					// whose TechnicianName is "Smith".
					var ret = _documents.Where (w => w.TechnicianName.ToLower ().Contains (SearchString.ToLower ()) || w.FileName.ToLower ().ToLower ().Contains (SearchString.ToLower ()) || w.Description.ToLower ().Contains (SearchString.ToLower())).OrderByDescending (o => o.AddDate).ToList ();
					// Reading Documents therefore also raises DocumentsCount, so the shown count
					// matches the last filtered list.
					DocumentsCount = ret.Count;
					return ret;
				}
			}
			set 
			{
				_documents = value.OrderByDescending (o => o.AddDate).ToList();
				foreach (var d in _documents) {
					// A non-null local path from the repository marks the document as already
					// downloaded; this needs _location, which Init sets before loading.
					var file = _updatingRepository.GetDocumentPath(_location.Id,d.Id,".pdf");
					if(file!=null)
						d.IsDownloaded = true;
					else
						d.IsDownloaded = false;
				}

				DocumentsCount = _documents.Count;
				RaisePropertyChanged (() => Documents);
			}
		}

		public string FilePath
		{
			get { return _filePath; }
			set
			{
				_filePath = value;
				RaisePropertyChanged(() => FilePath);
			}
		}


		public string SearchString
		{
			get { return _searchString; }
			set
			{
				if (_searchString != value)
				{
					_searchString = value;
					// The selection is cleared because it may not be in the new filtered list;
					// raising Documents makes bound views re-read the getter and refilter.
					SelectedDocument = null;
					RaisePropertyChanged(() => SearchString);
					RaisePropertyChanged(() => Documents);
				}
			}
		}

		public int DocumentsCount
		{
			get { return _documentsCount; }
			set
			{
				_documentsCount = value;
				RaisePropertyChanged(() => DocumentsCount);
			}
		}


		public bool CanView
		{
			get { return SelectedDocument != null; }
			set
			{
				_canView = value;
				RaisePropertyChanged(() => CanView);
			}
		}

		public bool Busy
		{
			get { return _busy; }
			set
			{
				_busy = value;
				RaisePropertyChanged(() => Busy);
			}
		}

		public EmployeeDocumentsViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository,
			IPlatformUtilities utils)
		{
			_updatingRepository = updatingRepository;
			_messenger = messenger;
			_utils = utils;
		}

		public async void Init(Location location)
		{
			_location = location;

			// LoadData is handed to RetryRunner.Run with 3 and an identity predicate on its bool
			// result; only a final false with a recorded error shows a notification.
			if (await RetryRunner.Run(3, LoadData, b => b) == false) {
				if (_error != "")
					ShowMomentaryNotification (_error);
			}

		}

		private async Task<bool> LoadData()
		{
			var ret = false;
			try {
				var par = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string> ("facilityId", _location.Id.ToString ()) };
				// Assigning through the property sorts the result and marks which items are
				// already downloaded.
				Documents = await _updatingRepository.GetFacilityData<EmployeeDocumentItem, List<DownloadableEmployeeDocument>> (_location.Id, par);
				ret = true;
			} catch(Exception ex) {
				// The inner exception message, if any, is appended on a new line so the
				// notification shows both.
				_error = ex.Message;
				if(ex.InnerException != null)
					_error += "\r\n"+ ex.InnerException.Message;


			}
			return ret;
		}

		

		public ICommand GoBack
		{
			get { return new MvxCommand(()=> Close(this)); }
		}

        /// <summary>
        /// Handed unchanged to _utils.ShowPDF by ViewDocument.
        /// </summary>
        public object Context { get; set; }

        public ICommand ViewDocument
        {
			get
			{
				return new MvxCommand(async () =>
				{
					// The selection is captured once, so a change during the await cannot switch
					// which document is marked and shown.
					var doc = SelectedDocument;
					try {
					var par = new List<KeyValuePair<string, string>> { 
						new KeyValuePair<string, string> ("facilityId", _location.Id.ToString ()),
						new KeyValuePair<string, string> ("documentId", doc.Id.ToString ()),
						new KeyValuePair<string, string> ("docType", "Employee"),
					};
					var file = await _updatingRepository.GetDocument(_location.Id, doc.Id, par);
					doc.IsDownloaded = true;
					// FilePath receives whatever ShowPDF returns for the fetched file.
					FilePath = _utils.ShowPDF(Context, file, doc.FileName);
					} catch (Exception ex) {
						ShowMomentaryNotification (ex.Message);
					}
				});
			}
        }

        public ICommand DownloadAll
        {
			get
			{
				return new MvxCommand (async () => {
					ShowStickyNotification("Downloading...");
					// Reads the filtered Documents, so only documents matching the current search
					// are downloaded; the Where is evaluated lazily as the loop runs.
					var notDownloaded = Documents.Where(w=>w.IsNotDownloaded);
                    foreach (var d in notDownloaded) {
                        // DownloadDocument reads these two fields, so they must be set before each
                        // RetryRunner.Run call.
                        _notDownloaded = d;
                        _fileToDownload = new List<KeyValuePair<string, string>> { 
                            new KeyValuePair<string, string> ("facilityId", _location.Id.ToString ()),
                            new KeyValuePair<string, string> ("documentId", d.Id.ToString ()),
                            new KeyValuePair<string, string> ("docType", "Employee"),
                        };
                        // The loop stops at the first document whose run fails with a recorded
                        // error; e.g. with five pending documents and the third failing, the first
                        // two stay downloaded and the last two are skipped.
                        if (await RetryRunner.Run(3, DownloadDocument, b => b) == false) {
                            if (_downloadError != "") {
                                CloseStickyNotifcation ();
                                ShowMomentaryNotification (_downloadError);
                                break;
                            }
                        }
                    }
                    CloseStickyNotifcation();
				});
			}
        }
		private List<KeyValuePair<string, string>> _fileToDownload;
		private DownloadableEmployeeDocument _notDownloaded;

		private async Task<bool> DownloadDocument()
		{
			var ret = false;
			try {
				// The returned path is not kept; only the IsDownloaded flag changes.
				var file = await _updatingRepository.GetDocument (_location.Id, _notDownloaded.Id, _fileToDownload);
				_notDownloaded.IsDownloaded = true;
				ret = true;
			} catch(Exception ex) {
				_downloadError = ex.Message;
				if(ex.InnerException != null)
					_downloadError += "\r\n"+ ex.InnerException.Message;


			}
			return ret;
		}

        public ICommand ViewDocumentIOS
        {
			get
			{
				return new MvxCommand(async () =>
				{
					// Unlike ViewDocument, this fetches the file and sets FilePath to the returned
					// path rather than calling ShowPDF.
					Busy = true;
					ShowStickyNotification("Loading...");
					try
					{
						var par = new List<KeyValuePair<string, string>> { 
							new KeyValuePair<string, string> ("facilityId", _location.Id.ToString ()),
							new KeyValuePair<string, string> ("documentId", SelectedDocument.Id.ToString ()),
							new KeyValuePair<string, string> ("docType", "Employee"),
						};
						var file = await _updatingRepository.GetDocument(_location.Id, SelectedDocument.Id, par);
						FilePath = file;
					}
					catch (Exception)
					{

					}
					finally
					{
						// Runs whether or not the fetch failed; a failure leaves FilePath
						// unchanged and shows no message.
						CloseStickyNotifcation();
					}
					// Set after the try, so Busy returns to false even when the fetch throws.
					Busy = false;
				});
			}
        }
    }
}
