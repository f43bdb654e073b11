/*
 * Backs the sign-in settings screen: username, password, license acceptance and proxy choice, plus
 * commands that send or delete the local database files. On construction it reads the stored
 * username and checks whether a password is stored for the current Wi-Fi BSSID, which decides
 * CanGoBack. Save checks the credentials by requesting a token from the server and stores that
 * token under the BSSID. It then fetches and stores user info, and closes the screen only when all
 * of these steps succeed. CanSave is recomputed whenever Username, Password, IsLicenseAccepted or
 * Saving changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Model.V3.Mobile;
using System.Collections.Generic;
using System.IO;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class SettingsViewModel : NotificationMvxViewModel, IClean
    {
        private ICredentialStore _credentialStore;
        private IServerCalls _calls;
        private IPlatformUtilities _utilities;
        private IWiFi _wifi;
        private IUpdatingRepository _updatingRepository;
        private ILogger _logger;
        private object context;

        public SettingsViewModel(ILogger logger, ICredentialStore credentialStore, IWiFi wifi, IServerCalls calls, IPlatformUtilities utilities, IUpdatingRepository updatingRepository)
        {
            _logger = logger;
            _credentialStore = credentialStore;
            _wifi = wifi;
            _calls = calls;
            _utilities = utilities;
            _updatingRepository = updatingRepository;

            // CheckCredentials sets Username, whose setter already reloads the license and proxy
            // flags; this call reads them again for the same username.
            this.CheckCredentials();
            CheckIfLicenseAccepted();
        }

        void CheckCredentials()
        {
            try
            {
                // CanGoBack stays false unless a BSSID is available and a password is stored for
                // it. An exception leaves it false and its message is shown as a sticky
                // notification.
                this.CanGoBack = false;
                this.Username = _credentialStore.Username;
                string bssid = _wifi.GetBSSID();
                if (bssid != null)
                {
                    // The current BSSID is kept in the store so that SaveCredentials later saves
                    // the token under it.
                    _credentialStore.BSSID = bssid;
                    if (_credentialStore.GetPassword(bssid) != null)
                    {
                        this.CanGoBack = true;
                    }
                }


            }
            catch (Exception ex)
            {
                this.ShowStickyNotification(ex.Message);
            }
        }

        #region IClean implementation

        /// <summary>
        /// Disposes the updating repository that was passed to the constructor.
        /// </summary>
        public void CleanUp()
        {
            _updatingRepository.Dispose();
        }

        #endregion

        #region Properties

        private bool _isLicenseAccepted;
        private bool _isUsingProxy;

        /// <summary>
        /// Only stored here and handed to SendFile by SendDB; nothing else in this class reads it.
        /// </summary>
        public object Context
        {
            get { return context; }
            set { context = value; }
        }

        public bool IsLicenseAccepted
        {
            get { return _isLicenseAccepted; }
            set { _isLicenseAccepted = value; this.RaisePropertyChanged(() => IsLicenseAccepted); CheckCanSave(); }
        }

        public bool UseProxy
        {
            get { return _isUsingProxy; }
            set { _isUsingProxy = value; this.RaisePropertyChanged(() => UseProxy); }
        }

        public string Version
        {
            get { return this._utilities.GetVersion(); }
        }

        string _username = "";
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value; this.RaisePropertyChanged(() => Username);
                // License acceptance and proxy use are looked up per username, so each change of
                // username reloads both before CanSave is recomputed. CanForgotPassword is raised
                // too because it depends on the username.
                CheckIfLicenseAccepted(); CheckCanSave();

                this.RaisePropertyChanged(() => CanForgotPassword);

            }
        }

        private void CheckIfLicenseAccepted()
        {
            this.IsLicenseAccepted = _credentialStore.HasAcceptedLicenseLocally(this.Username);
            this.UseProxy = _credentialStore.UseProxy(this.Username);
        }

        string _password = "";
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                this.RaisePropertyChanged(() => Password);
                CheckCanSave();
            }
        }

        string _errorMessage = "";
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        string _statusMessage = "";
        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
                RaisePropertyChanged(() => StatusMessage);
            }
        }

        bool _canGoBack;
        public bool CanGoBack
        {
            get
            {
                return _canGoBack;
            }
            set
            {
                _canGoBack = value;
                RaisePropertyChanged(() => CanGoBack);
            }
        }

        #endregion

        #region Commands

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

        bool _canSave;
        public bool CanSave
        {
            get
            {
                return _canSave;
            }
            set
            {
                _canSave = value;
                RaisePropertyChanged(() => CanSave);
            }
        }

        bool _saving = false;
        public bool Saving
        {
            get { return this._saving; }
            set
            {
                this._saving = value; this.RaisePropertyChanged(() => Saving);
                CheckCanSave();
            }
        }

        /// <summary>
        /// Saving needs a non-blank username and password, an accepted license and no save in
        /// progress. CanSave is assigned, and a change raised, only when the result differs. For
        /// example, typing a second character of the password leaves CanSave true and raises
        /// nothing.
        /// </summary>
        public void CheckCanSave()
        {
            bool canSave = !this.Saving && !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password) && IsLicenseAccepted;
            if (this.CanSave != canSave)
            {
                CanSave = canSave;
            }
        }

        public ICommand Save
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        // Setting Saving first makes CheckCanSave turn CanSave false for as long
                        // as the request runs.
                        this.Saving = true;
                        this.ErrorMessage = this.StatusMessage = "";

                        // RetryRunner.Run gets the count 3, SaveCredentials and an identity
                        // selector over its boolean result. Its outcome decides both CanGoBack and
                        // whether the screen closes.
                        bool ret = await RetryRunner.Run(3, this.SaveCredentials, (ctx) => { return ctx; });
                        this.CanGoBack = ret;

                        this.Saving = false;
                        if (this.CanGoBack)
                        {
                            Close(this);
                        }
                    });
            }
        }

        /// <summary>
        /// Returns true only if the token request and the user info fetch succeed and
        /// SetUserInfoAsync returns true. Any exception gives false, fills ErrorMessage and is
        /// logged.
        /// </summary>
        public async Task<bool> SaveCredentials()
        {
            var ret = false;

            ShowStickyNotification("Checking Credentials...");
            try
            {
                string token = await this._calls.GetTokenAsync(this.Username, this.Password, DateTime.UtcNow);
                _credentialStore.Username = this.Username;
                // The token, not the typed password, is saved, keyed by the BSSID captured in
                // CheckCredentials, together with the proxy choice.
                _credentialStore.SavePassword(_credentialStore.BSSID, token, UseProxy);

                // User info is requested with an empty Guid, a null second argument and an empty
                // parameter list.
                var di = await _updatingRepository.GetFacilityDataFromServer<UserInfoItem>(Guid.Empty, null, new List<KeyValuePair<string, string>>());
                var _userInfo = di.DeserializeData<UserDetail>();
                ret = this._updatingRepository.SetUserInfoAsync(_userInfo);

            }
            catch (Exception ex)
            {
                // ErrorMessage collects up to three levels of messages, outer, then inner, then
                // the inner's inner, each on its own line.
                this.ErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    this.ErrorMessage += "\r\n" + ex.InnerException.Message;

                    if( ex.InnerException.InnerException != null)
                    {
                        this.ErrorMessage += "\r\n" + ex.InnerException.InnerException.Message;
                    }
                }

                ret = false;
                await this._logger.LogException("Save Credential", ex, true);
            }
            finally
            {
                // The sticky notification is closed on both success and failure.
                this.CloseStickyNotifcation();
            }

            return ret;
        }

        public bool CanForgotPassword
        {
            get
            {
                // Uses IsNullOrEmpty, so a username of only spaces enables the command, which then
                // rejects it with the email prompt.
                bool canForgot = !string.IsNullOrEmpty(_username);
                return canForgot;
            }
        }

        public ICommand ForgotPassword
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        this.ErrorMessage = this.StatusMessage = "";
                        if (string.IsNullOrWhiteSpace(Username) || Username.IndexOf('@') == -1 || Username.IndexOf('.') == -1)
                        {
                            ShowMomentaryNotification("Please enter a valid email address.");
                            return;
                        }

                        bool success = false;
                        ShowStickyNotification("Sending Request...");

                        try
                        {
                            // An exception leaves success false, so the user gets ErrorMessage set
                            // and also the "Request failed." notification.
                            success = await _calls.ForgotPassword(this.Username);
                        }
                        catch (Exception ex)
                        {
                            this.ErrorMessage = ex.Message;
                        }
                        finally
                        {
                            this.Saving = false;
                            CloseStickyNotifcation();
                        }

                        if (success)
                        {
                            ShowMomentaryNotification("Check your email for password reset instructions.", new TimeSpan(0, 0, 6));
                        }
                        else
                        {
                            ShowMomentaryNotification("Request failed.", new TimeSpan(0, 0, 6));
                        }

                    });
            }
        }

        public ICommand SendDB
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        // The exported file name is fixed; it starts with FD, the prefix
                        // ClearCache deletes by.
                        string fileName = "FD_a665c87c_a1c8_4330_96cb_1856598a859f.sql";
                        string dbPath = Path.Combine(_utilities.GetDatabasePath(), fileName);

                        this._utilities.SendFile(this.Context, fileName, dbPath);
                    });
            }
        }

        public ICommand Remove
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        // Running CheckCredentials again after forgetting reloads Username,
                        // CanGoBack and the license and proxy flags from the cleared store.
                        this._credentialStore.ForgetCredentials();

                        this.CheckCredentials();
                    });
            }
        }

        public ICommand ClearCache
        {
            get
            {
                return new MvxCommand(async () =>
                    {
                        // Deletes each file in the database folder that matches the FD* pattern,
                        // which includes the file SendDB exports.
                        foreach (var f in _utilities.GetFiles(_utilities.GetDatabasePath(), "FD*"))
                        {
                            _utilities.Delete(f);
                        }
                    });
            }
        }
        #endregion
    }
}
