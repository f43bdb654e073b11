/*
 * Hosts the audit detail tab content. The Back key is sent to the parent audit view model's GoBack
 * command instead of closing the activity. The view model's Start is called again on each window
 * focus gain.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;
using TorleMex.Mobile.Shared;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "AuditTab", Theme="@android:style/Theme.Holo.Light")]
    public class AuditDetailView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_auditdetailview);
        }

        /// <summary>
        /// Returning true for Back marks the key handled, so Android's default finish of this tab
        /// activity never runs; all other keys take the base path.
        /// </summary>
        public override bool OnKeyDown(Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                (ViewModel as AuditDetailViewModel).AuditViewModel.GoBack.Execute(null);
                return true;

            }
            else
                return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Start runs on each focus gain, including after switching tabs back to this one.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                ViewModel.Start();
            }
        }
    }
}
