/*
 * Adds no members of its own; AuthorizeViewModel hands every injected service straight to
 * SettingsViewModel, so all of its behaviour comes from that base class.
 */
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class AuthorizeViewModel : SettingsViewModel
    {
        public AuthorizeViewModel(ILogger logger, ICredentialStore credentialStore, IWiFi wifi, IServerCalls calls, IPlatformUtilities utilities, IUpdatingRepository updatingRepository) : base(logger, credentialStore, wifi, calls, utilities, updatingRepository) { }
    }
}
