/*
 * Shows the device activity list. Once MvvmCross has set the view model, the activity drops the
 * title bar, inflates its layout and gives the list its own adapter. Each time the window gains
 * focus, it starts the view model again.
 */
using Android.App;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using com.dallanix.torlemex.logbook.Platform.Controls;
using MvvmCross.Binding.Droid.Views;
using TorleMex.Mobile.Model.V3.Mobile;

namespace com.dallanix.torlemex.logbook.Views
{
    /// <summary>
    /// Lists device activity; the layout reuses the main_changelist id so CheckableMvxAdapter is attached
    /// the same way as on the main screen.
    /// </summary>
    [Activity(Label = "DeviceActivityView")]
    public class DeviceActivityView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Window features must be requested before SetContentView, or Android throws.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.DeviceActivityView);

            if (FindViewById(Resource.Id.main_changelist) is MvxListView lv)
            {
                lv.Adapter = new Platform.Controls.CheckableMvxAdapter(lv, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
            }
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                // Runs on every focus gain, for example after a dialog or another screen closes,
                // so Start can be called many times.
                ViewModel.Start();
            }
        }
    }
}
