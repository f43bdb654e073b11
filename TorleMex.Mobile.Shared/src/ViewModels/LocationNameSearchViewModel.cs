/*
 * Drives a location search screen in which typed criteria enable a search, the search calls the
 * server, and the matches are listed for selection. Each criterion setter re-evaluates whether a
 * search may start. Choosing a location turns on the logbook, favourite and audit actions, and the
 * search clears that choice again. Most actions pass through AuthorizeAndContinue before they run.
 * The injected repository is disposed by CleanUp or by the back command.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using MvvmCross.Platform;
using TorleMex.Mobile.Shared.Data.Server;

using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.V3.Mobile;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class LocationNameSearchViewModel : NotificationMvxViewModel, IClean
    {
        #region Variables

        /// <summary>
        /// Once Init has loaded the user, this is true only when the user has at least one audit
        /// type, and values set here are ignored; until then it returns the last value set.
        /// </summary>
        public bool AuditVisible {
            get {
                return _user != null ? _user.AuditTypes.Count > 0 : _auditVisible;
            }
            set {
                _auditVisible = value;
            }
        }

        private TorleMex.Mobile.Shared.Data.Server.ITorleMexV1 _search;
        private IRepository _repository;
        private MvvmCross.Plugins.Messenger.IMvxMessenger _messenger;
        private bool _auditVisible;

        private List<Location> _locations;
        private Location _selectedLocation;
        private string _searchResults = "";
        private string _name = "";
        private string _city = "";
        private string _state = "";
        private string _number = "";

        private bool _canSearch;
        private bool _searching;

        private bool _canShowLogbook;
        private bool _canAddToFavorites;
        private bool _canShowAudits;

        #endregion

        /// <summary>
        /// The messenger argument is accepted but not kept.
        /// </summary>
        public LocationNameSearchViewModel(IAuthorizer auth, ITorleMexV1 search, IRepository repository, MvvmCross.Plugins.Messenger.IMvxMessenger messenger) : base(auth)
        {
            _search = search;
            _repository = repository;
        }

        /// <summary>
        /// Releases the same repository that the back command disposes, for callers that tear the
        /// view model down through IClean.
        /// </summary>
        public void CleanUp()
        {
            _repository.Dispose();
        }

        #region Properties

        public List<Location> Locations {
            get {
                return _locations;
            }
            set {
                _locations = value;
                RaisePropertyChanged(() => Locations);
            }
        }

        public Location SelectedLocation {
            get {
                return _selectedLocation;
            }

            // Every change re-derives the three action flags, so clearing the selection disables
            // logbook, favourite and audit actions together.
            set {
                _selectedLocation = value;
                CheckCanShowLogbook();
                CheckCanAddToFavorites();
                CheckCanShowAudits();
                RaisePropertyChanged(() => SelectedLocation);
            }
        }

        private UserDetail _user;

        /// <summary>
        /// Resolves a separate updating repository just to fetch the user and disposes it once the
        /// fetch completes. AuditVisible is raised afterwards because its getter now reads the
        /// loaded user.
        /// </summary>
        public async void Init()
        {
            using (var updatingRepository = Mvx.Resolve<IUpdatingRepository>()) {
                var result = await updatingRepository.GetUserInfoAsync();
                this._user = result;
            }
            RaisePropertyChanged(() => AuditVisible);
        }

        public bool CanSearch {
            get {
                return _canSearch;
            }
            // Raises a change only when the value actually differs, so the frequent rechecks from
            // every keystroke don't flood the bound view.
            set {
                if (_canSearch != value) {
                    _canSearch = value;
                    RaisePropertyChanged(() => CanSearch);
                }
            }
        }

        public bool Searching {
            get {
                return _searching;
            }
            // Rechecks CanSearch on each change, so the search action is disabled while a search
            // runs and re-enabled when it ends.
            set {
                _searching = value;
                RaisePropertyChanged(() => Searching);
                CheckCanSearch();
            }
        }

        /// <summary>
        /// Needs no search in progress and at least one usable criterion, where the state
        /// placeholders "Any" and "--" don't count. For example, an empty name, city and number
        /// with state "Any" gives false, and typing "Austin" into City gives true unless Searching
        /// is set.
        /// </summary>
        public void CheckCanSearch()
        {
            CanSearch = !Searching && (!string.IsNullOrWhiteSpace(Name) || !string.IsNullOrWhiteSpace(City) || (!string.IsNullOrWhiteSpace(SelectedState) && SelectedState != "Any" && SelectedState != "--") || !string.IsNullOrWhiteSpace(Number));
        }

        /// <summary>
        /// Each read of this property builds a new command instance. The search itself runs only
        /// once AuthorizeAndContinue lets it proceed.
        /// </summary>
        public ICommand Search => new MvvmCross.Core.ViewModels.MvxCommand(async () => {
                                                                               await AuthorizeAndContinue(SearchFacilities);
                                                                           })
;

        async void SearchFacilities()
        {
            Searching = true;
            ShowStickyNotification("Searching...");

            try {
                // Clearing the selection first keeps the actions disabled until the user picks a
                // row from the new results.
                SelectedLocation = null;

                // The third criterion is always sent as null, and the state placeholders are sent
                // as null so they don't narrow the search.
                var result = await _search.FindNearbyLocationsAsync(Name, City, null, SelectedState == "Any" || SelectedState == "--" ? null : SelectedState, Number);

                Locations = result;

                // A null result is reported as zero matches instead of failing.
                int count = Locations == null ? 0 : Locations.Count;

                SearchResults = string.Format("{0} location(s) matched your criteria (max 500)", count);

            } catch (Exception e) {
                // Any failure is caught here and shown as text, with the inner exception's message
                // on a second line when one exists. Because nothing escapes, the reset of
                // Searching below runs on both paths.
                SearchResults = "Error searching: " + e.Message;

                if (e.InnerException != null) {
                    SearchResults = SearchResults + "\r\n" + e.InnerException.Message;
                }
            } finally {
                // The sticky notification opened before the call is closed whether the search
                // succeeded or failed.
                CloseStickyNotifcation();
            }

            Searching = false;
        }

        public string SearchResults {
            get {
                return _searchResults;
            }
            set {
                _searchResults = value;
                RaisePropertyChanged(() => SearchResults);
            }
        }

        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
                RaisePropertyChanged(() => Name);
                CheckCanSearch();
            }
        }

        public string City {
            get {
                return _city;
            }
            set {
                _city = value;
                RaisePropertyChanged(() => City);
                CheckCanSearch();
            }
        }

        public string SelectedState {
            get {
                return _state;
            }
            set {
                _state = value;
                RaisePropertyChanged(() => SelectedState);
                CheckCanSearch();
            }
        }

        /// <summary>
        /// The state picker's choices, taken from BoilerPlate.States.
        /// </summary>
        public string[] States => BoilerPlate.States;

        public string Number {
            get {
                return _number;
            }
            set {
                _number = value;
                RaisePropertyChanged(() => Number);
                CheckCanSearch();
            }
        }

        public ICommand ShowAuditorGuide => new MvvmCross.Core.ViewModels.MvxCommand(async () => {
                                                                                         await AuthorizeAndContinue(ShowGuide);
                                                                                     })
;

        /// <summary>
        /// Passes the current selection, which may be null, as the navigation parameter to the
        /// auditor guide.
        /// </summary>
        void ShowGuide()
        {
            ShowViewModel<AuditorGuideViewModel>(SelectedLocation);
        }

        #region GoBack

        /// <summary>
        /// Disposes the repository before closing, so the repository is not used again after this
        /// command runs.
        /// </summary>
        public ICommand GoBack => new MvvmCross.Core.ViewModels.MvxCommand(() => {
                                                                               _repository.Dispose();
                                                                               Close(this);
                                                                           })
;

        #endregion

        #region Can Logbook

        public bool CanShowLogbook {
            get {
                return _canShowLogbook;
            }
            set {
                _canShowLogbook = value;
                RaisePropertyChanged(() => CanShowLogbook);
            }
        }

        void CheckCanShowLogbook()
        {
            // The logbook action depends only on whether a location is selected.
            CanShowLogbook = SelectedLocation != null;
        }

        #endregion

        #region Show Logbook

        public ICommand ShowLogbook => new MvvmCross.Core.ViewModels.MvxCommand(async () => {
                                                                                    await AuthorizeAndContinue(Logbook);
                                                                                })
;

        void Logbook()
        {
            // Navigates to the logbook with the selected location as its parameter.
            ShowViewModel<LogbookViewModel>(SelectedLocation);
        }

        #endregion

        #region Can Favorite

        public bool CanAddToFavorites {
            get {
                return _canAddToFavorites;
            }
            set {
                _canAddToFavorites = value;
                RaisePropertyChanged(() => CanAddToFavorites);
            }
        }

        void CheckCanAddToFavorites()
        {
            // Favourites can be added for any selected location, with no check for whether it is
            // already a favourite.
            CanAddToFavorites = SelectedLocation != null;
        }

        #endregion

        #region Add to favorites

        /// <summary>
        /// Flags the selected location object itself as manually added, then saves it and shows a
        /// confirmation for one second. Unlike the other actions, this one does not go through
        /// AuthorizeAndContinue.
        /// </summary>
        public ICommand AddToFavorites => new MvvmCross.Core.ViewModels.MvxCommand(async () => {
                                                                                       SelectedLocation.ManuallyAdded = true;
                                                                                       await _repository.AddFavoriteAsync(SelectedLocation);
                                                                                       ShowMomentaryNotification("Favorite Added", new TimeSpan(0, 0, 1));
                                                                                   })
;

        #endregion

        #region Compliance

        public ICommand ShowLocationAudits => new MvvmCross.Core.ViewModels.MvxCommand(async () => {
                                                                                           await AuthorizeAndContinue(ShowAudits);
                                                                                       })
;

        /// <summary>
        /// Saves the location as a favourite, without setting the manually-added flag, before
        /// opening its audits. The navigation waits until that save has finished.
        /// </summary>
        async void ShowAudits()
        {
            await _repository.AddFavoriteAsync(SelectedLocation);
            ShowViewModel<LocationAuditsViewModel>(_selectedLocation);

        }

        public bool CanShowAudits {
            get {
                return _canShowAudits;
            }
            set {
                _canShowAudits = value;
                RaisePropertyChanged(() => CanShowAudits);
            }
        }

        void CheckCanShowAudits()
        {
            // The audit action becomes available on the same condition as the logbook and
            // favourite actions.
            CanShowAudits = SelectedLocation != null;
        }

        #endregion
        #endregion
    }
}
