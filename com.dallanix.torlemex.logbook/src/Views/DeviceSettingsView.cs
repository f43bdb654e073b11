/*
 * Shows the device settings list in landscape. After the view model is set, it inflates the layout
 * without a title bar and replaces the list's adapter. It restarts the view model whenever the
 * window gains focus.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using com.dallanix.torlemex.logbook.Platform.Controls;
using MvvmCross.Binding.Droid.Views;
using TorleMex.Mobile.Shared.Utilities;

namespace com.dallanix.torlemex.logbook.Views
{
    /// <summary>
    /// Device settings list, locked to landscape; it uses the same CheckableMvxAdapter setup as the other
    /// list screens.
    /// </summary>
    [Activity(Label = "DeviceSettingsView", ScreenOrientation = ScreenOrientation.Landscape)]
    public class DeviceSettingsView: NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Must come before SetContentView, which fixes the window's features.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.DevicesSettingsView);

            // The pattern match skips the adapter swap when the layout has no main_changelist view
            // or that view is not an MvxListView.
            if (FindViewById(Resource.Id.main_changelist) is MvxListView lv)
            {
                lv.Adapter = new CheckableMvxAdapter(lv, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
            }
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                // Called again on each focus gain, not only when the screen first appears.
                ViewModel.Start();
            }
        }
    }
}
