/*
 * Lets the user pick an audit type and create an audit of that type for a facility. Init stores
 * the location and loads the user's audit types, and CellViewData turns them into title/subtitle
 * rows. Either SelectedAuditType or AndroidSelectedAuditType holds the pick, and CanAdd becomes
 * true once one of them is set. The AddAudit command authorizes first, then TryAddAudit runs
 * AddData through RetryRunner while a sticky notification shows. AddData asks the server for the
 * new audit and appends it to the facility's locally stored audit list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System.Windows.Input;
using System;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.TableView;
using Tuple =  System.Tuple;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.Mobile.Model.Audit;


namespace TorleMex.Mobile.Shared
{
    [ExcludeFromCodeCoverage]
    public class AddAuditViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private Location _location;
		
		private List<TitleSubTitleModel> _cellViewData;

        private List<AuditType> _auditTypes;
        private AuditType _androidSelectedAuditType;
        private TitleSubTitleModel _selectedAuditType;

		/// <summary>
		/// Each read builds a new list from _auditTypes, copying Id, Name and Description into
		/// ObjectId, Title and SubTitle. Before any audit types are loaded, it returns an empty
		/// list rather than null.
		/// </summary>
		public List<TitleSubTitleModel> CellViewData {
		    get {
		        var items = new List<TitleSubTitleModel>();

		        if (_auditTypes != null) {
                    foreach (var tilte in _auditTypes)
                        items.Add(new TitleSubTitleModel() { ObjectId = tilte.Id, Title = tilte.Name,SubTitle = tilte.Description });
		        }

		        return items;
		    }
		    set
		    {
		        _cellViewData = value;
		    }
        }

        public List<AuditType> AuditTypes
        {
            get { return _auditTypes; }
            set
            {
                _auditTypes = value;
                RaisePropertyChanged(() => AuditTypes);
                // CellViewData is derived from the audit types, so raising it here is what
                // refreshes the rows bound to it.
                RaisePropertyChanged(() => CellViewData);
            }
        }

        public AuditType AndroidSelectedAuditType {
            get { return _androidSelectedAuditType; }
            set
            {
                _androidSelectedAuditType = value;
                RaisePropertyChanged(() => CanAdd);
            }
        }

        public TitleSubTitleModel SelectedAuditType {
            get { return _selectedAuditType; }
            set
            {
                _selectedAuditType = value;
                RaisePropertyChanged(() => CanAdd);
            }
        }

		private bool _canAdd;
		/// <summary>
		/// CanAdd is computed from the two selection fields, which is why each selection setter
		/// raises it.
		/// </summary>
		public bool CanAdd {
            get { return  _selectedAuditType != null || _androidSelectedAuditType != null;}
            set
            {
                _canAdd = value;
                RaisePropertyChanged(() => CanAdd);
            }
        }

        public AddAuditViewModel(
            IAuthorizer auth,
            IMvxMessenger messenger,
            IUpdatingRepository updatingRepository
            ) : base(auth)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
			
        }

        public async void Init(Location location)
        {
            _location = location;
			
			// This repository is resolved from the container and disposed by the using block once
			// the audit types are read. It is separate from the injected _updatingRepository.
			using (var userInfoDB = Mvx.Resolve<IUpdatingRepository>()) {
				AuditTypes = (await userInfoDB.GetUserInfoAsync()).AuditTypes;
			}
        }

        public ICommand GoBack
        {
            get { return new MvxCommand(() => { Close(this); }); }
        }

        public ICommand AddAudit {
            get
            {
                return new MvxCommand(async () =>  
                {
                    // The base class's AuthorizeAndContinue decides whether TryAddAudit runs.
                    await AuthorizeAndContinue(TryAddAudit);
                });
            }
        }

        private async void TryAddAudit() {
            ShowStickyNotification("Adding Audit...");


            // RetryRunner gets a count of 3, AddData, and a selector on ReturnedValue. The
            // result's ReturnedValue picks the message shown below, and on failure its Error text
            // is appended.
            var attemptCreateAudit = await RetryRunner.ReRunOnException(3, AddData, s => s.ReturnedValue);

            // The sticky notification is closed before the momentary one appears, whichever way
            // the attempt ended.
            CloseStickyNotifcation();

            if (!attemptCreateAudit.ReturnedValue) {
                ShowMomentaryNotification("Failed to add audit. " + attemptCreateAudit.Error, TimeSpan.FromSeconds(7));
            } else {
                ShowMomentaryNotification("Audit Created");
            }
            
        }

        private async Task<bool> AddData() {
            //Add the audit to the server
            var selection = _selectedAuditType == null ? _androidSelectedAuditType.Id : _selectedAuditType.ObjectId;
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));
            parameters.Add(new KeyValuePair<string, string>("auditType", selection.ToString()));

            // The server is called with facilityId and auditType parameters, and the returned
            // item's data is read as a single AuditWrapper.
            var localAudit = await _updatingRepository.GetFacilityDataFromServer<AuditWrapperItemLocal>(_location.Id, "", parameters);
            var newAudit = localAudit.DeserializeData<AuditWrapper>();


            //Ensure that the audit wrappers have been initialized, and append
            var audits = await _updatingRepository.GetObjectByFacilityId<AuditWrapperItemLocal>(_location.Id);
            // When the facility already has a stored item, its list is deserialized, the new audit
            // is appended, and the whole list is written back.
            if (audits != null) {
                var auditCollection = audits.DeserializeData<List<AuditWrapper>>();
                auditCollection.Add(newAudit);

                await _updatingRepository.UpdateFacilityData<AuditWrapperItemLocal, List<AuditWrapper>>(_location.Id,
                    auditCollection);
            }
            else
            {
                localAudit.SerializeData(new List<AuditWrapper> {newAudit});
                await _updatingRepository.AddFacilityDataAsync(_location.Id, localAudit);
            }

            // This returns true only after every step has finished; a failure reaches RetryRunner
            // as an exception from one of the awaited calls.
            return true;
        }
    }
}
