/*
 * Holds a document path for a PDF screen and offers commands to close the screen, open
 * PDFDocumentViewModel, and send a PDF through the platform. Init stores the string it receives,
 * and GetDocumentPath returns it unchanged, so the path is null until Init runs. Documents,
 * SelectedDocument, PageCount and CurrentPage only store their values and raise change
 * notifications; nothing in this class fills them or calculates them.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.Mobile.Model.Document;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class PDFViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
        private IPlatformUtilities _platform;

        String _filePath;
        /// <summary>
        /// Receives the value returned by _platform.SendPDF when Send runs.
        /// </summary>
        String _tempFile;

        object context;

        /// <summary>
        /// Opaque platform object, passed unchanged to SendPDF.
        /// </summary>
        public object Context { get; set; }        
        
        LocationDocument _selectedDocument;
        public LocationDocument SelectedDocument
        {
            set
            {
                _selectedDocument = value;
                RaisePropertyChanged(() => SelectedDocument);
            }
            get { return _selectedDocument; }
        }

        List<LocationDocument> _documents;
        public List<LocationDocument> Documents
        {
            set
            {
                _documents = value;
                RaisePropertyChanged(() => Documents);
            }
            get { return _documents; }
        }

        int _pageCount;
        public int PageCount
        {
            set
            {
                _pageCount = value;
                RaisePropertyChanged(() => PageCount);
            }
            get { return _pageCount; }
        }

        int _currentPage;
        public int CurrentPage
        {
            set
            {
                _currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
            }
            get { return _currentPage; }
        }

        public event DocumentLoadedHandler DocumentLoaded;

        public PDFViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities platform)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _platform = platform;
        }

        /// <summary>
        /// Stores the navigation parameter as-is; no check is made that it names an existing file.
        /// </summary>
        public void Init(string doc)
        {
            this.doc = doc;
        }

        public string GetDocumentPath()
        {
            return this.doc;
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

        public ICommand ViewDocument
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Navigates without a parameter, so the stored path is not passed to the next
                    // view model.
                    ShowViewModel<PDFDocumentViewModel>();
                });
            }
        }  

        /// <summary>
        /// Set only by Init and read only by GetDocumentPath.
        /// </summary>
        string doc;

        public ICommand Send
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Passes Context and the name "Chart.pdf" for both string arguments, and keeps
                    // the returned value in _tempFile.
                    _tempFile = _platform.SendPDF(this.Context, "Chart.pdf", "Chart.pdf");
                });
            }
        }  
    }
}
