/*
 * Lists one location's pest sightings, newest first, and opens the detail view to add a sighting
 * or show one. Init stores the location and loads the facility's list through the updating
 * repository. The constructor subscribes to repository change messages. Any change of type
 * "ClientPestSighting" reloads the list on the main thread, so sightings saved in the detail view
 * appear here. Navigation passes a ClientSightingParameter. It carries the location id, plus the
 * selected sighting's id when one is selected. Init must run before loading or navigating, because
 * these read _location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared
{
    public class PestSightingViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;

        Location _location;



        /// <summary>
        /// Kept in a field because MvvmCross messenger subscriptions last only while their token is
        /// referenced.
        /// </summary>
        MvxSubscriptionToken _token;

        List<ClientPestSighting> sightings;

        /// <summary>
        /// Each read returns a new list sorted by SightingDate descending, e.g. days 1, 3, 2 come
        /// back as 3, 2, 1; null is returned as null.
        /// </summary>
        public List<ClientPestSighting> Sightings
        {
            get
            {
                if (sightings != null)
                {
                    return sightings.OrderByDescending(d => d.SightingDate).ToList();
                }
                else
                {
                    return null;
                }
            }

            set
            {
                try
                {
                    sightings = value;
                    RaisePropertyChanged(() => Sightings);
                }
                catch (Exception)
                {
                }
            }
        }

        ClientPestSighting selectedSighting;
        public ClientPestSighting SelectedSighting
        {
            get
            {
                return selectedSighting;
            }
            set
            {
                selectedSighting = value;
                RaisePropertyChanged(() => SelectedSighting);
                RaisePropertyChanged(() => CanEdit);
            }
        }

        /// <summary>
        /// True only while a row is selected; the SelectedSighting setter raises it.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return selectedSighting != null;
            }
        }


        string _error = "";
        public PestSightingViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository)
        {

            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _token = _messenger.Subscribe<RepositoryChangeMessage>(RepositoryChanged);
        }
        public async void Init(Location location)
        {
            this._location = location;
            // Same retry pattern as the detail view: LoadData's bool is the predicate, and a
            // stored error is shown only if the final result is false.
            if (!(await RetryRunner.Run(3, () => LoadData(), (r => r))))
            {
                if (_error != "")
                {
                    ShowMomentaryNotification(_error);
                }
            }

        }
        /// <summary>
        /// Shows a sticky "Loading..." notice during the fetch; both the success path and the catch
        /// clear it, so it never stays up.
        /// </summary>
        async Task<bool> LoadData()
        {
            bool ret = false;

            try
            {
                NotificationText = "Loading...";
                NeedsStickyNotification = true;

                var parms = new List<KeyValuePair<string, string>>();
                parms.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));

                Sightings = await _updatingRepository.GetFacilityData<
                ClientPestSightingItem, List<ClientPestSighting>>(_location.Id, parms);

                // Cleared here on success, and in the catch after a throw.
                NeedsStickyNotification = false;
                ret = true;

            }
            catch (Exception ex)
            {
                NeedsStickyNotification = false;
                _error = ex.Message;
                if (ex.InnerException != null)
                {
                    _error += "\r\n" + ex.InnerException.Message;
                }
            }
            return ret;
        }
        /// <summary>
        /// Any other DataType is ignored; the reload runs through InvokeOnMainThread because it
        /// sets the bound Sightings property.
        /// </summary>
        public void RepositoryChanged(RepositoryChangeMessage fm)
        {
            if (fm.DataType == "ClientPestSighting")
            {
                InvokeOnMainThread(() => UpdateSightings());
            }
        }

        /// <summary>
        /// Like LoadData this catches a failed reload; the message is shown briefly.
        /// </summary>
        async void UpdateSightings()
        {
            try
            {
                var parms = new List<KeyValuePair<string, string>>();
                parms.Add(new KeyValuePair<string, string>("facilityId", _location.Id.ToString()));

                Sightings = await _updatingRepository.GetFacilityData<
                ClientPestSightingItem, List<ClientPestSighting>>(_location.Id, parms);
            }
            catch (Exception ex)
            {
                ShowMomentaryNotification(ex.Message);
            }

        }
        public ICommand GoBack
        {
            get
            {
                return new MvxCommand(() => { this.Close(this); });
            }
        }
        public ICommand ShowAddSighting
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowAddSightingView();
                });
            }
        }

        /// <summary>
        /// Only LocationId is set, so SightingId keeps its default Guid.Empty and the detail view
        /// model opens in create mode.
        /// </summary>
        void ShowAddSightingView()
        {
            ClientSightingParameter p = new ClientSightingParameter();
            p.LocationId = _location.Id;
            ShowViewModel<PestSightingDetailViewModel>(p);
        }


        public ICommand ShowViewEditSighting
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowViewEditSightingView();
                });
            }
        }

        /// <summary>
        /// With no selection this opens the same create view as ShowAddSightingView; with one it
        /// passes that sighting's Id for read-only display.
        /// </summary>
        void ShowViewEditSightingView()
        {
            ClientSightingParameter p = new ClientSightingParameter();
            p.LocationId = _location.Id;

            if (selectedSighting != null)
            {
                p.SightingId = selectedSighting.Id;
            }
            ShowViewModel<PestSightingDetailViewModel>(p);
        }



    }
}
