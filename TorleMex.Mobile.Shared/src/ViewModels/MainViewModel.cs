/*
 * Drives the app's main screen. On Start it reads the Wi-Fi BSSID and sends the user to settings
 * when no password is stored for it; otherwise it loads the favorite locations and compares the
 * app version with the server's. LoadFavorites keeps only favorites that have locally stored
 * audits or were added manually, removes the rest from the repository, deletes storage files that
 * belong to no kept location, and then loads the user. Setting SelectedLocation recomputes the
 * Can* flags that the commands bind to. Most navigation commands go through AuthorizeAndContinue
 * and reset start, so the next Start runs again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Audit;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class MainViewModel : NotificationMvxViewModel
    {
        
        private ILogger _logger;
        private IPlatformUtilities _plat;
        private ICredentialStore _credentialStore;
        private IWiFi _wifi;
        private IUpdatingRepository _updatingRepository;
        private IMvxMessenger _messenger;
        /// <summary>
        /// MvxMessenger subscriptions are weak by default, so this token must stay referenced to
        /// keep FavoritesChanged subscribed.
        /// </summary>
        private MvxSubscriptionToken _token;
        private IServerCalls _serverCalls;
        private UserDetail _user;
       


        /// <summary>
        /// The setter raises notifications only for a non-null value, so assigning null clears the
        /// field without telling the view. AuditVisible is raised as well because its getter reads
        /// _user.
        /// </summary>
        public UserDetail User
        {
            get { return _user; }
            set
            {
                _user = value;
                if (value != null)
                {
                    RaisePropertyChanged(() => User);
                    RaisePropertyChanged(() => AuditVisible);
                }
            }
        }

        public MainViewModel(ILogger logger, IPlatformUtilities plat, IAuthorizer auth,
                                ICredentialStore credentialStore, IWiFi wifi, IMvxMessenger messenger,
                                IUpdatingRepository updatingRepository, IServerCalls serverCalls) : base(auth)
        {
            _logger = logger;
            _plat = plat;
            _credentialStore = credentialStore;
            _wifi = wifi;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _token = _messenger.Subscribe<RepositoryChangeMessage>(FavoritesChanged);
            _serverCalls = serverCalls;
        }

        /// <summary>
        /// Uploads every file in the database folder whose name starts with "RTEX" through the
        /// logger, one at a time. Any exception ends the loop silently, and finally always removes
        /// the sticky notification. Being async void, it cannot be awaited by callers.
        /// </summary>
        public async void Init()
        {
            try
            {
                
                ShowStickyNotification("Starting...");
                var path = _plat.GetDatabasePath();
                var logfiles = _plat.GetFiles(path, "RTEX*");
                if (logfiles != null && logfiles.Length > 0)
                    foreach (var logFile in logfiles)
                    {
                        await _logger.SendLog(logFile);

                    }

            }
            catch (Exception )
            {
                
            }
            finally
            {
                CloseStickyNotifcation();
            }
        }

        /// <summary>
        /// Gate for Start. It begins true and is cleared only after the BSSID and password checks
        /// pass, so a failed check retries on the next Start. Each navigation method sets it back
        /// to true.
        /// </summary>
        private bool start = true;
        public override async void Start()
        {
            if (!start)
                return;

            var bssid = _wifi.GetBSSID();
            // With no BSSID it breaks into an attached debugger and returns without clearing
            // start.
            if (bssid == null)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            _credentialStore.BSSID = bssid;
            var pass = _credentialStore.GetPassword(bssid);
            // No stored password for this BSSID opens settings; start stays true, so the checks
            // repeat on the next Start.
            if (pass == null)
            {
                ShowViewModel<SettingsViewModel>();
                return;
            }

            start = false;


            // Favorites load before the version check, and each step shows and closes its own
            // sticky notification.
            await LoadFavorites();

            await CheckVersion();


        }

        /// <summary>
        /// Compares the platform version, parsed as a double, with the server's value for that
        /// platform; any platform other than Android uses the iOS fields. For example, app "2.3"
        /// against server 2.4 shows the upgrade prompt, while 2.4 against 2.4 shows the server's
        /// message if it is not blank. Failures only close the notification, and the result is
        /// always true.
        /// </summary>
        private async Task<bool> CheckVersion()
        {
            try
            {
                ShowStickyNotification("Checking Version");


                var uri = _serverCalls.BuildUri("api/Version/GetVersions");
                var versions = await _serverCalls.SendAsync<Versions>(uri, HttpMethod.Get, null, false);
                // The sticky notification closes before any momentary message is shown.
                CloseStickyNotifcation();
                if (_plat.PlatformType == PlatformType.Android)
                {
                    if (double.Parse(_plat.GetVersion()) < versions.AndroidVersion)
                    {
                        ShowMomentaryNotification("A new version of the app is available. Please upgrade!");
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(versions.AndroidMessage))
                            ShowMomentaryNotification(versions.AndroidMessage);
                    }
                }
                else
                {
                    if (double.Parse(_plat.GetVersion()) < versions.iOSVersion)
                    {
                        ShowMomentaryNotification("A new version of the app is available. Please upgrade!");
                    }
                    else
                    {
                        if(!string.IsNullOrWhiteSpace(versions.iOSMessage))
                            ShowMomentaryNotification(versions.iOSMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                CloseStickyNotifcation();
            }

            return true;
        }

        public void FavoritesChanged(RepositoryChangeMessage fm)
        {
            
        }

        /// <summary>
        /// Returns the result of the last RemoveFavoriteAsync call, or false when no favorite was
        /// removed or an exception stopped the load.
        /// </summary>
        public async Task<bool> LoadFavorites()
        {
            bool ret = false;
            ShowStickyNotification("Loading favorites");





            try
            {
                var list = await _updatingRepository.GetFavoritesAsync();
                var newLocationCollection = new List<Location>();
                foreach (var f in list)
                {
                    // A separate repository is resolved for each favorite and disposed after its
                    // audit lookup.
                    using (var locationDB = Mvx.Resolve<IUpdatingRepository>())
                    {
                        var favoriteAudits = await locationDB.GetObjectByFacilityId<AuditWrapperItemLocal>(f.Id);
                        if (favoriteAudits != null)
                        {
                            var localizedAudits = favoriteAudits.DeserializeData<List<AuditWrapper>>();
                            // HasOpenAudits is only ever set to true here, never cleared, so a
                            // flag already on the object stays set.
                            if (localizedAudits != null && localizedAudits.Count > 0)
                                f.HasOpenAudits = true;
                        }
                    }
                   
                    if (f.HasOpenAudits || f.ManuallyAdded)
                        newLocationCollection.Add(f);

                    // Favorites that have neither open audits nor a manual add are dropped from
                    // the repository.
                    if (!f.HasOpenAudits && !f.ManuallyAdded)
                        ret = await _updatingRepository.RemoveFavoriteAsync(f);
                }

                // The list must be stored before RemoveOldDatafiles, which reads _locations to
                // decide which files to keep. Clearing the selection also recomputes the Can*
                // flags.
                Locations = newLocationCollection;
                SelectedLocation = null;
                RemoveOldDatafiles();

                User = await _updatingRepository.GetUserInfoAsync();
            }
            catch (Exception )
            {
                
            }
            finally
            {
                CloseStickyNotifcation();
            }


           

            return ret;
        }

        /// <summary>
        /// Collects the full paths of the storage files for each kept location, then deletes every
        /// other storage file along with its document files. The comparison relies on
        /// GetStorageFiles() returning full paths in the same form as storage path plus file name.
        /// A failure for one file's documents is ignored and deletion continues; any other failure
        /// ends the whole pass silently.
        /// </summary>
        private void RemoveOldDatafiles()
        {
            try
            {
                var allfiles = _updatingRepository.GetStorageFiles();
                if (allfiles != null)
                {
                    var favoriteFiles = new List<string>();
                    foreach (var location in _locations)
                    {

                        favoriteFiles.AddRange(_updatingRepository.GetStorageFiles(location.Id)
                            .Select(s => Path.Combine(_updatingRepository.GetStoragePath(), s)));
                    }

                    // ToArray takes a snapshot of the list before files are deleted.
                    foreach (var f in allfiles.Where(f=> !favoriteFiles.Contains(f)).ToArray() )
                    {
                        _updatingRepository.DeleteStorageFile(f);
                        // The facility id drops the first three characters of the file name,
                        // removes ".sql" and prefixes "FF". For example, "ABC123.sql" becomes
                        // "FF123".
                        var litFacilityId = "FF" + Path.GetFileName(f).Substring(3).Replace(".sql", "");
                        try
                        {
                            var dFile = _updatingRepository.GetDocumentFiles(litFacilityId);
                            _updatingRepository.DeleteFiles(dFile);
                        }
                        catch (Exception )
                        {

                        }
                    }
                }
            }
            catch (Exception )
            {
                
            }
        }

        private List<Location> _locations;

        /// <summary>
        /// Each read builds a new filtered list. With WithOpenAudits set it keeps locations with
        /// open audits; otherwise it keeps those added manually, so a location that is both appears
        /// in either view. The getter returns null before the first load.
        /// </summary>
        public List<Location> Locations
        {
            get
            {
                if (_locations == null) return null;

                return WithOpenAudits ? _locations.Where(w => w.HasOpenAudits).ToList() : _locations.Where(w => w.ManuallyAdded).ToList();  
            }
            set
            {
                _locations = value;
                RaisePropertyChanged(() => Locations);
                    
            }
        }

        private Location _selectedLocation;

        /// <summary>
        /// The three permission flags are recomputed before the change notification, so bound
        /// controls see the new flags along with the selection.
        /// </summary>
        public Location SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                _selectedLocation = value;
                CheckCanShowLogbook();
                CheckCanRemoveFavorite();
                CheckCanShowAudits();
                RaisePropertyChanged(() => SelectedLocation);
            }
        }

        /// <summary>
        /// A new command is created on each read, and the navigation runs only through
        /// AuthorizeAndContinue.
        /// </summary>
        public ICommand ShowAuditorGuide
        {
            get
            {
                return new MvxCommand(
                    async () => { await AuthorizeAndContinue(ShowGuide); }
                    );
            }
        }

        private void ShowGuide()
        {
            // Setting start makes the next Start run its checks and reload again.
            start = true;
            ShowViewModel<AuditorGuideViewModel>(SelectedLocation);
        }

        public ICommand ShowLocationNameSearch
        {
            get
            {
                return new MvxCommand(
                    async () => { await AuthorizeAndContinue(ShowSearch); }
                    );
            }
        }

        private void ShowSearch()
        {
            start = true;
            ShowViewModel<LocationNameSearchViewModel>();
        }

        private bool _canShowLogbook;

        public bool CanShowLogbook
        {
            get { return _canShowLogbook; }
            set
            {
                _canShowLogbook = value;
                RaisePropertyChanged(() => CanShowLogbook);
            }
        }

        private void CheckCanShowLogbook()
        {
            CanShowLogbook = SelectedLocation != null ;
        }

        public ICommand ShowLogbook
        {
            get
            {
                return new MvxCommand(
                    async () => { await AuthorizeAndContinue(Logbook); }
                    );
            }
        }

        private void Logbook()
        {
            start = true;
            ShowViewModel<LogbookViewModel>(SelectedLocation);
        }

        /// <summary>
        /// Unlike the other navigation commands, settings opens without AuthorizeAndContinue.
        /// </summary>
        public ICommand ShowSettings
        {
            get
            {
                return new MvxCommand(
                    () => { start = true; ShowViewModel<SettingsViewModel>(); }
                    );
            }
        }

        private bool _canRemoveFavorite;

        public bool CanRemoveFavorite
        {
            get { return _canRemoveFavorite; }
            set
            {
                _canRemoveFavorite = value;
                RaisePropertyChanged(() => CanRemoveFavorite);
            }
        }

        public ICommand RemoveFavorite
        {
            get
            {
                // Removes the selected favorite, shows a one-second notice, clears the selection
                // and reloads the list. This command does not itself check CanRemoveFavorite.
                return new MvxCommand(async () =>
                {
                    await _updatingRepository.RemoveFavoriteAsync(SelectedLocation);
                    ShowMomentaryNotification("Favorite Removed", new TimeSpan(0, 0, 1));
                    SelectedLocation = null;
                    await LoadFavorites();
                });
            }
        }


        private void CheckCanRemoveFavorite()
        {
            // A location with open audits cannot be removed.
            CanRemoveFavorite = SelectedLocation != null && !SelectedLocation.HasOpenAudits;
        }




        public ICommand ShowLocationAudits
        {
            get
            {
                return new MvxCommand(
                    async () => { await AuthorizeAndContinue(ShowAuditsView); }
                    );
            }
        }

        private void ShowAuditsView()
        {
            start = true;
            ShowViewModel<LocationAuditsViewModel>(_selectedLocation);
        }

        private bool _canShowAudits;

        public bool CanShowAudits
        {
            get { return _canShowAudits; }
            set
            {
                _canShowAudits = value;
                RaisePropertyChanged(() => CanShowAudits);
            }
        }

        private bool _auditVisible;

        /// <summary>
        /// Once the user and its audit types are known, visibility is true only when there is at
        /// least one audit type. The stored value is used only as a fallback while either of them
        /// is null, so setting it has no visible effect after that.
        /// </summary>
        public bool AuditVisible
        {
            get
            {

                if (_user == null || _user.AuditTypes == null)
                    return _auditVisible;

                return _user.AuditTypes.Count > 0;
            }
            set
            {
                _auditVisible = value;
                RaisePropertyChanged(() => AuditVisible);
            }
        }

        private void CheckCanShowAudits()
        {
            CanShowAudits = SelectedLocation != null;
        }

        private bool _withOpen;

        /// <summary>
        /// Locations is raised too because its getter filters on this flag.
        /// </summary>
        public bool WithOpenAudits
        {
            get { return _withOpen; }
            set
            {
                _withOpen = value;
                RaisePropertyChanged(() => WithOpenAudits);
                RaisePropertyChanged(() => Locations);
            }
        }
    }
}
