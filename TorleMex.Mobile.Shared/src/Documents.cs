/*
 * Wraps five model document types with an IsDownloaded flag that raises PropertyChanged, so views
 * can bind to whether a document's file is on the device. Each wrapper has identical members: a
 * backing field, a settable IsDownloaded, a read-only IsNotDownloaded computed from it, and the
 * event. Only the base class differs. The flag is plain state set from outside and is never
 * persisted here.
 */
using System.ComponentModel;
using TorleMex.Mobile.Model.Document;

namespace TorleMex.Mobile.Shared
{
    public class DownloadableLocationDocument : LocationDocument, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to false, so a new document starts as not downloaded.
        /// </summary>
        private bool _isDownloaded;
        
        public DownloadableLocationDocument() : base(){ }

        public bool IsDownloaded {
            get{
                return this._isDownloaded;
            }
            // Raises both names on every set, even when the value is unchanged. IsNotDownloaded
            // has no setter and no field, so its change must be reported from here.
            set
            {
                this._isDownloaded = value;
                // With no subscribers the value is still stored, just without notification.
                if(this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsDownloaded"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsNotDownloaded"));
                }
            }
        }

        /// <summary>
        /// Computed on each read, so it can never disagree with IsDownloaded.
        /// </summary>
        public bool IsNotDownloaded
        {
            get
            {
                return !this.IsDownloaded;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Same flag, and like DownloadableLocationDocument it is built on LocationDocument.
    /// </summary>
    public class DownloadableQAAssesmentDocument : LocationDocument, INotifyPropertyChanged
    {
        private bool _isDownloaded;
        
        public DownloadableQAAssesmentDocument() : base() { }
        
        public bool IsDownloaded {
            get{
                return this._isDownloaded;
            }
            set
            {
                this._isDownloaded = value;
                if(this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsDownloaded"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsNotDownloaded"));
                }
            }
        }

        public bool IsNotDownloaded
        {
            get
            {
                return !this.IsDownloaded;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Same flag over ProgramDocument.
    /// </summary>
    public class DownloadableProgramDocument : ProgramDocument, INotifyPropertyChanged
    {
        private bool _isDownloaded;
        
        public DownloadableProgramDocument() : base(){}

        public bool IsDownloaded {
            get{
                return this._isDownloaded;
            }
            set
            {
                this._isDownloaded = value;
                if(this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsDownloaded"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsNotDownloaded"));
                }
            }
        }

        public bool IsNotDownloaded
        {
            get
            {
                return !this.IsDownloaded;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }


        /// <summary>
        /// Same flag over EmployeeDocument.
        /// </summary>
        public class DownloadableEmployeeDocument : EmployeeDocument, INotifyPropertyChanged
    {
        private bool _isDownloaded;
        
        public DownloadableEmployeeDocument() : base(){ }

        public bool IsDownloaded {
            get{
                return this._isDownloaded;
            }
            set
            {
                this._isDownloaded = value;
                if(this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsDownloaded"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsNotDownloaded"));
                }
            }
        }

        public bool IsNotDownloaded
        {
            get
            {
                return !this.IsDownloaded;
            }
        } 

        public event PropertyChangedEventHandler PropertyChanged;
    }

        /// <summary>
        /// Same flag over FacilityChemicalDocument.
        /// </summary>
        public class DownloadableFacilityChemicalDocument : FacilityChemicalDocument, INotifyPropertyChanged
    {
        private bool _isDownloaded;
        
        public DownloadableFacilityChemicalDocument() : base(){ }

        public bool IsDownloaded {
            get{
                return this._isDownloaded;
            }
            set
            {
                this._isDownloaded = value;
                if(this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsDownloaded"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsNotDownloaded"));
                }
            }
        }

        public bool IsNotDownloaded
        {
            get
            {
                return !this.IsDownloaded;
            }
        } 

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
