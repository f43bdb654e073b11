/*
 * Shows one facility's pest sighting, or creates a new one, and posts it to the server. Init
 * copies the facility and sighting ids, then loads the facility's whole sighting list through the
 * updating repository. An empty sighting id means a new record. It gets a fresh Guid and stays
 * editable. A known id selects that record from the list and makes the view read-only. The bound
 * text and date properties read and write straight through to selectedSighting. After a successful
 * post, AddClientSighting writes the whole list back to the repository and closes the view.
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
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared
{
    public class PestSightingDetailViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
        IPlatformUtilities _utils;
        IServerCalls _serverCalls;

        /// <summary>
        /// Facility whose list is loaded and saved; it also becomes the FacilityId of the posted
        /// sighting.
        /// </summary>
        Guid _locationId;
        /// <summary>
        /// Guid.Empty here means a new sighting: LoadData swaps it for a fresh Guid, which
        /// AddClientSighting then writes as the record's Id.
        /// </summary>
        Guid _sightingId;

        /// <summary>
        /// The facility's full list as the repository returned it, possibly null; AddClientSighting
        /// saves it back, so a new sighting must be appended to it first.
        /// </summary>
        List<ClientPestSighting> sightings;


        /// <summary>
        /// Starts non-null so the bound property getters work before LoadData runs; it is kept
        /// as is if the requested id is not in the loaded list.
        /// </summary>
        ClientPestSighting selectedSighting = new ClientPestSighting();
        /// <summary>
        /// The setter raises a change for every wrapper property, because they all read through
        /// selectedSighting; swapping the object refreshes each bound field.
        /// </summary>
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
                RaisePropertyChanged(() => Notes);
                RaisePropertyChanged(() => SightingActions);
                RaisePropertyChanged(() => Department);
                RaisePropertyChanged(() => NotedBy);
                RaisePropertyChanged(() => PestType);
                RaisePropertyChanged(() => SightingDate);


                
            }
        }

        /// <summary>
        /// This and the following properties change the selectedSighting object itself, which is
        /// the object later posted.
        /// </summary>
        public string Notes
        {
            get { return selectedSighting.SightingNotes; }
            set
            {
                selectedSighting.SightingNotes = value;
                RaisePropertyChanged(() => Notes);
            }
        }
        public string SightingActions
        {
            get { return selectedSighting.SightingActions; }
            set
            {
                selectedSighting.SightingActions = value;
                RaisePropertyChanged(() => SightingActions);
            }
        }
        public string Department
        {
            get { return selectedSighting.Department; }
            set
            {
                selectedSighting.Department = value;
                RaisePropertyChanged(() => Department);
            }
        }
        public string NotedBy
        {
            get { return selectedSighting.NotedBy; }
            set
            {
                selectedSighting.NotedBy = value;
                RaisePropertyChanged(() => NotedBy);
            }
        }
        public string PestType
        {
            get { return selectedSighting.PestType; }
            set
            {
                selectedSighting.PestType = value;
                RaisePropertyChanged(() => PestType);
            }
        }
        public DateTime SightingDate
        {
            get { return selectedSighting.SightingDate; }
            set
            {
                selectedSighting.SightingDate = value;
                RaisePropertyChanged(() => SightingDate);
            }
        }

        /// <summary>
        /// A new list with the same seven fixed names is built on every read.
        /// </summary>
        public List<string> PestTypes
        {
            get
            {
                var ret = new List<string>();
                ret.Add("Rats");
                ret.Add("Rodents");
                ret.Add("Roaches");
                ret.Add("Small Flies");
                ret.Add("Large Flies");
                ret.Add("Stored Product Pests");
                ret.Add("Ants");

                return ret;
            }
        }

        public bool CanSave
        {
            get { return canSave; }
            set
            {
                canSave = value;
                RaisePropertyChanged(() => CanSave);
            }
        }

        bool canSave = false;
        bool canEdit = true;
        public bool hideEditControls = false;
        /// <summary>
        /// False when an existing sighting is shown; the setter also raises HideEditControls, which
        /// is its negation.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return canEdit;
            }
            set
            {
                canEdit = value;
                RaisePropertyChanged(() => CanEdit);
                RaisePropertyChanged(() => HideEditControls);
            }
        }
        public bool HideEditControls
        {
            get
            {
                return !CanEdit;
            }
        }

        string _error = "";
        public PestSightingDetailViewModel(IMvxMessenger messenger,IUpdatingRepository updatingRepository,
            IServerCalls serverCalls,
            IPlatformUtilities utils)
        {

            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
        }
        /// <summary>
        /// Awaits RetryRunner.Run with a count of 3, LoadData, and a predicate that passes
        /// LoadData's bool through; an error is shown only when the final result is false and
        /// _error holds a message.
        /// </summary>
        public async void Init(ClientSightingParameter parm)
        {
            this._sightingId = parm.SightingId;
            this._locationId = parm.LocationId;


            if (!(await RetryRunner.Run(3, () => LoadData(), (r => r))))
            {
                if (_error != "")
                {
                    ShowMomentaryNotification(_error);
                }
            }

        }

        /// <summary>
        /// Returns true once the list is fetched and the selection settled; any exception yields
        /// false, with its message and any inner message (on a new line) stored in _error.
        /// </summary>
        async Task<bool> LoadData()
        {
            bool ret = false;

            try
            {
                // The repository gets the location id plus a facilityId pair holding the same id.
                var parms = new List<KeyValuePair<string, string>>();
                parms.Add(new KeyValuePair<string, string>("facilityId", _locationId.ToString()));

                sightings = await _updatingRepository.GetFacilityData<ClientPestSightingItem,
                List<ClientPestSighting>>(_locationId, parms);


                // The date is set before any selection, so it lands on the current object. For a
                // new sighting that is the placeholder, which defaults to now; an existing
                // sighting then replaces it and keeps its own date.
                CanEdit = true;
                SightingDate = DateTime.Now;

                if (_sightingId != Guid.Empty)
                {
                    // An existing sighting opens read-only.
                    CanEdit = false;
                    if (sightings != null)
                    {

                        // FirstOrDefault yields null when the id is missing, so the current
                        // object is kept for the field getters.
                        SelectedSighting = sightings.Where(t => t.Id == _sightingId).FirstOrDefault() ?? selectedSighting;
                    }

                }
                else
                {
                    _sightingId = Guid.NewGuid();
                }
                // Raised again because the new-sighting branch never calls the setter.
                RaisePropertyChanged(() => SelectedSighting);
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

        public ICommand GoBack
        {
            get
            {
                return new MvxCommand(() => { this.Close(this); });
            }
        }

        /// <summary>
        /// Shows a sticky "Saving..." notice, stamps the id and facility onto selectedSighting and
        /// posts it. On success it stores the list locally, shows a notice and closes; otherwise it
        /// shows a failure notice.
        /// </summary>
        public ICommand AddClientSighting
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    NotificationText = "Saving...";
                    NeedsStickyNotification = true;
                    try {
                        selectedSighting.Id = _sightingId;
                        selectedSighting.FacilityId = _locationId;
                        selectedSighting.PestType = PestType;
                        if (await _serverCalls.PostAsync<ClientPestSighting>("api/PestSightingV1/AddClientSighting", selectedSighting))
                        {
                            // Only a new sighting is appended. An existing one, if its id was
                            // found, is already the object taken from sightings, so the list holds
                            // it.
                            if (CanEdit)
                            {
                                // sightings is null if the repository returned none, so a new
                                // list is started.
                                if (sightings == null)
                                {
                                    sightings = new List<ClientPestSighting>();
                                }
                                sightings.Add(selectedSighting);
                            }
                            
                            // The local store receives the whole list only after the server
                            // accepted the post.
                            await _updatingRepository.UpdateFacilityData<ClientPestSightingItem,
                                    List<ClientPestSighting>>(_locationId, sightings);
                            
                            ShowMomentaryNotification("Sighting Added");

                            Close(this);
                        }
                        else
                        {
                            ShowMomentaryNotification("Unable to Add Sighting");
                        }
                    }
                    catch (Exception)
                    {
                        // Exceptions from the post or the local update land here, so the sticky
                        // notice below is still closed.
                        ShowMomentaryNotification("Unable to Add Sighting");
                    }

                    // Reached on every path, including after Close on success.
                    CloseStickyNotifcation();
                });
            }
        }

    }
}
