/*
 * Edits the client and auditor signatures of one audit stored for a location. Init loads the
 * location's audit list and picks the audit by its detail id. The view supplies the current
 * drawings through the SaveSignature event. SaveSignatures copies them into that audit, announces
 * the change on the messenger and writes the whole list back. SaveState and ReloadState keep the
 * two strings in memory only, without touching storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Audit;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared
{
    public class SetSignaturesViewModel : NotificationMvxViewModel, IClean
    {
        /// <summary>
        /// The view model raises this to pull signatures from the view. The handler fills the
        /// supplied SignatureEventArgs, and the view model then reads it back.
        /// </summary>
        public event SignatureRequestHandler SaveSignature;
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;
        private Location _location;
        private List<AuditWrapper> _audits;
        private IPlatformUtilities _platform;

        private string _clientSignature;
        private string _auditorSignature;

        private AuditWrapper _audit;

        public SetSignaturesViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities platform)
        {
            _messenger = messenger;
            _updatingRepository = updatingRepository;
            _platform = platform;
        }

        public void ReloadState(SigState savedState)
        {
            _auditorSignature = savedState.AuditorSignature;
            _clientSignature = savedState.ClientSignature;
            RaisePropertyChanged("Signatures");
        }

        /// <summary>
        /// Invokes SaveSignature directly, so a handler must be attached. The strings are stored in
        /// the fields and also returned.
        /// </summary>
        public SigState SaveState()
        {
            var args = new SignatureEventArgs();
            SaveSignature(this, args);
            _clientSignature = args.ClientSignature;
            _auditorSignature = args.AuditorSignature;

            return new SigState
            {
                AuditorSignature = args.AuditorSignature,
                ClientSignature =  args.ClientSignature
            };
        }

        public class SigState
        {
            public string AuditorSignature { get; set; }
            public string ClientSignature { get; set; }
        }

        public void CleanUp()
        {
            _updatingRepository.Dispose();
        }

        /// <summary>
        /// Async void, so the Loading notice covers the gap before the signatures are known.
        /// </summary>
        public async void Init(Guid locationId, Guid auditDetailId)
        {
            ShowStickyNotification("Loading..");
            // Only the Id is set; SaveSignatures later uses it as the storage key.
            _location = new Location {Id = locationId};
            // Loads every audit stored for the location. The matching one is edited in place, and
            // the whole list is saved later.
            _audits = (await _updatingRepository.GetObjectByFacilityId<AuditWrapperItemLocal>(locationId)).DeserializeData<List<AuditWrapper>>();
            _audit = _audits.Where(a => a.AuditDetail.Id == auditDetailId).FirstOrDefault();

            // With no matching audit the fields are left unchanged, and both signature properties
            // return null.
            if (_audit != null)
            {
                _clientSignature = _audit.AuditDetail.ClientSignature;
                _auditorSignature = _audit.AuditDetail.AuditorSignature;
            }

            RaisePropertyChanged("Signatures");
            CloseStickyNotifcation();
        }

        public string AuditorSignature {
            get {
                if (_audit == null)
                {
                    return null;
                }
                return _auditorSignature;
            }
        }

        public string ClientSignature {
            get
            {
                if (_audit == null)
                {
                    return null;
                }
                return _clientSignature;
            }
        }

        public ICommand GoBack
        {
            get { return new MvxCommand(() => Close(this)); }
        }

        public ICommand SaveSignatures
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // Without a view handler or a loaded audit the command does nothing and shows
                    // no notification.
                    if (SaveSignature != null && _audit != null)
                    {

                        ShowStickyNotification("Saving..");
                        await _platform.BackgroundSleepOperation();

                        // The signatures are read from the view only after the wait, then written
                        // into the audit object inside _audits.
                        var args = new SignatureEventArgs();
                        SaveSignature(this, args);
                        _audit.AuditDetail.ClientSignature = args.ClientSignature;
                        _audit.AuditDetail.AuditorSignature = args.AuditorSignature;
                        // Subscribers receive the pair as (client, auditor) before the storage
                        // write is awaited.
                        _messenger.Publish(new RepositoryChangeMessage(this, "Signature", RepositoryChangeMessage.MessageChangeType.Update){ Data = new Tuple<string, string>(args.ClientSignature, args.AuditorSignature)});
                        // Writes back the full list under the location id, so the other audits are
                        // kept.
                        await _updatingRepository.UpdateFacilityData<AuditWrapperItemLocal, List<AuditWrapper>>(_location.Id, _audits);

                        CloseStickyNotifcation();
                        Close(this);
                    }
                });
            }
        }
    }
}
