/*
 * Configures the MvvmCross Android host. It fills the IoC container with Android-specific and
 * shared service implementations, then returns the App instance that MvvmCross starts, and sends
 * framework logging to the console. Every registration happens inside CreateApp, before App is
 * constructed. As a result, anything App or its view models resolve from the container is already
 * registered when they first ask for it.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Java.Lang;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Logging;
using MvvmCross.Platform.Plugins;
using TorleMex.Mobile.Shared;
using com.dallanix.torlemex.logbook.Platform.Credentials;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage;
using TorleMex.Mobile.Shared.Utilities;
using IDeviceInfo = TorleMex.Mobile.Shared.IDeviceInfo;
using IRepository = TorleMex.Mobile.Shared.Data.Repository.IRepository;
using IUpdatingRepository = TorleMex.Mobile.Shared.Data.Repository.IUpdatingRepository;
using com.dallanix.torlemex.logbook.Platform.Wifi;

namespace com.dallanix.torlemex.logbook
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        /// <summary>
        /// MvvmCross calls this once during setup; registrations must precede returning App so
        /// later resolves succeed.
        /// </summary>
        protected override IMvxApplication CreateApp()
        {
            var product = Build.Product;

            // RegisterSingleton stores this one instance, built now with the application context,
            // and every resolve shares it. RegisterType entries instead produce a fresh instance
            // per resolve.
            Mvx.RegisterSingleton<TorleMex.Mobile.Shared.Data.Repository.IWiFi>(new AndroidWiFi(ApplicationContext));
            Mvx.RegisterType<IDeviceInfo, AndroidDeviceInfo>();
            Mvx.RegisterType<IHttpClient, Platform.HttpClientWrapper>();
            Mvx.RegisterType<ILogger, global::TorleMex.Mobile.Shared.Logger>();
            Mvx.RegisterSingleton<IPlatformUtilities>(new com.dallanix.torlemex.logbook.Platform.Utilities(ApplicationContext));
            Mvx.RegisterSingleton<TorleMex.Mobile.Shared.Data.Repository.ICredentialStore>(new AndroidCredentialStore(ApplicationContext));
            // Each resolve gets a new ServerCalls, whose constructor dependencies the container
            // fills from these registrations.
            Mvx.RegisterType<IServerCalls, ServerCalls>();
            Mvx.RegisterType<IAuthorizer, AndroidAuthorizer>();
            Mvx.RegisterType<ITorleMexV1, global::TorleMex.Mobile.Shared.Data.Server.TorleMexV1>();
            // The IStorage and repository registrations are per-resolve, so any state kept in one
            // instance is not seen by the next resolve.
            Mvx.RegisterType<IStorage, SqlStorage>();
            Mvx.RegisterType<IRepository, TorleMex.Mobile.Shared.StorageRepository>();
            Mvx.RegisterType<IUpdatingRepository, TorleMex.Mobile.Shared.Data.Repository.UpdatingRepository>();
            return new App();
        }

        /// <summary>
        /// Routes MvvmCross's own log output to the console provider.
        /// </summary>
        protected override MvxLogProviderType GetDefaultLogProviderType()
        {
            return MvxLogProviderType.Console;
        }
    }
}
