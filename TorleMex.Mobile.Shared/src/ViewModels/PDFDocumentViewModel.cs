/*
 * Fetches one document's file for display and sends it through platform utilities. Init stores the
 * RTDocument. GetDocumentPath then requests the file using the document's facility id, document id
 * and type, and keeps the returned path in _filePath. Send reads _filePath, so it must follow a
 * completed GetDocumentPath, and it keeps the path returned by SendPDF so that DeleteTempFile can
 * remove that file later.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Shared.Utilities;
using System.Threading.Tasks;
using TorleMex.Mobile.Model.Document;
using System.Collections.Generic;
using TorleMex.Mobile.Shared.Data.Repository;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class PDFDocumentViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
		private IPlatformUtilities _platform;

		public event DocumentLoadedHandler DocumentLoaded;

		private String _filePath;
		private String _tempFile;

		public object Context { get; set; }
        private LocationDocument _selectedDocument;
        private List<LocationDocument> _documents;
        private int _pageCount;
        private int _currentPage;
		private RTDocument doc;

		/// <summary>
		/// SelectedDocument, Documents, PageCount and CurrentPage only store values and raise
		/// change notifications; nothing in this class reads them.
		/// </summary>
		public LocationDocument SelectedDocument
        {
            get { return _selectedDocument; }
            set
            {
                _selectedDocument = value;
                RaisePropertyChanged(() => SelectedDocument);
            }
        }

        public List<LocationDocument> Documents
        {
            get { return _documents; }
            set
            {
                _documents = value;
                RaisePropertyChanged(() => Documents);
            }
        }

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                RaisePropertyChanged(() => PageCount);
            }
        }

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
            }
        }
		public PDFDocumentViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities platform)
        {
			_updatingRepository = updatingRepository;
            _messenger = messenger;
			_platform = platform;
        }

		public void Init(RTDocument doc)
		{
			this.doc = doc;
		}

		public void DeleteTempFile()
		{
			// Does nothing until Send has run, since only Send sets _tempFile.
			if (_tempFile != null) {
				_platform.Delete (_tempFile);
			}
		}

		public async Task<string> GetDocumentPath()
		{
			// The sticky notification flag is raised before the request and lowered after it, so
			// the view shows loading text while the fetch runs.
			NotificationText = "Loading....";
			NeedsStickyNotification = true;
			// Unlike the employee screen, the docType value comes from the document itself.
			var par = new List<KeyValuePair<string, string>> { 
				new KeyValuePair<string, string> ("facilityId", doc.FacilityId.ToString ()),
				new KeyValuePair<string, string> ("documentId", doc.DocumentId.ToString ()),
				new KeyValuePair<string, string> ("docType", doc.DocumentType),
			};
			_filePath = await _updatingRepository.GetDocument(doc.FacilityId,doc.DocumentId, par);
			NeedsStickyNotification = false;
			return _filePath;
		}

        public ICommand GoBack
        {
            get { return new MvxCommand(()=>Close(this)); }
        }


        public ICommand ViewDocument
        {
            // Opens a new instance of this same view model for the stored document.
            get {return new MvxCommand(() => ShowViewModel<PDFDocumentViewModel>(doc));}
        }

		public ICommand Send
		{
			get { 
				return new MvxCommand(() => {
					// SendPDF's return value replaces any earlier temp path, so DeleteTempFile
					// only removes the latest one.
					_tempFile = _platform.SendPDF(Context, doc.FileName, _filePath);
				});
			}
		}


    }

}
