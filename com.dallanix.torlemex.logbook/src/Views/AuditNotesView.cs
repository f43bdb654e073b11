/*
 * Hosts the audit notes tab. It loads the untitled layout, routes the Back key to the parent audit
 * view model's GoBack command, and calls the view model's Start on every window focus gain.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;
using TorleMex.Mobile.Shared;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "AuditTab")]
    public class AuditNotesView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_auditnotesview);
        }

        /// <summary>
        /// Returning true keeps Android from finishing this tab activity on Back; other keys reach
        /// the base handler.
        /// </summary>
        public override bool OnKeyDown(Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                (ViewModel as AuditNotesViewModel).AuditViewModel.GoBack.Execute(null);
                return true;
            }
            else
                return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Reruns Start whenever focus comes back, including tab switches.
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
