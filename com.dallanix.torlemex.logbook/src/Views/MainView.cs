/*
 * Main list screen. On creation it hooks logging for unhandled managed and Android exceptions.
 * Once the view model is set, it inflates the layout and swaps in CheckableMvxAdapter. On start it
 * asks for any missing runtime permissions, and on each focus gain it starts the view model. The
 * permission result goes only to the base class, so nothing here reacts to a denial.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Telephony;
using Android.Widget;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;

namespace com.dallanix.torlemex.logbook.Views
{
    using AlertDialog = Android.Support.V7.App.AlertDialog;
    using Environment = Android.OS.Environment;
    using Object = Java.Lang.Object;
    using Toast = Android.Widget.Toast;

    [global::Android.App.Activity(Label = "TorleMex")]
    public class MainView : NotificationMvxActivity
    {

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // Log managed exceptions that are not handled
            AppDomain.CurrentDomain.UnhandledException += async (sender, e) =>
            {
                // The cast yields null when the thrown object is not an Exception, and that null
                // is passed on to LogException.
                var exception = e.ExceptionObject as Exception;
                // A new Logger is built for each exception from Android device, utility,
                // credential and HTTP parts, with this activity as context.
                var logger = new Logger(new AndroidDeviceInfo(), new Platform.Utilities(this), new Platform.Credentials.AndroidCredentialStore(this), new Platform.HttpClientWrapper());
                await logger.LogException("Unhandled Exception", exception, false);
            };

            // Log unhandled exceptions
            // thrown by Android:
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += async (s, e) =>
            {

                // Exceptions raised through the Android runtime are logged the same way, using
                // e.Exception directly.
                var logger = new Logger(new AndroidDeviceInfo(), new Platform.Utilities(this), new Platform.Credentials.AndroidCredentialStore(this), new Platform.HttpClientWrapper());
                await logger.LogException("Unhandled Exception", e.Exception, false);

                // Mark the exception as "handled" so the app won't crash:
                e.Handled = true;
            };

        }

        /// <summary>
        /// The list gets CheckableMvxAdapter in place of the default adapter, created with this activity's
        /// binding context.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.MainView);

            // The pattern match leaves the default adapter in place when main_changelist is
            // missing or is not an MvxListView.
            if (FindViewById(Resource.Id.main_changelist) is MvxListView lv)
            {

                lv.Adapter = new Platform.Controls.CheckableMvxAdapter(lv, this, (IMvxAndroidBindingContext)BindingContext);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // If any one of the eight permissions is missing, all eight are requested together.
            if (ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.WriteExternalStorage)  != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.Internet) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessNetworkState) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessWifiState) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessFineLocation) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessLocationExtraCommands) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.UseCredentials) != Permission.Granted
               )
            {
                // Request code 99 identifies this request when results come back to
                // OnRequestPermissionsResult.
                ActivityCompat.RequestPermissions(this, new string[] {
                global::Android.Manifest.Permission.WriteExternalStorage,
                global::Android.Manifest.Permission.Internet,
                global::Android.Manifest.Permission.AccessNetworkState,
                global::Android.Manifest.Permission.AccessWifiState,
                global::Android.Manifest.Permission.UseCredentials,
                global::Android.Manifest.Permission.AccessFineLocation,
                global::Android.Manifest.Permission.AccessCoarseLocation,
                global::Android.Manifest.Permission.AccessLocationExtraCommands
                }, 99);
            }
        
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Only the base handler runs and grantResults is never read, so the activity carries
            // on whether or not permissions were granted.
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private int ConvertPixelsToDp(float pixelValue)
        {
            // Divides by screen density and truncates; for example, 300 px at density 2.0 gives
            // 150 dp.
            return (int)(pixelValue / Resources.DisplayMetrics.Density);
        }

        private int ConvertDpToPixels(float dpValue)
        {
            // Multiplies by density and truncates; for example, 150 dp at density 2.625 gives
            // 393.75, returned as 393.
            return (int)(dpValue * Resources.DisplayMetrics.Density);
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                // Runs on every focus gain, not only once, for example after a dialog or the
                // permission prompt closes.
                ViewModel.Start();
            }
        }
    }
}
