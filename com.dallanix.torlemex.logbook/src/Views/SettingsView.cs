using Android.App;
using Android.OS;
using Android.Webkit;
using com.dallanix.torlemex.logbook.Platform.Activities;

namespace com.dallanix.torlemex.logbook.Views
{
    /// <summary>
    /// The settings view
    /// </summary>
    [Activity(Label = "Settings", MainLauncher = false)]
    public class SettingsView : NotificationMvxActivity
    {
        /// <summary>
        /// Called when the view model is set
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            this.SetContentView(Resource.Layout.SettingsView);

        }


        /// <summary>
        /// Used to create the activity.
        /// This is where licensing is loaded.
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Runs on create; the web view is looked up here, so it must already be in the content
            // view set in OnViewModelSet.
            var webView = FindViewById<WebView>(Resource.Id.licenseWebView);
            // Loads the licence page bundled in the app's assets folder.
            webView.LoadUrl("file:///android_asset/License.html");
        }

        /// <summary>
        /// Called when the window gains or loses focus
        /// </summary>
        /// <param name="hasFocus">True when the window has focus</param>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            if (hasFocus)
                this.ViewModel.Start();

            // The activity is handed to the view model on every focus change, gained or lost.
            var settingsVm = (TorleMex.Mobile.Shared.ViewModels.SettingsViewModel)this.ViewModel;
            settingsVm.Context = this;
        }

        /// <summary>
        /// Used to handle before destroy.
        /// </summary>
        protected override void OnDestroy()
        {
            // The reference is cleared after base OnDestroy has run.
            base.OnDestroy();
            (this.ViewModel as TorleMex.Mobile.Shared.ViewModels.SettingsViewModel).Context = null;
        }
    }
}
